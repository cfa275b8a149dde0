/*
 * Exposes a native header through the IHeader interface, keeping only the pointer it was built
 * with. Every property resolves that pointer to a CfgHeader through X on each access. Each string
 * property reads and writes one named field with Get and Set, using its own name as the key.
 * ModelVersion and Version are read-only and come back wrapped by Wrap.Version.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// Holds the native header pointer exactly as given; Dispose(bool) is empty, so disposing
    /// releases nothing native.
    /// </summary>
    internal class Header : IHeader, IDisposable
    {
        /// <summary>
        /// The only state in the class, assigned once by the public constructor and never changed
        /// afterwards.
        /// </summary>
        unsafe MiveTra.RenneTo.Config.Library.IHeader* _headerRef;
        /// <summary>
        /// Being private, this constructor forces callers to supply a native pointer.
        /// </summary>
        Header() { }

        public unsafe Header(MiveTra.RenneTo.Config.Library.IHeader* attributeRef)
        {
            _headerRef = attributeRef;
        }

        /// <summary>
        /// Nothing is cached, so every property call resolves the pointer again through
        /// Native.Target.
        /// </summary>
        private CfgHeader X
        {
            get { unsafe { return Native.Target<CfgHeader>(_headerRef); } }
        }

        /// <summary>
        /// The key string always equals the property name, so reading CompanyId calls
        /// X.Get("CompanyId") and assigning it calls X.Set("CompanyId", value).
        /// </summary>
        public string CompanyId
        {
            get { return X.Get("CompanyId"); }
            set { X.Set("CompanyId", value); }
        }

        public string Name
        {
            get { return X.Get("Name"); }
            set { X.Set("Name", value); }
        }

        public string Creator
        {
            get { return X.Get("Creator"); }
            set { X.Set("Creator", value); }
        }

        public string Created
        {
            get { return X.Get("Created"); }
            set { X.Set("Created", value); }
        }

        public string Modifier
        {
            get { return X.Get("Modifier"); }
            set { X.Set("Modifier", value); }
        }

        public string Modified
        {
            get { return X.Get("Modified"); }
            set { X.Set("Modified", value); }
        }

        public string Info1
        {
            get { return X.Get("Info1"); }
            set { X.Set("Info1", value); }
        }

        public string Info2
        {
            get { return X.Get("Info2"); }
            set { X.Set("Info2", value); }
        }

        public string Info3
        {
            get { return X.Get("Info3"); }
            set { X.Set("Info3", value); }
        }

        public string Info4
        {
            get { return X.Get("Info4"); }
            set { X.Set("Info4", value); }
        }

        public string Info5
        {
            get { return X.Get("Info5"); }
            set { X.Set("Info5", value); }
        }

        public string Type
        {
            get { return X.Get("Type"); }
            set { X.Set("Type", value); }
        }

        /// <summary>
        /// There is no setter, and each read builds a fresh wrapper from the current
        /// X.ModelVersion.
        /// </summary>
        public IVersion ModelVersion
        {
            get { return Wrap.Version(X.ModelVersion); }
        }

        public IVersion Version
        {
            get { return Wrap.Version(X.Version); }
        }

        #region dispose
        /// <summary>
        /// Empty and not called anywhere in this class.
        /// </summary>
        void getEnabled()
        {
        }

        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared here, so this only matters for derived types that add one.
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
