/*
 * Caches global settings per scope and hands out typed values, setting objects and application
 * settings built on them. Each scope's settings are loaded on first request, and from then on the
 * watcher is asked to report changes for that scope. A watcher report or a change of the framework
 * user reloads only the scopes already cached, then raises UpdateGlobalSettings. The framework
 * user is itself a machine-scope setting read in the constructor. Its Changed event feeds the
 * CurrentFrameworkUser setter, which moves the watcher to the new user before reloading.
 */
namespace MiveTra.Base.Settings
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using MiveTra.Base.Interfaces;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Manages global and application settings.
    /// </summary>
    public class SettingsManager : ISettingsManager, IDisposable
    {
        #region constants

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(SettingsManager));

        #endregion

        #region fields

        private readonly IErrorHandler _ErrorHandler;
        /// <summary>
        /// Not readonly because Dispose sets it to null; GetGlobalSettings checks for null before
        /// using it, which also covers the first settings load in the constructor, before it is
        /// assigned.
        /// </summary>
        private GlobalSettingsWatcher _GlobalSettingsWatcher;
        /// <summary>
        /// Kept so its Changed handler can be detached in Dispose.
        /// </summary>
        private readonly IGlobalSetting<string> _CurrentFrameworkUserSetting;
        /// <summary>
        /// Used to build the file path whenever a scope is loaded or reloaded.
        /// </summary>
        private string _CurrentFrameworkUser;

        /// <summary>
        /// Guarded by _Sync; a scope appears here only after its first GetGlobalSettings call.
        /// </summary>
        private readonly Dictionary<Scope, CustomerSettings> _GlobalScopes = new Dictionary<Scope, CustomerSettings>();
        private readonly object _Sync = new object();

        /// <summary>
        /// Keys are compared ignoring case, so instance names "A" and "a" share one entry; the
        /// table itself serves as the lock object.
        /// </summary>
        private readonly Hashtable _ApplcationSettingsMap = new Hashtable(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsManager"/> class.
        /// </summary>     
        public SettingsManager(IErrorHandler errorHandler)
        {
            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            _ErrorHandler = errorHandler;

            // Runs before _GlobalSettingsWatcher and _CurrentFrameworkUser are set, so the
            // LocalMachine file is loaded with a null user and GetGlobalSettings enables no
            // watcher events; the EnableRaisingEvents call below makes up for the latter.
            _CurrentFrameworkUserSetting = GetGlobalSetting("UserManagement", "CurrentFrameworkUser", Scope.LocalMachine, "machine");
            _CurrentFrameworkUser = _CurrentFrameworkUserSetting.Value;

            _GlobalSettingsWatcher = new GlobalSettingsWatcher(_ErrorHandler, _CurrentFrameworkUser);
            _GlobalSettingsWatcher.UpdateGlobalSettings += GlobalSettingsWatcherUpdateGlobalSettings;

            _GlobalSettingsWatcher.EnableRaisingEvents(Scope.LocalMachine);

            // Subscribed last, so a user change can only arrive once the watcher it redirects
            // exists.
            _CurrentFrameworkUserSetting.Changed += CurrentFrameworkUserSettingChanged;

            _Logger.Debug("SettingsManager created");
        }
    
        #endregion

        #region attributes    

        /// <summary>
        /// Gets or sets the current framework user.
        /// </summary>
        /// <value>
        /// The current framework user.
        /// </value>
        internal string CurrentFrameworkUser
        {
            get
            {
                return _CurrentFrameworkUser;
            }

            set
            {
                // The ordinal compare is case-sensitive: assigning the same value again does
                // nothing, while "x" to "X" still counts as a change.
                if (string.CompareOrdinal(value, _CurrentFrameworkUser) != 0)
                {
                    if (_Logger.IsDebugEnabled)
                    {
                        _Logger.DebugFormat("New CurrentFrameworkUser {0}", value);
                    }

                    // Updated before the reload because ReplaceGlobalSettings reads
                    // CurrentFrameworkUser to build the new file path.
                    _CurrentFrameworkUser = value;
                    _GlobalSettingsWatcher.ChangeFrameworkUser(value);
                    RaiseUpdateGlobalSettings(Scope.CurrentFrameworkUser);
                    OnCurrentFrameworkUserChanged();
                }
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Passes the machine-scope setting's new value to the property setter, which decides
        /// whether anything changed.
        /// </summary>
        private void CurrentFrameworkUserSettingChanged(object sender, SettingsChangeEventArgs<string> e)
        {
            CurrentFrameworkUser = e.Setting.Value;
        }

        /// <summary>
        /// This event occurs when the CurrentFrameworkUser has been changed
        /// </summary>
        internal event EventHandler CurrentFrameworkUserChanged;

        /// <summary>
        /// Raises the <see cref="E:CurrentFrameworkUserChanged"/> event.
        /// </summary>
        private void OnCurrentFrameworkUserChanged()
        {
            var handler = CurrentFrameworkUserChanged;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Called when [update global settings].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ScopeEventArgs"/> instance containing the event data.</param>
        private void GlobalSettingsWatcherUpdateGlobalSettings(object sender, ScopeEventArgs e)
        {
            RaiseUpdateGlobalSettings(e.Scope);
        }

        /// <summary>
        /// This event occurs when the global settings are updated
        /// </summary>
        internal event EventHandler<ScopeEventArgs> UpdateGlobalSettings;


        #region methods

        /// <summary>
        /// Reloads first so that UpdateGlobalSettings handlers read the new settings; reached from
        /// both the watcher and the user setter.
        /// </summary>
        private void RaiseUpdateGlobalSettings(Scope scope)
        {
            ReplaceGlobalSettings(scope);

            var handler = UpdateGlobalSettings;
            if (handler != null)
            {
                handler.Invoke(this, new ScopeEventArgs { Scope = scope });
            }
        }

        /// <summary>
        /// Only cached scopes are reloaded; an unloaded scope is read fresh, with the current user,
        /// on its first GetGlobalSettings call.
        /// </summary>
        private void ReplaceGlobalSettings(Scope scope)
        {
            lock (_Sync)
            {
                if (_GlobalScopes.ContainsKey(scope))
                {
                    if (_Logger.IsInfoEnabled)
                    {
                        _Logger.InfoFormat("Load new global settings file for {0}", scope);
                    }

                    // The swap also takes the replaced instance's SyncAccess lock, so any code
                    // holding that lock on the old instance finishes before the entry points to
                    // the new one.
                    lock (_GlobalScopes[scope].SyncAccess)
                    {
                        _GlobalScopes[scope] = CustomerSettings.Load(_ErrorHandler, SettingsHelper.GetFilePath(scope, null, null, CurrentFrameworkUser));
                    }
                }
            }
        }
        #endregion

        #endregion

        #region public methods

        /// <summary>
        /// Returns the cached settings or loads them on first request; holding _Sync keeps two
        /// threads from loading the same scope, where the second Add would throw on a duplicate
        /// key.
        /// </summary>
        internal CustomerSettings GetGlobalSettings(Scope scope)
        {
            lock (_Sync)
            {
                if (_GlobalScopes.ContainsKey(scope))
                {
                    return _GlobalScopes[scope];
                }

                if (_Logger.IsInfoEnabled)
                {
                    _Logger.InfoFormat("First load of globel settings file for scope {0}", scope);
                }

                var path = SettingsHelper.GetFilePath(scope, null, null, CurrentFrameworkUser);
                var globalSettings = CustomerSettings.Load(_ErrorHandler, path);

                // Null during construction and after Dispose; the scope is then still loaded and
                // cached, but no change events are enabled for it.
                if (_GlobalSettingsWatcher != null)
                {
                    _GlobalSettingsWatcher.EnableRaisingEvents(scope);
                }

                _GlobalScopes.Add(scope, globalSettings);        
                return globalSettings;
            }
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        /// <param name="key">The key.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public T GetGlobalValue<T>(string path, string key, Scope scope, T defaultValue)
        {
            // A missing entry yields defaultValue; a present one is cast to T, so a stored value
            // of another type, such as a boxed int read as long, throws InvalidCastException
            // instead of falling back.
            var globalSettings = GetGlobalSettings(scope);
            var setting = globalSettings.FindCustomSetting(path, key);
            return setting == null ? defaultValue : (T)setting.Value;
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="key">The key.</param>
        /// <param name="scope">The scope.</param>
        /// <returns></returns>
        public object GetGlobalValue(string path, string key, Scope scope)
        {
            var globalSettings = GetGlobalSettings(scope);
            var setting = globalSettings.FindCustomSetting(path, key);
            // Null both for a missing entry and for an entry whose value is null.
            return setting == null ? null : setting.Value;
        }

        /// <summary>
        /// Gets the global setting.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        /// <param name="key">The key.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public IGlobalSetting<T> GetGlobalSetting<T>(string path, string key, Scope scope, T defaultValue)
        {
            // Each call builds a new GlobalSetting holding a snapshot of the value and
            // description; a missing entry gives defaultValue with an empty description.
            var globalSettings = GetGlobalSettings(scope);
            var setting = globalSettings.FindCustomSetting(path, key);
            
            var value = setting == null ? defaultValue : (T)setting.Value;
            var description = setting == null ? string.Empty : setting.Description;

            return new GlobalSetting<T>(this, defaultValue, scope) { Key = key, Description = description, Path = path, Value = value };
            
        }

        /// <summary>
        /// Creates the application settings.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        public IApplicationSettings CreateApplicationSettings(string instance = null)
        {
            // Makes a new object on every call; GetOrCreateApplicationSettings shares one per
            // instance name.
            return new ApplicationSettings(_ErrorHandler, this, ApplicationName.Title, instance);
        }

        /// <summary>
        /// Gets or creates the application settings.
        /// </summary>
        /// <param name="instance">The instance.</param>
        public IApplicationSettings GetOrCreateApplicationSettings(string instance = null)
        {
            lock (_ApplcationSettingsMap)
            {
                // not null for HashTable
                if (instance == null)
                {
                    // A null and an empty instance therefore map to one entry, and
                    // CreateApplicationSettings receives the empty string, not null.
                    instance = string.Empty;
                }

                if (_ApplcationSettingsMap.Contains(instance))
                {
                    return (IApplicationSettings)_ApplcationSettingsMap[instance];
                }

                // create one if there is none
                var applicationSettings = CreateApplicationSettings(instance);
                // Created and stored while the table lock is held, so concurrent callers with the
                // same name get one object.
                _ApplcationSettingsMap.Add(instance, applicationSettings);
                return applicationSettings;
            }
        }

        /// <summary>
        /// Creates the query interface.
        /// </summary>
        /// <returns></returns>
        public IQuerySettings CreateQueryInterface()
        {
            return new QuerySettings(_ErrorHandler, this);            
         }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches both handlers so neither source calls into this manager again; nulling the
        /// watcher makes a repeated Dispose skip it and stops GetGlobalSettings from enabling
        /// events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _CurrentFrameworkUserSetting.Changed -= CurrentFrameworkUserSettingChanged;

                if (_GlobalSettingsWatcher != null)
                {
                    _GlobalSettingsWatcher.UpdateGlobalSettings -= GlobalSettingsWatcherUpdateGlobalSettings;
                    _GlobalSettingsWatcher.Dispose();
                    _GlobalSettingsWatcher = null;
                }
            }
        }
        #endregion
    
    
    }
}
