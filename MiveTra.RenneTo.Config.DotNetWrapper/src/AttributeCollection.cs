/*
 * Wraps a native interface handle as a disposable, enumerable set of IAttribute objects. The
 * constructor copies the caller's handle into a new 4-byte native slot and raises the second
 * 32-bit word of the block that handle points to. GetEnumerator hands that slot and the collection
 * itself to a BaseAttributeEnumerator. Dispose and the finalizer both go through Dispose(bool) to
 * clearContainer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region implementations
    internal partial class AttributeCollection :System.Collections.Generic.IEnumerable<IAttribute>, System.IDisposable
    {
        /// <summary>
        /// Slot allocated in the constructor and held by this object; null when the native
        /// allocation returned null.
        /// </summary>
        unsafe protected Library.NativeInterfaceClass* _container;
        protected AttributeCollection(AttributeCollection other)
        {
        }

        unsafe public AttributeCollection(Library.NativeInterfaceClass* u_interfaceClass)
        {
            // Stays true until the slot is stored, so the finally block frees nc if anything
            // throws in between.
            bool first = true; // fuer exception safeness
            Library.NativeInterfaceClass* nc = (Library.NativeInterfaceClass*)NativeGlobals.New(4u);
            try
            {
                if (nc != (Library.NativeInterfaceClass*)0)
                {
                    // u_interfaceClass must be non-null, because its first 32-bit word, the block
                    // address, is read without a check.
                    int blockAddress = *(int*)u_interfaceClass;
                    *(int*)nc = blockAddress;
                    // A zero address is copied as is and nothing is counted; otherwise the second
                    // 32-bit word of the block goes up by one, e.g. 2 becomes 3 for this new
                    // wrapper.
                    if (blockAddress != 0)
                    {
                        Library.NativeRefCountedBlock* block = (Library.NativeRefCountedBlock*)blockAddress;
                        *((int*)block + 1) = *((int*)block + 1) + 1;
                    }
                    _container = nc;
                    first = false;
                    return;
                }
                else
                {
                    // When allocation fails, the caller's handle is never read and no count
                    // changes.
                    _container = (Library.NativeInterfaceClass*)0;
                    first = false;
                    return;
                }
            }
            finally
            {
                if (first)
                {
                    NativeGlobals.Delete((void*)nc);
                }
            }
        }

        #region Dispose - garbage collection
        ~AttributeCollection()
        {
            Dispose(false);
        }

        private void clear()
        {
            clearContainer();
        }

        #endregion

        public virtual uint Count
        { 
            get;
        }

        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe System.Collections.Generic.IEnumerator<IAttribute> GetEnumerator()
        {
            // Passing this keeps the collection reachable, so its finalizer cannot run while the
            // enumerator is still in use.
            return new BaseAttributeEnumerator(this, _container);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                clearContainer();
            }
            else
            {
                clearContainer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from calling Dispose(false) again after the explicit clean-up.
            GC.SuppressFinalize(this);
        }
    }
    #endregion
}
