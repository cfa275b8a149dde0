/*
 * Error reported for one item: a code and a readable reason. set reads both from the native
 * struct, and CopyTo copies them into another instance.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_ITEM_ERROR
    {
        private OCCI_ITEM_ERRORCODE _error_code;
        private String _reason;
        
        public OCCI_ITEM_ERRORCODE error_code
        {
            get
            {
                return _error_code;
            }

            set
            {
                _error_code = value;
            }
        }

        public String reason
        {
            get
            {
                return _reason;
            }

            set
            {
                _reason = value;
            }
        }

        internal void CopyTo(OCCI_ITEM_ERROR item_error)
        {
            item_error.error_code = this.error_code;
            item_error.reason = this.reason;
        }

        unsafe internal void set(tagOCCI_ITEM_ERROR* u_occi_item_error)
        {
            Int32 i = 0;
            i = u_occi_item_error->item_error;
            this.error_code = (OCCI_ITEM_ERRORCODE) i;
            // Unlike the name fields elsewhere, reason is a character buffer inside the struct, so
            // its own address is passed rather than a pointer read from it; the text ends at the
            // first zero byte.
            this.reason = new String((sbyte*) &(u_occi_item_error->reason));
        }
    }
}
