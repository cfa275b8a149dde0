/*
 * Implements MoveNext for the wrapper enumerators over native engine lists. Each enumerator keeps
 * a uint _index and a raw _containerRef to its list. MoveNext hands both to EnumeratorStep.Next,
 * which reads the list's count afresh on every call, and Current reads the item at _index. An
 * index of uint.MaxValue means before the first item and an index equal to the count means past
 * the end, so Reset only has to store uint.MaxValue again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// Steps an enumerator index against the count of the engine list behind a collection handle.
    /// </summary>
    internal static class EnumeratorStep
    {
        /// <summary>
        /// uint.MaxValue (before the first item) wraps to 0; false once the index passes the count.
        /// Never throws.
        /// </summary>
        public static unsafe bool Next(ref uint index, void* container)
        {
            // The count is read on every step, so the bound follows the list as it is now, not as
            // it was when enumeration began.
            uint count = Native.Count(container);
            // unchecked keeps uint.MaxValue + 1 from throwing OverflowException in a checked
            // build. Trace with a count of 3: calls give 0, 1 and 2 with true, then 3 gives false
            // and the index stays 3. With a count of 0, the first call already returns false and
            // parks the index at 0.
            uint next = unchecked(index + 1);
            if (next < count)
            {
                index = next;
                return true;
            }
            // Parking the index at the count makes every further call return false as long as the
            // count stays the same.
            index = count;
            return false;
        }
    }

    partial class AppendableDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            // The unsafe block is needed because _containerRef is a pointer field, which converts
            // implicitly to the void* that Next takes.
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class BaseAttributeEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class ChildElementDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class DefaultElementDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class DefaultElementValueDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    partial class DocumentChangeEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    partial class DocumentCommentEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class DocumentDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class DocumentEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class ElementDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    partial class ElementEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class EnumTypeDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class MetaDataEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class NamedDefaultElementDescriptionEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class NlsTextErrorEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    partial class StringListEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    internal partial class ValidationInfoEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }
    }

    partial class ValidationInterfaceContainerEnumerator
    {
        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }

        public virtual IValidation Current
        {
            // Only meaningful after MoveNext has returned true; before that the index is
            // uint.MaxValue, and after the end it equals the count. An item that is not a
            // CfgValidatable reaches Wrap.Validation as null through the as cast.
            get { unsafe { return Wrap.Validation(Native.Item(_containerRef, _index) as CfgValidatable); } }
        }
    }

    internal partial class AttributeDescriptionEnumerator : IEnumerator<IAttributeDescription>
    {
        protected uint _index;
        /// <summary>
        /// A raw pointer into the native list. The garbage collector does not follow it, and the
        /// enumerator never frees it.
        /// </summary>
        protected unsafe global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle* _containerRef;
        /// <summary>
        /// The only managed reference the enumerator holds to the collection it came from; Dispose
        /// clears it.
        /// </summary>
        protected object _m_container;

        public unsafe AttributeDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle* containerRef)
        {
            this._containerRef = containerRef;
            // Starts before the first item, so the first MoveNext wraps to index 0.
            this._index = uint.MaxValue;
            this._m_container = m_container;
        }

        public virtual IAttributeDescription Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }

        public virtual void Reset()
        {
            this._index = uint.MaxValue;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
        {
            // Only drops the collection reference; the native list is left to the collection that
            // owns it.
            this._m_container = null;
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the garbage collector from finalizing an enumerator that is already disposed.
            GC.SuppressFinalize(this);
        }
    }

    internal partial class BaseElementDescriptionEnumerator : IEnumerator<IBaseElementDescription>
    {
        /// <summary>
        /// Same fields and lifecycle as AttributeDescriptionEnumerator, over BaseElementHandle
        /// pointers.
        /// </summary>
        protected uint _index;
        protected unsafe global::MiveTra.RenneTo.Config.Library.BaseElementHandle* _containerRef;
        protected object _m_container;

        public unsafe BaseElementDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.BaseElementHandle* containerRef)
        {
            this._containerRef = containerRef;
            this._index = uint.MaxValue;
            this._m_container = m_container;
        }

        public virtual IBaseElementDescription Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public virtual bool MoveNext()
        {
            unsafe
            {
                return EnumeratorStep.Next(ref _index, _containerRef);
            }
        }

        public virtual void Reset()
        {
            this._index = uint.MaxValue;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
        {
            this._m_container = null;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    partial class DerivedAppendableDescriptionEnumerator
    {
        /// <summary>
        /// Passes both arguments to the base constructor unchanged and adds no state of its own.
        /// </summary>
        public unsafe DerivedAppendableDescriptionEnumerator(object m_container, AppendableDescriptionHandle* containerRef)
            : base(m_container, containerRef)
        {
        }
    }
}
