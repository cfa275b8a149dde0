/*
 * Named property whose value is an OCCI_VALUE; set creates that value and fills it from the native
 * struct, and CopyTo copies the name and value into another property.
 */
using System;
using System.Collections.Generic;

namespace dotNETOcci
{
    public class OCCI_ITEM_PROPERTY
    {
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public OCCI_VALUE value
        {
            get { return _value; }
            set { _value = value; }
        }

        private String _name;
        private OCCI_VALUE _value;

        internal void CopyTo(OCCI_ITEM_PROPERTY item_property)
        {
            item_property.name = this.name;
            // Creates the target's value object if it is missing; OCCI_VALUE.CopyTo then shares
            // the same inner value reference rather than cloning it.
            if (item_property.value == null)
                item_property.value = new OCCI_VALUE();
            this.value.CopyTo(item_property.value);
        }

        unsafe internal void set(tagOCCI_ITEM_PROPERTY* u_occi_item_property)
        {
            this.name = new String((sbyte*)(*(IntPtr*)&(u_occi_item_property->name)));
            this.value = new OCCI_VALUE();
            this.value.set(&(u_occi_item_property->value));
        }
    }
}
