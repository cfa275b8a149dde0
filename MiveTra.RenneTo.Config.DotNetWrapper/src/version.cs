/*
 * Exposes a native version as IVersion with four read-write uint parts. Every getter and setter
 * goes through X, the CfgVersion resolved from the stored pointer, so writes land on that object
 * and not on fields of this wrapper. SetVersionFromString and ToString hand the text form to X.Set
 * and X.ToString.
 */
using System;

using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class Version : IVersion, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IVersion* _versionRef;

        #endregion

        #region construction

        private Version()
        { }

        /// <summary>
        /// The parameter has the same name as the field, so the assignment below needs this. to
        /// reach the field.
        /// </summary>
        unsafe public Version(Library.IVersion* _versionRef)
        {
            this._versionRef = _versionRef;
        }

        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {

        }

        #endregion

        #region helpers

        #endregion

        private CfgVersion X
        {
            get { unsafe { return Native.Target<CfgVersion>(_versionRef); } }
        }

        public uint Major
        {
            get { return X.Major; }
            // Setters assign the value as given and apply no range checks. Any uint, including 0,
            // is accepted.
            set { X.Major = value; }
        }

        public uint Minor
        {
            get { return X.Minor; }
            set { X.Minor = value; }
        }

        public uint Build
        {
            get { return X.Build; }
            set { X.Build = value; }
        }

        public uint Patch
        {
            get { return X.Patch; }
            set { X.Patch = value; }
        }

        public void SetVersionFromString(string version)
        {
            // Parsing and the handling of malformed text are left entirely to X.Set.
            X.Set(version);
        }

        /// <summary>
        /// Major.Minor.Build.Patch, the form SetVersionFromString reads.
        /// </summary>
        public override string ToString()
        {
            return X.ToString();
        }

        #region IDispose

        /// <summary>
        /// ReallyDelete is empty, so disposing leaves the referenced version object untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources (call Dispose on member variables here)
                ReallyDelete();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
