/*
 * Lets many objects listen for Windows messages through one hidden window per process. The first
 * constructor on Windows starts a background thread that creates that window and then runs its
 * message loop forever. Each instance registers itself with the shared window and lists the
 * message ids it cares about. For every incoming message, the loop raises MessageReceiving on all
 * live receivers, then MessageReceived on all of them, with a null sender. The handler runs
 * directly on the loop thread, or is queued through the receiver's ISynchronizeInvoke when that
 * object reports InvokeRequired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using MiveTra.Base.Logging;

namespace MiveTra.Base
{
	/// <summary>
	/// This class encapsulates a mechanism that makes it
	/// possible to listen for special windows messages.
	/// <br/>
	/// Basis for this mechanism is a internal message window
	/// that receives messages and distributes then further to
	/// the respective listeners.
	/// </summary>
	public class WindowMessageReceiver
	{
		#region enclosed types

		private class MessageWindow
		{
			public MessageWindow()
			{
				_Lock = new object();
				// Receivers are held weakly, so registering does not keep them alive; collected
				// receivers give a null Target and are skipped during dispatch.
				_MessageReceivers = new List<WeakReference>();

				// Create the message-only window
				// First get a handle to the current process
				IntPtr instance = Process.GetCurrentProcess().Handle;

				// Now create a simple window using the "STATIC" wndclass
				IntPtr windowHandle = NativeMethods.CreateWindowEx(0, "static", "MessageReceiver", 0, 0, 0, 0, 0,
				                                                   IntPtr.Zero, IntPtr.Zero, instance, IntPtr.Zero);

				if (windowHandle == IntPtr.Zero)
				{
					// The error code is read before logging, so a call made by the logger cannot
					// overwrite it.
					int lastError = Marshal.GetLastWin32Error();
					_Logger.Error("Could not create window for window messages.");
					throw new Win32Exception(lastError);
				}

				_WindowHandle = new HandleRef(null, windowHandle);
			}

			public void RegisterMessageReceiver(WindowMessageReceiver receiver)
			{
				lock (_Lock)
				{
					var receivers = from reference in
					             	this._MessageReceivers
					             select reference.Target;

					// Compares by Target, so a live receiver is added at most once.
					if (!receivers.Contains(receiver))
					{
						this._MessageReceivers.Add(new WeakReference(receiver));
					}
				}
			}

			public void Start()
			{
				lock (_Lock)
				{
					// A second call returns at once, so only one loop ever pumps this window.
					if (_Running)
					{
						return;
					}

					_Running = true;
				}

				if (_WindowHandle.Handle == IntPtr.Zero)
				{
					return;
				}

				IntPtr windowHandle = _WindowHandle.Handle;

				NativeMethods.Msg msg = default(NativeMethods.Msg);
				while (true)
				{
					// Returns 0 on WM_QUIT, which ends the loop, and -1 on error, which is logged
					// while the loop keeps going.
					int ret = NativeMethods.GetMessageW(ref msg, windowHandle, 0, 0);
					if (ret != 0)
					{
						if (ret == -1)
						{
							_Logger.Debug("Error while receiving message");
						}
						else
						{
							// Notify our message receivers not in our main thread

							lock (_Lock)
							{
								// Works on a snapshot taken under _Lock, so
								// RegisterMessageReceiver blocks until this message has been fully
								// dispatched.
								WeakReference[] receivers = _MessageReceivers.ToArray();
								NotifyAllReceivers(receivers, msg, w => w.MessageReceiving);
								NotifyAllReceivers(receivers, msg, w => w.MessageReceived);
							}
						}
					}
					else
					{
						break;
					}
				}
			}

            private static void NotifyAllReceivers(IEnumerable<WeakReference> messageReceivers, NativeMethods.Msg msg, Func<WindowMessageReceiver, EventHandler<MessageReceivedEventArgs>> getReceiver)
			{
				foreach (WeakReference reference in messageReceivers)
				{
					var receiver = reference.Target as WindowMessageReceiver;
					if (receiver != null)
					{
						FireEvent(receiver, msg, () => getReceiver(receiver));
					}
				}
			}

			private static void FireEvent(WindowMessageReceiver receiver, NativeMethods.Msg msg, Func<EventHandler<MessageReceivedEventArgs>> eventHandler)
			{
				// The reader lock covers only reading the filter, the handler and the invoker; it
				// is released before the handler runs, so a handler can call RegisterMessage
				// without blocking on its own lock.
				receiver._ReceiverLock.AcquireReaderLock(Timeout.Infinite);

				bool receiveMessage;
				EventHandler<MessageReceivedEventArgs> handler;
				ISynchronizeInvoke synchronizeInvoke;

				try
				{
					receiveMessage = receiver._MessagesToListen.Contains(msg.message);
					handler = eventHandler();
					synchronizeInvoke = receiver._SynchronizeInvoke;
				}
				finally
				{
					receiver._ReceiverLock.ReleaseReaderLock();
				}

				if (receiveMessage && handler != null)
				{
					try
					{
						var message = WindowMessage.Create(msg.hwnd, msg.message, msg.wParam, msg.lParam);
						// BeginInvoke queues the handler on the invoker's thread and does not wait
						// for it to finish.
						if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
						{
							synchronizeInvoke.BeginInvoke(handler, new object[]
							                                       {null, new MessageReceivedEventArgs(message)});
						}
						else
						{
							handler(null, new MessageReceivedEventArgs(message));
						}
					}
					catch(Exception ex)
					{
						// Exceptions are logged and swallowed, so one failing handler cannot stop
						// the loop or the other receivers.
						_Logger.Error("Error during invoke of delegate", ex);
					}
				}
			}

			private readonly object _Lock;
			private readonly List<WeakReference> _MessageReceivers;
			private HandleRef _WindowHandle;
			private bool _Running;
		}

		#endregion

		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(WindowMessageReceiver));
		private static readonly object _InitializeLock = new object();
		private readonly ReaderWriterLock _ReceiverLock = new ReaderWriterLock();
		/// <summary>
		/// Shared by all instances and created once, by the first constructor that runs on Windows.
		/// </summary>
		private static MessageWindow _MessageWindow;
		/// <summary>
		/// Ids of the messages this instance forwards; every other message is ignored for it.
		/// </summary>
		private readonly List<int> _MessagesToListen;
		private readonly ISynchronizeInvoke _SynchronizeInvoke;
		public event EventHandler<MessageReceivedEventArgs> MessageReceiving;
		public event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>
		/// Creates a window-message receiver.
		/// </summary>
		/// <param name="synchronizeInvoke">
		/// Provides methods to execute a delegate in a
		/// synchronized way. If set, message handlers will
		/// be called from its internal thread.
		/// </param>
		public WindowMessageReceiver(ISynchronizeInvoke synchronizeInvoke = null)
		{
			_SynchronizeInvoke = synchronizeInvoke;
			_MessagesToListen = new List<int>();

			// Without the Windows message system the receiver stays inert.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;

			lock (_InitializeLock)
			{
				if (_MessageWindow == null)
				{
					// The window is created on the thread that pumps it, because GetMessage only
					// retrieves messages for windows owned by the calling thread.
					using (var mre = new ManualResetEvent(false))
					{
						var thread =
							new Thread(
								() =>
									{
										_MessageWindow = new MessageWindow();
										// Signalled before Start, because Start blocks for the
										// whole life of the loop.
										mre.Set();
										_MessageWindow.Start();
									}) {Name = "MessageEvents message loop", IsBackground = true};
						thread.Start();
						mre.WaitOne();
					}
				}
			}

			_MessageWindow.RegisterMessageReceiver(this);
		}

		public void RegisterMessage(int message)
		{
			this._ReceiverLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Adding the same id twice has no extra effect, because dispatch only checks
				// Contains.
				this._MessagesToListen.Add(message);
			}
			finally
			{
				this._ReceiverLock.ReleaseWriterLock();
			}
		}
	}
}
