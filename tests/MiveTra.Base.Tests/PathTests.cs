/*
 * Checks that, when run from the build output, Path derives every folder from the parent of the
 * exe folder. The test also requires BaseConfig.xml to exist under Config/Base, since the config
 * tests read that file.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiveTra.Base.Tests
{
    public class PathTests
    {
        // developer mode derives every folder from the exe folder
        [Fact]
        public void DeveloperModeFolders()
        {
            Assert.Equal(TargetMode.Developer, Path.TargetEnvironment);
            string parent = System.IO.Path.GetFullPath(System.IO.Path.Combine(Path.Exe, ".."));
            Assert.Equal(System.IO.Path.Combine(parent, "Config", ApplicationName.Title), Path.Config);
            Assert.Equal(System.IO.Path.Combine(parent, "Config", "Base"), Path.ConfigBase);
            Assert.Equal(System.IO.Path.Combine(parent, "Settings"), Path.SettingsLocalMachine);
            // In developer mode the framework-user settings share the local-machine folder.
            Assert.Equal(Path.SettingsLocalMachine, Path.SettingsFrameworkUser);
            Assert.Equal(System.IO.Path.Combine(parent, "Data", "Control", "cnc"), Path.ControlData);
            Assert.True(Directory.Exists(Path.Config));
            Assert.True(File.Exists(System.IO.Path.Combine(Path.ConfigBase, "BaseConfig.xml")));
        }
    }
}
