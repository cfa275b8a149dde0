/*
 * Exposes one value of an enumeration type from the native configuration library as a managed
 * IEnumTypeValueDescription, holding only the native pointer it was constructed with. Each
 * property read goes through X, which resolves that pointer to a CfgEnumTypeValueDescription again
 * on every access, so the wrapper keeps no copy of the values and always reflects what the pointer
 * currently refers to.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{   
    internal class EnumTypeValueDescription: IEnumTypeValueDescription, IDisposable
    {
        private unsafe Library.IEnumTypeValueDescription* _enumTypeValueDescriptionRef;

		private EnumTypeValueDescription()
        {
        }

        /// <summary>
        /// The pointer is stored exactly as given; no null check is made here.
        /// </summary>
        public unsafe EnumTypeValueDescription(Library.IEnumTypeValueDescription* enumTypeValueDescriptionRef) 
        {
            _enumTypeValueDescriptionRef = enumTypeValueDescriptionRef;
        }

        private void
		ReleaseManagedResources()
        {
        }

        public unsafe Library.IEnumTypeValueDescription* GetEnumTypeValueDescriptionRef() { return _enumTypeValueDescriptionRef; }

        private CfgEnumTypeValueDescription X
        {
            get { unsafe { return Native.Target<CfgEnumTypeValueDescription>(_enumTypeValueDescriptionRef); } }
        }

        public string Value
        {
            get { return X.Value; }
        }

        public string NlsValue
        {
            get { return X.NlsValue; }
        }

        public INlsText ResolvedNlsValue
        {
            // Unlike the plain string properties, the resolved NLS value is passed through
            // Wrap.NlsText on each read instead of being returned as the library type.
            get { return Wrap.NlsText(X.ResolvedNlsValue); }
        }

        public string ResolvedNlsValueAsString
        {
            get { return X.ResolvedNlsValueAsString; }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
		/// Dispose the Object, make sure it is destructed
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
            GC.SuppressFinalize(this);
		}
    }
}
