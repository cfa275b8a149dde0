/*
 * Describes an item for writing by handle and name; set reads both from the native struct, and
 * CopyTo copies them to another instance.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_WRITE_ITEM_DESC
    {
        private UInt32 _item_handle;
        private String _name;

        public UInt32 item_handle
        {
            get
            {
                return _item_handle;
            }
            set
            {
                _item_handle = value;
            }
        }

        public String name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        internal void CopyTo(OCCI_WRITE_ITEM_DESC write_item_desc)
        {
            write_item_desc.item_handle = this.item_handle;
            write_item_desc.name = this.name;
        }

        unsafe internal void set(tagOCCI_WRITE_ITEM_DESC* u_occi_write_item_desc)
        {
            this.item_handle = u_occi_write_item_desc->item_handle;
            // name holds a pointer to a zero-terminated string in native memory; the text is
            // copied here into a managed string.
            this.name = new String((sbyte*)(*(IntPtr*)&(u_occi_write_item_desc->name)));
        }
    }
}
