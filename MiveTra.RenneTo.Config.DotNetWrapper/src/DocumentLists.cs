/*
 * Wraps three native lists (documents, document descriptions and NlsTextError entries) as
 * disposable .NET IEnumerable collections, each paired with an index-based enumerator. A list's
 * constructor copies the caller's 4-byte handle into a native allocation of its own and raises a
 * counter inside the referenced block, so the list holds an independent handle to the same block.
 * GetEnumerator gives the enumerator that handle copy plus the list object itself. The enumerator
 * keeps the list reachable until it is disposed. Its Current fetches the item at _index through
 * Native.Item and passes it to the matching Wrap factory. Disposing a list runs OnFinalize, while
 * disposing an enumerator only drops its list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace MiveTra.RenneTo.Config.DotNetWrapper
{
	internal partial class DocumentList : IEnumerable<IDocument>, IDisposable
	{
		/// <summary>
		/// Points at this list's own 4-byte copy of the native handle, made in the constructor.
		/// Enumerators read items through this pointer, never through the caller's handle.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.DocumentListHandle* _container;
		public unsafe DocumentList(global::MiveTra.RenneTo.Config.Library.DocumentListHandle* u_interfaceClass)
		{
			// Allocates exactly the one int the handle holds, so the wrapper no longer depends on
			// the caller's storage.
			global::MiveTra.RenneTo.Config.Library.DocumentListHandle* p = (global::MiveTra.RenneTo.Config.Library.DocumentListHandle*) global::Module1.@new(4U);
			// flag becomes true only after the copy succeeds. The finally block uses it to free p
			// when anything in between throws, so a failed construction does not leave the
			// allocation behind.
			bool flag = false;
			int num;
			try
			{
				// If the allocation yields null, the copy is skipped and _container ends up null.
				if (p != null)
				{
					// Copies the handle value. For example, if the caller's handle holds block
					// address A, p now holds A as well.
					num = *(int*) u_interfaceClass;
					*(int*) p = num;
					// A zero handle refers to no block, so it is copied as zero and no counter is
					// touched.
					if (num != 0)
					{
						// Adds one to the int four bytes into the block, for example from 1 to 2,
						// because a second handle (p) now refers to the same block.
						global::MiveTra.RenneTo.Config.Library.DocumentBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.DocumentBlock*) num;
						*(int*)((IntPtr)dOMBaseOwner + 4) = *(int*)((IntPtr)dOMBaseOwner + 4) + 1;
					}
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// Reached only when an exception left flag false. p is released before the
					// exception leaves the constructor.
					global::Module1.delete((void*) p);
				}
			}
			this._container = p;
		}
		private void OnDispose()
		{
			// Uses the same teardown that both branches of Dispose(bool) call.
			this.OnFinalize();
		}
		public virtual uint Count
		{
			get;
		}
		/// <summary>
		/// IEnumerable.GetEnumerator goes through this virtual method to the generic GetEnumerator,
		/// so overriding either one changes both enumeration paths.
		/// </summary>
		public virtual IEnumerator GetEnumeratorObj()
		{
			return this.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorObj();
		}
		public virtual unsafe IEnumerator<IDocument> GetEnumerator()
		{
			// Passes the list itself, which keeps it reachable while enumeration runs, and the
			// list's handle copy as the source of items.
			return new DocumentEnumerator(this, this._container);
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			// Both branches call OnFinalize, so disposing=true and disposing=false release the
			// same state.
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
			// Tells the runtime not to finalize this object, since Dispose(true) has already run
			// the teardown.
			GC.SuppressFinalize(this);
		}
	}
	internal partial class DocumentDescriptionList : IEnumerable<IDocumentDescription>, IDisposable
	{
		protected unsafe global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle* _container;
		/// <summary>
		/// Same copy-and-count construction as DocumentList, here for a handle to a
		/// DocumentDescriptionBlock. A zero handle is copied without touching any block.
		/// </summary>
		public unsafe DocumentDescriptionList(global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle* u_interfaceClass)
		{
			global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle* p = (global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle*) global::Module1.@new(4U);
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
						global::MiveTra.RenneTo.Config.Library.DocumentDescriptionBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.DocumentDescriptionBlock*) num;
						*(int*)((IntPtr)dOMBaseOwner + 4) = *(int*)((IntPtr)dOMBaseOwner + 4) + 1;
					}
				}
				// Marks the copy as complete so the finally block keeps p. If this line is never
				// reached, p is deleted.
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
		public virtual unsafe IEnumerator<IDocumentDescription> GetEnumerator()
		{
			// The enumerator borrows _container and holds this list until it is disposed.
			return new DocumentDescriptionEnumerator(this, this._container);
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			if (s)
			{
				// Both disposal paths end in OnFinalize, as in DocumentList.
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
	internal partial class NlsTextErrorList : IEnumerable<INlsTextError>, IDisposable
	{
		protected unsafe global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle* _container;
		/// <summary>
		/// Copies the NlsTextError list handle into a fresh 4-byte allocation. When the handle is
		/// nonzero, it also raises the counter at offset 4 of the referenced block.
		/// </summary>
		public unsafe NlsTextErrorList(global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle* u_interfaceClass)
		{
			global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle* p = (global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle*) global::Module1.@new(4U);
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
						global::MiveTra.RenneTo.Config.Library.NlsTextErrorBlock* dOMBaseOwner = (global::MiveTra.RenneTo.Config.Library.NlsTextErrorBlock*) num;
						*(int*)((IntPtr)dOMBaseOwner + 4) = *(int*)((IntPtr)dOMBaseOwner + 4) + 1;
					}
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// Frees the copy only on the exception path, because flag stays false there.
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
		public virtual unsafe IEnumerator<INlsTextError> GetEnumerator()
		{
			// Hands over the handle copy plus this list, as the other lists do.
			return new NlsTextErrorEnumerator(this, this._container);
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
	internal partial class DocumentEnumerator : IEnumerator<IDocument>
	{
		/// <summary>
		/// Current position in the native list. uint.MaxValue stands for "before the first item".
		/// </summary>
		protected uint _index;
		/// <summary>
		/// Borrowed pointer to the owning list's handle copy. Nothing in the enumerator frees or
		/// changes it.
		/// </summary>
		protected unsafe global::MiveTra.RenneTo.Config.Library.DocumentListHandle* _containerRef;
		/// <summary>
		/// Reference to the owning list, which keeps it reachable while _containerRef is used.
		/// Disposal sets it to null.
		/// </summary>
		protected object _m_container;
		public unsafe DocumentEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.DocumentListHandle* containerRef)
		{
			this._containerRef = containerRef;
			// Starts before the first item, matching the value Reset restores.
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		public virtual IDocument Current
		{
			// Asks Native.Item for the entry at _index, then casts it with as. An entry that is
			// not a CfgDocument therefore reaches Wrap.Document as null.
			get { unsafe { return Wrap.Document(global::MiveTra.RenneTo.Config.Library.Native.Item(this._containerRef, this._index) as global::MiveTra.RenneTo.Config.Library.CfgDocument); } }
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
			// Restores the start position without touching the list or its handle.
			this._index = uint.MaxValue;
		}
		private void OnFinalize()
		{
			this._m_container = null;
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool s)
		{
			// Both branches only drop the list reference. The native handle remains owned by the
			// list.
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
	internal partial class DocumentDescriptionEnumerator : IEnumerator<IDocumentDescription>
	{
		protected uint _index;
		protected unsafe global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle* _containerRef;
		protected object _m_container;
		public unsafe DocumentDescriptionEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.DocumentDescriptionHandle* containerRef)
		{
			this._containerRef = containerRef;
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		public virtual IDocumentDescription Current
		{
			// Same index lookup as DocumentEnumerator, with the entry cast to
			// CfgDocumentDescription before wrapping. A mismatched type becomes null.
			get { unsafe { return Wrap.DocumentDescription(global::MiveTra.RenneTo.Config.Library.Native.Item(this._containerRef, this._index) as global::MiveTra.RenneTo.Config.Library.CfgDocumentDescription); } }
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
			// Back to uint.MaxValue, the before-first position.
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
	internal partial class NlsTextErrorEnumerator : IEnumerator<INlsTextError>
	{
		protected uint _index;
		protected unsafe global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle* _containerRef;
		protected object _m_container;
		public unsafe NlsTextErrorEnumerator(object m_container, global::MiveTra.RenneTo.Config.Library.NlsTextErrorListHandle* containerRef)
		{
			this._containerRef = containerRef;
			this._index = uint.MaxValue;
			this._m_container = m_container;
		}
		private void OnDispose()
		{
			this._m_container = null;
		}
		public virtual INlsTextError Current
		{
			// Looks up the entry at _index and casts it to CfgNlsTextError. Anything else is
			// passed to Wrap.NlsTextError as null.
			get { unsafe { return Wrap.NlsTextError(global::MiveTra.RenneTo.Config.Library.Native.Item(this._containerRef, this._index) as global::MiveTra.RenneTo.Config.Library.CfgNlsTextError); } }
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
				// Releases only the list reference taken in the constructor.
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
