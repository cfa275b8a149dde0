/*
 * Named variable with a numeric id; set reads the id and the pointed-to name string from the
 * native struct, and CopyTo copies both into another instance.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_VARIABLE
    {
        private UInt32 _id;
        private String _name;

        public UInt32 id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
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

        internal void CopyTo(OCCI_VARIABLE variable)
        {
            variable.name = this.name;
            variable.id = this.id;
        }

        unsafe internal void set(tagOCCI_VARIABLE* u_occi_variable)
        {
            this.id = (UInt32)u_occi_variable->id;
            // The name field holds a pointer, which is read and then copied up to its zero byte
            // into a managed string.
            this.name = new String((sbyte*)(*(IntPtr*)&(u_occi_variable->name)));
        }
    }
}
