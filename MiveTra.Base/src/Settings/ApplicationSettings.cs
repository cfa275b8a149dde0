/*
 * Holds the settings of one application id and instance, as one CustomerSettings object per Scope,
 * each loaded from its file on first use and then cached. Reads look a setting up by path and key
 * in that cached object. SetValue changes it through SettingsHelper.ExclusiveWriteAccess, saves
 * the file and then signals a matching notifying setting. When the SettingsManager reports a new
 * framework user, the loaded object for that scope is reloaded from the new user's file.
 * CurrentFrameworkUserChanged is then raised for the SettingWritable objects of that scope.
 */
using System;
using System.Collections.Generic;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Settings {
    /// <summary>
    /// Container for application setting (see also <see cref="Scope"/>).
    /// </summary>
    internal class ApplicationSettings : IApplicationSettings {
        /// <summary>
        /// Each check calls FatalApplicationExit: an invalid id, or an instance given without an
        /// application id. An empty application id with an empty instance passes the third check.
        /// </summary>
        internal ApplicationSettings(IErrorHandler errorHandler, SettingsManager settingsManager, string applicationId, string instance) {
            if (SettingsHelper.IdIsInvalid(applicationId)) {
                errorHandler.FatalApplicationExit("Id " + applicationId + " for applicationId is invalid");
            }

            if (SettingsHelper.IdIsInvalid(instance)) {
                errorHandler.FatalApplicationExit("Id " + instance + " for instanceId is invalid");
            }

            if (String.IsNullOrEmpty(applicationId) && !String.IsNullOrEmpty(instance)) {
                errorHandler.FatalApplicationExit("InstanceId without applicationId is invalid");
            }

            _ErrorHandler = errorHandler;
            _SettingsManager = settingsManager;
            _ApplicationId = applicationId;
            _Instance = instance;

            // The manager's event keeps a reference to this object, so it stays reachable as long
            // as the manager does.
            _SettingsManager.CurrentFrameworkUserChanged += SettingsManagerCurrentFrameworkUserChanged;
        }

        #region GetSettings
        public ISettingWritable<T> GetSetting<T>(string path, string key, Scope scope, T defaultValue) {
            var settingObject = GetApplicationSettings(scope);
            var setting = settingObject.FindCustomSetting(path, key);
            // The stored value is cast, not converted, so it must already be a T. A boxed long,
            // for example, does not cast to int.
            var checkedValue = setting == null ? defaultValue : (T)setting.Value;
            var description = setting == null ? string.Empty : setting.Description;
            var result = new SettingWritable<T>(_ErrorHandler, settingObject, setting, this, scope, description, checkedValue, defaultValue) {
                Path = path,
                Key = key
            };
            // Only current-framework-user settings subscribe, because only that scope's file
            // changes when the user switches.
            if (scope == Scope.CurrentFrameworkUser) {
                CurrentFrameworkUserChanged += result.CurrentFrameworkUserChanged;
            }
            return result;
        }

        /// <summary>
        /// Returns null when no setting matches the path and key.
        /// </summary>
        public object GetValue(string path, String key, Scope scope) {
            var settingObject = GetApplicationSettings(scope);
            var setting = settingObject.FindCustomSetting(path, key);

            if (setting != null) {
                return setting.Value;
            }
            return null;
        }

        public T GetValue<T>(string path, String key, Scope scope, T defaultValue) {
            var settingObject = GetApplicationSettings(scope);
            var setting = settingObject.FindCustomSetting(path, key);

            if (setting != null) {
                return (T)setting.Value;
            }
            return defaultValue;
        }


        /// <summary>
        /// Returns whether the file was saved. A null value removes an existing setting. A null
        /// value for a missing setting returns true without writing anything.
        /// </summary>
        public bool SetValue(string path, String key, Scope scope, object value, string description) {
            var settingObject = GetApplicationSettings(scope);
            var fileName = SettingsHelper.GetFilePath(scope, _ApplicationId, _Instance, _SettingsManager.CurrentFrameworkUser);
            var saveSuccess = false;

            // SyncAccess serializes writers to the same scope object. FindNotifyingSetting later
            // takes _Sync while this lock is held.
            lock (settingObject.SyncAccess) {
                var setting = settingObject.FindCustomSetting(path, key);
                if (setting == null && value == null) {
                    if (_Logger.IsDebugEnabled) {
                        _Logger.DebugFormat("Setting {0}: {1}/{2} is cleared", scope, path, key);
                    }

                    return true;
                }

                if (_Logger.IsDebugEnabled) {
                    _Logger.DebugFormat("Save new setting {0}: {1}/{2}", scope, path, key);
                }

                // The first callback applies the change to the settings object it receives and
                // saves it to fileName. The second callback looks the setting up again by path and
                // key in the object it receives.
                SettingsHelper.ExclusiveWriteAccess(_ErrorHandler, fileName, s => {
                    if (setting == null && value != null) {
                        setting = new CustomSetting() {
                            Description = description ?? string.Empty,
                            Key = key,
                            Path = path,
                            Value = value
                        };
                        s.Settings.Add(setting);
                        if (_Logger.IsInfoEnabled) {
                            _Logger.InfoFormat("Add new setting {0}: {1}/{2} with value {3}", scope, path, key, value.ToString());
                        }
                    } else if (value != null) {
                        if (_Logger.IsInfoEnabled) {
                            _Logger.InfoFormat("Set value for {0}: {1}/{2} to {3}", scope, path, key, value.ToString());
                        }
                        setting.Value = value;

                        // On update, a null or empty description keeps the existing one. On add,
                        // it becomes an empty string.
                        if (!String.IsNullOrEmpty(description)) {
                            setting.Description = description;
                        }
                    } else if (setting != null) {
                        if (_Logger.IsInfoEnabled) {
                            _Logger.InfoFormat("Remove value for {0}: {1}/{2}", scope, path, key);
                        }

                        s.Settings.Remove(setting);
                    }
                    // saveSuccess stays false if this callback is never run.
                    saveSuccess = s.Save(fileName);
                }, s => {
                    setting = s.FindCustomSetting(path, key);
                }, settingObject);

                // Notification fires only after a successful save.
                if (saveSuccess) {
                    var notifyingSetting = FindNotifyingSetting(path, key, scope);
                    if (notifyingSetting != null) {
                        notifyingSetting.InvokeSettingChanged();
                    }
                }
                return saveSuccess;
            }
        }

        /// <summary>
        /// Reuses an existing entry only if it has the same scope, path and key and is a
        /// NotifyingSetting of the same T. Otherwise a new one is made. The result is added to the
        /// list that FindNotifyingSetting searches.
        /// </summary>
        public INotifyingSetting<T> GetSettingWithNotification<T>(string path, String key, Scope scope, T defaultValue) {
            var setting = FindNotifyingSetting(path, key, scope) as NotifyingSetting<T>;

            if (setting == null) {
                setting = new NotifyingSetting<T>(this, path, key, scope, defaultValue);
            }

            _NotifyingSettings.Add(setting);
            return setting;
        }
        #endregion

        internal String GetFilePath(Scope scope) {
            return SettingsHelper.GetFilePath(scope, _ApplicationId, _Instance, _SettingsManager.CurrentFrameworkUser);
        }

        internal String GetDescription(string path, String key, Scope scope) {
            var settingObject = GetApplicationSettings(scope);
            var setting = settingObject.FindCustomSetting(path, key);

            if (setting != null) {
                return setting.Description;
            }
            return null;
        }

        /// <summary>
        /// Changes only the cached object and saves nothing. A missing setting is ignored.
        /// </summary>
        internal void SetDescription(string path, String key, Scope scope, String description) {
            var settingObject = GetApplicationSettings(scope);
            var setting = settingObject.FindCustomSetting(path, key);

            if (setting != null) {
                setting.Description = description;
            }
        }

        internal event EventHandler CurrentFrameworkUserChanged;

        private void OnCurrentFrameworkUserChanged() {
            EventHandler handler = CurrentFrameworkUserChanged;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only a scope that is already loaded gets reloaded. An unloaded one is read later by
        /// GetApplicationSettings using the new user's path. The event is raised after _Sync is
        /// released.
        /// </summary>
        internal void SettingsManagerCurrentFrameworkUserChanged(object sender, EventArgs e) {
            lock (_Sync) {
                if (_ApplicationScopes.ContainsKey(Scope.CurrentFrameworkUser)) {
                    var path = SettingsHelper.GetFilePath(
                        Scope.CurrentFrameworkUser, _ApplicationId, _Instance, _SettingsManager.CurrentFrameworkUser);
                    if (_Logger.IsDebugEnabled) {
                        _Logger.DebugFormat("Replace settings file from {0}", path);
                    }

                    var settings = CustomerSettings.Load(_ErrorHandler, path);
                    _ApplicationScopes[Scope.CurrentFrameworkUser] = settings;
                }
            }
            OnCurrentFrameworkUserChanged();
        }

        #region Other Methods
        /// <summary>
        /// Loads each scope's file once, using the framework user current at that moment.
        /// Afterwards only SettingsManagerCurrentFrameworkUserChanged replaces the cached object.
        /// </summary>
        private CustomerSettings GetApplicationSettings(Scope scope) {
            lock (_Sync) {
                if (_ApplicationScopes.ContainsKey(scope)) {
                    return _ApplicationScopes[scope];
                }
                var path = SettingsHelper.GetFilePath(scope, _ApplicationId, _Instance, _SettingsManager.CurrentFrameworkUser);
                if (_Logger.IsDebugEnabled) {
                    _Logger.DebugFormat("Load new settings file from {0}", path);
                }

                var settings = CustomerSettings.Load(_ErrorHandler, path);
                _ApplicationScopes.Add(scope, settings);
                return settings;
            }
        }

      

        /// <summary>
        /// Scope must match exactly, while path and key are compared ordinally ignoring case, so
        /// MyPath/Key matches mypath/KEY. The first match in the list is returned.
        /// </summary>
        internal NotifyingSettingBase FindNotifyingSetting(string path, string key, Scope scope) {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            lock(_Sync) {
                foreach (var setting in _NotifyingSettings) {
                    if (setting != null && setting.InternalScope == scope &&
                            String.Compare(setting.InternalPath, path,StringComparison.OrdinalIgnoreCase) == 0 &&
                            String.Compare(setting.InternalKey, key, StringComparison.OrdinalIgnoreCase) == 0) {
                        return setting;
                    }
                }

                return null;
            }
        }

        #endregion
        private readonly IErrorHandler _ErrorHandler;
        private readonly SettingsManager _SettingsManager;
        private readonly string _ApplicationId;
        private readonly string _Instance;

        /// <summary>
        /// Cache of loaded settings files, one per Scope, guarded by _Sync.
        /// </summary>
        private readonly Dictionary<Scope, CustomerSettings> _ApplicationScopes = new Dictionary<Scope, CustomerSettings>();
        private List<NotifyingSettingBase> _NotifyingSettings=new List<NotifyingSettingBase>();

        private readonly object _Sync = new object();
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ApplicationSettings));
    }
}
