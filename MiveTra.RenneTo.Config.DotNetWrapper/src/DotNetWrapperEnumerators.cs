/*
 * Wraps native collection and attribute pointers in managed classes. Each of the three list
 * classes copies the first 32-bit word of the container it receives into a block from
 * Module1.@new(4u), and increments the 32-bit counter at offset 4 of the object that word points
 * to. GetEnumerator hands that stored pointer, together with the list itself, to a matching
 * enumerator that starts one step before the first element. The attribute classes give their
 * native pointer to the Attribute base and keep a typed copy of it, and every one of their Dispose
 * paths ends in base.Dispose. The lists call ReleaseContainer from both Dispose branches.
 */
using System;
using System.Collections.Generic;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    // attr_types_collection wrapper
    
    internal partial class DefaultElementDescriptionList : System.Collections.Generic.IEnumerable<IDefaultElementDescription>, System.IDisposable
    {
        /// <summary>
        /// The block built by the constructor. It holds a copy of the caller's first word, so the
        /// list does not point at the caller's container. It is null when Module1.@new returned
        /// null, and every enumerator this list creates is handed this same pointer.
        /// </summary>
        protected unsafe attr_types_collection* _container;

        /// <summary>
        /// Builds a private copy of the caller's container instead of storing u_interfaceClass. For
        /// example, if the caller's first word is nonzero and the counter at offset 4 of its target
        /// reads 1, the new copy holds the same word and the counter becomes 2. If the word is 0,
        /// nothing is incremented.
        /// </summary>
        public unsafe DefaultElementDescriptionList(attr_types_collection* u_interfaceClass)
        {
            // Size argument 4 matches the single 32-bit word written into the block below.
            attr_types_collection* smartPointer = (attr_types_collection*)Module1.@new(4u);
            // Becomes true once the try block has reached an end state. It stays false only when
            // something in between throws, and that case is what the finally block checks for.
            bool completed = false;
            int comPointer;
            attr_types_collection* result;
            try
            {
                // A null block skips all copying and leaves the list with a null container instead
                // of throwing.
                if (smartPointer != null)
                {
                    // Reads the caller's first word once and writes the same value into the new
                    // block, so both point at one shared object.
                    comPointer = *(int*)u_interfaceClass;
                    *(int*)smartPointer = comPointer;
                    // A zero word points at nothing, so there is no counter to increment.
                    if (comPointer != 0)
                    {
                        // Offset 4 of the shared object holds a 32-bit counter. It is raised by
                        // one because this list now keeps a second copy of the pointer.
                        attr_types_com_object* comObject = (attr_types_com_object*)comPointer;
                        *(int*)((IntPtr)comObject + 4) = *(int*)((IntPtr)comObject + 4) + 1;
                    }
                    // Publishes the block only after the copy and the increment have both run.
                    result = smartPointer;
                    completed = true;
                }
                else
                {
                    result = null;
                    completed = true;
                }
            }
            finally
            {
                // completed is set in both branches, so this runs only when the read, the write or
                // the increment threw. The block is then handed back to Module1.delete so it is
                // not left unowned.
                if (!completed)
                {
                    Module1.delete(smartPointer);
                }
            }
            // Assigned after the finally block, so the field is never set on a path that threw.
            this._container = result;
        }

        /// <summary>
        /// Read-only auto-property, so only a constructor of this class can assign it.
        /// </summary>
        public virtual uint Count { get; }

        /// <summary>
        /// The non-generic path routes through this virtual method, so an override here changes
        /// what IEnumerable.GetEnumerator returns. By default it returns the generic enumerator,
        /// which also implements IEnumerator.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Explicit implementation for non-generic callers, such as a foreach over an IEnumerable
        /// reference. It delegates to GetEnumeratorObj so that both entry points share one
        /// overridable path.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        /// <summary>
        /// Passes this list and the shared _container to the enumerator. The enumerator reads the
        /// very pointer the list owns, not a copy, so dispose the list only after its enumerators
        /// are done.
        /// </summary>
        public virtual unsafe System.Collections.Generic.IEnumerator<IDefaultElementDescription> GetEnumerator()
        {
            return new DefaultElementDescriptionEnumerator(this, _container);
        }

        /// <summary>
        /// Both branches call ReleaseContainer, so the container is let go whether this runs from
        /// Dispose() or with disposing false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseContainer();
            }
            else
            {
                this.ReleaseContainer();
            }
        }

        /// <summary>
        /// The public entry point calls Dispose(true) first and then tells the garbage collector
        /// not to run a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Comes after the release, so finalization is suppressed only once Dispose(true) has
            // returned without throwing.
            System.GC.SuppressFinalize(this);
        }
    }

    // attr_types_collection_named wrapper
    internal partial class NamedDefaultElementDescriptionList : System.Collections.Generic.IEnumerable<INamedDefaultElementDescription>, System.IDisposable
    {
        /// <summary>
        /// Same role as in DefaultElementDescriptionList, but for the named container type. It
        /// holds the copied first word, or null if the allocation failed.
        /// </summary>
        protected unsafe attr_types_collection_named* _container;

        /// <summary>
        /// Copies the caller's first word into a new block and, when that word is nonzero, bumps
        /// the counter at offset 4 of its target. The steps and failure handling mirror
        /// DefaultElementDescriptionList.
        /// </summary>
        public unsafe NamedDefaultElementDescriptionList(attr_types_collection_named* u_interfaceClass)
        {
            attr_types_collection_named* smartPointer = (attr_types_collection_named*)Module1.@new(4u);
            bool completed = false;
            int comPointer;
            attr_types_collection_named* result;
            try
            {
                // With no block to write into, the list ends up with a null container.
                if (smartPointer != null)
                {
                    // The new block and the caller's container now hold the same address.
                    comPointer = *(int*)u_interfaceClass;
                    *(int*)smartPointer = comPointer;
                    // Only a nonzero address has a counter to update.
                    if (comPointer != 0)
                    {
                        // The counter at offset 4 rises by one for the extra copy held here. For
                        // example, 3 becomes 4.
                        attr_types_named_com_object* comObject = (attr_types_named_com_object*)comPointer;
                        *(int*)((IntPtr)comObject + 4) = *(int*)((IntPtr)comObject + 4) + 1;
                    }
                    result = smartPointer;
                    completed = true;
                }
                else
                {
                    result = null;
                    completed = true;
                }
            }
            finally
            {
                // Reached with completed still false only if an exception left the try block
                // early. The half-built block is then passed to Module1.delete.
                if (!completed)
                {
                    Module1.delete(smartPointer);
                }
            }
            // Written only on the successful path, after the finally block.
            this._container = result;
        }

        /// <summary>
        /// A get-only auto-property, so only a constructor of this class can give it a value.
        /// </summary>
        public virtual uint Count { get; }

        /// <summary>
        /// Virtual hook behind the non-generic IEnumerable.GetEnumerator, returning the typed
        /// enumerator by default.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        /// <summary>
        /// The named enumerator receives this list and the same _container pointer. Keep the list
        /// undisposed while that enumerator is in use.
        /// </summary>
        public virtual unsafe System.Collections.Generic.IEnumerator<INamedDefaultElementDescription> GetEnumerator()
        {
            return new NamedDefaultElementDescriptionEnumerator(this, _container);
        }

        /// <summary>
        /// disposing does not change the outcome here, because ReleaseContainer is called either
        /// way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseContainer();
            }
            else
            {
                this.ReleaseContainer();
            }
        }
        
        /// <summary>
        /// Disposes with disposing set to true, then suppresses finalization so the release work is
        /// not repeated by the garbage collector.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    // attr_types_collection wrapper
    internal partial class DefaultElementDescriptionEnumerator : System.Collections.Generic.IEnumerator<IDefaultElementDescription>
    {

        /// <summary>
        /// Position within the container. It starts at the sentinel 4294967295u, one step before
        /// index 0: 4294967295u + 1 wraps to 0 in unchecked uint arithmetic.
        /// </summary>
        protected uint _index;

        /// <summary>
        /// Holds the owning list as an object, so the list stays reachable for as long as this
        /// enumerator is.
        /// </summary>
        protected object _m_container;

        /// <summary>
        /// The list's own container pointer, shared with the list, not copied.
        /// </summary>
        protected unsafe attr_types_collection* _containerRef;

        /// <summary>
        /// Stores the pointer, puts the position before the first element, and keeps the owner. It
        /// does no native work and touches no counter.
        /// </summary>
        public unsafe DefaultElementDescriptionEnumerator(object m_container, attr_types_collection* containerRef)
        {
            this._containerRef = containerRef;
            // Starts at the same sentinel that Reset restores, so a new enumerator and a reset one
            // are in the same state.
            this._index = 4294967295u;
            this._m_container = m_container;
        }
        
        /// <summary>
        /// Typed current element. It is virtual and read-only here.
        /// </summary>
        public virtual IDefaultElementDescription Current { get; }

        /// <summary>
        /// The non-generic Current returns the typed Current, so both views report the same
        /// element.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Goes back to the before-first sentinel. The pointer and the owner are left as they are,
        /// so the enumerator can run again over the same container.
        /// </summary>
        public virtual void Reset()
        {
            this._index = 4294967295u;
        }
        
        /// <summary>
        /// Both branches only drop the reference to the owning list, and nothing native is released
        /// here. After this the enumerator no longer keeps the list reachable.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this._m_container = null;
            }
            else
            {
                this._m_container = null;
            }
        }

        /// <summary>
        /// Clears the owner reference through Dispose(true), then suppresses finalization for this
        /// enumerator.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    // attr_types_collection_named wrapper
    internal partial class NamedDefaultElementDescriptionEnumerator : System.Collections.Generic.IEnumerator<INamedDefaultElementDescription>
    {

        /// <summary>
        /// Same sentinel scheme as DefaultElementDescriptionEnumerator: 4294967295u means before
        /// the first element.
        /// </summary>
        protected uint _index;

        /// <summary>
        /// The owning named list, held so it stays reachable while this enumerator is.
        /// </summary>
        protected object _m_container;

        /// <summary>
        /// The same pointer the named list stores in its _container field.
        /// </summary>
        protected unsafe attr_types_collection_named* _containerRef;

        /// <summary>
        /// Stores the pointer, sets the position before the first element, and keeps the list.
        /// Nothing native is touched.
        /// </summary>
        public unsafe NamedDefaultElementDescriptionEnumerator(object m_container, attr_types_collection_named* containerRef)
        {
            this._containerRef = containerRef;
            this._index = 4294967295u;
            this._m_container = m_container;
        }

        /// <summary>
        /// Typed element for the named collection, declared virtual and read-only.
        /// </summary>
        public virtual INamedDefaultElementDescription Current { get; }

        /// <summary>
        /// Non-generic accessor that forwards to the typed Current.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Returns to before the first element. The next element read is again the one at index 0.
        /// </summary>
        public virtual void Reset()
        {
            this._index = 4294967295u;
        }

        /// <summary>
        /// Either value of disposing just clears _m_container.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this._m_container = null;
            }
            else
            {
                this._m_container = null;
            }
        }

        /// <summary>
        /// Drops the owner via Dispose(true), then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
    

    // i_date_attribute wrapper
    internal partial class DateAttribute : Attribute, IDateAttribute
    {
        /// <summary>
        /// The same address handed to the base as an IAttribute pointer, kept here with its
        /// specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IDateAttribute* _attributeRef;

        /// <summary>
        /// Private constructor that hands the base a null pointer and leaves _attributeRef unset.
        /// Only code inside this class can use it.
        /// </summary>
        private unsafe DateAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base constructor runs first with the pointer cast to IAttribute. The typed copy is
        /// stored afterward.
        /// </summary>
        public unsafe DateAttribute(MiveTra.RenneTo.Config.Library.IDateAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Reached with completed still false only if the assignment above threw. The base
                // has already been built by then, so base.Dispose(true) is asked to clean it up
                // before the exception leaves.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// This class has nothing of its own to free, so both paths defer to the base, passing
        /// along the same disposing value.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The empty try places base.Dispose(true) in a finally block, which .NET Framework
                // does not interrupt with a thread abort.
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path passes false, so the base knows it was reached without
                // Dispose().
                base.Dispose(false);
            }
        }
    }
    
    // i_dll_attribute wrapper
    internal partial class DllAttribute : Attribute, IDllAttribute
    {
        /// <summary>
        /// Typed view of the same native pointer the base received.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IDllAttribute* _attributeRef;

        /// <summary>
        /// Private, with a null base pointer and no typed pointer stored.
        /// </summary>
        private unsafe DllAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base gets the pointer first, and then this class stores its typed copy.
        /// </summary>
        public unsafe DllAttribute(MiveTra.RenneTo.Config.Library.IDllAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // If storing the pointer threw, the already-built base is disposed before the
                // exception propagates.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// No resources of its own, so disposal is passed to the base with disposing preserved.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The call sits in a finally block, which a thread abort on .NET Framework does
                // not cut short.
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    // i_double_attribute wrapper
    internal partial class DoubleAttribute : Attribute, IDoubleAttribute
    {
        /// <summary>
        /// Holds the double attribute's pointer with its specific type. The base keeps the same
        /// address as an IAttribute.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IDoubleAttribute* _attributeRef;

        /// <summary>
        /// Private constructor with a null base pointer and no typed pointer stored.
        /// </summary>
        private unsafe DoubleAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Base construction happens before the typed pointer is stored.
        /// </summary>
        public unsafe DoubleAttribute(MiveTra.RenneTo.Config.Library.IDoubleAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Cleans up the base only if the store above did not complete.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Both branches call base.Dispose with the value of disposing they received.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Runs from a finally block, so it is not skipped by a thread abort during the
                    // empty try.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    // i_enum_attribute wrapper
    internal partial class EnumAttribute : Attribute, IEnumAttribute
    {
        /// <summary>
        /// Keeps the enum attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IEnumAttribute* _attributeRef;

        private unsafe EnumAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base stores the pointer as an IAttribute, and this constructor then stores it again
        /// as the specific enum type.
        /// </summary>
        public unsafe EnumAttribute(MiveTra.RenneTo.Config.Library.IEnumAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // base.Dispose(true) runs only when an exception prevented completed from being
                // set.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The true path goes through an empty try and a finally block, and the false path calls
        /// the base directly.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_enumlist_attribute wrapper
    internal partial class EnumListAttribute : Attribute, IEnumListAttribute
    {
        /// <summary>
        /// Keeps the enum list attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IEnumListAttribute* _attributeRef;

        private unsafe EnumListAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Passes the pointer to the base as an IAttribute, then records the typed copy.
        /// </summary>
        public unsafe EnumListAttribute(MiveTra.RenneTo.Config.Library.IEnumListAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Undoes the base construction through Dispose(true) only if an exception
                // interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposal is entirely the base's work, and disposing is forwarded unchanged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_enumlistmodifiable_attribute wrapper
    internal partial class EnumListModifiableAttribute : Attribute, IEnumListModifiableAttribute
    {
        /// <summary>
        /// Keeps the modifiable enum list attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IEnumListModifiableAttribute* _attributeRef;

        private unsafe EnumListModifiableAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base gets the pointer as an IAttribute first, then the typed field is set.
        /// </summary>
        public unsafe EnumListModifiableAttribute(MiveTra.RenneTo.Config.Library.IEnumListModifiableAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Forwards to base.Dispose on both paths. The true path is wrapped in a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_enummodifiable_attribute wrapper
    internal partial class EnumModifiableAttribute : Attribute, IEnumModifiableAttribute
    {
        /// <summary>
        /// Keeps the modifiable enum attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IEnumModifiableAttribute* _attributeRef;

        private unsafe EnumModifiableAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Base first, then the typed copy of the same address.
        /// </summary>
        public unsafe EnumModifiableAttribute(MiveTra.RenneTo.Config.Library.IEnumModifiableAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Only a throw before completed is set leads to base.Dispose(true) here.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Nothing local to free. The base does the disposal with the same disposing value.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_file_attribute wrapper
    internal partial class FileAttribute : Attribute, IFileAttribute
    {
        /// <summary>
        /// Keeps the file attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IFileAttribute* _attributeRef;

        private unsafe FileAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The IAttribute cast goes to the base, and the typed field is filled afterward.
        /// </summary>
        public unsafe FileAttribute(MiveTra.RenneTo.Config.Library.IFileAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Both branches end in the base, so a subclass override here only needs to add its own
        /// work.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_formula_attribute wrapper
    internal partial class FormulaAttribute : Attribute, IFormulaAttribute
    {
        /// <summary>
        /// Keeps the formula attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IFormulaAttribute* _attributeRef;

        private unsafe FormulaAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base is built with the pointer before this field is assigned.
        /// </summary>
        public unsafe FormulaAttribute(MiveTra.RenneTo.Config.Library.IFormulaAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Disposes the base only if the assignment was interrupted by an exception.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// disposing is forwarded as is, with the true path placed in a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_generated_attribute wrapper
    internal partial class GeneratedAttribute : Attribute, IGeneratedAttribute
    {
        /// <summary>
        /// Keeps the generated attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IGeneratedAttribute* _attributeRef;

        private unsafe GeneratedAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base constructor runs before the typed field is stored.
        /// </summary>
        public unsafe GeneratedAttribute(MiveTra.RenneTo.Config.Library.IGeneratedAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The base handles disposal on either path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_index_attribute wrapper
    internal partial class IndexAttribute : Attribute, IIndexAttribute
    {
        /// <summary>
        /// Keeps the index attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IIndexAttribute* _attributeRef;

        private unsafe IndexAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Stores the typed copy after the base has taken the IAttribute form.
        /// </summary>
        public unsafe IndexAttribute(MiveTra.RenneTo.Config.Library.IIndexAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // The base is disposed only when completed never became true.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Defers to the base, passing disposing through.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_link_attribute wrapper
    internal partial class LinkAttribute : Attribute, ILinkAttribute
    {
        /// <summary>
        /// Keeps the link attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.ILinkAttribute* _attributeRef;

        private unsafe LinkAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Base first, then the typed field.
        /// </summary>
        public unsafe LinkAttribute(MiveTra.RenneTo.Config.Library.ILinkAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The same forwarding disposal as the other attribute wrappers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_long_attribute wrapper
    internal partial class LongAttribute : Attribute, ILongAttribute
    {
        /// <summary>
        /// Keeps the long attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.ILongAttribute* _attributeRef;

        private unsafe LongAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base constructor takes the pointer as an IAttribute before this field is set.
        /// </summary>
        public unsafe LongAttribute(MiveTra.RenneTo.Config.Library.ILongAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Disposes the base only if the store was interrupted.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Forwards to base.Dispose on both paths.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    // i_nls_attribute wrapper
    internal partial class NlsAttribute : Attribute, INlsAttribute
    {
        /// <summary>
        /// Keeps the NLS attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.INlsAttribute* _attributeRef;

        private unsafe NlsAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Stores the typed pointer after the base has been built with the same address.
        /// </summary>
        public unsafe NlsAttribute(MiveTra.RenneTo.Config.Library.INlsAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposal is left to the base, with the true path in a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_notdefined_attribute wrapper
    internal partial class NotDefinedAttribute : Attribute, INotDefinedAttribute
    {
        /// <summary>
        /// Keeps the not-defined attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.INotDefinedAttribute* _attributeRef;

        private unsafe NotDefinedAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// Base first, then the typed field.
        /// </summary>
        public unsafe NotDefinedAttribute(MiveTra.RenneTo.Config.Library.INotDefinedAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Disposes the base only when completed was never set.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Forwards disposing to the base on both paths.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    // i_set_attribute wrapper
    internal partial class SetAttribute : Attribute, ISetAttribute
    {
        /// <summary>
        /// Keeps the set attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.ISetAttribute* _attributeRef;

        private unsafe SetAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The IAttribute form goes to the base, and the typed form is stored here.
        /// </summary>
        public unsafe SetAttribute(MiveTra.RenneTo.Config.Library.ISetAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Runs base.Dispose(true) only if an exception interrupted the assignment.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The base does all the disposal work.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    
    // i_string_attribute wrapper
    internal partial class StringAttribute : Attribute, IStringAttribute
    {
        /// <summary>
        /// Keeps the string attribute pointer with its specific type.
        /// </summary>
        private unsafe MiveTra.RenneTo.Config.Library.IStringAttribute* _attributeRef;

        private unsafe StringAttribute()
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)0)
        {
        }

        /// <summary>
        /// The base constructor runs before this typed field is assigned.
        /// </summary>
        public unsafe StringAttribute(MiveTra.RenneTo.Config.Library.IStringAttribute* attributeRef)
            : base((MiveTra.RenneTo.Config.Library.IAttribute*)attributeRef)
        {
            bool completed = false;
            try
            {
                this._attributeRef = attributeRef;
                completed = true;
            }
            finally
            {
                // Disposes the base only if the store did not finish.
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Both branches end in base.Dispose, with the true path inside a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    // default_element_values_collection wrapper
    internal partial class DefaultElementValueDescriptionList : System.Collections.Generic.IEnumerable<IDefaultElementValueDescription>, System.IDisposable
    {
        /// <summary>
        /// Copy of the caller's default-element-values container, or null if Module1.@new returned
        /// null. Enumerators from this list share it.
        /// </summary>
        protected unsafe default_element_values_collection* _container;

        /// <summary>
        /// Same copy-and-increment steps as the other lists, applied to
        /// default_element_values_collection.
        /// </summary>
        public unsafe DefaultElementValueDescriptionList(default_element_values_collection* u_interfaceClass)
        {
            default_element_values_collection* smartPointer = (default_element_values_collection*)Module1.@new(4u);
            bool completed = false;
            int comPointer;
            default_element_values_collection* result;
            try
            {
                if (smartPointer != null)
                {
                    // Copies the caller's first word into the new block.
                    comPointer = *(int*)u_interfaceClass;
                    *(int*)smartPointer = comPointer;
                    // Skips the counter update when that word is 0.
                    if (comPointer != 0)
                    {
                        // Raises the counter at offset 4 of the shared object by one. For example,
                        // 1 becomes 2.
                        default_element_values_com_object* comObject = (default_element_values_com_object*)comPointer;
                        *(int*)((IntPtr)comObject + 4) = *(int*)((IntPtr)comObject + 4) + 1;
                    }
                    result = smartPointer;
                    completed = true;
                }
                else
                {
                    result = null;
                    completed = true;
                }
            }
            finally
            {
                // Only an exception before completed is set sends the block to Module1.delete.
                if (!completed)
                {
                    Module1.delete(smartPointer);
                }
            }
            // Set only on the path where the finally block found completed true.
            this._container = result;
        }

        public virtual uint Count { get; }

        /// <summary>
        /// Virtual hook behind non-generic enumeration, returning the typed enumerator by default.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        /// <summary>
        /// The enumerator gets this list and the same container pointer, so keep the list
        /// undisposed until enumeration finishes.
        /// </summary>
        public virtual unsafe System.Collections.Generic.IEnumerator<IDefaultElementValueDescription> GetEnumerator()
        {
            return new DefaultElementValueDescriptionEnumerator(this, _container);
        }

        /// <summary>
        /// ReleaseContainer runs on both branches.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseContainer();
            }
            else
            {
                this.ReleaseContainer();
            }
        }

        /// <summary>
        /// Releases through Dispose(true) and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
    
    // default_element_values_collection wrapper
    internal partial class DefaultElementValueDescriptionEnumerator : System.Collections.Generic.IEnumerator<IDefaultElementValueDescription>
    {
        /// <summary>
        /// Starts at 4294967295u, which wraps to index 0 after one unchecked increment.
        /// </summary>
        protected uint _index;

        /// <summary>
        /// The owning list, kept reachable while this enumerator is.
        /// </summary>
        protected object _m_container;

        protected unsafe default_element_values_collection* _containerRef;

        /// <summary>
        /// Stores the shared pointer, sets the before-first sentinel, and keeps the owner.
        /// </summary>
        public unsafe DefaultElementValueDescriptionEnumerator(object m_container, default_element_values_collection* containerRef)
        {
            this._containerRef = containerRef;
            this._index = 4294967295u;
            this._m_container = m_container;
        }

        public virtual IDefaultElementValueDescription Current { get; }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Restores the sentinel without touching the pointer or the owner.
        /// </summary>
        public virtual void Reset()
        {
            this._index = 4294967295u;
        }

        /// <summary>
        /// Both branches only drop the owner reference, and no native release happens here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this._m_container = null;
            }
            else
            {
                this._m_container = null;
            }
        }

        /// <summary>
        /// Clears the owner through Dispose(true), then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
