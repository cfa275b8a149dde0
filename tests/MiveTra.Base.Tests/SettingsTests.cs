/*
 * Tests SettingsManager, which stores values by section, key and scope in XML files kept per
 * application and instance. A random instance name keeps this test's file apart from any others.
 * The first block writes values and reads them back through setting objects and the query
 * interface. The second uses two managers on the same file to check that a write merges entries
 * stored by the other manager since the file was read, and that removing every value deletes the
 * file.
 */
using System;
using System.IO;
using System.Linq;
using MiveTra.Base.Settings;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class SettingsTests
    {
        // global and application settings per scope, persisted and read back, notifications,
        // the query interface, and a change made by another writer is merged before writing
        [Fact]
        public void GlobalAndApplicationSettings()
        {
            var errors = new RecordingErrorHandler();
            var instance = "i" + Guid.NewGuid().ToString("N");
            using (var manager = new SettingsManager(errors))
            {
                // A value that was never stored yields the given default.
                Assert.Equal("machine", manager.GetGlobalValue("UserManagement", "CurrentFrameworkUser", Scope.LocalMachine, "machine"));
                var settings = manager.GetOrCreateApplicationSettings(instance);
                // Application settings are cached per instance name, so asking again returns the
                // same object.
                Assert.Same(settings, manager.GetOrCreateApplicationSettings(instance));

                int changes = 0;
                var notifying = settings.GetSettingWithNotification("Window", "Top", Scope.User, 5.0);
                notifying.Changed += (s, e) => changes++;
                // Writing through Scope.CurrentFrameworkUser updates the setting obtained with
                // Scope.User and raises its Changed event once.
                Assert.True(settings.SetValue("Window", "Top", Scope.CurrentFrameworkUser, 12.5, "top edge"));
                Assert.Equal(1, changes);
                Assert.Equal(12.5, notifying.Value);

                // Assigning Value on the setting object writes through, so GetValue reads 4 at
                // once.
                var writable = settings.GetSetting("Window", "Left", Scope.CurrentOperatingSystemUser, 3);
                writable.Value = 4;
                Assert.Equal(4, settings.GetValue("Window", "Left", Scope.CurrentOperatingSystemUser, 0));

                var query = manager.CreateQueryInterface();
                Assert.Contains(ApplicationName.Title, query.GetApplicationIds(Scope.CurrentFrameworkUser));
                Assert.Contains(instance, query.GetInstances(Scope.CurrentFrameworkUser, ApplicationName.Title));
                // The framework user reported is 'machine', matching the default returned for
                // CurrentFrameworkUser above.
                Assert.Contains("machine", query.GetFrameworkUsers(ApplicationName.Title, instance));
                var stored = query.GetSettings(Scope.CurrentFrameworkUser, ApplicationName.Title, instance, null).Single();
                Assert.Equal("top edge", stored.Description);
            }

            // another process writes the file; the next SetValue keeps its entry
            using (var other = new SettingsManager(errors))
            using (var manager = new SettingsManager(errors))
            {
                var mine = manager.CreateApplicationSettings(instance);
                Assert.Equal(4, mine.GetValue("Window", "Left", Scope.CurrentOperatingSystemUser, 0));
                // The pause makes the other manager's write later than the moment mine read the
                // file, so the change is seen and merged on the next write.
                System.Threading.Thread.Sleep(20);
                Assert.True(other.CreateApplicationSettings(instance).SetValue("Other", "Key", Scope.CurrentOperatingSystemUser, "x", null));
                Assert.True(mine.SetValue("Window", "Left", Scope.CurrentOperatingSystemUser, 5, null));
                Assert.Equal("x", mine.GetValue("Other", "Key", Scope.CurrentOperatingSystemUser));
                // After the write either a .bak copy or the settings file itself exists.
                Assert.True(File.Exists(System.IO.Path.ChangeExtension(SettingsFile(instance), ".bak")) || File.Exists(SettingsFile(instance)));

                // Setting null removes an entry; once both entries are gone the file is deleted.
                Assert.True(mine.SetValue("Window", "Left", Scope.CurrentOperatingSystemUser, null, null));
                Assert.True(mine.SetValue("Other", "Key", Scope.CurrentOperatingSystemUser, null, null));
                Assert.False(File.Exists(SettingsFile(instance)));
            }
            Assert.Empty(errors.Messages);
        }

        /// <summary>
        /// Location of an instance's settings file under the OS-user settings folder and the
        /// application title.
        /// </summary>
        private static string SettingsFile(string instance)
        {
            return System.IO.Path.Combine(Path.SettingsWindowsUser, "AppSettings", ApplicationName.Title, instance, "Settings.xml");
        }
    }
}
