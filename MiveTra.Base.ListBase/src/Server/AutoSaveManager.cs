namespace MiveTra.Base.ListBase.Server
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Base.Logging;

	/// <summary>Auto save manager for the server.</summary>
	public class AutoSaveManager : IAutoSaveManager, IDisposable
	{
		#region constants and fields

		/// <summary>The logger for implementing classes.</summary>
		private readonly ILogger _Logger;

		/// <summary>The auto-saving mode.</summary>
		private readonly AutoSavingMode _SavingMode;

		/// <summary>The maximum cycle time in seconds for <see cref="AutoSavingMode.Cyclic" />.</summary>
		private readonly int _MaximumCycleTimeInSeconds;

		/// <summary>The worker thread.</summary>
		private Thread _WorkerThread;

		/// <summary>The worker event is used to signal the worker.</summary>
		private AutoResetEvent _WorkerEvent;

		/// <summary>The worker will terminate soon.</summary>
		private volatile bool _WorkerTerminate;

		/// <summary>A safe termination is performed. This means that all pending autosaves are performed.</summary>
		private bool _WorkerSafeOnTerminate;

		/// <summary>The worker event signalling the successful restoration finish.</summary>
		private AutoResetEvent _WorkerEventRestoreFinished;

		/// <summary>Synchronisation object for start and stopping.</summary>
		private readonly object _StartStopSync = new object();

		/// <summary>Holds all registered lists.</summary>
		private readonly Dictionary<String, AutoSavingData>
			_Lists = new Dictionary<String, AutoSavingData>(StringComparer.OrdinalIgnoreCase);

		#endregion

		#region constructor

		/// <summary>Initializes a new instance of the <see cref="AutoSaveManager" /> class.</summary>
		/// <param name="savingMode">The auto-saving mode.</param>
		/// <param name="maximumCycleTimeInSeconds">The maximum cycle time in seconds. This is the maximum time between saving the 
		///  lists. This is only meaningful in AutoSavingMode.Cyclic.</param>
		public AutoSaveManager(AutoSavingMode savingMode, Int32 maximumCycleTimeInSeconds)
		{
			this._Logger = LogManager.GetLogger(GetType());
			this._SavingMode = savingMode;
			this._MaximumCycleTimeInSeconds = maximumCycleTimeInSeconds;
		}

		/// <summary>Gets the logger.</summary>
		protected ILogger Logger
		{
			get { return this._Logger; }
		}

		#endregion

		#region properties

		/// <summary>Gets the saving mode.</summary>
		/// <value>The mode.</value>
		public AutoSavingMode SavingMode
		{
			get { return this._SavingMode; }
		}

		/// <summary>Gets the maximum cycle time in seconds. This is the maximum time between saving the lists.</summary>
		/// <value>The maximum cycle time in seconds.</value>
		public int MaximumCycleTimeInSeconds
		{
			get { return this._MaximumCycleTimeInSeconds; }
		}

		/// <summary>Gets or sets the tag.</summary>
		/// <value>The tag.</value>
		public object Tag { get; set; }

		#endregion

		#region public members

		/// <summary>Registers the list for auto save.</summary>
		/// <param name="list">The list.</param>
		/// <exception cref="System.ArgumentNullException">list must not be null.</exception>
		public void RegisterList(IListServer list)
		{
            if (list == null) throw new ArgumentNullException("list");

			lock (this._Lists)
			{
				// Names are unique regardless of case because of the dictionary comparer.
				if (this._Lists.ContainsKey(list.Name))
					throw new ArgumentException("List is already registered");

				var ald = new AutoSavingData(list);
				this._Lists.Add(list.Name, ald);

				// Lists registered before Start are connected by Start; later ones are connected
				// here.
				if (this.IsStarted)
					this.ConnectList(ald);
			}
		}

		/// <summary>Unregisters a list from auto save.</summary>
		/// <param name="list">The list.</param>
		/// <exception cref="System.ArgumentNullException">list must not be null.</exception>
		public void UnregisterList(IListServer list)
		{
			if (list == null) throw new ArgumentNullException("list");

			lock (this._Lists)
			{
				if (!this._Lists.ContainsKey(list.Name))
					throw new ArgumentException("List is not registered");

				AutoSavingData ald = this._Lists[list.Name];
				// Unsubscribe before removal so later changes of this list are no longer counted.
				this.DisconnectList(ald);
				this._Lists.Remove(list.Name);
			}
		}

		/// <summary>Starts the auto save manager.</summary>
		/// <param name="restoreLists">If lists should be restored.</param>
		public void Start(bool restoreLists)
		{
			lock (this._StartStopSync)
			{
				if (this.IsStarted)
					return;

				// Connect all currently registered lists.
				lock (this._Lists)
				{
					foreach (AutoSavingData ald in this._Lists.Values)
						this.ConnectList(ald);
				}

				if (restoreLists)
					this._WorkerEventRestoreFinished = new AutoResetEvent(false);

				this._WorkerEvent = new AutoResetEvent(false);
				this._WorkerTerminate = false;
				this._WorkerThread = new Thread(this.WorkerThread);
				// A background thread does not keep the process alive.
				this._WorkerThread.IsBackground = true;
				this._WorkerThread.Start();
			}

			if (this._WorkerEventRestoreFinished != null)
			{
				// Waits outside the start/stop lock so Start returns only after the worker has
				// restored all lists registered at start; the worker always sets this event, even
				// when restoring fails.
				this._WorkerEventRestoreFinished.WaitOne();
				this._WorkerEventRestoreFinished = null;
			}
		}

		#endregion

		#region implementation

		/// <summary>Worker thread monitoring events.</summary>
		private void WorkerThread()
		{
			// -1 makes WaitOne wait without limit, so in Immediate mode the worker wakes only when
			// signalled; in Cyclic mode e.g. 60 seconds gives 60000 ms.
			var timeout = -1;
			if (this.SavingMode == AutoSavingMode.Cyclic)
				timeout = this._MaximumCycleTimeInSeconds*1000;

			// Check if all lists should be restored first.
			if (this._WorkerEventRestoreFinished != null)
			{
				IListServer[] lists;
				lock (this._Lists)
					lists = this._Lists.Values.Select(p => p.List).ToArray();

				try
				{
					this.AutoRestoreList(lists);
				}
				catch (Exception ex)
				{
					this.Logger.Error(ex);
				}

				this._WorkerEventRestoreFinished.Set();
			}

			do
			{
				// Wait for the cycle time or until event is signalled.
				this._WorkerEvent.WaitOne(timeout);

				// Do not save anything if an emergency termination is going on.
				if (!this._WorkerSafeOnTerminate && this._WorkerTerminate)
				{
					return;
				}

				// Distill all modified lists.
				AutoSavingData[] data;
				// Counters are read and zeroed under the list lock, so changes that arrive during
				// the save below count toward the next pass.
				lock (this._Lists)
				{
					data = this._Lists.Values.Where(p => Interlocked.Read(ref p.ChangeCountSinceLastSave) > 0)
						.ToArray();

					Array.ForEach(
						data,
						p => Interlocked.Exchange(ref p.ChangeCountSinceLastSave, 0));
				}

				// Do the actual saving run
				if (data.Any())
				{
					try
					{
						this.AutoSaveList(data.Select(p => p.List).ToArray());
					}
					catch (Exception ex)
					{
						this.Logger.Error(ex);
					}
				}
			} while (!this._WorkerTerminate);
		}

		/// <summary>Called when lists should be restored.</summary>
		/// <param name="lists">The lists.</param>
		private void AutoRestoreList(IListServer[] lists)
		{
			if (lists == null) throw new ArgumentNullException("lists");
			foreach (IListServer list in lists)
				list.DoAutoRestore(this);
		}

		/// <summary>Saves all modified lists.</summary>
		/// <param name="lists">The list data to save.</param>
		protected virtual void AutoSaveList(IListServer[] lists)
		{
			if (lists == null) throw new ArgumentNullException("lists");
			foreach (IListServer list in lists)
				list.DoAutoSave(this);
		}

		/// <summary>Connects the list.</summary>
		/// <param name="asd">The auto-saving data.</param>
		private void ConnectList(AutoSavingData asd)
		{
			// The flag keeps a list from being subscribed twice, because Start and RegisterList
			// both connect.
			if (asd.Registered)
				return;

			asd.List.ListChanged += this.ListOnListChanged;
			asd.Registered = true;
		}

		/// <summary>Disconnects the list.</summary>
		/// <param name="asd">The auto-saving data.</param>
		private void DisconnectList(AutoSavingData asd)
		{
			if (asd.Registered)
			{
				asd.List.ListChanged -= this.ListOnListChanged;
				asd.Registered = false;
			}
		}

		/// <summary>Stops the auto save manager.</summary>
		/// <param name="saveBeforeStopping">if set to <c>true</c> save lists.</param>
		public void Stop(bool saveBeforeStopping)
		{
			lock (this._StartStopSync)
			{
				if (this._WorkerThread != null && this._WorkerEvent != null)
				{
					this._WorkerSafeOnTerminate = saveBeforeStopping;
					this._WorkerTerminate = true;
					this._WorkerEvent.Set();
					// The worker takes only the list lock, so joining while holding the start/stop
					// lock cannot block it; the events are disposed only after the worker has
					// exited.
					this._WorkerThread.Join();
					this._WorkerEvent.Dispose();

					if (this._WorkerEventRestoreFinished != null)
					{
						this._WorkerEventRestoreFinished.Dispose();
					}
				}
				// Cleared even when no worker ran, so IsStarted reports false and Start can run
				// again.
				this._WorkerEvent = null;
				this._WorkerThread = null;
				this._WorkerEventRestoreFinished = null;
			}
		}

		/// <summary>Gets a value indicating whether this instance has been started.</summary>
		/// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
		public bool IsStarted
		{
			get
			{
				lock (this._Lists)
				{
					return this._WorkerThread != null;
				}
			}
		}

		/// <summary>Clears the list changes.</summary>
		/// <param name="list">The list.</param>
		public void ResetListChanges(IListServer list)
		{
			if (list == null) throw new ArgumentNullException("list");

			lock (this._Lists)
			{
				foreach (var ald in this._Lists.Values)
				{
					// Same case-insensitive match as the dictionary keys.
					if (String.Equals(ald.List.Name, list.Name, StringComparison.OrdinalIgnoreCase))
					{
						Interlocked.Exchange(ref ald.ChangeCountSinceLastSave, 0);
						break;
					}
				}
			}
		}

		/// <summary>Called when a list was changed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="serverListChangedEventArgs">The server list changed event args.</param>
		private void ListOnListChanged(object sender, ServerListChangedEventArgs serverListChangedEventArgs)
		{
            IListServerInternal iListServerInternal = sender as IListServerInternal;
		    if (iListServerInternal != null)
		    {
                AutoSavingData ald;
                lock (this._Lists)
                {
                    // Keys compare case-insensitively, matching how the list was added in
                    // RegisterList.
                    ald = this._Lists[iListServerInternal.Name];
                }

                if (ald != null)
                {
                    // Incremented outside the list lock; the worker reads and zeroes the counter
                    // atomically.
                    Interlocked.Add(ref ald.ChangeCountSinceLastSave, 1);
                    this.StartImmediateSaving();
                }
		    }
		}

		/// <summary>Starts the immediate saving.</summary>
		private void StartImmediateSaving()
		{
			var workerEvent = this._WorkerEvent;
			if (this._SavingMode == AutoSavingMode.Immediate && workerEvent != null)
				workerEvent.Set();
		}

		/// <summary>Releases unmanaged and - optionally - managed resources.</summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
		/// unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// Stops without saving pending changes.
			this.Stop(false);
		}

		#endregion

		#region IDisposable Members

		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Destructor.</summary>
		~AutoSaveManager()
		{
			this.Dispose(false);
		}

		#endregion
	}
}
