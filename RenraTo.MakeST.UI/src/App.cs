/*
 * Starts the WPF application in one of three ways, chosen in the constructor and carried out in
 * OnStartup: show the missing environment variables, show the command-line help, or run normally.
 * On the normal path the constructor takes a named mutex so only one instance runs, then builds
 * the config, language, hyphenation, settings, user and dialog services. OnStartup hands those
 * services to a MainModel and either shows the main window behind a splash screen or runs the
 * MakeST job silently and shuts down. The flags bEnvironmentError and bShowInfo are shared by the
 * constructor, OnStartup and AppExit, so each skips the services that were never built.
 * GetLocalConfigFile loads MakeSTUserConfig.xml, or writes a default one when it is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using RenraTo.MakeST.UI.Configuration;
using RenraTo.MakeST.UI.CommandLine;
using RenraTo.MakeST.UI.ViewModels;
using MiveTra.Base;
using MiveTra.Base.Config;
using MiveTra.Base.Logging;
using MiveTra.Base.UI;
using MiveTra.Base.Interfaces;
using MiveTra.Base.UI.Language;
using MiveTra.Base.UI.Windows;
using System.Runtime.InteropServices;
using MiveTra.Connectors.Framework;
using MiveTra.Base.Settings;
using MiveTra.Base.UI.HelpSystem;
using RenraTo.MakeST.UI.Properties;

namespace RenraTo.MakeST.UI
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region Constants

		/// <summary>
		/// Minimum show time of startup screen is set to 2 seconds.
		/// </summary>
		private const int MINIMUM_SPLASH_TIME = 2000;

		#endregion


        #region Properties

        /// <summary>
        /// Taken from the parsed command-line arguments and passed unchanged into the MainModel
        /// constructor in OnStartup.
        /// </summary>
        public int InstanceNumber { get; set; }

        #endregion


        #region Fields

        ILogger _Logger;
        IHyphenator _Hyphenator;
        IUserManager _UserManager;
        /// <summary>
        /// Internal rather than private, so other code in this assembly can reach the language
        /// manager.
        /// </summary>
        internal LanguageManagerWithLocalOverride _LanguageManager;
        SettingsManager _SettingsManager;
        IDialogManager _DialogManager;

        MainWindow _MainWindow;
        MainModel _ViewModel;
        Config _Config;

        BindingListener _BindingListener;

        ErrorHandler _ErrorHandler;
        Mutex _Mutex;

        /// <summary>
        /// Set only in the constructor; OnStartup checks it before anything else and exits with -2,
        /// and AppExit uses it to skip disposing services that were never created.
        /// </summary>
        bool bEnvironmentError = false;
        /// <summary>
        /// Collects one line per missing environment variable name; OnStartup appends it below the
        /// localized heading.
        /// </summary>
        StringBuilder sbEnvironment = new StringBuilder();
        /// <summary>
        /// Set when help was requested; like bEnvironmentError, it stops the services from being
        /// built and makes OnStartup show the usage text and exit with -1.
        /// </summary>
        bool bShowInfo = false;

        #endregion


        #region Constructor

		public App()
		{
            int lWhere = 0;
			try
			{
                lWhere = 1;
                CommandLineArgs lArgs = new CommandLineArgs();
                if (!CommandLineParser.Parse<CommandLineArgs>(lArgs))
                {
                    // If parsing fails, every service stays null and AppExit is never registered.
                    // OnStartup then shuts down with -1 at its null check without opening a window.
                    return;
                }
                lWhere = 2;

                // MainModel.ForceStoredProcedure and SilentMode are static and are set here before
                // any MainModel exists; OnStartup later reads SilentMode to pick the windowed or
                // silent path.
                this.InstanceNumber = lArgs.InstanceNo; 
                if (lArgs.ForceStoredProcedure)
                {
                    MainModel.ForceStoredProcedure = true;
                }
                if (lArgs.SilentMode)
                {
                    MainModel.SilentMode = true;
                }

                DefaultMessageReporter _Reporter = new DefaultMessageReporter();
                _ErrorHandler = new ErrorHandler(_Reporter);

                lWhere = 3;
                string lEnvironment = System.Environment.GetEnvironmentVariable("HGCTRLTYPE");
                // Arguments.AV is false when HGCTRLTYPE holds any non-empty value or the
                // PowerTouchAV switch is given, and true otherwise; it decides which checks,
                // config providers and user manager options follow.
                if (!string.IsNullOrEmpty(lEnvironment) || lArgs.PowerTouchAV)
                {
                    MiveTra.Base.BaseArguments.Arguments.AV = false;
                }
                else
                {
                    MiveTra.Base.BaseArguments.Arguments.AV = true;
                }

                if (MiveTra.Base.BaseArguments.Arguments.AV)
                {
                    // HGMACHINEPATH is required only when AV is true; if it is missing, its name
                    // is recorded and startup later stops with exit code -2.
                    lEnvironment = System.Environment.GetEnvironmentVariable("HGMACHINEPATH");
                    if (string.IsNullOrEmpty(lEnvironment))
                    {
                        sbEnvironment.AppendLine("HGMACHINEPATH");
                        bEnvironmentError = true;
                    }
                    lEnvironment = System.Environment.GetEnvironmentVariable("HGMACHINESPATH");
                }

                // Path is touched after the check, so a missing HGMACHINEPATH is already recorded
                // for the -2 exit in OnStartup even when Path throws here
                string logPath = MiveTra.Base.Path.Log;

                lWhere = 4;
                _Logger = LogManager.GetLogger(typeof(App));

                _Hyphenator = null;
                _BindingListener = null;
                _UserManager = null;
                _LanguageManager = null;

                lWhere = 5;
                if (lArgs.ShowHelp)
                {
                    bShowInfo = true;
                }
                // When either flag is set, no services are created and the fields stay null, which
                // is safe because OnStartup returns through its error or help branch before using
                // them.
                if (!bEnvironmentError && !bShowInfo)
                {
                    // now securing that the application itself only starts once
                    LogManager.Init();
                    // WaitOne(0) tests the named mutex without blocking; a second instance calls
                    // Environment.Exit(1) at once, so its Exit event and AppExit never run.
                    _Mutex = new Mutex(false, @"RenraTo.MakeST.UI");
                    lWhere = 6;
                    try
                    {
                        if (!_Mutex.WaitOne(0))
                        {
                            // the mutex is already hgeld, so we exit, because obviously another instance is already running
                            Environment.Exit(1);
                        }
                    }
                    catch (AbandonedMutexException)
                    {
                        _Logger.WarnFormat("Another instance of this application was closed without release", new object[0]);
                    }

                    ConfigConfig configConfig = new ConfigConfig();
                    lWhere = 7;
                    if (!MiveTra.Base.BaseArguments.Arguments.AV)
                    {
                        configConfig.AddBaseProvider();
                    }
                    else
                    {
                        // This is set before UIAdjustments.InitScreenScaling runs, so in AV mode
                        // the scaling is worked out from a 21.5 inch diagonal.
                        ScreenScaling.ScreenDiagonal = 21.5;
                    }

                    lWhere = 8;
                    IConfigManager configManager = new ConfigManager(configConfig);

                    UIAdjustments.InitScreenScaling(configManager, _ErrorHandler);

                    lWhere = 9;
                    // May be null if an existing MakeSTUserConfig.xml cannot be deserialized; the
                    // null is passed into MainModel as is.
                    _Config = GetLocalConfigFile();

                    lWhere = 10;
                    _LanguageManager = new LanguageManagerWithLocalOverride(null);

                    lWhere = 11;
                    _Hyphenator = new Hyphenator();

                    lWhere = 12;
                    _SettingsManager = new SettingsManager(_ErrorHandler);

                    lWhere = 13;
                    if (MiveTra.Base.BaseArguments.Arguments.AV)
                    {
                        _UserManager = new UserManagerClient(_SettingsManager, new DispatcherWrapper(), true);
                    }
                    else
                    {
                        _UserManager = new UserManagerClient(_SettingsManager, new DispatcherWrapper());
                    }

                    lWhere = 14;
                    _DialogManager = new DialogManager();

                    // help
                    HelpManager.RegisterHelpViewer(new PdfHelpViewer(_LanguageManager, @"MiveTra.PdfView.exe", @"AcroRd32.exe"));
                }

                // Registered on every path that gets past argument parsing, including the error
                // and help paths, which is why AppExit checks the same two flags.
                Exit += new ExitEventHandler(AppExit);
			}
			catch (Exception error)
			{
				// An exception here leaves the fields in whatever state they had reached and
				// AppExit unregistered; OnStartup's null check then shuts the application down if
				// none of the four checked services exist.
				MiveTra.Base.UI.Windows.MessageBox.Show(error.ToString(), (IDialogManager)null);
			}
		}

        #endregion


        #region Methods

        private void AppExit(Object sender, ExitEventArgs e)
        {
            // Unsubscribes first so that the cleanup runs at most once even if Exit is raised
            // again.
            Exit -= new ExitEventHandler(AppExit);
            if (!bEnvironmentError && !bShowInfo)
            {
                _Hyphenator.Dispose();
                _SettingsManager.Dispose();
                _Mutex.ReleaseMutex();
                _Mutex.Close();

                // The view model exists on both the windowed and the silent path, so the
                // configuration is written back on either; it is saved before Dispose because the
                // view model's _Config is read for the save.
                if (_ViewModel != null)
                {
                    // session beenden
                    _ViewModel.GetActiveConfig(MainModel.ConfigNumber, true);
                    MainModel.SaveConfigFile(_ViewModel._Config);
                    _ViewModel.Dispose();
                }

                // Called last so that the disposals above can still write to the log.
                LogManager.Shutdown();
            }
        }

        /// <summary>
        /// In the OnStartup method of our App class we create and initialize a new instance of MainWindow instead of using StartupUri.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Checked before the help flag, so a missing environment variable wins (exit -2)
                // even when -? was given as well.
                if (bEnvironmentError)
                {
                    StringBuilder _ErrorMessage = new StringBuilder();
                    _ErrorMessage.AppendFormat("{0}\n\n", RenraTo.MakeST.UI.Properties.Resources.MissingEnvironmentVariables);
                    _ErrorMessage.Append(sbEnvironment.ToString());
                    MiveTra.Base.UI.Windows.MessageBox.Show(_ErrorMessage.ToString(), (IDialogManager)null);
                    Shutdown(-2);
                    return;
                }

                // Hilfe wurde ausgewählt
                if (bShowInfo)
                {
                    StringBuilder _InfoMessage = new StringBuilder();
                    // Each usage line pairs a switch with its localized description, separated by
                    // a tab.
                    _InfoMessage.AppendFormat("-?\t {0}\n", RenraTo.MakeST.UI.Properties.Resources.ShowHelp);
                    _InfoMessage.AppendFormat("-k=<1>\t {0}\n", RenraTo.MakeST.UI.Properties.Resources.StartKonfigNumber);
                    _InfoMessage.AppendFormat("-silent\t {0}\n", RenraTo.MakeST.UI.Properties.Resources.StartSilent);
                    _InfoMessage.AppendFormat("-av\t {0}\n", RenraTo.MakeST.UI.Properties.Resources.StartWithoutPowerTouch);
                    _InfoMessage.AppendFormat("-S\t {0}\n", RenraTo.MakeST.UI.Properties.Resources.StartWithStoredProcedure);
                    MiveTra.Base.UI.Windows.MessageBox.Show(_InfoMessage.ToString(), RenraTo.MakeST.UI.Properties.Resources.MakeStTitle, MessageBoxButton.OK, MessageBoxImage.Information, (IDialogManager)null);
                    Shutdown(-1);
                    return;
                }

                // die folgenden Instanzen wurden im Konstruktor angelegt
                if (_LanguageManager == null && 
                    _UserManager == null &&
                    _SettingsManager == null && 
                    _DialogManager == null)
                {
                    Shutdown(-1);
                    return;
                }

                // On the normal path the settings manager exists; a null here only passes a null
                // settings object on to MainWindow.
                IApplicationSettings _ApplicationSettings = _SettingsManager != null ?
                    _SettingsManager.GetOrCreateApplicationSettings(null) :
                    null;

                // MainModel starten
                _ViewModel = new MainModel(_DialogManager, _LanguageManager, _UserManager, _Config, this.InstanceNumber);

                if (!MainModel.SilentMode)
                {
                    // Anwendung starten mit Oberfläche
                    _Logger.Info(@"start mit Oberflaeche");

                    // Splashscreen anzeigen
                    SplashScreen _SplashScreen = new SplashScreen();
                    _SplashScreen.Show();
                    System.Diagnostics.Stopwatch _Timer = new System.Diagnostics.Stopwatch();
                    _Timer.Start();

                    // MainWindow mit Oberfläche starten
                    _MainWindow = new MainWindow(_LanguageManager, _UserManager, _DialogManager, _ApplicationSettings, _ErrorHandler);
                    _MainWindow.DataContext = _ViewModel;
                    
                    _Timer.Stop();
                    // Remaining time the splash still has to stay up: if building the window took
                    // 500 ms, 2000 - 500 = 1500 ms of sleep; if it took 2500 ms the result is -500
                    // and there is no sleep.
                    int sinceSplashScreenVisible = System.Convert.ToInt32(MINIMUM_SPLASH_TIME - _Timer.ElapsedMilliseconds);
                    if (sinceSplashScreenVisible > 0)
                    {
                        // Sleeps on the UI thread, so no window processes input until the minimum
                        // splash time has passed.
                        System.Threading.Thread.Sleep(sinceSplashScreenVisible);
                    }

                    // Splashscreen wieder ausblenden
                    _SplashScreen.Close();

                    _MainWindow.Show();
                }
                else
                {
                    // Anwendung starten ohne Oberfläche
                    _Logger.Info(@"start ohne Oberflaeche");
                    
                    // MakeST starten
                    _ViewModel.StartMakeST();

                    // ansonsten wird AppExit nicht abgearbeitet, existenz der Konfiguration wird sonst nicht in die Datei geschrieben
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception error)
            {
                // Shutdown(-1) still raises Exit, so AppExit runs its cleanup after a startup
                // failure as long as the constructor completed normally.
                MiveTra.Base.UI.Windows.MessageBox.Show(error.ToString(), (IDialogManager)null);
                Shutdown(-1);
            }
        }

        /// <summary>
        /// Looks for MakeSTUserConfig.xml in MiveTra.Base.Path.Config; a missing directory makes
        /// Directory.GetFiles throw, and that reaches the constructor's catch block.
        /// </summary>
        private static Config GetLocalConfigFile()
        {
            string lSemFileName = null;
            Config lConfig = null;
            System.Xml.Serialization.XmlSerializer lSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Config));
            string[] lResults = Directory.GetFiles(MiveTra.Base.Path.Config, "MakeSTUserConfig.xml");
            // The pattern has no wildcards, so a match count of exactly one means the file exists.
            if (lResults.Length == 1)
            {
                lSemFileName = lResults[0];
            }

            if (lSemFileName != null)
            {
                FileStream lFileStream = new FileStream(lSemFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                try // only to close the filestream
                {

                    try
                    {
                        // Any deserialization error is swallowed, and the method then returns null
                        // instead of a config.
                        lConfig = (Config)lSerializer.Deserialize(lFileStream);
                    }
                    catch (Exception)
                    {
                        // timeout in xml serializer or others
                    }
                }
                finally
                {
                    lFileStream.Close();
                }
            }
            else
            {
                // Default when no file exists: one ConfigItem with ConfigNumber 1, which is
                // written straight to disk so the next start finds it.
                lConfig = new Config();
                ConfigItem lConfigItem = new ConfigItem();
                lConfigItem.ConfigNumber = 1;
                lConfig.Items = new List<ConfigItem>();
                lConfig.Items.Add(lConfigItem);
                string lFullFileName = System.IO.Path.Combine(MiveTra.Base.Path.Config, "MakeSTUserConfig.xml");
                // StreamWriter creates the file, or overwrites it if it exists; a failed Serialize
                // is swallowed and the in-memory default is still returned.
                TextWriter textWriter = new StreamWriter(lFullFileName);

                try // only to close the filestream
                {
                    try
                    {
                        lSerializer.Serialize(textWriter, lConfig);
                    }
                    catch (Exception)
                    {
                        // timeout in xml serializer or others
                    }
                }
                finally
                {
                    textWriter.Close();
                }
            }
            return lConfig;
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each field is null-checked because, depending on the startup path, any of them may never
        /// have been assigned.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Mutex != null)
                {
                    _Mutex.Dispose();
                }
                if (_ViewModel != null)
                {
                    _ViewModel.Dispose();
                }
                if (_SettingsManager != null)
                {
                    _SettingsManager.Dispose();
                }
                if (_MainWindow != null)
                {
                    _MainWindow.Dispose();
                }
                if (_Hyphenator != null)
                {
                    _Hyphenator.Dispose();
                }
                if (_BindingListener != null)
                {
                    _BindingListener.Dispose();
                }
            }
        }

        #endregion
    }
}
