/*
 * Holds the CellData cells of one grid row for a list entry, together with its table adapter and
 * inline edit state. Each cell points back to its row through Row and reads the row's Entry, so
 * cloning builds new cells against the new row and UpdateFromServer re-parents the cells it takes
 * over. Value and error changes are raised by cell index, and every status column cell is
 * re-notified as well, since their display is derived from the row and its other cells. Row-level
 * HasErrors is true when any non-status cell has an error.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using MiveTra.Base.UI;

using Telerik.Windows.Data;

namespace MiveTra.Base.ListBase.UI.Inline
{
    /// <summary>
    /// not binded from telerik 
    /// stays persistent in datagrid
    /// is source for DBBind
    /// </summary>
    public class RowData : Collection<CellData>, ICloneable, INotifyPropertyChanged, INotifyDataChangedInfo, INotifyDataErrorInfo
    {
        #region Constructor


        /// <summary>
        /// Neither argument is checked; a null adapter makes every CellData Content assignment
        /// throw, and a null entry makes Id throw.
        /// </summary>
        public RowData(TableAdapter tableAdapter, ListEntryBase entry)
        {
            AssignedTableAdapter = tableAdapter;
            Entry = entry;
        }

        #endregion


        #region Public Properties

        public bool InDialogMode
        {
            get;
            set;
        }

        public ListEntryBase Entry
        {
            get;
            private set;
        }

        public long Id
        {
            get
            {
                // Throws NullReferenceException when Entry is null.
                return this.Entry.Id;
            }
        }

        /// <summary>
        /// saves originalEntry for serveraccess or modifyed entries in the background
        /// </summary>
        public ListEntryBase OriginalEntry
        {
            get;
            internal set;
        }

        /// <summary>
        /// marks, if entry is added, deleted, modified or untouched
        /// needed for serveraccess to known if its new
        /// </summary>
        public RowDataInlineEditState InlineEditState
        {
            get
            {
                return this._InlineEditState;
            }
            // There is no equality check, so assigning the current state still notifies;
            // OnNotifyChanged(null) reaches only status column cells.
            internal set
            {
                this._InlineEditState = value;
                this.OnPropertyChanged("InlineEditState");
                
                this.OnNotifyChanged(null);
            }
        }
        private RowDataInlineEditState _InlineEditState;


        #endregion


        #region Internal Methods

        /// <summary>
        /// Copies by position and needs data to have at least Count cells; each copy goes through
        /// the full Content setter, so equal values are skipped and the others may reach the
        /// adapter.
        /// </summary>
        protected internal virtual void AcceptData(RowData data)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Content = data[i].Content;
            }
        }

        protected internal virtual void UpdateFromServer(RowData data)
        {
            // OriginalEntry follows the new entry only if one was already kept; rows without it
            // keep null.
            Entry = data.Entry;

            if (OriginalEntry != null)
            {
                OriginalEntry = Entry;
            }

            for (var i = 0; i < Count; i++)
            {
                // The cells of data move into this row and point back to it, so they keep the
                // _OriginalValue captured when they were built for data.
                data[i].Row = this;
                this[i] = data[i];
            }

            // An empty property name tells bindings that all properties changed.
            OnPropertyChanged("");
        }

        #endregion

        /// <summary>
        /// Set only by the constructor, so it is fixed for the row's lifetime.
        /// </summary>
        protected internal TableAdapter AssignedTableAdapter
        {
            get;
            private set;
        }

        /// <summary>
        /// The clone shares Entry and the adapter, and each new cell captures its original value
        /// from that shared entry; OriginalEntry and InlineEditState are not copied.
        /// </summary>
        public object Clone()
        {
            RowData clonedRowData = new RowData(AssignedTableAdapter, Entry);
            clonedRowData.InDialogMode = InDialogMode; 
            foreach (var parameter in this)
            {
                var clonedParameter = new CellData(clonedRowData, parameter.ViewConfig);
                clonedRowData.Add(clonedParameter);
            }

            return clonedRowData;
        }

        /// <summary>
        /// Like Clone, but the new cells capture their original values from the given entry.
        /// </summary>
        public RowData CloneWithNewEntry(ListEntryBase entry)
        {
            RowData clonedRowData = new RowData(AssignedTableAdapter, entry);
            clonedRowData.InDialogMode = InDialogMode; 
            foreach (var parameter in this)
            {
                var clonedParameter = new CellData(clonedRowData, parameter.ViewConfig);
                clonedRowData.Add(clonedParameter);
            }

            return clonedRowData;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return String.Format("RowData: {0} ({1}) - {2}",this.Id, this.InlineEditState, this.Entry);
        }

        #endregion

        #region IsChanged

        /// <summary>
        /// Gibt an, ob die Werte der Zelle seit dem Laden geändert wurden.
        /// </summary>
        /// <param name="propertyName">Das FullName Attribut der Zelle.</param>
        /// <returns>True, wenn die Zelle bearbeitet wurde, ansonsten false.</returns>
        public virtual bool IsChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            // The match is ordinal and the first matching cell wins, so "Name" does not match
            // "name".
            CellData cell = this.FirstOrDefault(p => string.Equals(propertyName, p.BindingPath, StringComparison.Ordinal));

            if (cell == null)
            {
                return false;
            }

            return cell.IsChanged;
        }

        #endregion
     
        #region INotifyDataChangedInfo Member

        public event EventHandler<NotifyDataChangedEventArgs> NotifyChanged;

        /// <summary>
        /// A null cellData notifies only the status columns.
        /// </summary>
        internal void OnNotifyChanged(CellData cellData)
        {
            EventHandler<NotifyDataChangedEventArgs> handler = NotifyChanged;
            if (handler != null)
            {
                if (cellData != null)
                {
                    // For the cell at index 2 the name is "[2].Content"; a cell not in this row
                    // gives "[-1].Content".
                    NotifyDataChangedEventArgs args = new NotifyDataChangedEventArgs("[" + this.IndexOf(cellData) + "]" + ".Content");
                    handler(this, args);
                }

                for (int i = 0; i < this.Items.Count; i++)
                {
                    // The changed cell itself is skipped, so it is not notified twice when it is a
                    // status column.
                    if (this.Items[i].ViewConfig.ParameterConfig.StatusColumn && this.Items[i] != cellData)
                    {
                        NotifyDataChangedEventArgs args = new NotifyDataChangedEventArgs("[" + i + "]" + ".Content");
                        handler(this, args);
                    }
                }
            }
        }

        public virtual bool RowIsChanged
        {
            // True for any state other than Unmodified, including Added.
            get { return (this.InlineEditState != RowDataInlineEditState.Unmodified); }
        }

        #endregion

        #region INotifyDataErrorInfo Members

        /// <summary>
        /// Names are bare indexes such as "3", formatted with the invariant culture so they do not
        /// depend on the locale.
        /// </summary>
        internal void OnErrorsChanged(CellData cellData)
        {
            EventHandler<DataErrorsChangedEventArgs> handler = ErrorsChanged;

            if (handler != null)
            {
                if (cellData != null)
                {
                    handler(this, new DataErrorsChangedEventArgs(this.IndexOf(cellData).ToString(CultureInfo.InvariantCulture)));
                }

                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (this.Items[i].ViewConfig.ParameterConfig.StatusColumn && this.Items[i] != cellData)
                    {
                        handler(this, new DataErrorsChangedEventArgs(i.ToString(CultureInfo.InvariantCulture)));
                    }
                }
            }
        }

        /// <summary>
        /// The row reports no messages of its own; errors are shown per cell.
        /// </summary>
        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
        {
            return new string[0];
        }

        bool INotifyDataErrorInfo.HasErrors
        {
            // Status columns are excluded because their HasErrors is itself derived from the other
            // cells.
            get { return this.Any(i => !i.ViewConfig.ParameterConfig.StatusColumn &&  i.HasErrors); }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion
    }
}
