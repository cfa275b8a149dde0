/*
 * Loads, caches and saves one customer's settings as an XmlSerializer document with a sibling .bak
 * backup. Load returns a cached instance while the file's UTC last-write time still matches, and
 * otherwise goes through ReadFile. ReadFile retries locked reads, falls back to the backup on a
 * corrupt file, and refreshes the backup after a good read. Save writes the instance back, or
 * deletes the files when no settings remain, makes sure the file's write time moves forward, and
 * re-caches the instance. The static _Cache lock guards the shared cache, and the per-instance
 * SyncAccess lock guards Settings; Save always takes SyncAccess before _Cache.
 */
namespace MiveTra.Base.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Serialization;

    using MiveTra.Base.Interfaces;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Represents the customer depending settings.
    /// </summary>
    public class CustomerSettings
    {
        /// <summary>
        /// Retry limit shared by read and write; because the check is attempts++ &gt; 20, the 22nd
        /// consecutive IOException is rethrown, after 21 waits.
        /// </summary>
        private const int _MaximumAttempts = 20;

        /// <summary>
        /// Pause between retries for both reading and writing, so a locked file is retried for
        /// roughly 21 × 100 ms ≈ 2.1 s.
        /// </summary>
        private const int _AttemptWaitReadMs = 100;

        /// <summary>
        /// Pause between retries while Save forces the file's write time to change.
        /// </summary>
        private const int _WriteTimeWaitMs = 10;

        private const int _CacheCapacity = 10;

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(CustomerSettings));

        /// <summary>
        /// Shared by all instances and keyed by file name, ignoring case; it is never allowed past
        /// _CacheCapacity because DeleteOldCacheEntries runs before each insert.
        /// </summary>
        private static readonly Dictionary<string, CustomerSettings> _Cache = new Dictionary<string, CustomerSettings>(_CacheCapacity, StringComparer.OrdinalIgnoreCase);

        private readonly object _SyncAccess = new object();

        private readonly CustomSettingsCollection _Settings = new CustomSettingsCollection();

        internal static CustomerSettings Load(IErrorHandler errorHandler, string fileName)
        {
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Load user settings file from {0}", fileName);
            }

            // A missing file yields an empty instance with Exist false, and that instance is not
            // cached.
            if (!File.Exists(fileName))
            {
                _Logger.WarnFormat("User settings file {0} not exist", fileName);
                return new CustomerSettings();
            }

            lock (_Cache)
            {
                // A cached entry is reused only if the file has not been written since it was
                // loaded or saved, judged by comparing UTC last-write times exactly.
                if (_Cache.ContainsKey(fileName))
                {
                    try
                    {
                        var lastWrite = _Cache[fileName].LastWrite;
                        if (lastWrite.Equals(File.GetLastWriteTimeUtc(fileName)))
                        {
                            return _Cache[fileName];
                        }

                        // A stale entry is dropped here so the file is read again below;
                        // exceptions from reading the time are swallowed and leave the old entry
                        // in place until the re-read replaces it.
                        _Cache.Remove(fileName);
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            // The file is read outside the lock, so two callers that miss at the same moment both
            // read it, and the later assignment below replaces the earlier entry.
            var customerSettings = ReadFile(fileName, errorHandler);

            lock (_Cache)
            {
                DeleteOldCacheEntries();

                _Cache[fileName] = customerSettings;
            }

            return customerSettings;
        }

        private static CustomerSettings ReadFile(string fileName, IErrorHandler errorHandler)
        {
            // Becomes true once the loop has switched to the .bak file, which limits the fallback
            // to one try and stops the backup from being copied onto itself.
            var againCall = false;
            try
            {
                var attempts = 0;
                while (true)
                {
                    try
                    {
                        var xmlSettings = new XmlSerializer(typeof(CustomerSettings));
                        CustomerSettings customerSettings;

                        // FileShare.Read lets other readers open the file at the same time but
                        // makes the open fail with IOException while a writer, such as Save with
                        // FileShare.None, holds it.
                        using (var stream = File.Open(
                                                    fileName,
                                                    FileMode.Open,
                                                    FileAccess.Read,
                                                    FileShare.Read))
                        {
                            customerSettings = (CustomerSettings)xmlSettings.Deserialize(stream);
                            if (_Logger.IsInfoEnabled)
                            {
                                _Logger.InfoFormat("User settings file {0} loaded", fileName);
                            }

                            // Records the time Load compares against, so the next Load returns
                            // this instance from the cache.
                            customerSettings.LastWrite = File.GetLastWriteTimeUtc(fileName);
                            customerSettings.Exist = true;
                        }

                        if (!againCall)
                        {
                            CreateBackupFile(fileName);
                        }

                        return customerSettings;
                    }

                    // Catch only IOException can solve the problem, that another process
                    // read the file in this moment (some backup systems can used this as an advantage)
                    // The other exceptions couldn't change their state if we wait until we read the file
                    // FileNotFoundException derived from IOException so this is included.
                    catch (IOException)
                    {
                        // Maybe another process (e.g. Backup program) read the file in this moment.
                        // Wait some time and try it again (is better than an exceptions in StartUp)
                        if (attempts++ > _MaximumAttempts)
                        {
                            // Propagates to the outer IOException or FileNotFoundException
                            // handler, which ends the application through the error handler.
                            throw;
                        }

                        Thread.Sleep(_AttemptWaitReadMs);
                    }
                    catch (InvalidOperationException exception)
                    {
                        // Load backup of file
                        // Give backup the chance to correct a currupt file
                        if (againCall)
                        {
                            // A corrupt backup is not retried; the outer handler returns empty
                            // settings instead.
                            throw;
                        }

                        if (_Logger.IsErrorEnabled)
                        {
                            _Logger.Error("Custom settings file load failed " + fileName + ". Try to load backup file!", exception);
                        }

                        againCall = true;
                        // From here on, the loop and all outer handlers work with the backup path.
                        fileName = Path.ChangeExtension(fileName, ".bak");

                        if (!File.Exists(fileName))
                        {
                            _Logger.ErrorFormat("Backup file {0} not exists!", fileName);
                            // A missing backup leads to the outer handler returning empty
                            // settings.
                            throw;
                        }
                    }
                }
            }
            catch (InvalidOperationException exception)
            {
                // a) Check for corrupt file not work at this point
                // Use new settings and save settings later will generate new file with values from UI
                // No error exit here, because of maintenance switch message + no access option message.
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Custom settings file load failed " + fileName, exception);
                }

                // Empty settings are returned instead of failing, so the user can keep working and
                // a later Save rewrites the file.
                var settings = new CustomerSettings();
                if (File.Exists(fileName))
                {
                    // If File exist but can't load make it possible to save later
                    settings.LastWrite = File.GetLastWriteTimeUtc(fileName);
                    settings.Exist = true;
                }

                return settings;
            }
            catch (FileNotFoundException exception)
            {
                // b) File not exist
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Custom settings file load failed " + fileName, exception);
                }

                // FileNotFoundException needs its own handler before IOException because it
                // derives from it; all three handlers end the application the same way.
                errorHandler.FatalApplicationExit("Custom settings file load failed " + fileName + ". " + exception);
            }
            catch (IOException exception)
            {
                // c) IOException because file cannot open
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Custom settings file load failed " + fileName, exception);
                }

                errorHandler.FatalApplicationExit("Custom settings file load failed " + fileName + ". " + exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Custom settings file load failed " + fileName, exception);
                }

                errorHandler.FatalApplicationExit("Custom settings file load failed " + fileName + ". " + exception);
            }

            // Reached only if FatalApplicationExit returns.
            return null;
        }

        /// <summary>
        /// Copies the settings file to .bak when no backup exists or when the backup's write time
        /// differs from the source. Afterwards it stamps the backup with the source's write time,
        /// so later loads of an unchanged file skip the copy. Every failure is logged and
        /// swallowed, so a failed backup never stops a load.
        /// </summary>
        private static void CreateBackupFile(string fileName)
        {
            // Backup each file on start. So we should be able to correct an currupt config file.
            // Values in the backup file may be not the newest.
            var backupFilename = Path.ChangeExtension(fileName, ".bak");
            try
            {
                if (!File.Exists(backupFilename)
                    || File.GetLastWriteTimeUtc(backupFilename) != File.GetLastWriteTimeUtc(fileName))
                {
                    File.Copy(fileName, backupFilename, true);
                    _Logger.InfoFormat("Backup file was created {0} -> {1}", fileName, backupFilename);
                    File.SetLastWriteTimeUtc(backupFilename, File.GetLastWriteTimeUtc(fileName));
                }
            }
            catch (Exception exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Couldn't make a backup file of " + fileName, exception);
                }
            }
        }

        /// <summary>
        /// Removes one entry, the first key the dictionary enumerates, once ten are held, so the
        /// insert that follows keeps the count at ten or below.
        /// </summary>
        private static void DeleteOldCacheEntries()
        {
            if (_Cache.Count >= _CacheCapacity)
            {
                _Cache.Remove(_Cache.Keys.First());
            }
        }

        /// <summary>
        /// Returns false, with the error logged, on serializer or file-system failures instead of
        /// throwing. On success this instance becomes the cached entry for the file, with LastWrite
        /// and Exist updated.
        /// </summary>
        internal bool Save(string fileName)
        {
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Save user settings file: {0}", fileName);
            }

            try
            {
                if (Settings.Count == 0)
                {
                    // No entries left - delete the settings file if it exists
                    lock (SyncAccess)
                    {
                        // File.Delete does not throw for a missing file, so deleting an
                        // already-absent file or backup succeeds.
                        File.Delete(fileName);

                        var backupFilename = Path.ChangeExtension(fileName, ".bak");
                        File.Delete(backupFilename);

                        var directory = Path.GetDirectoryName(fileName);
                        // Only files are counted; a folder that still holds subfolders makes
                        // Directory.Delete throw IOException, which is caught below and turns into
                        // a false result.
                        if (Directory.GetFiles(directory).Length == 0)
                        {
                            Directory.Delete(directory);
                        }

                        lock (_Cache)
                        {
                            _Cache.Remove(fileName);
                        }
                    }

                    return true;
                }

                // Note - at the start of application or in plug-ins, setting files can be
                // packaged with the application, so we need to create the relevant directory level
                string directoryName = Path.GetDirectoryName(fileName);
                // Settings files shipped with the application may have no directory for the
                // customer yet.
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                var xmlSettings = new XmlSerializer(typeof(CustomerSettings));
                lock (SyncAccess)
                {
                    // Remembers the pre-save write time so the loop below can make sure it
                    // changes; MinValue for a new file means that loop never runs.
                    DateTime lastWrite = DateTime.MinValue;
                    if (File.Exists(fileName))
                    {
                        lastWrite = File.GetLastWriteTimeUtc(fileName);
                    }

                    // The cache lock is held across the write so Load cannot compare times or read
                    // the cache while the file is half written.
                    lock (_Cache)
                    {
                        var retryOpenFile = 0;
                        while (true)
                        {
                            try
                            {
                                // FileMode.Create truncates any existing content, and
                                // FileShare.None makes readers such as ReadFile retry until the
                                // write ends.
                                using (var stream = File.Open(
                                    fileName,
                                    FileMode.Create,
                                    FileAccess.Write,
                                    FileShare.None))
                                {
                                    xmlSettings.Serialize(stream, this);
                                    if (_Logger.IsDebugEnabled)
                                    {
                                        _Logger.DebugFormat("Save of user settings file completed: {0}", fileName);
                                    }

                                    break;
                                }
                            }
                            catch (IOException)
                            {
                                // If another process read the file in this moment it is locked
                                // Later it should be possible to write the updated values to the file
                                if (retryOpenFile++ > _MaximumAttempts)
                                {
                                    // Ends up in the IOException handler below, so Save returns
                                    // false instead of throwing.
                                    throw;
                                }

                                _Logger.WarnFormat("Couldn't save user settings file {0}; Retry save", fileName);
                                Thread.Sleep(_AttemptWaitReadMs);
                            }
                        }

                        LastWrite = File.GetLastWriteTimeUtc(fileName);

                        // Coarse file-system time resolution can leave the new write time equal to
                        // the old one, which would make Load treat a stale cached copy as current.
                        // The file is re-stamped with the current local time every 10 ms until the
                        // UTC time read back differs.
                        while (lastWrite.Equals(LastWrite))
                        {
                            // If not the system time resolution is not to small
                            File.SetLastWriteTime(fileName, DateTime.Now);
                            LastWrite = File.GetLastWriteTimeUtc(fileName);
                            Thread.Sleep(_WriteTimeWaitMs);
                        }

                        Exist = true;

                        // Update cached settings
                        DeleteOldCacheEntries();
                        // The saved instance replaces any cached one, so the next Load returns it
                        // without reading the file.
                        _Cache[fileName] = this;
                    }
                }
            }
            catch (InvalidOperationException exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Could not serialize and save user settings file " + fileName, exception);
                }

                return false;
            }
            catch (FileNotFoundException exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Could not serialize and save user settings file " + fileName, exception);
                }

                return false;
            }
            catch (IOException exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Could not serialize and save user settings file " + fileName, exception);
                }

                return false;
            }
            catch (UnauthorizedAccessException exception)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error("Could not serialize and save user settings file " + fileName, exception);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Lock object guarding Settings during lookups and saves; callers that change Settings are
        /// expected to take it too.
        /// </summary>
        internal object SyncAccess
        {
            get
            {
                return _SyncAccess;
            }
        }

        /// <summary>
        /// UTC write time of the file when it was last read or written by this instance; Load
        /// compares it with the file to decide whether the cache is current.
        /// </summary>
        internal DateTime LastWrite { get; private set; }

        /// <summary>
        /// True once the instance was read from an existing file, or from a file that could not be
        /// parsed, or once it has been saved.
        /// </summary>
        internal bool Exist { get; private set; }

        /// <summary>
        /// Has no setter; XmlSerializer fills the existing collection while reading, producing a
        /// Settings element with one Setting child per entry.
        /// </summary>
        [XmlArray("Settings")]
        [XmlArrayItem("Setting")]
        public CustomSettingsCollection Settings
        {
            get
            {
                return _Settings;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This field is reserved for future use if settings format will eventually change in an incompatible way")]
        [XmlAttribute("version")]
        public int Version
        {
            get
            {
                // Always written as 1.
                return 1;
            }

            set
            {
                // The value read from the file is only logged, so any version number is accepted
                // on load.
                _Logger.DebugFormat("Ignore file format version: {0}", value);
            }
        }

        /// <summary>
        /// Returns the first entry whose key matches ignoring case and whose path also matches
        /// ignoring case, or null if none does. A null path matches only stored null paths, not an
        /// empty string. For example, path "UI" and key "Width" finds a stored entry with path "ui"
        /// and key "WIDTH".
        /// </summary>
        internal CustomSetting FindCustomSetting(string path, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // An empty key throws ArgumentNullException too, not only a null one.
                throw new ArgumentNullException("key");
            }

            CustomSetting foundValue;
            // The query runs under SyncAccess so it does not enumerate Settings while another
            // thread holding the lock changes it.
            lock (SyncAccess)
            {
                foundValue = (from s in Settings
                              where (s.Path == null && path == null
                                     || (s.Path != null && s.Path.Equals(path, StringComparison.OrdinalIgnoreCase)))
                                    && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase)
                              select s).FirstOrDefault();
            }

            return foundValue;
        }
    }
}
