/*
 * Helpers for log4net tests. Create registers a repository under a GUID-based name so no two calls
 * share loggers. It writes the given XML, wrapped in a log4net element, to a temp config file and
 * configures the repository from it, optionally watching the file. The assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace log4netExt.Tests
{
    /// <summary>A uniquely named FentavanHierarchy configured from XML text.</summary>
    internal static class Repo
    {
        public static FentavanHierarchy Create(string xml, bool watch = false)
        {
            string name = "T" + Guid.NewGuid().ToString("N");
            // The cast holds because FentavanHierarchy is the repository type passed in.
            FentavanHierarchy hierarchy = (FentavanHierarchy)LoggerManager.CreateRepository(name, typeof(FentavanHierarchy));
            hierarchy.ApplicationName = name;
            FileInfo file = Write(xml);
            if (watch)
                FentavanXmlConfigurator.ConfigureAndWatch(hierarchy, file);
            else
                FentavanXmlConfigurator.Configure(hierarchy, file);
            return hierarchy;
        }

        public static FileInfo Write(string xml, FileInfo file = null)
        {
            // Passing an existing file overwrites it, so a watched config can be rewritten during
            // a test.
            file = file ?? new FileInfo(Path.Combine(Path.GetTempPath(), "l4nx_" + Guid.NewGuid().ToString("N") + ".config"));
            File.WriteAllText(file.FullName, "<log4net>" + xml + "</log4net>");
            return file;
        }

        public static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "l4nx_" + Guid.NewGuid().ToString("N") + ext);
        }

        public static MemoryAppender Memory(FentavanHierarchy hierarchy, string name = "mem")
        {
            // First throws if no MemoryAppender with that name is attached. MemoryRoot declares
            // one named mem and sends every level to it.
            return hierarchy.GetAppenders().OfType<MemoryAppender>().First(a => a.Name == name);
        }

        public const string MemoryRoot =
            "<appender name='mem' type='log4net.Appender.MemoryAppender' />" +
            "<root><level value='ALL' /><appender-ref ref='mem' /></root>";
    }
}
