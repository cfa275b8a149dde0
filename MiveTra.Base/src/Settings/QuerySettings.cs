namespace MiveTra.Base.Settings
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using MiveTra.Base.Interfaces;

    using Path = System.IO.Path;

    /// <summary>
    /// Lists and edits the settings files of all applications, instances and framework users
    /// (see <see cref="SettingsHelper"/> for the layout).
    /// </summary>
    internal class QuerySettings : IQuerySettings
    {
        private readonly IErrorHandler _ErrorHandler;

        private readonly SettingsManager _SettingsManager;

        internal QuerySettings(IErrorHandler errorHandler, SettingsManager settingsManager)
        {
            _ErrorHandler = errorHandler;
            _SettingsManager = settingsManager;
        }

        public IEnumerable<string> GetApplicationIds(Scope userScope)
        {
            return SubFolders(SettingsHelper.GetScopeRoot(userScope, _SettingsManager.CurrentFrameworkUser))
                .Where(f => !string.Equals(f, SettingsHelper.GlobalFolder, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public IEnumerable<string> GetInstances(Scope userScope, string applicationId)
        {
            return SubFolders(Path.Combine(SettingsHelper.GetScopeRoot(userScope, _SettingsManager.CurrentFrameworkUser), applicationId))
                .Select(f => string.Equals(f, SettingsHelper.DefaultInstanceFolder, StringComparison.OrdinalIgnoreCase) ? string.Empty : f).ToList();
        }

        public IEnumerable<string> GetFrameworkUsers(string applicationId, string instance)
        {
            return SubFolders(SettingsHelper.GetUsersRoot())
                .Where(u => File.Exists(SettingsHelper.GetFilePath(Scope.CurrentFrameworkUser, applicationId, instance, u))).ToList();
        }

        public IEnumerable<ISettingObject> GetSettings(Scope scope, string applicationId, string instance, string frameworkUser)
        {
            var settings = CustomerSettings.Load(_ErrorHandler, GetFilePath(scope, applicationId, instance, frameworkUser));
            if (settings == null)
            {
                return new ISettingObject[0];
            }
            lock (settings.SyncAccess)
            {
                return settings.Settings.Cast<ISettingObject>().ToList();
            }
        }

        public bool SetSettings(Scope scope, string applicationId, string instance, string frameworkUser, IEnumerable<ISettingObject> changedSettings)
        {
            return Change(scope, applicationId, instance, frameworkUser, changedSettings, (s, changed) =>
                {
                    var setting = s.FindCustomSetting(changed.Path, changed.Key);
                    if (setting == null)
                    {
                        s.Settings.Add(new CustomSetting { Path = changed.Path, Key = changed.Key, Description = changed.Description ?? string.Empty, Value = changed.Value });
                    }
                    else
                    {
                        setting.Value = changed.Value;
                        setting.Description = changed.Description ?? setting.Description;
                    }
                });
        }

        public bool DeleteSettings(Scope scope, string applicationId, string instance, string frameworkUser, IEnumerable<ISettingObject> settingsToDelete)
        {
            return Change(scope, applicationId, instance, frameworkUser, settingsToDelete, (s, deleted) =>
                {
                    var setting = s.FindCustomSetting(deleted.Path, deleted.Key);
                    if (setting != null)
                    {
                        s.Settings.Remove(setting);
                    }
                });
        }

        private bool Change(Scope scope, string applicationId, string instance, string frameworkUser, IEnumerable<ISettingObject> settings, Action<CustomerSettings, ISettingObject> change)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            var fileName = GetFilePath(scope, applicationId, instance, frameworkUser);
            var current = CustomerSettings.Load(_ErrorHandler, fileName);
            if (current == null)
            {
                return false;
            }

            var saved = false;
            lock (current.SyncAccess)
            {
                SettingsHelper.ExclusiveWriteAccess(_ErrorHandler, fileName, s =>
                    {
                        foreach (var setting in settings)
                        {
                            change(s, setting);
                        }
                        saved = s.Save(fileName);
                    }, null, current);
            }
            return saved;
        }

        private string GetFilePath(Scope scope, string applicationId, string instance, string frameworkUser)
        {
            return SettingsHelper.GetFilePath(scope, applicationId, instance, frameworkUser ?? _SettingsManager.CurrentFrameworkUser);
        }

        private static IEnumerable<string> SubFolders(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetDirectories(folder).Select(Path.GetFileName);
        }
    }
}
