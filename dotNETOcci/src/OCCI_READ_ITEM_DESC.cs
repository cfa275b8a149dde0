/*
 * Describes an item for reading: handle, name, maximum length, data type and element count. Unlike
 * OCCI_ITEM_DESC, datatype is kept as a raw UInt32 rather than the OCCI_DATATYPE enum, so callers
 * must cast it themselves. set reads the native struct, and CopyTo copies all five fields to
 * another instance.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_READ_ITEM_DESC
    {
        private UInt32 _item_handle;
        private String _name;
        private UInt32 _max_len;
        /// <summary>
        /// Raw type code; cast it to OCCI_DATATYPE before passing it to OCCI_VALUE.is_array_type or
        /// is_string_type.
        /// </summary>
        private UInt32 _datatype;
        private UInt32 _count_elements;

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

        public UInt32 max_len
        {
            get
            {
                return _max_len;
            }
            set
            {
                _max_len = value;
            }
        }

        public UInt32 datatype
        {
            get
            {
                return _datatype;
            }
            set
            {
                _datatype = value;
            }
        }

        public UInt32 count_elements
        {
            get
            {
                return _count_elements;
            }
            set
            {
                _count_elements = value;
            }
        }

        internal void CopyTo(OCCI_READ_ITEM_DESC read_item_desc)
        {
            read_item_desc.item_handle = this.item_handle;
            read_item_desc.name = this.name;
            read_item_desc.max_len = this.max_len;
            read_item_desc.datatype = this.datatype;
            read_item_desc.count_elements = this.count_elements;
        }

        unsafe internal void set(tagOCCI_READ_ITEM_DESC* u_occi_read_item_desc)
        {
            this.item_handle = u_occi_read_item_desc->item_handle;
            // name is read from a pointer held in the native field, then copied up to its zero
            // terminator into a managed string.
            this.name = new String((sbyte*)(*(IntPtr*)&(u_occi_read_item_desc->name)));
            // The numeric fields are assigned with no cast, so the native fields must convert
            // implicitly to UInt32.
            this.count_elements = u_occi_read_item_desc->count_elements;
            this.datatype = u_occi_read_item_desc->datatype;
            this.max_len = u_occi_read_item_desc->max_len;
        }
    }
}
