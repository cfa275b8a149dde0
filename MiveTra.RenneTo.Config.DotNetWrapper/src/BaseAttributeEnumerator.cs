/*
 * Base enumerator over the IAttribute items of a native container. It holds the container object
 * so the container stays reachable, a borrowed native handle, and an index that starts at
 * UInt32.MaxValue and returns there on Reset. Dispose and the finalizer only drop the container
 * reference, and the native handle is never freed here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region Implementations

    internal partial class BaseAttributeEnumerator : System.Collections.Generic.IEnumerator<IAttribute>
    {
        /// <summary>
        /// The constructor and Reset both set this to UInt32.MaxValue, the position before any
        /// item.
        /// </summary>
        protected uint _index;

        unsafe protected Library.NativeInterfaceClass* _containerRef;

        unsafe public BaseAttributeEnumerator(object m_container, Library.NativeInterfaceClass* containerRef)
        {
            _containerRef = containerRef;
            _index = UInt32.MaxValue;
            _m_container = m_container;
        }

        #region Dispose - garbage collection
        ~BaseAttributeEnumerator()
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

        public virtual IAttribute Current
        {
            get { return null; }
        }
        /// <summary>
        /// Forwards to the virtual typed Current, so one override serves both interfaces.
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
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Nulling the reference lets the container be collected; nothing native is released.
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
