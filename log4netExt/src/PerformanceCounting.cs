namespace log4net
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using log4net.Appender;
    using log4net.Core;
    using log4net.Interfaces;
    using log4net.Repository;
    using log4net.Repository.Hierarchy;
    using log4net.Util;

    using Microsoft.Win32;

    #endregion

    /// <summary>
    /// Static class that provides and organizes performance counting entries.
    /// Counter items are applied throughout the Log4Net code to represent various metrics.
    /// </summary>
    public static class PerformanceCounting
    {
        #region PerformanceCounters enum

        /// <summary>
        /// Each member needs a case in GetPerformanceCounterName; CreateCounterCreationDatas
        /// decides which counters every category must contain.
        /// </summary>
        public enum PerformanceCounters
        {
            /// <summary>
            /// Number of log events per second.
            /// </summary>
            LogsPerSeconds
        }

        #endregion

        #region Fields

        /// <summary>
        /// Counter definitions that every category must contain. They are used both to check
        /// existing categories and to create new ones.
        /// </summary>
        private static CounterCreationDataCollection m_counterCreationDatas;
        /// <summary>
        /// Categories found on the machine with one of the two log4net prefixes. EvaluateCategory
        /// removes each configured application's category from this list, so what is left has no
        /// matching registry entry.
        /// </summary>
        private static List<PerformanceCounterCategory> m_categoriesToDelete;
        /// <summary>
        /// Serializes category creation, since it reads and changes machine-wide category state and
        /// m_categoriesToDelete.
        /// </summary>
        private static object m_lock;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Static Constructor for initializing the static fields.
        /// </summary>
        static PerformanceCounting()
        {
            // The static constructor runs once per AppDomain, before the first use of any member.
            if (m_lock == null)
            {
                m_lock = new object();
            }

            if (m_counterCreationDatas == null)
            {
                CreateCounterCreationDatas();
            }
        }
        #endregion

        /// <summary>
        /// Creates the performance counter categories that are important for the configured loggers.
        /// </summary>
        /// <returns>
        /// bool that marks the success or failure of the action.
        /// </returns>
        public static bool CreatePerformanceCounterCategories()
        {
            lock (m_lock)
            {
                string repositoryCategoryName;

                try
                {
                    // This snapshot must be taken before any EvaluateCategory call, because
                    // EvaluateCategory removes entries from it.
                    m_categoriesToDelete =
                        PerformanceCounterCategory.GetCategories().Where(
                            c => c.CategoryName.StartsWith("Log4Net_Reporting") || c.CategoryName.StartsWith("Log4Net_Logging:")).ToList();

                    // Substring(1) drops the first character of the configured key name. The key
                    // is opened read-only.
                    using (RegistryKey rkApp = FentavanLoggingDefinitions.Instance.RegistryConfigurationBaseKey.OpenSubKey(FentavanLoggingDefinitions.Instance.RegistryKeyNameFentavanLoggingServiceConfig.Substring(1), false))
                    {
                        // With no configuration key, nothing is created and the result is false.
                        if (rkApp != null)
                        {
                            string[] loggingApplicationNames = rkApp.GetSubKeyNames();

                            // Each subkey name is one application and gets two categories, e.g.
                            // "App1" gives "Log4Net_Reporting:App1" and "Log4Net_Logging:App1".
                            foreach (string loggingApplicationName in loggingApplicationNames)
                            {
                                // A failure for one application is swallowed so the remaining
                                // applications are still processed. If the Reporting category
                                // throws, the Logging one for that application is skipped.
                                try
                                {
                                    repositoryCategoryName = GetPerformanceCounterNameForApplication(FentavanHierarchyType.Reporting, loggingApplicationName);
                                    EvaluateCategory(repositoryCategoryName);

                                    repositoryCategoryName = GetPerformanceCounterNameForApplication(FentavanHierarchyType.Logging, loggingApplicationName);
                                    EvaluateCategory(repositoryCategoryName);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            return true;
                        }

                        return false;
                    }
                }
                catch (Exception exc)
                {
                    // Any failure, including category enumeration or registry access, goes to
                    // log4net's internal log and yields false.
                    LogLog.Error("Performance: Unable to create PerformanceCategories", exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Evaluates a registry stored performance counter category name,
        /// and creates or deletes and recreates a category in case it is out of date.
        /// </summary>
        /// <param name="repositoryCategoryName">
        /// Registry-stored category name to be evaluated.
        /// </param>
        public static void EvaluateCategory(string repositoryCategoryName)
        {
            bool shouldCreateCategory;

            // Only names with the Log4Net_ prefix are created or deleted, so categories outside
            // this naming scheme are never touched.
            if (!repositoryCategoryName.StartsWith("Log4Net_"))
            {
                return;
            }

            PerformanceCounterCategory performanceCounterCategory = null;
            shouldCreateCategory = false;

            // An existing category is kept only if it has every defined counter, each with the
            // same counter type.
            if (PerformanceCounterCategory.Exists(repositoryCategoryName))
            {
                performanceCounterCategory = new PerformanceCounterCategory(repositoryCategoryName);

                foreach (CounterCreationData counter in m_counterCreationDatas)
                {
                    // Counters can only be defined when a category is created, so a missing
                    // counter forces delete and recreate.
                    if (!performanceCounterCategory.CounterExists(counter.CounterName))
                    {
                        PerformanceCounterCategory.Delete(repositoryCategoryName);
                        shouldCreateCategory = true;
                        break;
                    }
                }

                if (!shouldCreateCategory)
                {
                    // Second pass: a counter with the right name but a different type also forces
                    // recreation.
                    foreach (CounterCreationData counter in m_counterCreationDatas)
                    {
                        while (!shouldCreateCategory)
                        {
                            string[] instanceNames = performanceCounterCategory.GetInstanceNames();
                            PerformanceCounter[] existingCounters = instanceNames.Length > 0
                                ? performanceCounterCategory.GetCounters(instanceNames[0])
                                : performanceCounterCategory.GetCounters();
                            foreach (var pc in existingCounters)
                            {
                                if (pc.CounterName.Equals(counter.CounterName) && pc.CounterType != counter.CounterType)
                                {
                                    PerformanceCounterCategory.Delete(repositoryCategoryName);
                                    shouldCreateCategory = true;
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }
            }
            else
            {
                shouldCreateCategory = true;
            }

            if (shouldCreateCategory)
            {
                // MultiInstance lets each logger report under its own instance name (see
                // GetPerformanceCounter).
                performanceCounterCategory = PerformanceCounterCategory.Create(
                    repositoryCategoryName,
                    "PerformanceCounterCategory " + repositoryCategoryName,
                    PerformanceCounterCategoryType.MultiInstance,
                    m_counterCreationDatas);
            }

            // Whether the category was kept or recreated, it is still configured and so comes off
            // the pending list.
            if (performanceCounterCategory != null)
            {
                m_categoriesToDelete.RemoveAll((c) => c.CategoryName.Equals(performanceCounterCategory.CategoryName));
            }
        }

        /// <summary>
        /// Creates the collection of counter creation data, that represents the counter items.
        /// </summary>
        private static void CreateCounterCreationDatas()
        {
            m_counterCreationDatas = new CounterCreationDataCollection();

            // RateOfCountsPerSecond32 shows increments per second between two samples, e.g. 50
            // Increment calls over a 1 s sample read as 50.
            var counterData = new CounterCreationData
                                {
                                    CounterType = PerformanceCounterType.RateOfCountsPerSecond32, 
                                    CounterName = GetPerformanceCounterName(PerformanceCounters.LogsPerSeconds)
                                };
            m_counterCreationDatas.Add(counterData);
        }

        /// <summary>
        /// Gets the performance counter category name for the application.
        /// </summary>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="registryKeyName">
        /// Name of the or registry key.
        /// </param>
        /// <returns>
        /// The performance counter name for application.
        /// </returns>
        public static string GetPerformanceCounterNameForApplication(FentavanHierarchyType type, string registryKeyName)
        {
            // The enum prints as its member name, e.g. (Logging, "Svc") gives
            // "Log4Net_Logging:Svc". This must stay in step with the prefixes filtered in
            // CreatePerformanceCounterCategories.
            return "Log4Net_" + type + ":" + registryKeyName;
        }

        /// <summary>
        /// Gets the performance counter category name for the application.
        /// </summary>
        /// <param name="hier">
        /// The hier.
        /// </param>
        /// <returns>
        /// The get performance counter name for application.
        /// </returns>
        public static string GetPerformanceCounterNameForApplication(FentavanHierarchy hier)
        {
            // Same format as the overload above, built from the hierarchy's own type and
            // UniqueName.
            return "Log4Net_" + hier.HierarchyType + ":" + hier.UniqueName;
        }

        /// <summary>
        /// Gets a performance counter for a designated ILoggerRepository.
        /// </summary>
        /// <param name="counter">
        /// Counter item that is to be referenced.
        /// </param>
        /// <param name="logger">
        /// Logger instance, for which a counter reference is being created.
        /// </param>
        /// <returns>
        /// Reference to PerformanceCounter.
        /// </returns>
        public static PerformanceCounter GetPerformanceCounter(PerformanceCounters counter, ILogger logger)
        {
            // The logger name becomes the counter instance name, one instance per logger.
            return GetPerformanceCounter(counter, logger.Repository, logger.Name);
        }

        /// <summary>
        /// Gets a performance counter for a designated ILoggerRepository.
        /// </summary>
        /// <param name="counter">
        /// Counter item that is to be referenced.
        /// </param>
        /// <param name="rep">
        /// Repository containing the logger, for which a counter reference is being created.
        /// </param>
        /// <param name="instanceName">
        /// Instance name/unique name of the logger, for which, a counter reference is being created.
        /// </param>
        /// <returns>
        /// Reference to PerformanceCounter.
        /// </returns>
        public static PerformanceCounter GetPerformanceCounter(PerformanceCounters counter, ILoggerRepository rep, string instanceName)
        {
            try
            {
                var hierRep = rep as FentavanHierarchy;
                
                // Returns null when the repository is not a FentavanHierarchy, counting is
                // disabled, or the category does not exist. Callers must handle null.
                if (hierRep != null && hierRep.PerformanceCountingEnabled && PerformanceCounterCategory.Exists(hierRep.PerformanceCounterCategory.CategoryName))
                {
                    // readOnly is false so the counter can be incremented.
                    return new PerformanceCounter(
                        hierRep.PerformanceCounterCategory.CategoryName, 
                        GetPerformanceCounterName(counter), 
                        instanceName, 
                        false);
                }
            }
            catch (Exception exc)
            {
                LogLog.Error("PerformanceCounting: Could not create PerformanceCounter", exc);
            }

            return null;
        }

        /// <summary>
        /// Gets the internal counter names for certain performance counters. 
        /// </summary>
        /// <param name="counter">
        /// Counter item
        /// </param>
        /// <returns>
        /// internal name used for the specified performance counter
        /// </returns>
        public static string GetPerformanceCounterName(PerformanceCounters counter)
        {
            switch (counter)
            {
                case PerformanceCounters.LogsPerSeconds:
                    // This is the counter name inside each category. Changing it makes existing
                    // categories fail the check in EvaluateCategory, so they get recreated.
                    return "Logs/s";
            }

            // Members without a case map to null.
            return null;
        }
    }
}
