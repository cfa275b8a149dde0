/*
 * Keeps one process per name and login session. A named mutex decides which process is first, and
 * only that process creates a named shared-memory block. A later process calls
 * NotifyOtherInstance, which takes a second named mutex, writes a marker string, its arguments and
 * a closing zero byte after a four-byte reserved area, then releases the mutex. In the first
 * process, subscribing to NotifyMe or TerminateMe starts a background thread that repeatedly takes
 * the same mutex, reads the block, clears it and raises the events, on the dispatcher when one is
 * given. Dispose releases the ownership mutex, removes handlers, stops the thread and closes the
 * block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using MiveTra.Base.Logging;

namespace MiveTra.Base
{
  public class SingleInstance : IDisposable
  {
    /// <summary>
    /// Size of the argument area. The mapped block is this plus the four reserved bytes, so the
    /// length-prefixed marker, the arguments and the closing byte must fit in 4096 bytes.
    /// </summary>
    protected const long SharedMemoryCapacity = 4096L;
    private const string _FirstLineIdentifier = "SingleInstanceArguments";
    protected const int ProcessIdBytesLength = 4;
    private const string _TerminateCommand = "-Terminate";
    private const int _WaitInMilliseconds = 500;
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(SingleInstance));
    private Mutex _SingleInstanceMutex;
    private readonly string _SingleInstanceIdentifier;
    private Thread _WaitForOtherInstancesThread;
    private bool _FirstInstance;
    private readonly ISynchronizeInvoke _Dispatcher;

    protected string ReactivateMutexName { get; private set; }

    protected string SharedMemoryNameForCommunication { get; private set; }

    protected MemoryMappedFile SharedMemoryCommunicationFile { get; private set; }

    private bool _IsDisposed;

    private bool _OtherInstanceArgumentWatcherThreadActive;

    private bool _OtherInstanceChecked;

    /// <summary>
    /// The default name is the process name with ".vshost" removed, so "App.vshost" and "App" map
    /// to the same identity.
    /// </summary>
    public SingleInstance(ISynchronizeInvoke dispatcher = null)
      : this(Process.GetCurrentProcess().ProcessName.Replace(".vshost", string.Empty), dispatcher)
    {
    }

    public SingleInstance(string uniqueName, ISynchronizeInvoke dispatcher = null)
    {
      _Dispatcher = dispatcher;
      // The session id is appended, so name "App" in session 2 gives "App_2" and each login
      // session gets its own mutex names and memory block.
      string id = "_" +Process.GetCurrentProcess().SessionId.ToString(CultureInfo.InvariantCulture);
      _SingleInstanceIdentifier = uniqueName + id;
      ReactivateMutexName = _SingleInstanceIdentifier + "_Reactivate";
      SharedMemoryNameForCommunication = _SingleInstanceIdentifier + "_Share";
      // Created without initial ownership; ownership is only claimed in IsAnyOtherInstanceRunning.
      _SingleInstanceMutex = new Mutex(false, _SingleInstanceIdentifier);
    }

    /// <summary>
    /// Returns true when the ownership mutex cannot be acquired within the timeout. Only the
    /// process that acquires it creates the shared block, so the watcher and NotifyOtherInstance
    /// depend on this call having run in the first instance.
    /// </summary>
    public virtual bool IsAnyOtherInstanceRunning(int millisecondsTimeout = 0)
    {
      _OtherInstanceChecked = true;
      try
      {
        _FirstInstance = _SingleInstanceMutex.WaitOne(millisecondsTimeout);
      }
      catch (AbandonedMutexException)
      {
        // The wait still acquires an abandoned mutex, so this process counts as the first.
        _FirstInstance = true;
        _Logger.WarnFormat("Another instance of this application was closed without release");
      }
      if (_FirstInstance)
      {
        SharedMemoryCommunicationFile = MemoryMappedFile.CreateOrOpen(SharedMemoryNameForCommunication,
            SharedMemoryCapacity + ProcessIdBytesLength);
      }
      else
      {
        _Logger.WarnFormat("Another instance of this application current running");
      }
      return !_FirstInstance;
    }

    /// <summary>
    /// With null args, this process's own command line is sent without index 0, the executable
    /// path. Returns false when no block exists yet or the reactivation mutex was abandoned.
    /// </summary>
    public bool NotifyOtherInstance(IEnumerable<string> args = null)
    {
      if (args == null)
        args = Environment.GetCommandLineArgs().Skip(1);

      try
      {
        using (var mmf = MemoryMappedFile.OpenExisting(SharedMemoryNameForCommunication))
        {
          using (var silentWakeup = new Mutex(false, ReactivateMutexName))
          {
            // Wait until other client has finished reading.
            silentWakeup.WaitOne();
            MemoryMappedViewStream stream = null;
            try
            {
              // Offset 0 is process Id!
              stream = mmf.CreateViewStream(ProcessIdBytesLength, SharedMemoryCapacity);
              using (var writer = new BinaryWriter(stream))
              {
                // Ownership of the stream passes to the writer here, so the finally block only
                // disposes it if the BinaryWriter constructor failed.
                stream = null;
                // Every string is written with a length prefix. The reader needs this marker
                // first, and the final zero byte reads back as an empty string that ends the list,
                // so an empty argument would also end it on the reading side.
                writer.Write(_FirstLineIdentifier);
                foreach (var arg in args)
                {
                  writer.Write(arg);
                }
                writer.Write((byte)0);
              }
            }
            finally
            {
              if (stream != null)
                stream.Dispose();
              // Released on a failed write too, so the watcher is not left with an abandoned mutex.
              silentWakeup.ReleaseMutex();
            }
          }
        }
        return true;
      }
      catch (AbandonedMutexException ex)
      {
        _Logger.Warn("Another client with this Mutex crashes.", ex);
        return false;
      }
      catch (FileNotFoundException ex)
      {
        _Logger.Warn("Memory-mapped file does not exist. First instance maybe not exist.", ex);
        return false;
      }
    }

    private event EventHandler<CommandLineArgumentsEventArgs> _NotifyMe;

    /// <summary>
    /// The watcher is activated before the handler is added, so its null check can tell whether
    /// this is the first subscriber of either event. Removing the last handler stops it.
    /// </summary>
    public event EventHandler<CommandLineArgumentsEventArgs> NotifyMe
    {
      add
      {
        ActivateWatcher();
        _NotifyMe += value;
      }
      remove
      {
        _NotifyMe -= value;
        DeactivateWatcher();
      }
    }

    /// <summary>
    /// Sends "-Terminate" as the only argument. With waitForExit, polls the ownership mutex in 100
    /// ms waits until this process acquires it. The result reflects only the notification.
    /// </summary>
    public bool TerminateOtherInstance(bool waitForExit = false)
    {
      var result = NotifyOtherInstance(new[] { _TerminateCommand });
      if(waitForExit)
      {
        while (IsAnyOtherInstanceRunning(100))
        {
        }
      }
      return result;
    }

    private event EventHandler _TerminateMe;

    public event EventHandler TerminateMe
    {
      add
      {
        ActivateWatcher();
        _TerminateMe += value;
      }
      remove
      {
        _TerminateMe -= value;
        DeactivateWatcher();
      }
    }

    private void ActivateWatcher()
    {
      // The watcher reads SharedMemoryCommunicationFile, which exists only after a successful
      // ownership check.
      if (!_OtherInstanceChecked)
        IsAnyOtherInstanceRunning(100);
      _OtherInstanceArgumentWatcherThreadActive = true;
      // Both events are still empty only for the first subscriber, so one thread serves both
      // events.
      if (_NotifyMe == null && _TerminateMe == null)
      {
        _WaitForOtherInstancesThread = new Thread(OtherInstanceArgumentWatcherThread);
        _WaitForOtherInstancesThread.IsBackground = true;
        _WaitForOtherInstancesThread.Name = "OtherInstanceArgumentWatcherThread";
        _WaitForOtherInstancesThread.Start();
      }
    }

    /// <summary>
    /// Clearing the flag ends the loop after its current pass. StopWaitForOtherInstancesThread then
    /// waits up to 500 ms before aborting the thread.
    /// </summary>
    private void DeactivateWatcher()
    {
      if (_NotifyMe == null && _TerminateMe == null)
      {
        _OtherInstanceArgumentWatcherThreadActive = false;
        StopWaitForOtherInstancesThread();
      }
    }

    /// <summary>
    /// Each pass takes the reactivation mutex, reads the block, releases the mutex and sleeps 500
    /// ms. NotifyOtherInstance holds the same mutex while writing, so reads and writes never
    /// overlap.
    /// </summary>
    private void OtherInstanceArgumentWatcherThread()
    {
      try
      {
        using (var mutex = new Mutex(false, ReactivateMutexName))
        {
          while (!_IsDisposed && _OtherInstanceArgumentWatcherThreadActive)
          {
            mutex.WaitOne();
            BinaryReader reader = null;
						MemoryMappedViewStream sharedMemoryCommunicationStream = null;
            try
            {
              try {
            // In a non-first process the block is null, so the pass only cycles the mutex; the
            // finally block still releases and sleeps.
            if (SharedMemoryCommunicationFile == null)
              continue;

            // Offset 0 is process Id!
            sharedMemoryCommunicationStream =
                SharedMemoryCommunicationFile.CreateViewStream(ProcessIdBytesLength,
                                                               SharedMemoryCapacity);
            reader = new BinaryReader(sharedMemoryCommunicationStream);
            var line = reader.ReadString();
            // A fresh or cleared block starts with a zero length prefix, so ReadString returns
            // empty and nothing is raised.
            if (!string.IsNullOrEmpty(line) && line.Equals(_FirstLineIdentifier, StringComparison.Ordinal))
            {
              var receivedArgs = new List<string>();
              while (true)
              {
                line = reader.ReadString();
                if (string.IsNullOrEmpty(line))
                  break;

                receivedArgs.Add(line);
              }

              // Zeroing the marker's length prefix keeps the same arguments from being raised
              // again on the next pass.
              sharedMemoryCommunicationStream.Seek(0, SeekOrigin.Begin);
              sharedMemoryCommunicationStream.WriteByte(0);

              OnActivateFirstInstance(receivedArgs);
            }
              }
              catch(Exception ex)
              {
              _Logger.Error(null, ex);
              throw;
              }
            }
            finally
            {
              mutex.ReleaseMutex();
              if (reader != null)
                reader.Dispose();

              // Sleeping after the release gives a waiting NotifyOtherInstance a chance to take
              // the mutex.
              Thread.Sleep(_WaitInMilliseconds);
            }
          }
        }
      }
      catch (FileNotFoundException fex)
      {
        _Logger.Warn("Memory-mapped file does not exist.", fex);
      }
      catch (IOException ioex)
      {
        _Logger.Warn("Memory-mapped corrupt", ioex);
      }
      catch (AbandonedMutexException ex)
      {
        _Logger.Warn("Mutex was not closed", ex);
      }
      catch (ThreadAbortException ex)
      {
        _Logger.Debug("Single instance thread aborted", ex);
      }
      catch (Exception ex)
      {
        _Logger.Error(null, ex);
        throw;
      }
    }

    /// <summary>
    /// Without a dispatcher, handlers run on the watcher thread. BeginInvoke queues them without
    /// waiting. TerminateMe is raised after NotifyMe, and only when an argument equals "-Terminate"
    /// ordinally.
    /// </summary>
    private void OnActivateFirstInstance(IEnumerable<string> args)
    {
      var notifyMe = _NotifyMe;
      if (notifyMe != null)
      {
        var e = new CommandLineArgumentsEventArgs(args);
        if (_Dispatcher == null)
        {
          notifyMe(this, e);
        }
        else
        {
          _Dispatcher.BeginInvoke(notifyMe, new object[] { this, e });
        }
      }
      if (args.Contains(_TerminateCommand, StringComparer.Ordinal))
      {
        var terminateMe = _TerminateMe;
        if (terminateMe != null)
        {
          if (_Dispatcher == null)
          {
            terminateMe(this, EventArgs.Empty);
          }
          else
          {
            _Dispatcher.BeginInvoke(terminateMe, new object[] { this, EventArgs.Empty });
          }
        }
      }
    }


    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the first instance owns the ownership mutex. The ApplicationException catch covers a
    /// release from a thread that does not own it. Handlers are removed through the public
    /// accessors so the last removal also runs DeactivateWatcher.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (disposing && !_IsDisposed)
      {
        _IsDisposed = true;
        if (_SingleInstanceMutex != null)
        {
          if (_FirstInstance)
          {
            try
            {
              _SingleInstanceMutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
              //hint: not owned
            }
          }
          _SingleInstanceMutex.Close();
          _SingleInstanceMutex = null;
        }
        var notify = _NotifyMe;
        if (notify != null)
        {
          var handlerList = notify.GetInvocationList();
          foreach(var handlerItem in handlerList)
          {
            var registeredEvent = (EventHandler<CommandLineArgumentsEventArgs>)handlerItem;
            NotifyMe -= registeredEvent;
          }
        }
        var terminate = _TerminateMe;
        if (terminate != null)
        {
          var handlerList = terminate.GetInvocationList();
          foreach (var handlerItem in handlerList)
          {
            var registeredEvent = (EventHandler)handlerItem;
            TerminateMe -= registeredEvent;
          }
        }

        StopWaitForOtherInstancesThread();

        if (SharedMemoryCommunicationFile != null)
        {
          SharedMemoryCommunicationFile.Dispose();
          SharedMemoryCommunicationFile = null;
        }
      }
    }

    private void StopWaitForOtherInstancesThread()
    {
      // The join is skipped on the watcher thread itself, since a thread cannot wait for its own
      // end.
      if (_WaitForOtherInstancesThread != null && !ReferenceEquals(Thread.CurrentThread, _WaitForOtherInstancesThread))
      {
        if (!_WaitForOtherInstancesThread.Join(_WaitInMilliseconds))
        {
          _WaitForOtherInstancesThread.Abort();
        }
      }
    }
  }
}
