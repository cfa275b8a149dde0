/*
 * Wraps log4net's XmlConfigurator for one repository and sets two flags when the repository is a
 * FentavanHierarchy: the register flag before the stock call, and Initialized after it returns.
 * Other repository types are configured with no flags touched. RegisterLogger keeps a bounded
 * queue of upper-cased logger names on the hierarchy, without duplicates, and locks the queue
 * while changing it.
 */
using System.Collections;
using System.IO;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace log4net.Config
{
    /// <summary>
    /// Configures a repository from a log4net XML file, once or watched, over the stock
    /// <see cref="XmlConfigurator"/> (which hands the XML to <see cref="FentavanHierarchy"/>).
    /// </summary>
    public static class FentavanXmlConfigurator
    {
        /// <summary>
        /// This overload turns logger registration on.
        /// </summary>
        public static ICollection Configure(ILoggerRepository repository, FileInfo configFile)
        {
            return Configure(repository, configFile, true);
        }

        /// <param name="register">Whether loggers used remotely are registered (<see cref="RegisterLogger"/>).</param>
        public static ICollection Configure(ILoggerRepository repository, FileInfo configFile, bool register)
        {
            // The flag is set before the stock call, so it is already in place while the XML is
            // applied.
            SetRegisterConfiguration(repository, register);
            // The returned collection holds log4net's configuration messages and is passed back to
            // the caller unchanged.
            ICollection messages = XmlConfigurator.Configure(repository, configFile);
            // Set only once XmlConfigurator has returned; if it throws, Initialized keeps its
            // previous value.
            SetInitialized(repository);
            return messages;
        }

        /// <summary>
        /// Like the one-shot overload, this defaults register to true.
        /// </summary>
        public static ICollection ConfigureAndWatch(ILoggerRepository repository, FileInfo configFile)
        {
            return ConfigureAndWatch(repository, configFile, true);
        }

        public static ICollection ConfigureAndWatch(ILoggerRepository repository, FileInfo configFile, bool register)
        {
            SetRegisterConfiguration(repository, register);
            // Reloads triggered later by the file watcher run inside log4net and do not pass
            // through this method again.
            ICollection messages = XmlConfigurator.ConfigureAndWatch(repository, configFile);
            SetInitialized(repository);
            return messages;
        }

        /// <summary>
        /// Remembers a logger used through the remote logging server, once, in
        /// <see cref="FentavanHierarchy.RegisteredLogger"/> (oldest dropped at the buffer size).
        /// </summary>
        public static void RegisterLogger(string repositoryName, string loggerName)
        {
            // The as-cast yields null for any repository that is not a FentavanHierarchy, and the
            // method then returns without doing anything.
            FentavanHierarchy hierarchy = LogManager.GetRepository(repositoryName) as FentavanHierarchy;
            if (hierarchy == null || !hierarchy.RegisterConfiguration || loggerName == null)
                return;
            // Names are stored upper-cased, so "Foo.Bar" and "FOO.BAR" count as one logger.
            string name = loggerName.ToUpperInvariant();
            Queue registered = hierarchy.RegisteredLogger;
            // The queue itself is the lock, so concurrent registrations cannot interleave the
            // check, the trimming and the enqueue.
            lock (registered)
            {
                if (registered.Contains(name))
                    return;
                // Example: with a buffer size of 3 and A, B, C queued, adding D drops A. If the
                // buffer size is 0 or below, the Count > 0 test ends the loop once the queue is
                // empty, and the new name is still added, leaving one entry.
                while (registered.Count >= hierarchy.BufferSizeRegisteredLogger && registered.Count > 0)
                    registered.Dequeue();
                registered.Enqueue(name);
            }
        }

        private static void SetRegisterConfiguration(ILoggerRepository repository, bool register)
        {
            FentavanHierarchy hierarchy = repository as FentavanHierarchy;
            if (hierarchy != null)
                hierarchy.RegisterConfiguration = register;
        }

        private static void SetInitialized(ILoggerRepository repository)
        {
            FentavanHierarchy hierarchy = repository as FentavanHierarchy;
            if (hierarchy != null)
                hierarchy.Initialized = true;
        }
    }
}
