namespace log4net.Util
{
    #region Using Directives

    using System;
    using System.Linq;

    using log4net.Core;

    #endregion

    /// <summary>
    /// The helper functions.
    /// </summary>
    internal static class HelperFunctions
    {
        #region Fields

        // cached flag signifying whether the code runs under a unit test.
        private static bool? _RunsUnderUnitTest;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the runs under unit test.
        /// </summary>
        internal static bool RunsUnderUnitTest
        {
            get
            {
                // The result is cached after the first evaluation. Concurrent first calls may each
                // scan, but they store the same result.
                if (_RunsUnderUnitTest.HasValue)
                {
                    return _RunsUnderUnitTest.Value;
                }

                try
                {
                    const string testAssemblyName = "Microsoft.VisualStudio.QualityTools.UnitTestFramework";

                    // Detection relies on the MSTest framework assembly already being loaded. An
                    // assembly loaded after the first call is not noticed, because the result is
                    // cached.
                    bool runsUnderUnitTest = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName.StartsWith(testAssemblyName));
                    _RunsUnderUnitTest = runsUnderUnitTest;
                    return runsUnderUnitTest;
                }
                catch (Exception)
                {
                    // A failed scan counts as "not under test" and is cached as well.
                    _RunsUnderUnitTest = false;
                    return false;
                }
            }

        }

        #endregion

        #region Extensions

        /// <summary>
        /// Copies the LoggingEvent and fixes all it's data
        /// </summary>
        /// <remarks>
        /// Same code as part of the LoggingEvent method Fix(), but if multiple
        /// appenders exists, every appender has to execute the fix code for it's
        /// own because each appender clones the LoggingEvent. By copying the event
        /// before, we can avoid that problem. 
        /// </remarks>
        /// <param name="orgEvent">The original <see cref="LoggingEvent"/>.</param>
        /// <param name="fixFlags">The fix flags.</param>
        /// <returns>The clone <see cref="LoggingEvent"/>.</returns>
        internal static LoggingEvent Clone(this LoggingEvent orgEvent, FixFlags fixFlags)
        {

            LoggingEvent retEvent = null;

            try
            {
                // Fixing the volatile data once here spares every appender from fixing its own
                // clone.
                LoggingEventData logEventData = orgEvent.GetLoggingEventData(fixFlags);

                // Properties get a new PropertiesDictionary, so properties set on the clone go
                // into its own dictionary.
                logEventData.Properties = 
                    new PropertiesDictionary(logEventData.Properties);
                retEvent = new LoggingEvent(null, orgEvent.Repository, logEventData);
            }
            catch (Exception exception)
            {
                // On failure the result is null; callers must check before use.
                LogLog.Error(@"Error during deepCopy of LoggingEvent", exception);
            }

            return retEvent;
        }

        #endregion
    }
}
