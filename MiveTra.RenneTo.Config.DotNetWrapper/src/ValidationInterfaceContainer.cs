/*
 * Presents a native validation container as an IEnumerable<IValidation>. The container copies the
 * caller's handle into its own heap cell and raises the target's reference count, then releases it
 * through FreeContainer from either Dispose or OnFinalize. Each GetEnumerator call hands that same
 * pointer to a new ValidationInterfaceContainerEnumerator, which starts at a fixed index and
 * returns to it on Reset.
 */
using MiveTra.RenneTo.Config.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    partial class ValidationInterfaceContainerEnumerator : IEnumerator<IValidation>
    {
        uint _index;
        unsafe MiveTra.RenneTo.Config.Library.ValidationContainerPtr* _containerRef;

        public unsafe ValidationInterfaceContainerEnumerator(MiveTra.RenneTo.Config.Library.ValidationContainerPtr* containerRef)
        {
            _containerRef = containerRef;
            // Starts at uint.MaxValue, the same value Reset writes back, so a fresh and a reset
            // enumerator begin in the same state.
            _index = uint.MaxValue;
        }

        void getEnabled()
        {
        }

        #region IEnumerator<IValidation> Members
        object IEnumerator.Current
        {
            get { return Current; }
        }

        public virtual void Reset()
        {
            _index = uint.MaxValue;
        }
        #endregion

        #region dispose
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
        }
       
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }

    partial class ValidationInterfaceContainer : IEnumerable<IValidation>, IDisposable
    {
        unsafe MiveTra.RenneTo.Config.Library.ValidationContainerPtr* _container;

        public unsafe ValidationInterfaceContainer(MiveTra.RenneTo.Config.Library.ValidationContainerPtr* u_interfaceClass)
        {
            // Allocates a 4-byte cell that receives a copy of the int the source pointer points
            // to, so this wrapper holds its own handle rather than the caller's.
            MiveTra.RenneTo.Config.Library.ValidationContainerPtr* copy = (MiveTra.RenneTo.Config.Library.ValidationContainerPtr*)NativeHeap.@new(4u);
            bool completed = false;
            try
            {
                if (copy != null)
                {
                    // A zero target is an empty handle and is copied as is; only a non-zero target
                    // has its count, the int four bytes past it, incremented, so the copy shares
                    // ownership.
                    int target = *(int*)u_interfaceClass;
                    *(int*)copy = target;
                    if (target != 0)
                    {
                        int* refCount = (int*)((byte*)target + 4);
                        *refCount = *refCount + 1;
                    }
                }
                completed = true;
            }
            finally
            {
                // If copying throws, the new cell is freed before the exception leaves the
                // constructor; a null allocation skips the copy and leaves _container null.
                if (!completed)
                {
                    NativeHeap.delete(copy);
                }
            }
            _container = copy;
        }

        void OnFinalize()
        {
            FreeContainer();
        }

        #region IEnumerable<IValidation> Members
        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();  
        }
       
        public virtual unsafe System.Collections.Generic.IEnumerator<IValidation> GetEnumerator()
        {
            // The enumerator gets the container's own pointer, not a copy, so the container must
            // not be freed while an enumeration is in use.
            return new ValidationInterfaceContainerEnumerator(_container);
        }
        #endregion

        #region dispose
        [HandleProcessCorruptedStateExceptionsAttribute]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
            FreeContainer();
        }
       
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
