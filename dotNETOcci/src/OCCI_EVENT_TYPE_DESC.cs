/*
 * Describes an event type by name, description and numeric id. set reads it from a native struct,
 * and CopyTo copies the three fields into another instance, which shares the same immutable
 * strings.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_EVENT_TYPE_DESC
    {
        private String _name;
        private String _desc;
        private UInt32 _event_type_id;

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

        public UInt32 event_type_id
        {
            get
            {
                return _event_type_id;
            }
            set
            {
                _event_type_id = value;
            }
        }

        internal void CopyTo(OCCI_EVENT_TYPE_DESC event_type_desc)
        {
            event_type_desc.name = this.name;
            event_type_desc.desc = this.desc;
            event_type_desc.event_type_id = this.event_type_id;
        }

        unsafe internal void set(tagOCCI_EVENT_TYPE_DESC* occi_event_type_desc)
        {
            // The name field holds a pointer to a zero-terminated byte string; the field's address
            // is reinterpreted as an IntPtr to read that pointer, and the bytes up to the
            // terminator are copied into a managed string.
            name = new String((sbyte*)(*(IntPtr*)&(occi_event_type_desc->name)));
            desc = new String((sbyte*)(*(IntPtr*)&(occi_event_type_desc->desc)));
            event_type_id = (UInt32)occi_event_type_desc->event_type_id;
        }
    }
}
