namespace MiveTra.Base.Settings
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    using MiveTra.Base.Interfaces;
    using MiveTra.Base.Logging;

    using Path = System.IO.Path;

    /// <summary>
    /// The layout of the settings files, and the exclusive write access to them.
    /// <para>
    /// One file <c>Settings.xml</c> per scope, application id and instance, in its own folder:
    /// <c>&lt;scope root&gt;\&lt;application id or _Global&gt;\&lt;instance or _Default&gt;\Settings.xml</c>.
    /// The scope roots are <c>Path.SettingsLocalMachine\AppSettings\Machine</c>,
    /// <c>Path.SettingsFrameworkUser\AppSettings\Users\&lt;framework user&gt;</c> and
    /// <c>Path.SettingsWindowsUser\AppSettings</c>.
    /// </para>
    /// </summary>
    internal static class SettingsHelper
    {
        internal const string FileName = "Settings.xml";
        internal const string GlobalFolder = "_Global";
        internal const string DefaultInstanceFolder = "_Default";
        private const string _SettingsFolder = "AppSettings";
        private const string _MachineFolder = "Machine";
        private const string _UsersFolder = "Users";

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(SettingsHelper));

        /// <summary>
        /// An id is invalid if it holds characters that a file name cannot hold; null or empty is valid.
        /// </summary>
        internal static bool IdIsInvalid(string id)
        {
            return !string.IsNullOrEmpty(id) && (id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || id.IndexOfAny(new[] { '\\', '/' }) >= 0);
        }

        /// <summary>
        /// Gets the folder of a scope; frameworkUser is used only for <see cref="Scope.CurrentFrameworkUser"/>.
        /// </summary>
        internal static string GetScopeRoot(Scope scope, string frameworkUser)
        {
            switch (scope)
            {
                case Scope.LocalMachine:
                    return Path.Combine(MiveTra.Base.Path.SettingsLocalMachine, _SettingsFolder, _MachineFolder);
                case Scope.CurrentFrameworkUser:
                    return Path.Combine(GetUsersRoot(), frameworkUser ?? string.Empty);
                case Scope.CurrentOperatingSystemUser:
                    return Path.Combine(MiveTra.Base.Path.SettingsWindowsUser, _SettingsFolder);
                default:
                    throw new ArgumentOutOfRangeException("scope");
            }
        }

        /// <summary>
        /// Gets the folder that holds one folder per framework user.
        /// </summary>
        internal static string GetUsersRoot()
        {
            return Path.Combine(MiveTra.Base.Path.SettingsFrameworkUser, _SettingsFolder, _UsersFolder);
        }

        /// <summary>
        /// Gets the settings file; a null applicationId gives the global file of the scope.
        /// </summary>
        internal static string GetFilePath(Scope scope, string applicationId, string instance, string frameworkUser)
        {
            return Path.Combine(
                GetScopeRoot(scope, frameworkUser),
                string.IsNullOrEmpty(applicationId) ? GlobalFolder : applicationId,
                string.IsNullOrEmpty(instance) ? DefaultInstanceFolder : instance,
                FileName);
        }

        /// <summary>
        /// Runs write with exclusive access to the file (also between processes). If the file
        /// changed since current was read, it is read again into current and reloaded is called
        /// before write.
        /// </summary>
        internal static void ExclusiveWriteAccess(IErrorHandler errorHandler, string fileName, Action<CustomerSettings> write, Action<CustomerSettings> reloaded, CustomerSettings current)
        {
            byte[] hash;
            using (var sha = new SHA1CryptoServiceProvider())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(fileName.ToUpperInvariant()));
            }

            try
            {
                using (var mutex = new Mutex(false, "Settings" + Convert.ToBase64String(hash)))
                {
                    try
                    {
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        // The mutex is owned now; a process that died while writing left it.
                    }

                    try
                    {
                        var lastWrite = File.Exists(fileName) ? File.GetLastWriteTimeUtc(fileName) : DateTime.MinValue;
                        if (current.Exist ? lastWrite != current.LastWrite : File.Exists(fileName))
                        {
                            _Logger.InfoFormat("Settings file {0} was changed; read it again", fileName);
                            var newSettings = CustomerSettings.Load(errorHandler, fileName);
                            if (newSettings != null && !ReferenceEquals(newSettings, current))
                            {
                                lock (current.SyncAccess)
                                {
                                    current.Settings.Clear();
                                    foreach (var setting in newSettings.Settings)
                                    {
                                        current.Settings.Add(setting);
                                    }
                                }
                            }
                            if (reloaded != null)
                            {
                                reloaded(current);
                            }
                        }

                        write(current);
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
            catch (IOException ex)
            {
                _Logger.Error("Can't write settings file " + fileName, ex);
                errorHandler.FatalApplicationExit("Can't write settings file " + fileName + ". " + ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                _Logger.Error("Can't write settings file " + fileName, ex);
                errorHandler.FatalApplicationExit("Can't write settings file " + fileName + ". " + ex);
            }
        }
    }
}
