/*
 * Enumerator over the IValidationInfo items of a native validation-info container. It keeps the
 * collection object alive through a field and borrows the collection's native slot without owning
 * it. Its position starts at UInt32.MaxValue and returns there on Reset. Disposal, explicit or by
 * the finalizer, only drops the collection reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region Implementations
    internal partial class ValidationInfoEnumerator : System.Collections.Generic.IEnumerator<IValidationInfo>
    {
        protected uint _index;

        /// <summary>
        /// Borrowed from ValidationInfoCollection; this class never deletes it.
        /// </summary>
        unsafe protected Library.NativeValidationInfoClass* _containerRef;

        unsafe public ValidationInfoEnumerator(object m_container, Library.NativeValidationInfoClass* containerRef)
        {
            _containerRef = containerRef;
            _index = UInt32.MaxValue;
            _m_container = m_container;
        }

        #region Dispose - garbage collection
        ~ValidationInfoEnumerator()
        {
            Dispose(false);
        }

        #region Member

        protected object _m_container;

        private void clear()
        {
            _m_container = null;
        }
        #endregion

        public virtual IValidationInfo Current
        {
            get { return null; }
        }
        /// <summary>
        /// The non-generic Current defers to the virtual typed one, so overriding that one covers
        /// both.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public virtual void Reset()
        {
            _index = UInt32.MaxValue;
        }

        private void clearContainer()
        {
            _m_container = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches only release the managed reference; the native slot stays with the
            // collection.
            if (disposing)
            {
                _m_container = null;
            }
            else
            {
                _m_container = null;
            }
        }

        #endregion

        #region IEnumerator Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion
}
