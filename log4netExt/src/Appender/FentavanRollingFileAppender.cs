/*
 * Extends the rolling file appender with two switches. When monitoring is on and the locking model
 * is the exclusive lock, it skips opening the file and drops every event. When UseFentavanLogPath
 * is set, activation moves the configured file under a default logging directory built from the
 * application and instance names. ActivateOptions(applicationName, instanceName) rewrites File
 * under impersonation and only then runs the base activation, so the base class works with the
 * rewritten path. Relative paths that stay inside the logging directory are kept; any other path
 * keeps only its file name; if no directory is available or anything fails, the configured path is
 * used unchanged.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Security.Principal;
using log4net.Util;
using log4net.Layout;
using log4net.Core;
using log4net.Filter;

#pragma warning disable 1591

namespace log4net.Appender
{
	/// <summary>
	/// Appender that rolls log files based on size or date or both.
    /// </summary>
    public class FentavanRollingFileAppender : RollingFileAppender, IOptionHandlerExtended
    {
        #region Public Instance Properties

        /// <summary>
        /// Gets or sets a value indicating whether to enable monitoring of the appender.
        /// </summary>
        /// <value>
        /// <para>
        /// If set to <c>true</c> a check is made whether the lock model of the appender is set to <see cref="FileAppender.ExclusiveLock"/>.
        /// If it is, then no logging output will be written by the logger.
        /// </para>
        /// <para>
        /// The default value is <c>false</c>.
        /// </para>
        ///</value>
        /// <remarks>
        /// <para>
        /// If set to <c>true</c> a check is made whether the lock model of the appender is set to <see cref="FileAppender.ExclusiveLock"/>.
        /// If it is, then no logging output will be written by the logger.
        /// </para>
        /// </remarks>
        public bool Monitored { private get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the fentavanLoggingPath when it is configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if the fentavanLoggingPath should used when it is configured; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// If set to <c>true</c> and the fentavan logging path was set when the appender was configured,
        /// this will be used as root working directory when opening the file.
        /// </para>
        /// </remarks>
        public bool UseFentavanLogPath { get; set; }

        #endregion Public Instance Properties

        #region Override Implementation of OpenFile

        /// <summary>
        /// Override open file originally from TextWriterAppender.
        /// </summary>
        /// <param name="fileName">full name and path to be opened</param>
        /// <param name="append">indicate if new data will be appended to the end of an existing file</param>
        protected override void OpenFile(string fileName, bool append)
        {
            // The file is opened unless both conditions hold: Monitored true and an ExclusiveLock
            // model. With Monitored false the lock model is never inspected. With Monitored true
            // and, say, a MinimalLock, the file still opens normally.
            if((Monitored == false) || ((LockingModel is FileAppender.ExclusiveLock) == false))
            {
                base.OpenFile(fileName, append);
            }
        }

        /// <summary>
        /// Writes the logging event to the file.
        /// </summary>
        /// <param name="loggingEvent">the event that needs to be logged</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Uses the same test as OpenFile, so when the file was never opened the event is
            // dropped here instead of being written.
            if((Monitored == false) || ((LockingModel is FileAppender.ExclusiveLock) == false))
            {
                base.Append(loggingEvent);
            }
        }

        /// <summary>
        /// Writes an array of logging events to the file stream.
        /// </summary>
        /// <param name="loggingEvents">the events that need to be logged</param>
        /// <remarks>
        /// This method will be called by <see cref="AppenderSkeleton.DoAppend(LoggingEvent[])"/>
        /// if all events pass the filter test. This method must not check
        /// filters.
        /// </remarks>
        protected override void Append(LoggingEvent[] loggingEvents)
        {
            // Applies the same gate to batches, so a batch is dropped as a whole, never partly
            // written.
            if((Monitored == false) || ((LockingModel is FileAppender.ExclusiveLock) == false))
            {
                base.Append(loggingEvents);
            }
        }

        #endregion Override Implementation of OpenFile

        #region Public Instance Methods

        /// <summary>
        /// Initialize the appender based on the options set
        /// </summary>
        /// <param name="applicationName">Name of the application that hosts the appender.</param>
        /// <param name="instanceName">Name of the concrete instance of the appender.</param>
        /// <remarks>
        /// <para>
        /// This method is called after the appender has been
        /// programmatically created by setting properties and
        /// configured the options in this way.
        /// </para>
        /// </remarks>
        public virtual void ActivateOptions(string applicationName, string instanceName)
        {
            // Path rewriting happens only when this switch is set; otherwise File is passed to the
            // base activation untouched.
            if(this.UseFentavanLogPath)
            {
                // ensure that we have a security context to impersonate
                if (base.SecurityContext == null)
                {
                    // Impersonate is called on the context just below, so one must exist. A
                    // context that was already configured is kept.
                    base.SecurityContext = SecurityContextProvider.DefaultProvider.CreateSecurityContext(this);
                }
                using(SecurityContext.Impersonate(this))
                {
                    // File must be set before this call, because it is trimmed here. The result is
                    // assigned before base.ActivateOptions runs.
                    this.File = ConvertToFentavanLoggingPath(this.File.Trim(), applicationName, instanceName);
                }
            }

            // Runs whether or not the path was rewritten, so this overload always completes the
            // normal base activation as well.
            base.ActivateOptions();
        }

        #endregion Public Instance Methods

        #region Private Static Methods

        /// <summary>
        /// Returns the absolute log file path for a specific applicationName and instanceName.
        /// </summary>
        private static string ConvertToFentavanLoggingPath(string path, string applicationName, string instanceName)
        {
            if(path == null)
            {
                // This is thrown before the try block, so it reaches the caller instead of being
                // logged.
                throw new ArgumentNullException("path");
            }
            try
            {
                // Null means no default directory is configured or building it failed. In that
                // case the code skips to the end and returns path unchanged.
                string fentavanLoggingLocation = GetDefaultLogDirectory(applicationName, instanceName);

                if(fentavanLoggingLocation != null)
                {
                    //Rooted means that it is absolute...relative would not be rooted (it would just be relative to the root...
                    if(!Path.IsPathRooted(path))
                    {
                        //full path/relative path
                        string result = Path.Combine(fentavanLoggingLocation, path);
                        // Both sides are normalised so that ".." segments are resolved before the
                        // prefix test. For example, location D:\logs\App with "sub\a.log" gives
                        // D:\logs\App\sub\a.log, which passes. With "..\..\x.log" the path
                        // resolves outside the directory and fails the test.
                        string fullPathAndName = Path.GetFullPath(result);
                        string dir = Path.GetFullPath(fentavanLoggingLocation);
                        bool isEqualTreePath = fullPathAndName.StartsWith(dir);

                        if(isEqualTreePath)
                        {
                            // Returns the combined path, not the normalised one.
                            return result;
                        }
                    }

                    // Reached for rooted paths and for relative paths that escape the directory.
                    // Only the file name is kept: C:\tmp\a.log becomes D:\logs\App\a.log.
                    string fileName = Path.GetFileName(path);
                    string fentavanLoggingPath = Path.Combine(fentavanLoggingLocation, fileName);

                    return fentavanLoggingPath;
                }
            }
            catch(Exception ex)
            {
                // Any failure while combining or resolving paths is reported through LogLog, and
                // the original path is returned.
                LogLog.Error("Could not generate fentavanLoggingPath", ex);
            }
            
            //... or path will be used
			return path;
        }

        private static string GetDefaultLogDirectory(string applicationName, string instanceName)
        {
             // An unset or empty default logging path disables relocation altogether.
             if (string.IsNullOrEmpty(LoggingDefinitions.MaRFentavanDefaultLoggingPath))
            {
                return null;
            }
            try
            {
                string logSubFolder = ConstantDefinitions.GetFentavanLogSubFolderName(applicationName, instanceName);
                // The subfolder name from ConstantDefinitions is appended beneath the default
                // logging path.
                string path = Path.Combine(LoggingDefinitions.MaRFentavanDefaultLoggingPath, logSubFolder);

                return path;
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into null, which the caller treats as "no
                // directory".
                LogLog.Error("Could not generate defaultLogDirectory", ex);
                return null;
            }
        }
        #endregion Private Static Methods
    }

    /// <summary>
    /// Adds nothing to its base and behaves exactly like FentavanRollingFileAppender under another
    /// type name.
    /// </summary>
    public class FentavanAsyncRollingFileAppender : FentavanRollingFileAppender
    { }
}
