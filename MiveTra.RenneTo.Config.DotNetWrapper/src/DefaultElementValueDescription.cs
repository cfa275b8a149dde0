using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class DefaultElementValueDescription

    /// <summary>
    /// Wraps one native default value description; being internal, only this assembly can create
    /// it.
    /// </summary>
    internal class DefaultElementValueDescription : IDefaultElementValueDescription, IDisposable
    {
        /// <summary>
        /// Stored as given, without a null check; the native object must outlive this wrapper.
        /// </summary>
        private unsafe Library.IDefaultElementValueDescription* _defaultElementValueDescriptionRef;


        #region construction / destruction

        // default construction (access denied)
        private DefaultElementValueDescription() { }

        // constructor for a wrapper instance (only instantiable in assembly CConfig::DotNetWrapper)
        public unsafe DefaultElementValueDescription(Library.IDefaultElementValueDescription* defaultElementValueDescriptionRef)
        {
            _defaultElementValueDescriptionRef = defaultElementValueDescriptionRef;
        } // constructor

        #endregion


        #region implementation of IDefaultElementValueDescription

        private CfgDefaultElementValueDescription X
        {
            get { unsafe { return Native.Target<CfgDefaultElementValueDescription>(_defaultElementValueDescriptionRef); } }
        }

        public string Name
        {
            get { return X.Name; }
        }

        public string Value
        {
            get { return X.Value; }
        }

        #endregion


        #region implementation of IDisposable

        // different access to finalization disposal
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        } // Dispose


        public void Dispose()
        {
            // Disposal runs first, so if it throws, finalization is not yet suppressed.
            Dispose(true);
            GC.SuppressFinalize(this); // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

        #endregion


    } // class DefaultElementValueDescription

    #endregion


} // namespace MiveTra.RenneTo.Config.DotNetWrapper
