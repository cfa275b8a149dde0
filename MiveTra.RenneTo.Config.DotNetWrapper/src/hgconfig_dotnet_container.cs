/*
 * Exposes native, reference-counted lists as .NET enumerable collections, each paired with an
 * enumerator class. Each collection constructor allocates its own unmanaged handle slot, copies
 * the shared native pointer from the caller's handle into it, and increments the count stored in
 * the shared object. GetEnumerator passes the collection object and the same handle pointer to a
 * new enumerator, which starts before the first element. Dispose on a collection routes to
 * ReleaseContainer; Dispose on an enumerator only drops its reference to the collection object.
 * The two Derived classes override enumerator creation and Current, and forward disposal to their
 * bases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /* container interface */
    partial class ElementCollection : IEnumerable<IElement>, IDisposable
    {
        /// <summary>
        /// Gives the collection its own handle to the caller's native object instead of reusing the
        /// caller's handle memory, so the caller may release its handle independently.
        /// </summary>
        public unsafe ElementCollection(ElementHandle* u_interfaceClass)
        {
            // Sized for exactly one ElementHandle; if this call throws, nothing has been allocated
            // yet and no cleanup is needed.
            ElementHandle* handle = (ElementHandle*)Marshal.AllocHGlobal(sizeof(ElementHandle));
            try
            {
                // share the native object and count the new reference
                ElementRefCounted* shared = *(ElementRefCounted**)u_interfaceClass;
                *(ElementRefCounted**)handle = shared;
                // The int at byte offset 4 of the shared object is treated as its reference count:
                // a count of 1 becomes 2, one for the caller's handle and one for this copy. A
                // null shared pointer is stored as is and no count is changed.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            // Assigned only after the copy succeeds, so _container never points at a freed block.
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        /// <summary>
        /// Calls the virtual generic GetEnumerator, so a subclass override also controls what the
        /// non-generic path returns.
        /// </summary>
        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<IElement> GetEnumerator()
        {
            // The enumerator receives this collection's handle pointer, not a copy, and no
            // reference count is added here.
            return new ElementEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Runs the same release whether s is true or false.
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            // Runs after the release, so the object is excluded from finalization only once
            // Dispose(true) has returned without throwing.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unmanaged block from the constructor holding the shared native pointer; owned by this
        /// collection and passed to every enumerator it creates.
        /// </summary>
        protected unsafe ElementHandle* _container;
    }

    /* class enumerator for the container object class */
    partial class ElementEnumerator : IEnumerator<IElement>
    {
        /// <summary>
        /// Stores the handle pointer and the collection object without touching the native
        /// reference count.
        /// </summary>
        public unsafe ElementEnumerator(object m_container, ElementHandle* containerRef)
        {
            _containerRef = containerRef;
            // uint.MaxValue marks the position before the first element; in unchecked uint
            // arithmetic, adding one to it gives 0, the first index.
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
            // Holding the collection as an object keeps it reachable by the garbage collector for
            // as long as this enumerator holds it, until Dispose clears the field.
            _m_container = m_container;
        }

        public virtual IElement Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual void Reset()
        {
            // Returns to the before-first marker set by the constructor, so enumeration can start
            // over on the same handle.
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Drops only the managed reference to the collection; the handle pointer and the
            // native count are left untouched.
            _m_container = null;
        }

        /// <summary>
        /// Current position; equals uint.MaxValue until the first advance.
        /// </summary>
        protected uint _index;
        protected unsafe ElementHandle* _containerRef;
        protected object _m_container;
    }

    /* container interface */
    partial class AppendableDescriptionCollection : IEnumerable<IAppendableElementDescription>, IDisposable
    {
        /// <summary>
        /// Same scheme as the element collection: allocate a private handle, share the caller's
        /// native pointer, and add one to its count.
        /// </summary>
        public unsafe AppendableDescriptionCollection(AppendableDescriptionHandle* u_interfaceClass)
        {
            AppendableDescriptionHandle* handle = (AppendableDescriptionHandle*)Marshal.AllocHGlobal(sizeof(AppendableDescriptionHandle));
            try
            {
                // share the native object and count the new reference
                AppendableDescriptionRefCounted* shared = *(AppendableDescriptionRefCounted**)u_interfaceClass;
                *(AppendableDescriptionRefCounted**)handle = shared;
                // For example, a shared count of 3 becomes 4 after this constructor; a null
                // pointer is copied and left uncounted.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<IAppendableElementDescription> GetEnumerator()
        {
            // The enumerator shares this collection's handle pointer and keeps this collection
            // reachable through its object field.
            return new AppendableDescriptionEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected unsafe AppendableDescriptionHandle* _container;
    }

    /* container interface */
    class DerivedAppendableDescriptionCollection : AppendableDescriptionCollection
    {
        /// <summary>
        /// All allocation and counting happen in the base constructor; this constructor adds
        /// nothing.
        /// </summary>
        public unsafe DerivedAppendableDescriptionCollection(AppendableDescriptionHandle* u_interfaceClass) : base(u_interfaceClass)
        {
        }

        public override unsafe IEnumerator<IAppendableElementDescription> GetEnumerator()
        {
            // Because the base GetEnumeratorObj and the IEnumerable path both call this virtual
            // method, every enumeration of this type yields the derived enumerator.
            return new DerivedAppendableDescriptionEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool s)
        {
            {
                // Both branches pass the same flag on to the base, so the base release runs
                // exactly once either way.
                if (s)
                {
                    // The base call sits in a finally block with an empty try, which the .NET
                    // Framework does not interrupt with a thread abort partway through.
                    try { }
                    finally { base.Dispose(true); }
                    return;
                }
                try { }
                finally { base.Dispose(false); }
            }
        }
    }

    /* class enumerator for the container object class */
    partial class AppendableDescriptionEnumerator : IEnumerator<IAppendableElementDescription>
    {
        /// <summary>
        /// Same setup as the other enumerators: shared handle pointer, collection object reference,
        /// before-first index.
        /// </summary>
        public unsafe AppendableDescriptionEnumerator(object m_container, AppendableDescriptionHandle* containerRef)
        {
            _containerRef = containerRef;
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
            _m_container = m_container;
        }

        public virtual IAppendableElementDescription Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual void Reset()
        {
            // Resets only the index; the stored handle and collection reference stay as they were.
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Clearing the field is the only cleanup; the derived enumerator forwards here for
            // both values of s.
            _m_container = null;
        }

        protected uint _index;
        protected unsafe AppendableDescriptionHandle* _containerRef;
        protected object _m_container;
    }

    /* class enumerator for the container object class */
    partial class DerivedAppendableDescriptionEnumerator : AppendableDescriptionEnumerator
    {
        /// <summary>
        /// Overrides the virtual Current, so both typed and object access return the derived
        /// enumerator's value.
        /// </summary>
        public override IAppendableElementDescription Current
        {
            get;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool s)
        {
            {
                // Forwards to the base with the same flag, running the call inside a finally block
                // like the derived collection does.
                if (s)
                {
                    try { }
                    finally { base.Dispose(true); }
                    return;
                }
                try { }
                finally { base.Dispose(false); }
            }
        }
    }

    /* container interface */
    partial class DocumentChangeCollection : IEnumerable<IDocumentChange>, IDisposable
    {
        /// <summary>
        /// Copies the caller's native pointer into a freshly allocated handle and counts the extra
        /// reference, as the other collections do.
        /// </summary>
        public unsafe DocumentChangeCollection(DocumentChangeHandle* u_interfaceClass)
        {
            DocumentChangeHandle* handle = (DocumentChangeHandle*)Marshal.AllocHGlobal(sizeof(DocumentChangeHandle));
            try
            {
                // share the native object and count the new reference
                DocumentChangeRefCounted* shared = *(DocumentChangeRefCounted**)u_interfaceClass;
                *(DocumentChangeRefCounted**)handle = shared;
                // Increments the int at offset 4 only when the shared pointer is not null.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<IDocumentChange> GetEnumerator()
        {
            // Passes this collection and its handle to the enumerator; the enumerator adds no
            // count of its own.
            return new DocumentChangeEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Called for both values of s.
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected unsafe DocumentChangeHandle* _container;
    }

    /* class enumerator for the container object class */
    partial class DocumentChangeEnumerator : IEnumerator<IDocumentChange>
    {
        /// <summary>
        /// The index starts before the first element; the collection reference is held until
        /// Dispose.
        /// </summary>
        public unsafe DocumentChangeEnumerator(object m_container, DocumentChangeHandle* containerRef)
        {
            _containerRef = containerRef;
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
            _m_container = m_container;
        }

        public virtual IDocumentChange Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual void Reset()
        {
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Drops only the managed reference; the handle pointer stays set.
            _m_container = null;
        }

        protected uint _index;
        protected unsafe DocumentChangeHandle* _containerRef;
        protected object _m_container;
    }

    /* container interface */
    partial class DocumentCommentCollection : IEnumerable<IDocumentComment>, IDisposable
    {
        /// <summary>
        /// The handle the caller passed is read, not kept: only the native pointer stored in it is
        /// copied, into a new block this collection owns.
        /// </summary>
        public unsafe DocumentCommentCollection(DocumentCommentHandle* u_interfaceClass)
        {
            DocumentCommentHandle* handle = (DocumentCommentHandle*)Marshal.AllocHGlobal(sizeof(DocumentCommentHandle));
            try
            {
                // share the native object and count the new reference
                DocumentCommentRefCounted* shared = *(DocumentCommentRefCounted**)u_interfaceClass;
                *(DocumentCommentRefCounted**)handle = shared;
                // A shared count of 1 becomes 2 here; a null pointer leaves no count to change.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<IDocumentComment> GetEnumerator()
        {
            // Same pairing of collection object and handle as the other collections.
            return new DocumentCommentEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected unsafe DocumentCommentHandle* _container;
    }

    /* class enumerator for the container object class */
    partial class DocumentCommentEnumerator : IEnumerator<IDocumentComment>
    {
        /// <summary>
        /// Keeps the handle pointer given by the collection; it is not freed or counted by the
        /// enumerator.
        /// </summary>
        public unsafe DocumentCommentEnumerator(object m_container, DocumentCommentHandle* containerRef)
        {
            _containerRef = containerRef;
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
            _m_container = m_container;
        }

        public virtual IDocumentComment Current
        {
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual void Reset()
        {
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Clearing this field ends the enumerator's hold on the collection object.
            _m_container = null;
        }

        protected uint _index;
        protected unsafe DocumentCommentHandle* _containerRef;
        protected object _m_container;
    }

    /* container interface */
    partial class StringListCollection : IEnumerable<string>, IDisposable
    {
        /// <summary>
        /// Wraps a native list of strings with the same handle-copy and counting scheme.
        /// </summary>
        public unsafe StringListCollection(StringListHandle* u_interfaceClass)
        {
            StringListHandle* handle = (StringListHandle*)Marshal.AllocHGlobal(sizeof(StringListHandle));
            try
            {
                // share the native object and count the new reference
                StringListRefCounted* shared = *(StringListRefCounted**)u_interfaceClass;
                *(StringListRefCounted**)handle = shared;
                // Counts the new reference held through this collection's handle; for example, 2
                // becomes 3.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<string> GetEnumerator()
        {
            // Returns a fresh enumerator per call, each starting before the first string.
            return new StringListEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected unsafe StringListHandle* _container;
    }

    /* class enumerator for the container object class */
    partial class StringListEnumerator : IEnumerator<string>
    {
        public unsafe StringListEnumerator(object m_container, StringListHandle* containerRef)
        {
            _containerRef = containerRef;
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
            _m_container = m_container;
        }

        public virtual string Current
        {
            // The non-generic Current returns this string as an object reference.
            get;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual void Reset()
        {
            _index = unchecked(0xffffffff) /* System.UInt32.MaxValue */;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Only the collection reference is cleared; _index keeps its last value.
            _m_container = null;
        }

        protected uint _index;
        protected unsafe StringListHandle* _containerRef;
        protected object _m_container;
    }

    /* container interface */
    partial class ChildDescriptionCollection : IEnumerable<IChildElementDescription>, IDisposable
    {
        /// <summary>
        /// Allocates one ChildDescriptionHandle, copies the caller's native pointer into it, and
        /// counts the reference before storing the handle.
        /// </summary>
        public unsafe ChildDescriptionCollection(ChildDescriptionHandle* u_interfaceClass)
        {
            ChildDescriptionHandle* handle = (ChildDescriptionHandle*)Marshal.AllocHGlobal(sizeof(ChildDescriptionHandle));
            try
            {
                // share the native object and count the new reference
                ChildDescriptionRefCounted* shared = *(ChildDescriptionRefCounted**)u_interfaceClass;
                *(ChildDescriptionRefCounted**)handle = shared;
                // Offset 4 is treated as the reference count, as in every collection here; a null
                // pointer skips the increment.
                if (shared != null) *(int*)((byte*)shared + 4) += 1;
            }
            catch { Marshal.FreeHGlobal((IntPtr)handle); throw; }
            // Set only after the copy and increment complete without throwing.
            _container = handle;
        }

        public virtual uint Count
        {
            get;
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return GetEnumerator();
        }

        /* interface IEnumerable in CSharp semantic */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual unsafe IEnumerator<IChildElementDescription> GetEnumerator()
        {
            // The enumerator type here is ChildElementDescriptionEnumerator, constructed with this
            // collection and its handle.
            return new ChildElementDescriptionEnumerator(this, _container);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool s)
        {
            // Called for both values of s, as in every collection here.
            ReleaseContainer();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Owned unmanaged handle created by the constructor and shared with each enumerator this
        /// collection creates.
        /// </summary>
        protected unsafe ChildDescriptionHandle* _container;
    }
}
