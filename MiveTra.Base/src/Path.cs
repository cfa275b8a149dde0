/*
 * Works out the application's folder layout once per process and hands each folder out through a
 * static property. The static constructor runs Init, which picks a TargetMode from the root path
 * argument, the AV flag and HG* environment variables. GeneratePaths then computes every folder
 * from the root and that mode, and InitControlData picks the control data folder last. No
 * directory is created during that setup. Each folder property creates its directory the first
 * time it is read, guarded by one shared lock and a per-folder flag.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using MiveTra.Base.Logging;
using Microsoft.Win32;

namespace MiveTra.Base {
    public static class Path {
        /// <summary>
        /// Access to installation folder 'exe folder'
        /// </summary>
        public static string Exe {
            get {
                // Set once by GeneratePaths from GetExePath. Unlike the folder properties below,
                // it takes no lock and never creates the directory.
                return _Exe;
            }
        }

        /// <summary>
        /// Access to the configuration folder of the application.
        /// </summary>
        public static string Config {
            get {
                // The lock covers only the first-read check and the creation. Once the flag is
                // set, the directory is not checked again, so a folder deleted later is not
                // recreated. If CreatePathIfNotExists throws, the flag stays false and the next
                // read tries again. Every folder getter below follows this pattern.
                lock (_GeneratePathSync) {
                    if (!_ConfigInit) {
                        // Example in developer mode with root C:\app\bin and application MyApp:
                        // this creates C:\app\Config\MyApp.
                        CreatePathIfNotExists(_Config);
                        _ConfigInit = true;
                    }
                }
                return _Config;
            }
        }

        /// <summary>
        /// Access to the "Base" configuration folder beside <seealso cref="Path.Config"/>.
        /// </summary>
        public static string ConfigBase {
            get {
                lock (_GeneratePathSync) {
                    if (!_ConfigBaseInit) {
                        // Sibling of the Config folder named Base. For example,
                        // C:\app\Config\MyApp gives C:\app\Config\Base.
                        CreatePathIfNotExists(_ConfigBase);
                        _ConfigBaseInit = true;
                    }
                }
                return _ConfigBase;
            }
        }

        /// <summary>
        /// Access to the application root.
        /// </summary>
        public static string Root {
            get {
                lock (_GeneratePathSync) {
                    if (!_RootInit) {
                        // The root is resolved in GeneratePaths. Here it is only created if it did
                        // not exist yet.
                        CreatePathIfNotExists(_Root);
                        _RootInit = true;
                    }
                }
                return _Root;
            }
        }

        /// <summary>
        /// Access to the (sub) root where the program and machine data files are stored.
        /// </summary>
        public static string Data {
            get {
                lock (_GeneratePathSync) {
                    if (!_DataInit) {
                        // In developer mode, Data and CommonFiles resolve to the same folder,
                        // Root\..\Data. In the other modes, Data ends in the application name.
                        CreatePathIfNotExists(_Data);
                        _DataInit = true;
                    }
                }
                return _Data;
            }
        }

        /// <summary>
        /// Access to the (sub) root where the log and and report files are stored.
        /// </summary>
        public static string Log {
            get {
                lock (_GeneratePathSync) {
                    if (!_LogInit) {
                        // The base is Root\..\Logs in developer mode and Root\report_data in AV
                        // mode. In PcV2 mode it is %HGREPORTDATAPATH% if set, else
                        // Root\report_data. The application name is appended in every mode.
                        CreatePathIfNotExists(_Log);
                        _LogInit = true;
                    }
                }
                return _Log;
            }
        }

        /// <summary>
        /// Access to the (sub) root where the multimedia (pictures) files are stored.
        /// </summary>
        public static string Multimedia {
            get {
                lock (_GeneratePathSync) {
                    if (!_MultimediaInit) {
                        // Has no application subfolder, so every application shares this folder.
                        CreatePathIfNotExists(_Multimedia);
                        _MultimediaInit = true;
                    }
                }
                return _Multimedia;
            }
        }

        /// <summary>
        /// Access to the (sub) root where the picture files are stored (Multimedia + "Pictures").
        /// </summary>
        public static string Pictures {
            get {
                lock (_GeneratePathSync) {
                    if (!_PicturesInit) {
                        // Creating Pictures also creates a missing Multimedia parent, because
                        // Directory.CreateDirectory builds the whole chain. _MultimediaInit still
                        // stays false.
                        CreatePathIfNotExists(_Pictures);
                        _PicturesInit = true;
                    }
                }
                return _Pictures;
            }
        }

        /// <summary>
        /// Access to the (sub) root where the temporary files are stored.
        /// </summary>
        public static string Temp {
            get {
                lock (_GeneratePathSync) {
                    if (!_TempInit) {
                        // Lies under the user's temp folder from System.IO.Path.GetTempPath, so it
                        // does not depend on the root or the mode.
                        CreatePathIfNotExists(_Temp);
                        _TempInit = true;
                    }
                }
                return _Temp;
            }
        }

        /// <summary>
        /// Access to the common files store path. 
        /// </summary>
        /// <remarks>
        /// Returns the MiveTra folder under the common program files folder or the Root\..\Data folder in dev mode.
        /// Common files may be used to share information between users and machines such as settings or parameters.
        /// </remarks>
        public static string CommonFiles {
            get {
                lock (_GeneratePathSync) {
                    if (!_CommonFilesInit) {
                        CreatePathIfNotExists(_CommonFiles);
                        _CommonFilesInit = true;
                    }
                }
                return _CommonFiles;
            }
        }

        /// <summary>
        /// Access to the user settings.
        /// </summary>
        public static string SettingsWindowsUser {
            get {
                lock (_GeneratePathSync) {
                    if (!_SettingsWindowsUserInit) {
                        // In developer mode this is Root\..\Settings\_SystemUser. Otherwise it is
                        // the roaming application data folder plus a fixed subfolder, shared by
                        // all applications of that user.
                        CreatePathIfNotExists(_SettingsWindowsUser);
                        _SettingsWindowsUserInit = true;
                    }
                }
                return _SettingsWindowsUser;
            }
        }

        /// <summary>
        /// Access to the local machine settings.
        /// </summary>
        public static string SettingsLocalMachine {
            get {
                lock (_GeneratePathSync) {
                    if (!_SettingsLocalMachineInit) {
                        // In developer mode this is Root\..\Settings. Otherwise it is the prod
                        // data base without an application name: %HGPRODDATAPATH% in PcV2 mode if
                        // set, else Root\prod_data.
                        CreatePathIfNotExists(_SettingsLocalMachine);
                        _SettingsLocalMachineInit = true;
                    }
                }
                return _SettingsLocalMachine;
            }
        }

        /// <summary>
        /// Access to the the framework user settings.
        /// </summary>
        public static string SettingsFrameworkUser {
            get {
                lock (_GeneratePathSync) {
                    if (!_SettingsFrameworkUserInit) {
                        // Always the same string as SettingsLocalMachine, but with its own init
                        // flag, so whichever of the two is read first creates the folder.
                        CreatePathIfNotExists(_SettingsFrameworkUser);
                        _SettingsFrameworkUserInit = true;
                    }
                }
                return _SettingsFrameworkUser;
            }
        }

        /// <summary>
        /// Current running mode.
        /// </summary>
        public static TargetMode TargetEnvironment {
            // Set only by Init during the static constructor, before GeneratePaths, which branches
            // on it.
            get;
            private set;
        }

        /// <summary>
        /// Access to the woodWOP installation if exists
        /// </summary>
        public static string WoodWop {
            get {
                // Null unless GeneratePaths found the registry value. In that case it holds that
                // value's directory part. Reading it takes no lock and creates nothing.
                return _WoodWopInstallPath;
            }
        }

        /// <summary>
        /// Access to the control data
        /// </summary>
        public static string ControlData {
            get {
                lock (_GeneratePathSync) {
                    // Outside developer mode this folder may come from the ini file or from
                    // HGCTRLPATH, so creating it can touch a location outside the root.
                    if (!_ControlDataInit) {
                        CreatePathIfNotExists(_ControlData);
                        _ControlDataInit = true;
                    }
                }
                return _ControlData;
            }
        }

        /// <summary>
        /// Tests to see if executable exists and is valid for execution.
        /// </summary>
        /// <param name="executable"></param>
        /// <returns></returns>
        public static bool ExecutableExists(string executable) {
            // ResolvePath expands %VARIABLES% and makes a relative name absolute against the
            // current directory, so a bare name such as tool.exe is first looked for there.
            string path = ResolvePath(executable);
            if (File.Exists(path)) {
                return true;
            }

            // Don't search if there is % in path
            if (path.Contains("%")) {
                // ExpandEnvironmentVariables leaves undefined variables as written. A remaining %
                // therefore marks a name that no PATH entry could resolve.
                return false;
            }

            // Environment Path
            var environmentValue = Environment.GetEnvironmentVariable("PATH");
            // With no PATH there is nothing more to search.
            if (String.IsNullOrEmpty(environmentValue)) {
                return false;
            }

            // Clean possible quotes
            environmentValue = environmentValue.Replace("\"", String.Empty)
                .Replace("'", String.Empty);

            // Quotes are stripped first, so a quoted entry such as "C:\Program Files\Tool"
            // combines cleanly, and entries are split on ';'. Each entry is joined with the
            // original executable string, not the resolved one. An empty entry yields the bare
            // name, which File.Exists checks relative to the current directory.
            foreach (var subPath in environmentValue.Split(';')) {
                var fullExePath = System.IO.Path.Combine(subPath, executable);
                if (File.Exists(fullExePath)) {
                    return true;
                }
            }

            return false;
        }

        #region Helpers Methods

        /// <summary>
        /// Chooses the control data folder. It is called last from GeneratePaths because it reads
        /// TargetEnvironment, _Root and the install path. The order of choice is: the developer
        /// layout, then the ini file beside the install path, then Root\Data in AV mode, then the
        /// HGCTRLPATH layout.
        /// </summary>
        internal static void InitControlData() {

            if (TargetEnvironment == TargetMode.Developer) {
                // Example: root C:\app\bin gives C:\app\Data\Control\cnc.
                _ControlData = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Root, @"..\Data\Control\cnc"));
                return;
            }
            if (!String.IsNullOrEmpty(_WoodWopInstallPath)) {
                var ww40Ini = System.IO.Path.Combine(_WoodWopInstallPath, @"ww40.ini");
                if (File.Exists(ww40Ini)) {
                    var iniHelper = new IniHelper(ww40Ini);
                    // The number read here names the section of the next lookup. For example, a
                    // value of 3 reads key A1Path from section a3.
                    var maschine = iniHelper.Read<Int32>("Maschinenauswahl", "Maschinennummer");
                    if (maschine.HasValue) {
                        var value = iniHelper.ReadText("a" + maschine.Value, "A1Path");
                        if (!String.IsNullOrEmpty(value)) {
                            _ControlData = value;
                            if (_Logger.IsDebugEnabled) {
                                _Logger.DebugFormat("ControlData is {0}", _ControlData);
                            }
                            // Returns only on success. Each failed step just logs a warning and
                            // falls through to the mode-based choices below.
                            return;
                        }
                        _Logger.WarnFormat("Something wrong in the woodWOP ini file (couldn't detect 'A1Path'): {0}", ww40Ini);
                    } else {
                        _Logger.WarnFormat("Something wrong in the woodWOP ini file (couldn't detect 'Maschinennummer'): {0}", ww40Ini);
                    }
                } else {
                    _Logger.WarnFormat("woodWOP ini file not found: {0}", ww40Ini);
                }
            }
            if (TargetEnvironment == TargetMode.AV) {
                // Reached in AV mode when the ini lookup did not return. For example, root C:\m
                // gives C:\m\Data.
                _ControlData = System.IO.Path.Combine(_Root, "Data");
                return;
            }
            // Only PcV2 reaches this point, because Developer returned earlier and Init sets no
            // other mode. With HGCTRLPATH=C:\ctrl and HGNWGROUPNUMBER=2 this gives
            // C:\ctrl\M2-C1\data\cnc.
            _ControlData = System.IO.Path.Combine(Environment.GetEnvironmentVariable("HGCTRLPATH"), @"M" + Environment.GetEnvironmentVariable("HGNWGROUPNUMBER") + "-C1", "data", "cnc");
        }

        /// <summary>
        /// Returns a base folder plus the application subfolder. The base is the named environment
        /// variable, unless ignoreEnv is set or the variable is empty. In those cases the base is
        /// Root combined with subPathFromRoot, and that value is written back into the process
        /// environment. Later reads of the variable, and child processes started afterwards, see
        /// it. With ignoreEnv true, any existing value is therefore overwritten.
        /// </summary>
        private static string GetFullPath(string environmentVariable, string subPathFromRoot, string applicationDirectoryName, bool ignoreEnv = false) {
            string pathFromEnv = null;
            if (!ignoreEnv) {
                pathFromEnv = Environment.GetEnvironmentVariable(environmentVariable);
            }
            if (String.IsNullOrEmpty(pathFromEnv)) {
                pathFromEnv = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Root, subPathFromRoot));
                Environment.SetEnvironmentVariable(environmentVariable, pathFromEnv);
            }
            // Example: Root C:\m, subPathFromRoot prod_data and application MyApp give
            // C:\m\prod_data\MyApp. An empty application name leaves just C:\m\prod_data.
            pathFromEnv = System.IO.Path.GetFullPath(System.IO.Path.Combine(pathFromEnv, applicationDirectoryName));
            return pathFromEnv;
        }

        /// <summary>
        /// Picks the mode in this order. A root path argument means AV with that root. The AV flag
        /// means AV with HGMACHINEPATH, else HGMACHINESPATH. A set HGCTRLTYPE means PcV2 with
        /// HGMACHINEPATH. Otherwise the mode is Developer, with the executable folder as root. A
        /// throw here surfaces as TypeInitializationException on every later access to the class.
        /// </summary>
        private static void Init() {
            var rootPath = BaseArguments.Arguments.RootPath;
            var av = BaseArguments.Arguments.AV;
            var theme = BaseArguments.Arguments.Theme;
            // The application title becomes the per-application folder name under Config, Data,
            // Log and Temp.
            var machine = ApplicationName.Title;
            if (String.IsNullOrEmpty(rootPath)) {
                string env = Environment.GetEnvironmentVariable("HGMACHINEPATH");
                string machinenspath = Environment.GetEnvironmentVariable("HGMACHINESPATH");
                string pcversion = Environment.GetEnvironmentVariable("HGCTRLTYPE");
                if (av) {
                    if (String.IsNullOrEmpty(env)) {
                        if (String.IsNullOrEmpty(machinenspath)) {
                            throw new InvalidOperationException("AV mode is set and neither a root path is given nor the environment variable HGMACHINEPATH or HGMACHINESPATH could be found");
                        }
                        // TargetEnvironment is assigned before GeneratePaths because the paths it
                        // builds depend on the mode.
                        TargetEnvironment = TargetMode.AV;
                        GeneratePaths(machine, machinenspath);
                    } else {
                        TargetEnvironment = TargetMode.AV;
                        GeneratePaths(machine, env);
                    }
                    _Logger.Info("Path instance initialized in AV mode");
                } else if (!String.IsNullOrEmpty(pcversion)) {
                    // HGCTRLTYPE must parse as an integer. "abc" throws just below, "1" or lower
                    // throws as an unknown version, and "2" or higher selects PcV2.
                    int? versionAsInt = pcversion.TryToInt32();
                    if (!versionAsInt.HasValue) {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Invalid value for %HGCTRLTYPE% {0}", pcversion));
                    }

                    if (versionAsInt > 1)
                    {
                        if (String.IsNullOrEmpty(env)) {
                            throw new InvalidOperationException("Power control system determined but no %HGMACHINEPATH% found");
                        }
                        TargetEnvironment = TargetMode.PcV2;
                        GeneratePaths(machine, env);
                        _Logger.Info("Path instance initialized in powerControl V2 mode");
                    } else {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Unknown or invalid power control Version {0}", versionAsInt));
                    }
                } else {
                    TargetEnvironment = TargetMode.Developer;
                    // The root is the executable folder, so paths like ..\Config land beside the
                    // folder that holds the executable.
                    GeneratePaths(machine, GetExePath());
                    _Logger.Info("Path instance initialized in developer mode");
                }
            } else {
                TargetEnvironment = TargetMode.AV;
                GeneratePaths(machine, rootPath);
                _Logger.Info("Path instance initialized with given root path");
            }
        }

        /// <summary>
        /// Fills every path field from the root and TargetEnvironment, creating nothing on disk.
        /// The root is resolved first because every other path derives from it.
        /// </summary>
        private static void GeneratePaths(string applicationDirectoryName, String rootPath) {
            _Root = ResolvePath(rootPath);

            // Reads the default value of this ClassesRoot key. A missing or non-string value
            // leaves the install path null. The value is treated as a file path, so only its
            // directory is kept.
            var readRegistryValue = RegistryHelper.TryReadRegistryValue(RegistryHive.ClassesRoot,
                                                          @"Software\Fentavan\WoodWOP\InstallPath", String.Empty,
                                                          RegistryView.Default) as String;
            if (!String.IsNullOrEmpty(readRegistryValue)) {
                _WoodWopInstallPath = System.IO.Path.GetDirectoryName(readRegistryValue);
            }
            
            // Only a null or empty root reaches this throw, because ResolvePath returns such input
            // unchanged.
            if (String.IsNullOrEmpty(_Root)) {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "root path is not valid {0}", rootPath));
            }

            // Temp is per application, e.g. %TEMP%\MiveTra\MyApp.
            _Temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MiveTra", applicationDirectoryName);
            // Does not depend on the mode. In developer mode it matches the root.
            _Exe = GetExePath();

            if (TargetEnvironment == TargetMode.Developer) {

                // Developer mode passes ignoreEnv true and lays folders out beside the root. For
                // example, C:\app\bin gives C:\app\Config\MyApp and C:\app\Logs\MyApp.
                _Config = GetFullPath("HGDATAPATH", @"..\Config", applicationDirectoryName, true);
                _Data = GetFullPath("HGPRODDATAPATH", @"..\Data", "", true);
                _Log = GetFullPath("HGREPORTDATAPATH", @"..\Logs", applicationDirectoryName, true);
                _Multimedia = GetFullPath("HGMULTIMEDIAPATH", @"..\multi_media", "", true);
                // This is the same folder as _Data in this mode.
                _CommonFiles = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Root, @"..\Data"));

                
                _SettingsWindowsUser = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Root, @"..\Settings", "_SystemUser"));
                _SettingsLocalMachine = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Root, @"..\Settings"));
                // In every mode, the framework user settings share the local machine folder.
                _SettingsFrameworkUser = _SettingsLocalMachine;

            } else {
                _CommonFiles = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "MiveTra"));
                _SettingsWindowsUser = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MiveTra"));

                if (TargetEnvironment == TargetMode.PcV2) {
                    // PcV2 honours existing HG* variables. When one is unset, its base falls back
                    // to a folder under the root and is then set in the process environment.
                    _Config = GetFullPath("HGDATAPATH", "Data", applicationDirectoryName);
                    _Data = GetFullPath("HGPRODDATAPATH", "prod_data", applicationDirectoryName);
                    _Log = GetFullPath("HGREPORTDATAPATH", "report_data", applicationDirectoryName);
                    _Multimedia = GetFullPath("HGMULTIMEDIAPATH", "multi_media", "");
                    // This is the second read of HGPRODDATAPATH. The call for _Data has already
                    // set it if it was empty, so both see the same base.
                    _SettingsLocalMachine = GetFullPath("HGPRODDATAPATH", "prod_data", string.Empty);
                    _SettingsFrameworkUser = _SettingsLocalMachine;
                } else if (TargetEnvironment == TargetMode.AV) {
                    // AV mode always derives from the root and overwrites the HG* variables with
                    // the computed bases.
                    _Config = GetFullPath("HGDATAPATH", "Data", applicationDirectoryName, true);
                    _Data = GetFullPath("HGPRODDATAPATH", "prod_data", applicationDirectoryName, true);
                    _Log = GetFullPath("HGREPORTDATAPATH", "report_data", applicationDirectoryName, true);
                    _Multimedia = GetFullPath("HGMULTIMEDIAPATH", "multi_media", "", true);
                    _SettingsLocalMachine = GetFullPath("HGPRODDATAPATH", "prod_data", string.Empty, true);
                    _SettingsFrameworkUser = _SettingsLocalMachine;
                }else {
                    throw new NotSupportedException("Target mode unknown");
                }
            }

            // Pictures and ConfigBase are set after the mode branch because they depend on
            // _Multimedia and _Config from it.
            _Pictures = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Multimedia, "pictures"));
            _ConfigBase = System.IO.Path.GetFullPath(System.IO.Path.Combine(_Config, @".\..\Base"));
            InitControlData();
        }

        /// <summary>
        /// Starts from the AppDomain base directory. That is replaced by the directory of the entry
        /// assembly's CodeBase when it is a file URI, else by the directory of the assembly holding
        /// this class, if that is a file URI.
        /// </summary>
        private static string GetExePath() {
            var exe = AppDomain.CurrentDomain.BaseDirectory;
            var entry = Assembly.GetEntryAssembly();
            Uri location = null;
            if (entry != null) {
                //Needed if we are running from ASPNET
                location = new Uri(Assembly.GetEntryAssembly().CodeBase);
            }
            if (location != null && location.IsFile) {
                exe = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(location.LocalPath));
            } else {
                var currentDomain = typeof(Path);
                location = new Uri(currentDomain.Assembly.CodeBase);
                if (location.IsFile) {
                    exe = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(location.LocalPath));
                }
            }
            return exe;
        }

        /// <summary>
        /// Per-folder flags, set once the matching getter has created or found its directory. They
        /// are read and written only under _GeneratePathSync.
        /// </summary>
        private static bool _RootInit;
        private static bool _ConfigInit;
        private static bool _ConfigBaseInit;
        private static bool _DataInit;
        private static bool _LogInit;
        private static bool _PicturesInit;
        private static bool _MultimediaInit;
        private static bool _TempInit;
        private static bool _CommonFilesInit;
        private static bool _SettingsWindowsUserInit;
        private static bool _SettingsLocalMachineInit;
        private static bool _SettingsFrameworkUserInit;
        private static bool _ControlDataInit;
        private static readonly ILogger _Logger;
        #endregion

        #region FieldsDefinition

        /// <summary>
        /// The path fields are written only while the static constructor runs; the getters only
        /// read them.
        /// </summary>
        private static string _Exe;
        private static string _Root;
        private static string _Config;
        private static string _ConfigBase;
        private static string _Data;
        private static string _Log;
        private static string _Pictures;
        private static string _Multimedia;
        private static string _Temp;
        private static string _CommonFiles;
        private static string _SettingsWindowsUser;
        private static string _SettingsLocalMachine;
        private static string _SettingsFrameworkUser;
        private static string _WoodWopInstallPath;
        private static string _ControlData;
        /// <summary>
        /// One lock shared by all folder getters, so first reads of different folders also wait for
        /// each other.
        /// </summary>
        private static readonly object _GeneratePathSync = new object();
        #endregion

        /// <summary>
        /// _Logger is assigned before Init because Init, GeneratePaths and InitControlData all log
        /// through it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to init class")]
        static Path() {
            _Logger = LogManager.GetLogger(typeof(Path));
            Init();
        }

        #region Other methods

        /// <summary>
        /// Resolve path
        /// </summary>
        public static string ResolvePath(string path) {
            // Null, empty or whitespace input comes back unchanged rather than made absolute.
            if (string.IsNullOrWhiteSpace(path)) {
                return path;
            }

            // Example: %TEMP%\x expands to the temp folder plus x, and undefined variables stay as
            // written. GetFullPath then resolves relative input against the current directory and
            // collapses .. segments.
            path = Environment.ExpandEnvironmentVariables(path);
            path = System.IO.Path.GetFullPath(path);

            return path;
        }

        /// <summary>
        /// Check if directory exists and create it if not.
        /// </summary>
        public static string CreatePathIfNotExists(string pathName) {
            if (pathName == null) {
                throw new ArgumentNullException("pathName");
            }
            if (!Directory.Exists(pathName)) {
                // At design time, as reported by LicenseManager, nothing is created. The path is
                // returned either way.
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime) {
                    // CreateDirectory also builds missing parents. Its IO and permission
                    // exceptions propagate to the caller.
                    Directory.CreateDirectory(pathName);
                } else {
                    return pathName;
                }
            }
            return pathName;
        }
        #endregion
    }
}
