/*
 * One entry of a data trace notification: the item's index, its quality and its value. set fills
 * the entry from the matching native struct, reading the index directly and handing the quality
 * and value substructures to their own set methods.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_DATA_TRACE_VALUE
    {
        private UInt32 _index;
        private OCCI_ITEM_QUALITY _item_quality;
        private OCCI_VALUE _item_value;

        public UInt32 index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public OCCI_ITEM_QUALITY item_quality
        {
            get
            {
                return _item_quality;
            }
            set
            {
                _item_quality = value;
            }
        }

        public OCCI_VALUE item_value
        {
            get
            {
                return _item_value;
            }
            set
            {
                _item_value = value;
            }
        }

        unsafe internal void set(tagOCCI_DATA_TRACE_VALUE* u_occi_data_trace_value)
        {
            this.index = (UInt32)u_occi_data_trace_value->index;
            // Writes into the existing quality and value objects rather than creating them, so
            // both must be assigned before set is called.
            this.item_quality.set(&(u_occi_data_trace_value->item_quality));
            this.item_value.set(&(u_occi_data_trace_value->item_value));
        }
    }
}
