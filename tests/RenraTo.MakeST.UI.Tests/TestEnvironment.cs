/*
 * Builds MainModel instances for the UI tests, using minimal language and user managers and a pair
 * of sample profiles. Root lazily creates a unique temp folder and assigns it to
 * MiveTra.Base.BaseArguments.Arguments.RootPath. CreateMainModel reads Root first, so this
 * assignment happens before the model's constructor runs. It then resets MainModel's static
 * SilentMode and ForceStoredProcedure flags. The assembly attribute turns off parallel test runs
 * because MainModel keeps the active profile in static members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;

using MiveTra.Base.Interfaces;
using RenraTo.MakeST.UI.Configuration;
using RenraTo.MakeST.UI.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// Points MiveTra.Base's Path at a temp folder before its type initialiser runs (once per process).
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// Guards the lazy set-up so that concurrent first reads still create a single folder and
        /// assign RootPath once.
        /// </summary>
        private static readonly object _Sync = new object();
        private static string _Root;

        public static string Root
        {
            get
            {
                lock (_Sync)
                {
                    // Only the first read creates the folder; later reads return the same path for
                    // the rest of the process.
                    if (_Root == null)
                    {
                        // The GUID in "N" format (32 hex digits, no dashes) gives every run its
                        // own folder.
                        _Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MakeSTUITests_" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(_Root);
                        // Assigned inside the lock, so no caller can get Root back before RootPath
                        // has been set.
                        MiveTra.Base.BaseArguments.Arguments.RootPath = _Root;
                    }
                    return _Root;
                }
            }
        }

        public static MainModel CreateMainModel(Config config, int instanceNumber)
        {
            // Root is read only for its side effect: it ensures that RootPath is set before
            // MainModel is constructed.
            string root = Root;
            // Both flags are static, so each model starts from false instead of inheriting a value
            // from an earlier test.
            MainModel.SilentMode = false;
            MainModel.ForceStoredProcedure = false;
            // The Config may be null and the instance number may be out of range; ProfileTests
            // checks both cases.
            return new MainModel(null, new TestLanguageManager(), new TestUserManager(), config, instanceNumber);
        }

        /// <summary>
        /// The two profiles differ in every field the tests check, so a profile mix-up shows up in
        /// the assertions.
        /// </summary>
        public static Config TwoProfiles()
        {
            var config = new Config { Items = new List<ConfigItem>() };
            config.Items.Add(new ConfigItem
            {
                ConfigNumber = 1, StrDescribtion = "first", GenerateStockFile = true, StrFieldSeparator = ";",
                SelectedStockFileTypIndex = 1, NoTlfDatabase = false, StrReportTimeRange = 5,
                TargetList = new System.Collections.ObjectModel.ObservableCollection<string> { "IDENTNUMMER", "LEERESPALTE" }
            });
            config.Items.Add(new ConfigItem
            {
                ConfigNumber = 2, StrDescribtion = "second", GenerateStockFile = false, StrFieldSeparator = "|",
                SelectedStockFileTypIndex = 2, NoTlfDatabase = true, StrReportTimeRange = 7,
                TargetList = new System.Collections.ObjectModel.ObservableCollection<string> { "DICKE" }
            });
            return config;
        }
    }

    internal class TestLanguageManager : ILanguageManager
    {
        public CultureInfo CurrentCulture { get { return CultureInfo.InvariantCulture; } }
        /// <summary>
        /// Returns the key itself, so every text the view models look up equals its resource key.
        /// </summary>
        public string GetString(ResourceManager resource, string key, CultureInfo culture) { return key; }
        public object GetValue(ResourceManager resource, string key, CultureInfo culture) { return key; }
        /// <summary>
        /// Handlers are discarded, so a culture change is never signalled.
        /// </summary>
        public event EventHandler CultureChanged { add { } remove { } }
    }

    internal class TestUserManager : IUserManager
    {
        /// <summary>
        /// No user is logged in, the user list is empty and no privilege is ever granted.
        /// </summary>
        public UserInfo CurrentUser { get { return null; } }
        public IEnumerable<UserInfo> AllUsers { get { return new UserInfo[0]; } }
        public bool HasPrivilege(string assemblyNamespace, string privilegeId) { return false; }
        public event EventHandler UserChanged { add { } remove { } }
    }
}
