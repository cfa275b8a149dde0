/*
 * Managed form of an item description: handle, name, description, read/write flag, data type,
 * element count and maximum length. set converts a native description into this object, turning
 * native string pointers into managed strings and integer codes into enums. CopyTo copies every
 * field into another instance; strings are immutable, so the two objects can then be changed
 * independently.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_ITEM_DESC
    {
        private UInt32 _item_handle;
        private String _name;
        private String _desc;
        private OCCI_ITEM_RWFLAG _rwflag;
        private OCCI_DATATYPE _datatype;
        private UInt32 _count_elements;
        private UInt32 _max_len;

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

        public String desc
        {
            get 
            { 
                return _desc; 
            }
            set 
            {
                _desc = value; 
            }
        }

        public OCCI_ITEM_RWFLAG rwflag
        {
            get 
            { 
                return _rwflag; 
            }
            set 
            {
                _rwflag = value; 
            }
        }

        public OCCI_DATATYPE datatype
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

        internal void CopyTo(OCCI_ITEM_DESC item_desc)
        {
            item_desc.item_handle = this.item_handle;
            item_desc.name = this.name;
            item_desc.desc = this.desc;
            item_desc.rwflag = this.rwflag;
            item_desc.datatype = this.datatype;
            item_desc.count_elements = this.count_elements;
            item_desc.max_len = this.max_len;
        }

        unsafe internal void set(tagOCCI_ITEM_DESC* u_occi_item_desc)
        {
            item_handle = (UInt32) u_occi_item_desc->item_handle;
            // name and desc hold pointers to zero-terminated byte strings in native memory; the
            // text is copied at this point, so later changes to that memory do not affect this
            // object.
            name = new String((sbyte*)(*(IntPtr*)&(u_occi_item_desc->name)));
            desc = new String((sbyte*)(*(IntPtr*)&(u_occi_item_desc->desc)));
            
            // rwflag is widened to Int32 before the enum cast, so any integer the native side
            // sends becomes an enum value even if no named member matches it.
            Int32 i = 0;
            i = u_occi_item_desc->rwflag;
            rwflag = (OCCI_ITEM_RWFLAG) i;

            // Like rwflag, datatype is cast without validation; OCCI_VALUE.is_array_type and
            // is_string_type can then test its mask bits.
            datatype = (OCCI_DATATYPE) u_occi_item_desc->datatype;
            count_elements = (UInt32) u_occi_item_desc->count_elements;
            max_len = (UInt32) u_occi_item_desc->max_len;
        }
    }
}
