/*
 * Backs one editable grid cell: it reads and writes a single parameter of its row's list entry
 * through the ParameterConfig of its ParameterViewConfig, and unwraps IComplexCellData values to
 * their DisplayValue. A write that changes the value either asks the row's table adapter through
 * InformEditCell (inline edit, outside dialog mode) or is written straight to the entry and then
 * handed to DoEditItem (outside dialog mode only). A write that throws keeps the rejected value in
 * _InvalidTemporaryValue, so Content shows it and HasErrors reports it until the next assignment.
 * Change and error notifications go to the cell's own events and also to the owning RowData, which
 * re-notifies its status column cells.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MiveTra.Base.ListBase.UI.Properties;

using Telerik.Windows.Data;

namespace MiveTra.Base.ListBase.UI.Inline
{
    /// <summary>
    /// One cell of a RowData; the row holds the entry and adapter, and the view config says which
    /// parameter of the entry this cell shows.
    /// </summary>
    public class CellData : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region members

        /// <summary>
        /// Content as captured in the constructor; IsChanged compares the current Content against
        /// this value.
        /// </summary>
        private object _OriginalValue;

        /// <summary>
        /// Holds a value whose write to the entry threw; while it is non-null it is what Content
        /// returns and it makes HasErrors true on the fallback path.
        /// </summary>
        private object _InvalidTemporaryValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are required because the constructor reads Content, which dereferences
        /// both Row and ViewConfig.
        /// </summary>
        public CellData(RowData row, ParameterViewConfig viewConfig)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (viewConfig == null)
            {
                throw new ArgumentNullException("viewConfig");
            }

            Row = row;
            ViewConfig = viewConfig;

            // Must follow the two assignments above; _InvalidTemporaryValue is still null here, so
            // this captures the entry's real value.
            _OriginalValue = this.Content;
        }

        #endregion

        // stored into RowData
        protected internal RowData Row
        {
            get;
            internal set;
        }

        public ParameterViewConfig ViewConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// Unterscheidung zwischen leerem String und nicht existentem Value
        /// </summary>
        public virtual object Content
        {
            get
            {
                // liefert immer den aktuell am Entry eingestellten Wert zurück

                if (_InvalidTemporaryValue != null)
                {
                    return _InvalidTemporaryValue;
                }


                // A parameter holding an IComplexCellData is shown through its DisplayValue rather
                // than as the object itself.
                object parameterValue  = ViewConfig.ParameterConfig.GetValue(Row.Entry);
                IComplexCellData complexValue = parameterValue as IComplexCellData;

                if (complexValue != null)
                {
                    return complexValue.DisplayValue;
                }
                else
                {
                    return parameterValue;
                }
            }
            set
            {
                // Cleared first so the oldValue read below is the entry's value, not a previously
                // rejected input.
                _InvalidTemporaryValue = null;

                // The setter cannot be used without an adapter, even in dialog mode.
                if (Row.AssignedTableAdapter == null)
                {
                    throw new InvalidOperationException("'AssignedTableAdapter' is null in assigned row!");
                }

                // Avoid leading to the wrong info telling edit state changed
                object oldValue = this.Content;
                if (value == null)
                {
                    if (oldValue == null)
                    {
                        return;
                    }
                }
                else
                {
                    if (oldValue != null)
                    {
                        // Equal values return without any notification; for example, an old int 5
                        // and a new "5" count as equal if Converters.TryTo turns "5" into 5.
                        if (oldValue.Equals(value) || 
                            oldValue.Equals(Converters.TryTo(oldValue.GetType(), value)))
                        {
                            return;
                        }
                    }
                }

                // Clearing a cell to "" is refused when the current value is a non-string, such as
                // a number; if the current value is null, "" passes on.
                if (value != null && value.Equals(String.Empty) && oldValue != null && oldValue.GetType() != typeof(string))
                {
                    throw new InvalidCastException(Resources.ErrorNotEmpty);
                }

                // Inline path: the adapter's InformEditCell decides whether the value is written
                // at all.
                if (!Row.InDialogMode && Row.AssignedTableAdapter.UseInlineEdit)
                {
                    if (InformValueChanged(value))
                    {
                        // If this write throws, the exception leaves the setter before any
                        // notification below.
                        SetValueInternal(value);

                        OnPropertyChanged("Content");
                        OnPropertyChanged("IsChanged");

                        // A null argument makes the row raise errors-changed only for its status
                        // column cells.
                        Row.OnErrorsChanged(null);
                    }
                    else
                    {
                        // notify to fire events to leave waiting and ensure datagrid functions normally
                        OnPropertyChanged("Content");
                        OnPropertyChanged("IsChanged");

                        Row.OnErrorsChanged(null);
                    }
                }
                else
                {
                    // clone entry for possibly needed reconstruction (Task 120885)
                    ListEntryBase originalEntry = null;

                    // A snapshot of the entry is taken only when the adapter wants the old value;
                    // otherwise null is passed to DoEditItem.
                    if (!Row.InDialogMode
                        && (Row.AssignedTableAdapter != null)
                        && Row.AssignedTableAdapter.ModifyWithOldValue)
                    {
                        // due to required machine id, entry clone returns base class
                        originalEntry = (ListEntryBase)Row.Entry.Clone();
                    }

                    // In dialog mode the entry is changed here and no adapter call follows.
                    SetValueInternal(value);

                    if (!Row.InDialogMode)
                    {
                        ServerListTryModify(Row, Row.Entry, originalEntry);
                    }
                }

                // Reached after either path unless an exception was thrown; it notifies this
                // cell's index and every other status column cell.
                Row.OnNotifyChanged(this);
            }
        }

        /// <summary>
        /// RowData.IsChanged(string) finds cells by comparing against this path.
        /// </summary>
        public virtual string BindingPath
        {
            get
            {
                return ViewConfig.BindingPath;
            }
        }

        /// <summary>
        /// Comparison between Content and OriginalValue
        /// </summary>
        public virtual bool IsChanged
        {
            get
            {
                // A status column shows the state of the whole row rather than a value of its own.
                if (ViewConfig.ParameterConfig.StatusColumn)
                {
                    return Row.RowIsChanged;
                }
                else
                {
                    // Without an OriginalEntry a row counts as unchanged, unless it was added.
                    if ((Row.OriginalEntry == null) && (Row.InlineEditState != RowDataInlineEditState.Added))
                    {
                        return false;
                    }

                    // Content may be a rejected temporary value, so a failed input also counts as
                    // a change.
                    if (this.Content == null)
                    {
                        // was null at first time RowData.LoadData has been performed
                        if (_OriginalValue == null)
                        {
                            return false; // not changed
                        }

                        return true;
                    }

                    // Uses boxed Equals, so for example an original 5 and a current 7 give true.
                    return !Content.Equals(_OriginalValue);
                }
            }
        }

        /// <summary>
        /// Content will only be changed in ListEntry and no other actions
        /// will be performed like SDMSbase modify etc.
        /// </summary>
        /// <param name="value"></param>
        private void SetValueInternal(object value)
        {
            // Writes the same way the getter reads: to DisplayValue for complex values, otherwise
            // through the parameter config.
            object parameterValue = ViewConfig.ParameterConfig.GetValue(Row.Entry);
            IComplexCellData complexValue = parameterValue as IComplexCellData;

            try
            {
                if (complexValue != null)
                {
                    complexValue.DisplayValue = value;
                }
                else
                {
                    ViewConfig.ParameterConfig.SetValue(Row.Entry, value);
                }
            }
            catch (Exception)
            {
                // Keeps the rejected input for display and error state; a rejected null leaves no
                // stored value, so HasErrors does not see it here.
                _InvalidTemporaryValue = value;

                this.OnErrorsChanged("Content");

                // Rethrown so the Content setter stops and the caller receives the original
                // exception.
                throw;
            }
        }

        /// <summary>
        /// Without an adapter any value is accepted; otherwise the adapter's answer decides whether
        /// the Content setter writes the value.
        /// </summary>
        protected virtual bool InformValueChanged(object newValue)
        {
            return Row.AssignedTableAdapter == null || Row.AssignedTableAdapter.InformEditCell(Row, this, newValue);
        }

        /// <summary>
        /// This means the changes will be first applied to ListEntry and then
        /// an SDMSbase modify will be performed.
        /// </summary>
        /// <param name="originalValue">This will be null, if the feature are switched of needing the old value!</param>
        protected void ServerListTryModify(RowData row, ListEntryBase modifiedValue, ListEntryBase originalValue)
        {
            // Content is also used in ListEntryDetails but there is no Assignend TableAdapter so there
            // is no need to inform it about value changing nor to call entry modification
            if (Row.AssignedTableAdapter == null)
            {
                // Uses this cell's Row for the check, but passes the row argument on to
                // DoEditItem.
                throw new InvalidOperationException("'AssignedTableAdapter' is null in assigned row!");
            }

            if (Row.AssignedTableAdapter != null)
            {
                // originalValue is the entry snapshot from the Content setter, or null when the
                // adapter does not need the old value.
                Row.AssignedTableAdapter.DoEditItem(row, modifiedValue, originalValue);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyDataErrorInfo Members

        
        /// <summary>
        /// propertyName is ignored: the cell has at most one error, and it always refers to
        /// Content.
        /// </summary>
        System.Collections.IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
        {
            if (HasErrors)
            {
                return new[] { string.Empty }; // we need to return something here or the error will not be shown!
            }
                
            // An empty array means no error for the binding.
            return new string[0];
        }

        public virtual bool HasErrors
        {
            get
            {
                // Only non-status cells are checked, since a status cell's HasErrors would call
                // Row.Any again without end.
                if (ViewConfig.ParameterConfig.StatusColumn)
                {
                    // Draws correct status value after edit if HasErrorsChanged never fires for cell
                    return Row.Any(i => !i.ViewConfig.ParameterConfig.StatusColumn && i.HasErrors);
                }
                else
                {
                    // For double or Int32 parameters, whenever Content converts to a number the
                    // result depends only on the config's IsValid range check.
                    var ce =  this.ViewConfig.ParameterConfig as ParameterConfigValue<double>;

                    if (ce != null)
                    {
                        var value = Converters.TryToDouble(Content);

                        if (value != null)
                        {
                            return !ce.IsValid(value.Value);
                        }
                    }

                    var ci = this.ViewConfig.ParameterConfig as ParameterConfigValue<Int32>;

                    if (ci != null)
                    {
                        // For example, Content "12" on an Int32 parameter gives an error exactly
                        // when IsValid(12) is false.
                        var value = Converters.TryToInt32(Content);

                        if (value != null)
                        {
                            return !ci.IsValid(value.Value);
                        }
                    }
                }

                // Reached for other parameter types or contents that do not convert: the error
                // then rests only on a held rejected value.
                if (_InvalidTemporaryValue != null)
                {
                    return true;
                }

                return false;
            }
        }
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// The row is told first, then the cell's own event is raised, always for "Content"
        /// whatever name was passed.
        /// </summary>
        protected virtual void OnErrorsChanged(string propertyName)
        {
            Row.OnErrorsChanged(this);

            EventHandler<DataErrorsChangedEventArgs> handler = ErrorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs("Content"));
            }
        }
        #endregion
    }
}
