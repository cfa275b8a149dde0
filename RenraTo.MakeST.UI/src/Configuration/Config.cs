/*
 * Serializable container for the list of configuration items; Items stays null until a list is
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace RenraTo.MakeST.UI.Configuration
{
    [Serializable]
    public class Config
    {
        private List<ConfigItem> _items;
        public List<ConfigItem> Items { 
            get { return _items; } 
            set { _items = value; } 
        }
    }
}
