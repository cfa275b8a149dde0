/*
 * Calendar date held as three unsigned 16-bit fields, filled one by one from the native date
 * struct by set. No range check is made, so whatever the native struct holds, such as a month of
 * 0, is kept as it is.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_DATE
    {
        private UInt16 _year;
        private UInt16 _month;
        private UInt16 _day;

        public UInt16 year
        {
            get
            {
                return _year;
            }
            set
            {
                _year = value;
            }
        }

        public UInt16 month
        {
            get
            {
                return _month;
            }
            set
            {
                _month = value;
            }
        }

        public UInt16 day
        {
            get
            {
                return _day;
            }
            set
            {
                _day = value;
            }
        }

        unsafe internal void set(tagOCCI_DATE* u_occi_date)
        {
            this.year = u_occi_date->year;
            this.month = u_occi_date->month;
            this.day = u_occi_date->day;
        }
    }
}
