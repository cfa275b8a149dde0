/*
 * Version number in four 16-bit parts plus a release date. set fills the parts from the native
 * struct and reuses or creates the date object, while CopyTo copies the parts and passes on the
 * same date object.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_VERSION
    {
        private UInt16 _major;
        private UInt16 _minor;
        private UInt16 _build;
        private UInt16 _patch;
        private OCCI_DATE _version_date;

        public UInt16 major
        {
            get
            {
                return _major;
            }
            set
            {
                _major = value;
            }
        }

        public UInt16 minor
        {
            get
            {
                return _minor;
            }
            set
            {
                _minor = value;
            }
        }

        public UInt16 build
        {
            get
            {
                return _build;
            }
            set
            {
                _build = value;
            }
        }

        public UInt16 patch
        {
            get
            {
                return _patch;
            }
            set
            {
                _patch = value;
            }
        }

        public OCCI_DATE version_date
        {
            get
            {
                return _version_date;
            }
            set
            {
                _version_date = value;
            }
        }

        internal void CopyTo(OCCI_VERSION version)
        {
            version.major = this.major;
            version.minor = this.minor;
            version.build = this.build;
            version.patch = this.patch;
            // Assigns the date reference, so both versions share one OCCI_DATE; a later set on
            // either one writes through to the other.
            version.version_date = this.version_date;
        }

        unsafe internal void set(tagOCCI_VERSION* u_occi_version)
        {
            this.major = u_occi_version->major;
            this.minor = u_occi_version->minor;
            this.build = u_occi_version->build;
            this.patch = u_occi_version->patch;
            
            // The date object is created only when missing, so an existing one is overwritten in
            // place, which also changes any version that shares it through CopyTo.
            if (this.version_date == null)
                this.version_date = new OCCI_DATE();

            this.version_date.set(&(u_occi_version->version_date));
        }
    }
}
