/*
 * Exposes native metadata, attribute-description and base-element-description lists as disposable
 * .NET enumerables, plus an enumerator for metadata. Every list copies the caller's 4-byte handle
 * into its own allocation and raises the counter four bytes into the referenced block. If the copy
 * throws, the allocation is freed. GetEnumerator passes the handle copy along with the list, which
 * stays reachable until the enumerator is disposed. Disposing a list calls OnFinalize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace MiveTra.RenneTo.Config.DotNetWrapper
{
	internal partial class MetaDataList : IEnumerable<IMetaData>, IDisposable
	{
		/// <summary>
		/// Own copy of the metadata handle, created in the constructor and read by
		/// MetaDataEnumerator.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.MetaDataHandle* _container;
		public unsafe MetaDataList(global::MiveTra.RenneTo.Config.Library.MetaDataHandle* u_interfaceClass)
		{
			// Allocates one int for the copied handle.
			global::MiveTra.RenneTo.Config.Library.MetaDataHandle* p = (global::MiveTra.RenneTo.Config.Library.MetaDataHandle*) global::Module1.@new(4U);
			// Set to true after the copy, so the finally block deletes p only on failure.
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
						// For a nonzero handle, the int four bytes into the metadata block goes up
						// by one, for example from 1 to 2, for the new handle in p.
						global::MiveTra.RenneTo.Config.Library.MetaDataBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.MetaDataBlock*) num;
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
			// Null if the allocation failed. Otherwise it holds the copied handle value, which may
			// be zero.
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
		public virtual unsafe IEnumerator<IMetaData> GetEnumerator()
		{
			// Supplies the handle copy and this list, which keeps the list alive during
			// enumeration.
			return new MetaDataEnumerator(this, this._container);
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			// Both arguments end in OnFinalize, so explicit and implicit disposal behave the same.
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
	internal partial class MetaDataEnumerator : IEnumerator<IMetaData>
	{
		/// <summary>
		/// Enumeration position. uint.MaxValue means before the first metadata item.
		/// </summary>
		protected uint _index;
		/// <summary>
		/// Borrowed from MetaDataList. It is never freed here.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.MetaDataHandle* _containerRef;
		protected object _m_container;
		public unsafe MetaDataEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.MetaDataHandle* containerRef)
		{
			this._containerRef = containerRef;
			// Initial before-first position, restored by Reset.
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		/// <summary>
		/// A get-only auto property, settable only in a constructor, and not derived from _index.
		/// </summary>
		public virtual IMetaData Current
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
			// Clears the reference to the list in both branches. The list still owns the native
			// handle.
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
	internal partial class AttributeDescriptionList : IEnumerable<IAttributeDescription>, IDisposable
	{
		protected unsafe global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle* _container;
		/// <summary>
		/// Copies the attribute description handle into a new 4-byte allocation using the same
		/// flag-and-finally guard.
		/// </summary>
		public unsafe AttributeDescriptionList(global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle* u_interfaceClass)
		{
			global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle* p = (global::MiveTra.RenneTo.Config.Library.AttributeDescriptionHandle*) global::Module1.@new(4U);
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
						// Raises the counter at offset 4 of the attribute description block for
						// the copied handle.
						global::MiveTra.RenneTo.Config.Library.AttributeDescriptionBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.AttributeDescriptionBlock*) num;
						*(int*)((IntPtr)dOMBaseOwner + 4) = *(int*)((IntPtr)dOMBaseOwner + 4) + 1;
					}
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// Frees the copy only if an exception skipped setting flag.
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
		public virtual unsafe IEnumerator<IAttributeDescription> GetEnumerator()
		{
			// Gives the enumerator this list and its handle copy.
			return new AttributeDescriptionEnumerator(this, this._container);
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
	internal partial class BaseElementDescriptionList : IEnumerable<IBaseElementDescription>, IDisposable
	{
		protected unsafe global::MiveTra.RenneTo.Config.Library.BaseElementHandle* _container;
		/// <summary>
		/// Same construction for a BaseElementHandle. A zero value is copied without any counter
		/// change.
		/// </summary>
		public unsafe BaseElementDescriptionList(global::MiveTra.RenneTo.Config.Library.BaseElementHandle* u_interfaceClass)
		{
			global::MiveTra.RenneTo.Config.Library.BaseElementHandle* p = (global::MiveTra.RenneTo.Config.Library.BaseElementHandle*) global::Module1.@new(4U);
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
						// Adds one to the base element block's counter, since p is now a second
						// handle to it.
						global::MiveTra.RenneTo.Config.Library.BaseElementBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.BaseElementBlock*) num;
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
		public virtual unsafe IEnumerator<IBaseElementDescription> GetEnumerator()
		{
			// Passes the base element handle copy and this list to the enumerator.
			return new BaseElementDescriptionEnumerator(this, this._container);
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
			// Runs the full teardown before GC.SuppressFinalize turns off finalization.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
