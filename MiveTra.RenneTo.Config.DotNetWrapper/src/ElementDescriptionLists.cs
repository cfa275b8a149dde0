/*
 * Exposes native element-description and enum-type-description lists as disposable .NET
 * enumerables, plus enumerators for child element, element and enum type descriptions. Each list's
 * constructor copies the caller's 4-byte handle into its own allocation and raises the counter
 * four bytes into the referenced block. GetEnumerator then passes that copy and the list to the
 * enumerator. The enumerators start at uint.MaxValue, and Reset returns them there. Their Current
 * is a get-only auto property, not an index lookup. Disposing a list calls OnFinalize, while
 * disposing an enumerator only clears its list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace MiveTra.RenneTo.Config.DotNetWrapper
{
	internal partial class ElementDescriptionList : IEnumerable<IElementDescription>, IDisposable
	{
		/// <summary>
		/// The list's own copy of the element handle. Enumerators created by this list read through
		/// it.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.ElementHandle2* _container;
		public unsafe ElementDescriptionList(global::MiveTra.RenneTo.Config.Library.ElementHandle2* u_interfaceClass)
		{
			// One int of storage for the copied handle, owned by this wrapper.
			global::MiveTra.RenneTo.Config.Library.ElementHandle2* p = (global::MiveTra.RenneTo.Config.Library.ElementHandle2*) global::Module1.@new(4U);
			// Stays false until the copy completes, so the finally block frees p if the copy
			// throws.
			bool flag = false;
			int num;
			try
			{
				if (p != null)
				{
					num = *(int*) u_interfaceClass;
					*(int*) p = num;
					// Skips the counter update for a zero handle, which points at no block.
					if (num != 0)
					{
						// Raises the counter at offset 4 by one, for example from 3 to 4, since p
						// now also refers to this block.
						global::MiveTra.RenneTo.Config.Library.ElementBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.ElementBlock*) num;
						*(int*)((IntPtr)dOMBaseOwner + 4) = *(int*)((IntPtr)dOMBaseOwner + 4) + 1;
					}
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					global::Module1.delete((void*) p);
				}
			}
			// When the allocation returned null, _container stays null here.
			this._container = p;
		}
		private void OnDispose()
		{
			this.OnFinalize();
		}
		public virtual uint Count
		{
			get;
		}
		public virtual IEnumerator GetEnumeratorObj()
		{
			return this.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorObj();
		}
		public virtual unsafe IEnumerator<IElementDescription> GetEnumerator()
		{
			// The enumerator gets this list, to keep it reachable, and the handle copy as its data
			// source.
			return new ElementDescriptionEnumerator(this, this._container);
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			// Either argument leads to OnFinalize, so the disposal paths match.
			if (s)
			{
				this.OnFinalize();
				return;
			}
			this.OnFinalize();
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal partial class EnumTypeDescriptionList : IEnumerable<IEnumTypeDescription>, IDisposable
	{
		protected unsafe global::MiveTra.RenneTo.Config.Library.EnumTypeHandle* _container;
		/// <summary>
		/// Same construction as ElementDescriptionList, applied to an EnumTypeHandle whose value
		/// refers to an EnumTypeBlock.
		/// </summary>
		public unsafe EnumTypeDescriptionList(global::MiveTra.RenneTo.Config.Library.EnumTypeHandle* u_interfaceClass)
		{
			global::MiveTra.RenneTo.Config.Library.EnumTypeHandle* p = (global::MiveTra.RenneTo.Config.Library.EnumTypeHandle*) global::Module1.@new(4U);
			bool flag = false;
			int num;
			try
			{
				if (p != null)
				{
					num = *(int*) u_interfaceClass;
					*(int*) p = num;
					if (num != 0)
					{
						// Adds one to the int four bytes into the enum type block, to account for
						// the copy held in p.
						global::MiveTra.RenneTo.Config.Library.EnumTypeBlock* dOMAttrDecls = (global::MiveTra.RenneTo.Config.Library.EnumTypeBlock*) num;
						*(int*)((IntPtr)dOMAttrDecls + 4) = *(int*)((IntPtr)dOMAttrDecls + 4) + 1;
					}
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// Runs only after an exception, when flag was never set.
					global::Module1.delete((void*) p);
				}
			}
			this._container = p;
		}
		private void OnDispose()
		{
			this.OnFinalize();
		}
		public virtual uint Count
		{
			get;
		}
		public virtual IEnumerator GetEnumeratorObj()
		{
			return this.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorObj();
		}
		public virtual unsafe IEnumerator<IEnumTypeDescription> GetEnumerator()
		{
			// Passes the enum type handle copy and this list to the enumerator.
			return new EnumTypeDescriptionEnumerator(this, this._container);
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			if (s)
			{
				this.OnFinalize();
				return;
			}
			this.OnFinalize();
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal partial class ChildElementDescriptionEnumerator : IEnumerator<IChildElementDescription>
	{
		/// <summary>
		/// Position in the child description list. uint.MaxValue means before the first entry.
		/// </summary>
		protected uint _index;
		/// <summary>
		/// Borrowed handle. The enumerator never frees it.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.ChildDescriptionHandle* _containerRef;
		protected object _m_container;
		public unsafe ChildElementDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.ChildDescriptionHandle* containerRef)
		{
			this._containerRef = containerRef;
			this._index = uint.MaxValue;
			// Held so the source object stays reachable until disposal.
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		/// <summary>
		/// A get-only auto property, so only a constructor can set it. It does not follow _index.
		/// </summary>
		public virtual IChildElementDescription Current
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
		public virtual void Reset()
		{
			// Returns to the before-first position without touching any handle.
			this._index = uint.MaxValue;
		}
		private void OnFinalize()
		{
			this._m_container = null;
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			// Both branches only drop the container reference.
			if (s)
			{
				this._m_container = null;
				return;
			}
			this._m_container = null;
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal partial class ElementDescriptionEnumerator : IEnumerator<IElementDescription>
	{
		protected uint _index;
		/// <summary>
		/// Points at the owning ElementDescriptionList's handle copy, not at the caller's original
		/// handle.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.ElementHandle2* _containerRef;
		protected object _m_container;
		public unsafe ElementDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.ElementHandle2* containerRef)
		{
			this._containerRef = containerRef;
			// Begins before the first element description.
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		/// <summary>
		/// Like the child enumerator, Current here is a get-only auto property that does not depend
		/// on _index.
		/// </summary>
		public virtual IElementDescription Current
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
		public virtual void Reset()
		{
			this._index = uint.MaxValue;
		}
		private void OnFinalize()
		{
			this._m_container = null;
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			if (s)
			{
				// Releases only the reference to the owning list.
				this._m_container = null;
				return;
			}
			this._m_container = null;
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal partial class EnumTypeDescriptionEnumerator : IEnumerator<IEnumTypeDescription>
	{
		protected uint _index;
		/// <summary>
		/// Borrowed copy of the enum type handle, owned by the EnumTypeDescriptionList.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.EnumTypeHandle* _containerRef;
		protected object _m_container;
		public unsafe EnumTypeDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.EnumTypeHandle* containerRef)
		{
			this._containerRef = containerRef;
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		/// <summary>
		/// A get-only auto property that returns whatever a constructor stores in it.
		/// </summary>
		public virtual IEnumTypeDescription Current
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
		public virtual void Reset()
		{
			// Back to uint.MaxValue, the before-first value.
			this._index = uint.MaxValue;
		}
		private void OnFinalize()
		{
			this._m_container = null;
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			if (s)
			{
				// Clears the list reference in both disposal paths.
				this._m_container = null;
				return;
			}
			this._m_container = null;
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
