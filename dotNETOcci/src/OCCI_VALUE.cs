/*
 * Tagged value: a data type code plus an object holding the data. The mask fields let
 * is_array_type and is_string_type test type bits. Clone copies the held object and the cloneable
 * elements of an array, while CopyTo shares the held object.
 */
using System;
using System.Runtime.InteropServices;

namespace dotNETOcci
{
    public partial class OCCI_VALUE : ICloneable
    {
        private OCCI_DATATYPE _datatype;
        private object _value;

        public static UInt32 OCCI_DT_MASK_STRING = 0x00000100;
        public static UInt32 OCCI_DT_MASK_ARRAY = 0x00001000;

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

        public object value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public virtual object Clone()
        {
            OCCI_VALUE copy = null;
            ICloneable clone_by_value = null;
            ICloneable clone_by_elem = null;
            object elem = null;

            Array _array = null;
            
            // MemberwiseClone shares value, so a cloneable value is replaced by its clone. For an
            // array this gives a new array whose elements are still shared, so the loop below
            // clones each cloneable element in place. Strings return themselves from Clone and
            // boxed numbers are not cloneable, so both stay shared.
            copy = (OCCI_VALUE)this.MemberwiseClone();

            clone_by_value = copy.value as ICloneable;
            if (clone_by_value != null)
            {
                elem = clone_by_value.Clone();
                copy.value = elem;
            }

            _array = copy.value as Array;
            if (_array != null)
            {
                for (int i = 0; i < _array.Length; i++)
                {
                    clone_by_elem = _array.GetValue(i) as ICloneable;
                    if (clone_by_elem != null)
                    {
                        elem = clone_by_elem.Clone();
                        _array.SetValue(elem, i);
                    }
                }
            }

            return copy;
        }

        /// <summary>
        /// U1 makes the bool return marshal as a single byte when these methods are called through
        /// interop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool is_array_type(OCCI_DATATYPE dt)
        {
            // Tests a single bit: a type code with bit 0x1000 set, such as 0x1100, counts as an
            // array; 0x1100 also has bit 0x100 set, so is_string_type is true for it as well.
            return (((uint)dt & OCCI_DT_MASK_ARRAY) == OCCI_DT_MASK_ARRAY);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool is_string_type(OCCI_DATATYPE dt)
        {
            return (((uint)dt & OCCI_DT_MASK_STRING) == OCCI_DT_MASK_STRING);
        }

        internal void CopyTo(OCCI_VALUE occi_value)
        {
            occi_value.datatype = this.datatype;
            // value is assigned by reference, so both OCCI_VALUE objects point at the same data;
            // use Clone for an independent copy.
            occi_value.value = this.value;
        }
    }

}
