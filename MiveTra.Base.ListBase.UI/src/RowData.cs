/*
 * Holds one list row as an ordered collection of cells tied to a list entry and its table adapter.
 * Clone and CloneWithNewEntry build a new row by recreating each cell from its view config, and
 * keep the InformServerOnModify flag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace MiveTra.Base.ListBase.UI
{
    public class RowData : Collection<CellData>, ICloneable, INotifyPropertyChanged
    {
        #region Constructors and Destructor

        public RowData(TableAdapter tableAdapter, ListEntryBase entry)
        {
            AssignedTableAdapter = tableAdapter;
            Entry = entry;
        }

        #endregion

        public bool InformServerOnModify { get; set; }

        public ListEntryBase Entry { get; private set; }
        /// <summary>
        /// Id reads Entry on every access, so a row built with a null entry throws here and in
        /// ToString.
        /// </summary>
        public long Id { get { return Entry.Id; } }

        protected internal TableAdapter AssignedTableAdapter { get; private set; }

        #region ICloneable Members

        public object Clone()
        {
            // The copy shares the same Entry and adapter objects; only the cells are created anew.
            var newRow = new RowData(AssignedTableAdapter, Entry);

            newRow.InformServerOnModify = InformServerOnModify;

            foreach (CellData cellData in this)
            {
                // Each new cell is built from the new row and the source cell's ViewConfig,
                // keeping the original cell order.
                var newCellData = new CellData(newRow, cellData.ViewConfig);
                newRow.Add(newCellData);
            }

            return newRow;
        }

        public RowData CloneWithNewEntry(ListEntryBase entry)
        {
            // Same steps as Clone, but the copy's Id comes from the given entry.
            var newRow = new RowData(AssignedTableAdapter, entry);

            newRow.InformServerOnModify = InformServerOnModify;

            foreach (CellData cellData in this)
            {
                var newCellData = new CellData(newRow, cellData.ViewConfig);
                newRow.Add(newCellData);
            }

            return newRow;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a subscriber that unsubscribes after the null check from
            // causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return string.Format("RowData: {0} - {1}", Id, Entry);
        }
    }
}
