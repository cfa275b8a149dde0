/*
 * Wraps a native validation-info handle as a disposable, enumerable set of IValidationInfo
 * objects. The constructor allocates a 4-byte native slot, copies the caller's block address into
 * it and raises the second 32-bit word of that block. GetEnumerator passes the collection and the
 * slot to a ValidationInfoEnumerator. Dispose and the finalizer both go through Dispose(bool) to
 * clearContainer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region Implementations

    internal partial class ValidationInfoCollection : System.Collections.Generic.IEnumerable<IValidationInfo>, System.IDisposable
    {
        /// <summary>
        /// Slot allocated by the constructor and held by this object; null if the native allocation
        /// failed.
        /// </summary>
        unsafe protected Library.NativeValidationInfoClass* _container;

        unsafe public ValidationInfoCollection(Library.NativeValidationInfoClass* u_interfaceClass)
        {
            // Cleared just before each return, so the finally block deletes nc only when an
            // exception escapes first.
            bool first = true; // fuer exception safeness
            Library.NativeValidationInfoClass* nc = (Library.NativeValidationInfoClass*)NativeGlobals.New(4u);
            try
            {
                if (nc != (Library.NativeValidationInfoClass*)0)
                {
                    // u_interfaceClass is read without a null check, so callers must pass a valid
                    // pointer.
                    int blockAddress = *(int*)u_interfaceClass;
                    *(int*)nc = blockAddress;
                    // For a non-zero block address, the second 32-bit word of the block goes up by
                    // one, e.g. 1 becomes 2, once per wrapper created. A zero address is copied as
                    // is.
                    if (blockAddress != 0)
                    {
                        Library.NativeValidationBlock* block = (Library.NativeValidationBlock*)blockAddress;
                        *((int*)block + 1) = *((int*)block + 1) + 1;
                    }
                    _container = nc;
                    first = false;
                    return;
                }
                else
                {
                    _container = (Library.NativeValidationInfoClass*)0;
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
        ~ValidationInfoCollection()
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

        public virtual unsafe System.Collections.Generic.IEnumerator<IValidationInfo> GetEnumerator()
        {
            // The enumerator keeps this collection reachable, so the collection's finalizer waits
            // until the enumerator is unreachable too.
            return new ValidationInfoEnumerator(this, _container);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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
            // Prevents a second clearContainer call from the finalizer.
            GC.SuppressFinalize(this);
        }
    }


    #endregion
}
