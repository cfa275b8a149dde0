/*
 * Exposes a native enum type description as IEnumTypeDescription. The stored pointer is resolved
 * through X into a CfgEnumTypeDescription. Name is passed through as is. Type is converted from
 * the library's enum to the managed EnumType by a private mapping, and the value descriptions are
 * wrapped item by item through Wrap.List.
 */
using System;

using MiveTra.RenneTo.Config.Library;



namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class EnumTypeDescription : IEnumTypeDescription, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IEnumTypeDescription* _enumTypeDescriptionRef;

        #endregion

        #region construction

        private EnumTypeDescription()
        { }

        unsafe public EnumTypeDescription(Library.IEnumTypeDescription* enumTypeDescriptionRef)
        {
            _enumTypeDescriptionRef = enumTypeDescriptionRef;
        }

        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {

        }

        #endregion

        #region helpers

        /// <summary>
        /// Maps by member rather than by number, so the two enums need not share numeric values.
        /// </summary>
        private EnumType unmanagedEnumTypeToManagedEnumType(Library.IEnumTypeDescription.EnumType enumType)
        {
            switch (enumType)
            {
                case Library.IEnumTypeDescription.EnumType.NameType:
                    return EnumType.NameType;
                case Library.IEnumTypeDescription.EnumType.IndexType:
                    return EnumType.IndexType;
                default:
                    // Any native value other than NameType or IndexType becomes the managed enum's
                    // zero value, for example a third library member. Callers cannot tell that
                    // result from whichever managed member is 0.
                    return 0;
            }
        }

        #endregion

        private CfgEnumTypeDescription X
        {
            get { unsafe { return Native.Target<CfgEnumTypeDescription>(_enumTypeDescriptionRef); } }
        }

        public string Name
        {
            get { return X.Name; }
        }

        public EnumType Type
        {
            // The mapping is applied on every read, and no converted value is stored.
            get { return unmanagedEnumTypeToManagedEnumType(X.Type); }
        }

        public System.Collections.Generic.IEnumerable<IEnumTypeValueDescription> EnumTypeValueDescriptions
        {
            // Each item of X.Values is wrapped with Wrap.EnumTypeValueDescription.
            get { return Wrap.List(X.Values, Wrap.EnumTypeValueDescription); }
        }

        #region IDispose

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
