/*
 * Runs registered cleanup callbacks when the current AppDomain unloads or the process exits, and
 * declares an exception for OpenMP use across appdomains. The static constructor creates the lock
 * first and then the single instance. That instance's constructor hooks one handler to both
 * events. AddHandler pushes callbacks under the lock, and SingletonDomainUnload takes the same
 * lock and invokes each callback.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
	//=============================================================================
	// Class: OpenMPWithMultipleAppdomainsException
	//=============================================================================
	// - The exception that is thrown when OpenMP is used with multiple appdomains.
	//-----------------------------------------------------------------------------
	[Serializable()]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		/// <summary>
		/// Deserialization constructor; it hands the stored state to Exception so that a serialized
		/// instance can be rebuilt.
		/// </summary>
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
		   : base(info, context)
		{}

		public OpenMPWithMultipleAppdomainsException() {}
	}


	//=============================================================================
	// Class: ModuleUninitializer
	//=============================================================================
	// - Uninitializes the config-dll. 
	// The uninitialization is done when either DomainUnload or ProcessExit events occur. 
	// By this, all objects in the unmanaged memory can be destroyed when needed.
	//-----------------------------------------------------------------------------
	internal class ModuleUninitializer : Stack
	{
		// singleton class => use _ModuleUninitializer

		private static object @lock;

		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		internal static ModuleUninitializer _ModuleUninitializer;

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler singletonDomainUnload = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += singletonDomainUnload;
			// One delegate serves both events, so the same callback list runs from whichever event
			// is raised.
			AppDomain.CurrentDomain.ProcessExit += singletonDomainUnload;
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try{
				// The ref overload sets lockTaken only once the lock is held, so the finally block
				// releases the lock only if it was actually acquired.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler in advance so that it can run inside the constrained region
				// at unload time.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}finally{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		[PrePrepareMethod][SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try{
				Monitor.Enter(@lock, ref lockTaken);
				// Stack enumeration starts at the top, so callbacks run in reverse order of
				// registration: if A and then B were added, B runs first.
				foreach (object currentObject in this)
				{
					((EventHandler) currentObject).Invoke(source, arguments);
				}
			}finally{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}
