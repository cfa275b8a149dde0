/*
 * Watches one settings file per Scope value and raises UpdateGlobalSettings with that scope when
 * its file is changed, created or deleted. The constructor builds a FileSystemWatcher for each
 * scope's file and creates the folder if needed, but events stay off until EnableRaisingEvents is
 * called for that scope. ChangeFrameworkUser moves the CurrentFrameworkUser watcher to another
 * user's file. The event handler, ChangeFrameworkUser and Dispose share _Sync and the _Disposed
 * flag, so callbacks that arrive after disposal are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Settings
{
    using Path = System.IO.Path;

    internal class GlobalSettingsWatcher : IDisposable
    {
        /// <summary>
        /// Holds one watcher per scope. A scope whose setup failed in the constructor has no entry,
        /// so indexing by that scope throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Scope, FileSystemWatcher> _Watchers = new Dictionary<Scope, FileSystemWatcher>();

        private readonly object _Sync = new object();

        private readonly IErrorHandler _ErrorHandler;

        private bool _Disposed;

        internal GlobalSettingsWatcher(IErrorHandler errorHandler, string currentFrameworkUser)
        {
            _ErrorHandler = errorHandler;

            foreach (var scope in Enum.GetValues(typeof(Scope)))
            {
                // Enum.GetValues returns aliased enum names as repeated values, so this keeps each
                // scope from being added twice.
                if (_Watchers.ContainsKey((Scope)scope)) continue;
                FileSystemWatcher fileSystemWatcher = null;

                // Every scope's path is resolved with the user passed in here. Only the
                // CurrentFrameworkUser watcher is later moved, by ChangeFrameworkUser.
                var settingFilePath = SettingsHelper.GetFilePath((Scope)scope, null, null, currentFrameworkUser);
                try
                {
                    var directory = Path.GetDirectoryName(settingFilePath);
                    if (!Directory.Exists(directory))
                    {
                        _Logger.DebugFormat("Create directory for settings {0}", directory);
                        Directory.CreateDirectory(directory);
                    }

                    // The filter is the bare file name, so the watcher reports only that one file
                    // in its directory.
                    fileSystemWatcher = new FileSystemWatcher(directory, Path.GetFileName(settingFilePath));
                    fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
                    fileSystemWatcher.Changed += FileSystemEventHandler;
                    fileSystemWatcher.Created += FileSystemEventHandler;
                    fileSystemWatcher.Deleted += FileSystemEventHandler;

                    _Watchers.Add((Scope)scope, fileSystemWatcher);
                }
                catch (Exception)
                {
                    // Any failure disposes the half-built watcher and leaves the scope out of the
                    // dictionary, so setup goes on for the remaining scopes.
                    if (fileSystemWatcher != null)
                    {
                        fileSystemWatcher.Dispose();
                    }
                    fileSystemWatcher = null;

                    _Logger.Warn("Something wrong with a FileSystemWatcher");
                }
            }
        }

        /// <summary>
        /// Must be called for each scope after construction, because new watchers start with events
        /// off.
        /// </summary>
        internal void EnableRaisingEvents(Scope scope)
        {
            _Watchers[scope].EnableRaisingEvents = true;
        }

        internal void ChangeFrameworkUser(string currentFrameworkUser)
        {
            lock (_Sync)
            {
                if (_Disposed)
                {
                    return;
                }

                try
                {
                    var settingsFilePath = SettingsHelper.GetFilePath(Scope.CurrentFrameworkUser, null, null, currentFrameworkUser);
                    var directory = Path.GetDirectoryName(settingsFilePath);
                    if (!Directory.Exists(directory))
                    {
                        _Logger.DebugFormat("Create directory for settings {0}", directory);
                        Directory.CreateDirectory(directory);
                    }

                    // The dictionary keeps the same watcher object, so the reference lookup in
                    // OnChangedInternal still maps it to CurrentFrameworkUser after Path and
                    // Filter change.
                    var watcher = _Watchers[Scope.CurrentFrameworkUser];
                    watcher.Path = directory;
                    watcher.Filter = Path.GetFileName(settingsFilePath);
                }
                catch (IOException ex)
                {
                    if (_Logger.IsErrorEnabled)
                    {
                        _Logger.Error("Can't create settings folder for " + currentFrameworkUser, ex);
                    }
                    // Both an IO error and an access error here end in FatalApplicationExit.
                    _ErrorHandler.FatalApplicationExit("Can't create settings folder for " + currentFrameworkUser);
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (_Logger.IsErrorEnabled)
                    {
                        _Logger.Error("Can't create settings folder for " + currentFrameworkUser, ex);
                    }
                    _ErrorHandler.FatalApplicationExit("Can't create settings folder for " + currentFrameworkUser);
                }
            }
        }

        private void FileSystemEventHandler(object sender, FileSystemEventArgs e)
        {
            lock (_Sync)
            {
                if (_Disposed)
                {
                    return;
                }

                // The sender is the watcher that fired, which is used to map the event back to its
                // scope.
                OnChangedInternal(sender as FileSystemWatcher, e.FullPath);
            }
        }

        internal event EventHandler<ScopeEventArgs> UpdateGlobalSettings;

        private void OnChangedInternal(FileSystemWatcher fileSystemWatcher, string changedFile)
        {
            if (fileSystemWatcher == null)
            {
                return;
            }

            // Drops events for any other path. For example, with directory C:\s and filter a.xml,
            // only a FullPath of exactly C:\s\a.xml passes, because string.Equals compares by
            // ordinal and is case-sensitive.
            if (!Path.Combine(fileSystemWatcher.Path, fileSystemWatcher.Filter).Equals(changedFile))
            {
                return;
            }

            // Finds the scope by reference identity, since each scope owns a distinct watcher
            // object.
            var scope = _Watchers.Where(w => ReferenceEquals(fileSystemWatcher, w.Value)).Select(w => w.Key).First();
            RaiseUpdateGlobalSettings(scope);
        }

        private void RaiseUpdateGlobalSettings(Scope scope)
        {
            // Does nothing when there are no subscribers. Handlers run on the watcher's callback
            // thread while _Sync is still held.
            if (UpdateGlobalSettings != null)
            {
                UpdateGlobalSettings(this, new ScopeEventArgs { Scope = scope });
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_Sync)
                {
                    if (_Disposed)
                    {
                        return;
                    }

                    // The flag is set under the lock before teardown, so any handler that gets the
                    // lock afterwards returns early, and a second Dispose returns above.
                    _Disposed = true;
                }

                // Each watcher is stopped, unhooked from the handler and then disposed.
                foreach (var watcher in _Watchers)
                {
                    if (watcher.Value.EnableRaisingEvents)
                    {
                        watcher.Value.EnableRaisingEvents = false;
                    }
                    watcher.Value.Changed -= FileSystemEventHandler;
                    watcher.Value.Created -= FileSystemEventHandler;
                    watcher.Value.Deleted -= FileSystemEventHandler;

                    watcher.Value.Dispose();
                }

                lock (_Sync)
                {
                    // Empties the dictionary under the lock that handler callbacks also take.
                    _Watchers.Clear();
                }
            }
        }

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(GlobalSettingsWatcher));
    }
}
