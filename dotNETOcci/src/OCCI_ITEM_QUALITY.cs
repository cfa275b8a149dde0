/*
 * Quality of an item value: a major quality level, a minor code and a UTC timestamp. The static
 * fields give numeric quality codes. set reads all three parts from the native quality struct,
 * converting the native time through OCCI_VALUE.occi_utc_to_dto, and CopyTo copies them into
 * another instance.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_ITEM_QUALITY
    {
        public static UInt32 OCCI_QUALITY_ITEM_NOT_EXIST     = 1;
        public static UInt32 OCCI_QUALITY_TOO_MUCH_ELEMENTS  = 2;
        public static UInt32 OCCI_QUALITY_INVALID_RW_FLAG    = 3;
        public static UInt32 OCCI_QUALITY_NOT_CONNECTED      = 4;
        public static UInt32 OCCI_QUALITY_FORCED             = 5;
        public static UInt32 OCCI_QUALITY_UPDATING_ITEMS     = 6;
        public static UInt32 OCCI_QUALITY_USER               = 0x07000000;

        private OCCI_MAJOR_QUALITY _major_quality;
        private UInt32 _minor_quality;
        private DateTimeOffset _utc;

        public OCCI_MAJOR_QUALITY major_quality
        {
            get
            {
                return _major_quality;
            }
            set
            {
                _major_quality = value;
            }
        }

        public UInt32 minor_quality
        {
            get
            {
                return _minor_quality;
            }
            set
            {
                _minor_quality = value;
            }
        }

        public DateTimeOffset utc
        {
            get
            {
                return _utc;
            }
            set
            {
                _utc = value;
            }
        }

        internal void CopyTo(OCCI_ITEM_QUALITY item_quality)
        {
            item_quality.major_quality = this.major_quality;
            item_quality.minor_quality = this.minor_quality;
            // DateTimeOffset is a struct, so this assignment copies the timestamp; the two objects
            // never share it.
            DateTimeOffset dto = this.utc;
            item_quality.utc = dto;
        }

        unsafe internal void set(tagOCCI_ITEM_QUALITY* u_occi_item_quality)
        {
            DateTimeOffset? dto = null;
            Int32 i = 0;
            // major_quality goes through Int32 before the enum cast, so unnamed codes are kept as
            // numbers.
            i = (Int32)u_occi_item_quality->major_quality;
            this.major_quality = (OCCI_MAJOR_QUALITY)i;
            this.minor_quality = (UInt32) u_occi_item_quality->minor_quality;
            dto = OCCI_VALUE.occi_utc_to_dto(&(u_occi_item_quality->utc));
            // occi_utc_to_dto returns a nullable value; if it returns null, this cast throws
            // InvalidOperationException after major and minor quality have already been set.
            this.utc = (DateTimeOffset) dto;
        }
   }
}
