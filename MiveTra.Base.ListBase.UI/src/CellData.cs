/*
 * Connects one cell of a row to one parameter: the content is read from and written to the row's
 * entry through the view config's parameter config. When the row has InformServerOnModify set,
 * each write is passed on to the row's table adapter through DoEditItem. If the adapter also has
 * ModifyWithOldValue set, a clone of the entry is taken before the write, so the adapter gets both
 * the old and the new entry. Otherwise it gets null as the original.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiveTra.Base.ListBase.UI
{
    public class CellData
    {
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
             
            this.Row = row;
            this.ViewConfig = viewConfig;
        }
       
        protected RowData Row
        {
            get;
            private set;
        }

        public ParameterViewConfig ViewConfig
        {
            get;
            private set;
        }

        public virtual object Content
        {
            get
            {
                return ViewConfig.ParameterConfig.GetValue(Row.Entry);
            }
            set
            {
                   
                ListEntryBase orgValue = null;
                 
                if (Row.InformServerOnModify && Row.AssignedTableAdapter != null && Row.AssignedTableAdapter.ModifyWithOldValue)
                {
                    // The clone must be taken before SetValue on the next line, or it would
                    // already hold the new value.
                    orgValue = (ListEntryBase)Row.Entry.Clone();
                }

                ViewConfig.ParameterConfig.SetValue(Row.Entry, value);
                  
                if (Row.InformServerOnModify)
                {
                    ServerListTryModify(Row.Entry, orgValue);
                }

            }
        }

        protected void ServerListTryModify(ListEntryBase modifiedValue, ListEntryBase originalValue)
        {
            // Content's setter has already written the new value into the entry when this throws,
            // so the entry stays changed.
            if (Row.AssignedTableAdapter == null)
            {
                throw new InvalidOperationException("'AssignedTableAdapter' is null in assigned row!");
            }

            if (Row.AssignedTableAdapter != null)
            {
                Row.AssignedTableAdapter.DoEditItem(modifiedValue, originalValue);
            }
        }
    }
}
