namespace MiveTra.Connectors.WoodScout
{
    using MiveTra.Base;
    using MiveTra.Base.Logging;
    using MiveTra.Base.Services;
    using MiveTra.Base.Settings;
    using MiveTra.Connectors.WoodScout.Contracts;
    using MiveTra.Connectors.WoodScout.UI;
    using MiveTra.Base.Config;
    using MiveTra.Base.Interfaces;
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using Path = System.IO.Path;
    using System.Linq;
    using System.ServiceModel;

    /// <summary>
    /// Represents the client to communicate with the WoodScouts and DiagnoseServer.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class WoodScoutAdapter : IDiagnoseSource, IDiagnoseServerCallback, IDisposable
    {
        #region Fields

        /// <summary>
        /// This field defines logger for the adapter
        /// </summary>
        private readonly ILogger _CurrentLogger;

        /// <summary>
        /// Represents the display on which the diagnose messages are placed.
        /// </summary>
        private readonly IDiagnoseMessageDisplay _Display;

        /// <summary>
        /// Represents the instance name of the architecture object.
        /// </summary>
        private readonly string _AoInstanceName;

        /// <summary>
        /// The client used to communicate with the diagnose server.
        /// </summary>
        private IClientProxy<IDiagnoseServer> _ClientProxy;

        /// <summary>
        /// The file name of the diagnose info config
        /// </summary>
        private readonly string _DiagnoseInfoConfigFileName;

        /// <summary>
        /// Represents the config for the adapter
        /// </summary>
        private IConfigManager _Config;

        /// <summary>
        /// Determines whether the offline mode is used
        /// </summary>
        private bool _OfflineMode;

        /// <summary>
        /// The messages which are shown on the display while the server is not reachable.
        /// </summary>
        private readonly IList<DiagnoseMessageModel> _OfflineMessages = new List<DiagnoseMessageModel>();

        /// <summary>
        /// This field defines logger to use by default if logger is not specified explicitly.
        /// It is static to optimize performance for every WoodScoutAdapter instance.
        /// </summary>
        private static readonly ILogger _DefaultLogger = LogManager.GetLogger(typeof(WoodScoutAdapter));
        /// <summary>
        /// Computed once per type from the common files folder.
        /// </summary>
        private static readonly string _DefaultErrorMessagesPath =  Path.Combine(global::MiveTra.Base.Path.CommonFiles, "errorMessages");

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WoodScoutAdapter"/> class.
        /// </summary>
        /// <param name="diagnoseInfoConfigFileName">The file name of the diagnose info config</param>
        /// <param name="aoInstanceName">The instance name of the architecture object</param>
        /// <param name="display">The diagnose message display</param>
        /// <param name="logger">The logger</param>
        /// <param name="applicationSettings">The application settings. Can be required to resolve the right diag server to use in end to end</param>
        /// <param name="offlineMode">Determines whether the offline mode is used</param>
        public WoodScoutAdapter(string diagnoseInfoConfigFileName, string aoInstanceName, IDiagnoseMessageDisplay display = null, ILogger logger = null, IApplicationSettings applicationSettings = null, bool offlineMode = false)
            : this(aoInstanceName, display, logger, applicationSettings, null, offlineMode, null)
        {
            // An empty name is rejected with ArgumentNullException as well, not ArgumentException.
            if (string.IsNullOrEmpty(diagnoseInfoConfigFileName)) throw new ArgumentNullException("diagnoseInfoConfigFileName");
            if (File.Exists(diagnoseInfoConfigFileName)) // hack
            {
                // A name found relative to the current directory is made absolute here. The lazily
                // built config then does not depend on the working directory at first use.
                _DiagnoseInfoConfigFileName = Path.GetFullPath(diagnoseInfoConfigFileName);
                return;
            }
            // Otherwise the name is looked up under the common errorMessages folder. For example,
            // "diaginfo_X.xml" becomes CommonFiles\errorMessages\diaginfo_X.xml. A rooted name
            // would be returned unchanged by Path.Combine.
            var candidate = Path.Combine(_DefaultErrorMessagesPath, diagnoseInfoConfigFileName);
            if (File.Exists(candidate))
            {
                _DiagnoseInfoConfigFileName = candidate;
                return;
            }
            // Thrown only after the chained constructor has already set up the display and,
            // online, the proxy.
            throw new FileNotFoundException("Couldn't found diagnose info config file: " + diagnoseInfoConfigFileName, diagnoseInfoConfigFileName);
        }        
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WoodScoutAdapter"/> class.
        /// </summary>
        /// <param name="aoClassName">The class name of the architecture object</param>
        /// <param name="display">The diagnose message display</param>
        /// <param name="logger">The logger</param>
        /// <param name="applicationSettings">The application settings. Can be required to resolve the right diag server to use in end to end</param>
        /// <param name="offlineMode">Determines whether the offline mode is used</param>
        public WoodScoutAdapter(string aoClassName, IDiagnoseMessageDisplay display = null, ILogger logger = null, IApplicationSettings applicationSettings = null, bool offlineMode = false)
            : this("diaginfo_" +  aoClassName + ".xml", aoClassName + "_" + Environment.GetEnvironmentVariable("HGMachineNetName"),display, logger, applicationSettings, offlineMode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WoodScoutAdapter"/> class.
        /// </summary>
        /// <param name="aoInstanceName">The instance name of the architecture object</param>
        /// <param name="display">The diagnose message display</param>
        /// <param name="logger">The logger</param>
        /// <param name="applicationSettings">The application settings. Can be required to resolve the right diag server to use in end to end</param>
        /// <param name="configManager">The config of the adapter; generated on first use if null</param>
        /// <param name="offlineMode">Determines whether the offline mode is used</param>
        /// <param name="clientProxy">The client used to communicate with the diagnose server; created if null</param>
        internal WoodScoutAdapter(string aoInstanceName, IDiagnoseMessageDisplay display, ILogger logger, IApplicationSettings applicationSettings, IConfigManager configManager, bool offlineMode, IClientProxy<IDiagnoseServer> clientProxy)
        {
            if (string.IsNullOrEmpty(aoInstanceName)) throw new ArgumentNullException("aoInstanceName");
            if (display == null)
            {
                // Without a display, a default one is created so offline messages always have
                // somewhere to go.
                display = CreateDefaultDisplay(applicationSettings);
            }
            _AoInstanceName = aoInstanceName;
            _CurrentLogger = logger ?? _DefaultLogger;
            _Display = display;
            // Lets a confirm-all done on the display in offline mode reach this adapter. It is
            // detached in Dispose.
            _Display.OfflineConfirmAll += DisplayOfflineConfirmAll;
            _Config = configManager;
            _OfflineMode = offlineMode;
            // In offline mode no proxy is created and _ClientProxy stays null. Every use of it is
            // guarded by _OfflineMode or a null check.
            if (!_OfflineMode)
            {
                var diagServerHost = Environment.GetEnvironmentVariable("HGDIAGSRVHOST");
                if (!string.IsNullOrEmpty(diagServerHost))
                {
                    _CurrentLogger.InfoFormat("HGDIAGSRVHOST is {0}", diagServerHost);
                }
                _ClientProxy = clientProxy ?? new ClientProxy<IDiagnoseServer>(_CurrentLogger, this);
                // The handlers are attached before Init so the Connected event is not missed if
                // Init already connects.
                _ClientProxy.Connected += ClientProxyConnected;
                _ClientProxy.ClosingConnection += ClientProxyClosingConnection;
                _ClientProxy.Init(SearchStrategy.Metadata,
                    ServiceHostHelper.DefaultBinding(BindingTimeouts.ShortTimeouts),
                    new MetadataSearchOptions { OnlyLocal = string.IsNullOrEmpty(diagServerHost), HostName = diagServerHost },
                    ReconnectTimer.On);
            }
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the server is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the server is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsServerAvailable { get; private set; }

        /// <summary>
        /// Gets the diagnose message display of the adapter.
        /// </summary>
        public IDiagnoseMessageDisplay Display
        {
            get { return _Display; }
        }

        /// <summary>
        /// Gets the architecture object instance name of the adapter.
        /// </summary>
        public string ArchitectureObjectInstanceName
        {
            get { return _AoInstanceName; }
        }
        /// <summary>
        /// Obtains the config of the adapter
        /// </summary>
        private IConfigManager Config 
        {
            get 
            { 
                if(_Config == null)
                {
                    // Built on first use, so the config file is read only when text is first
                    // needed for logging or an offline message.
                    _Config = new ConfigManager(GenerateConfigConfig());
                }
                return _Config;
            }
        }
        // to be used in simple scenarios
        public Object Tag { get; set; }
        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Kept apart so that the constructor does not need the WPF types unless this runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static IDiagnoseMessageDisplay CreateDefaultDisplay(IApplicationSettings applicationSettings)
        {
            return new DefaultDiagnoseMessageDisplay(applicationSettings, false);
        }

        private ConfigConfig GenerateConfigConfig()
        {
            ConfigConfig configConfig = new ConfigConfig();
            var currentAssembly = typeof(WoodScoutAdapter).Assembly;
            // The file is read under the /DiagInfo root, with the XSLT taken from this assembly.
            var provider = new XmlProviderConfig { LogicalRootNode = "/DiagInfo", ConfigFileName = _DiagnoseInfoConfigFileName, XsltAssembly = currentAssembly, XsltFileName = "diaginfo.xml.xslt"};
            configConfig.Providers.Add(provider);
            return configConfig;
        }

        private void ClientProxyConnected(object sender, ClientProxyEventArgs<IDiagnoseServer> e)
        {
            // The callback is registered again on every connect, including reconnects driven by
            // ReconnectTimer.On. IsServerAvailable becomes true only after registration has not
            // thrown.
            e.Proxy.RegisterCallback(new InitResetAllRequest { ArchitectureObjectInstanceName = _AoInstanceName });
            IsServerAvailable = true;
        }

        private void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<IDiagnoseServer> e)
        {
            // On a faulted WCF channel no further call can be made, so unregistering is skipped.
            // The flag is cleared in both cases.
            if (!e.IsFaulted)
            {
                e.Proxy.UnregisterCallback();
            }
            IsServerAvailable = false;
        }

        private void DisplayOfflineConfirmAll(object sender, EventArgs e)
        {
            DiagnoseMessageModel[] offlineMessagesToResetAll;
            lock (_OfflineMessages) // hack for client to have to always work with that list
            {
                // An offline confirm-all drops only pulse messages. Set messages stay until
                // ResetMessage or ResetAll. The list is snapshotted under the lock and the display
                // is updated outside it.
                offlineMessagesToResetAll = _OfflineMessages.Where(m => m.IsPulse) // reset only pulse messages in offline mode
                    .ToArray();
                foreach (var offlineMessageToReset in offlineMessagesToResetAll)
                {
                    _OfflineMessages.Remove(offlineMessageToReset);
                }
            }
            _Display.RemoveMessages(offlineMessagesToResetAll);
            // Offline and server confirm-all raise the same ConfirmAll event, so subscribers
            // cannot tell them apart.
            OnConfirmAllBoth();
        }

        private static DiagnoseCategory ConvertToServiceCategory(DiagnoseSourceCategory category)
        {
            switch (category)
            {
                case DiagnoseSourceCategory.Error:
                    return DiagnoseCategory.Error;
                case DiagnoseSourceCategory.Warning:
                    return DiagnoseCategory.Warning;
                case DiagnoseSourceCategory.UserInstruction:
                    return DiagnoseCategory.UserInstruction;
                default:
                    // Values outside the three defined categories throw before anything is logged
                    // or sent.
                    throw new ArgumentOutOfRangeException("category");
            }
        }

        private static Category ConvertToLoggingCategory(DiagnoseSourceCategory category)
        {
            switch (category)
            {
                case DiagnoseSourceCategory.Error:
                    return Category.Error;
                case DiagnoseSourceCategory.Warning:
                    return Category.Warn;
                // The logging levels have no separate instruction level, so user instructions are
                // logged as warnings.
                case DiagnoseSourceCategory.UserInstruction:
                    return Category.Warn;
                default:
                    throw new ArgumentOutOfRangeException("category");
            }
        }

        private bool ConnectionBehaviour(Func<bool> callClientProxy, Action callOfflineGui)
        {
            var result = false;
            // Returns true only when the adapter is not in offline mode, the proxy is online and
            // the call reported success. A failed online call also falls through to the offline
            // action.
            if (!_OfflineMode && _ClientProxy.IsOnline(true))
            {
                result = callClientProxy();
                if (result)
                {
                    return true;
                }
            }
            callOfflineGui();
            return false;
        }

        /// <summary>
        /// A server confirm-all leaves the offline list untouched and only raises ConfirmAll.
        /// </summary>
        void IDiagnoseServerCallback.OnConfirmAll(ConfirmAllRequest confirmAllRequest)
        {
            OnConfirmAllBoth();
        }

        #endregion Private Methods

        #region IDiagnoseSource
/// <summary>
        /// Occurs when confirm all both online and offline messages from the display occured.
        /// </summary>
        public event EventHandler<MessageConfirmationEventArgs> ConfirmAll;

        /// <summary>
        /// Raises the <see cref="ConfirmAll"/> event for both confirm alls events; in online and in offline.
        /// </summary>
        void OnConfirmAllBoth()
        {
            if (ConfirmAll != null)
            {
                ConfirmAll(this, new MessageConfirmationEventArgs { Source = this });
            }
        }

        /// <summary>
        /// Pulses the message.
        /// </summary>
        /// <param name="id">The id of the message to pulse.</param>
        /// <param name="category">The category of the message to pulse.</param>
        /// <param name="fillingWords">The filling words of the message to pulse.</param>
        public void PulseMessage(int id, DiagnoseSourceCategory category, IEnumerable<string> fillingWords)
        {
            // A null list is allowed and is logged as "[NULL]", but a null element throws before
            // any logging or sending.
            if (fillingWords != null && fillingWords.Any(i => i == null)) throw new ArgumentNullException("fillingWords", "One of the filling words is null");
            var loggingCategory = ConvertToLoggingCategory(category);
            if (_CurrentLogger.IsEnabled(loggingCategory))
            {
                _CurrentLogger.WriteFormat(loggingCategory, "New pulse message. ID={0}, AoName={1}, FillingWords={2}", id, _AoInstanceName, fillingWords == null ? "[NULL]" : String.Join(", ", fillingWords));
                // The text is logged in the invariant culture. This is the first place that may
                // load Config.
                _CurrentLogger.WriteFormat(loggingCategory, "Pulse message: {0}", DiagnoseMessageModel.GetLocalizedTextFromConfig(System.Globalization.CultureInfo.InvariantCulture, Config, id, fillingWords));
            }
            var message = new DiagnoseMessage
            {
                Id = id,
                ActiveSince = DateTime.Now,
                ArchitectureObjectInstanceName = _AoInstanceName,
                Category = ConvertToServiceCategory(category),
                FillingWords = fillingWords
            };
            // ConnectionBehaviour returns false exactly when it has run the offline action, so
            // this is assigned whenever the add below runs.
            DiagnoseMessageModel offlineMessage = null;
            // ReSharper disable ImplicitlyCapturedClosure
            var alindedToOnlineServer = ConnectionBehaviour(// online
                // ReSharper restore ImplicitlyCapturedClosure
                () => _ClientProxy.TryCall(serviceCallter =>
                {
                    // Only the fallback's false sends the message to the offline display. Success
                    // is reported only after the service call returned.
                    serviceCallter.PulseMessages(new List<DiagnoseMessage> { message });
                    return true;
                }, () => false, 1),
                // offline
                () =>
                    {
                        offlineMessage = DiagnoseMessageModel.GenerateMessage(Config, message, true);
                        // A repeated pulse replaces an earlier offline pulse with the same id and
                        // equal filling words. Pulses with other filling words stay on the display
                        // next to it.
                        RemoveOfflineEqualMessage(offlineMessage, true);
                        _Display.AddMessages(new[] { offlineMessage });
                    });
            if (!alindedToOnlineServer)
            {
                lock (_OfflineMessages) // hack for client to have to always work with that list
                {
                    // Added after the display, outside the offline action, under the list lock.
                    _OfflineMessages.Add(offlineMessage);
                }
            }
        }

        /// <summary>
        /// Removes the offline message which is equal to a given offline message.
        /// </summary>
        /// <param name="message">The message to remove the equal offline messages for.</param>
        /// <param name="checkFillingWords">If set to <c>true</c> equal means also that the filling words are the same.</param>
        private void RemoveOfflineEqualMessage(DiagnoseMessageModel message, bool checkFillingWords)
        {
            DiagnoseMessageModel[] offlineMessagesToReset;
            lock (_OfflineMessages) // hack for client to have to always work with that list
            {
                // Matches by id only, across pulse and set entries alike. The snapshot is taken
                // under the lock because the list is also changed on WCF callback threads.
                offlineMessagesToReset = _OfflineMessages.Where(m => m.Id == message.Id).ToArray();
            }
            if (!checkFillingWords)
            {
                if (offlineMessagesToReset.Length > 0)
                {
                    OfflineRemoveMessages(offlineMessagesToReset);
                }
            }
            else
            {
                if (offlineMessagesToReset.Length == 0) return;
                IEnumerable<DiagnoseMessageModel> offlineMessagesToResetAll;
                // Null and empty filling words count as equal. For example, ["a","b"] matches only
                // ["a","b"] in that order with case-sensitive ordinal comparison, so ["A","b"] or
                // ["b","a"] stay.
                if (message.FillingWords == null || message.FillingWords.Count() == 0)
                {
                    offlineMessagesToResetAll =
                        offlineMessagesToReset.Where(
                            m => m.FillingWords == null || m.FillingWords.Count() == 0);
                }
                else
                {
                    offlineMessagesToResetAll = offlineMessagesToReset.Where(
                            m => m.FillingWords  != null 
                        && m.FillingWords.Count() == message.FillingWords.Count() 
                        && message.FillingWords.SequenceEqual(m.FillingWords, StringComparer.Ordinal));
                }
                // This is a deferred query over the snapshot array. It is enumerated twice, by the
                // display and by the removal loop, and yields the same items both times. It may be
                // empty.
                OfflineRemoveMessages(offlineMessagesToResetAll);
            }
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="id">The id of the message to set.</param>
        /// <param name="category">The category of the message to set.</param>
        /// <param name="fillingWords">The filling words of the message to set.</param>
        public void SetMessage(int id, DiagnoseSourceCategory category, IEnumerable<string> fillingWords)
        {
            // The same null-element rule as for pulses applies.
            if (fillingWords != null && fillingWords.Any(i => i == null)) throw new ArgumentNullException("fillingWords", "One of the filling words is null");
            var loggingCategory = ConvertToLoggingCategory(category);
            if (_CurrentLogger.IsEnabled(loggingCategory))
            {
                _CurrentLogger.WriteFormat(loggingCategory, "Set of a message. ID={0}, AoName={1}, FillingWords={2}", id, _AoInstanceName, fillingWords == null ? "[NULL]" : String.Join(", ", fillingWords));
                _CurrentLogger.WriteFormat(loggingCategory, "Set message: {0}", DiagnoseMessageModel.GetLocalizedTextFromConfig(System.Globalization.CultureInfo.InvariantCulture, Config, id, fillingWords));
            }
            var message = new DiagnoseMessage
            {
                Id = id,
                ActiveSince = DateTime.Now,
                ArchitectureObjectInstanceName = _AoInstanceName,
                Category = ConvertToServiceCategory(category),
                FillingWords = fillingWords
            };
            DiagnoseMessageModel offlineMessage = null;
            var alindedToOnlineServer = ConnectionBehaviour(// online
                () => _ClientProxy.TryCall(serviceCallter =>
                {
                    serviceCallter.SetMessages(new List<DiagnoseMessage>{message});
                    return true;
                }, () => false, 1),
                // offline
                () =>
                    {
                        offlineMessage = DiagnoseMessageModel.GenerateMessage(Config, message, false);
                        // A set message replaces every offline entry with this id, whatever its
                        // filling words, so at most one set message per id is kept offline.
                        RemoveOfflineEqualMessage(offlineMessage, false);
                        _Display.AddMessages(new[] { offlineMessage });
                    });
            if (!alindedToOnlineServer)
            {
                lock (_OfflineMessages) // hack for client to have to always work with that list
                {
                    _OfflineMessages.Add(offlineMessage);
                }
            }

        }

        /// <summary>
        /// Resets the message.
        /// </summary>
        /// <param name="id">The id of the message to reset.</param>
        public void ResetMessage(int id)
        {
            if (_CurrentLogger.IsInfoEnabled)
            {
                _CurrentLogger.InfoFormat("Reset of a message. ID={0}, AoName={1}", id, _AoInstanceName);
                _CurrentLogger.InfoFormat("Reset message: {0}", DiagnoseMessageModel.GetLocalizedTextFromConfig(System.Globalization.CultureInfo.InvariantCulture, Config, id, null));
            }
            // Online first, then offline. A failed online reset only logs a warning. Offline, only
            // non-pulse entries with this id are removed, so pulses stay until confirm-all or
            // Dispose.
            OnlineResetMessage(id);
            OfflineResetMessage(id);
        }

        /// <summary>
        /// Reset all offline messages for a give id
        /// </summary>
        /// <param name="id"></param>
        private void OfflineResetMessage(int id)
        {
            DiagnoseMessageModel[] offlineMessagesToReset;
            lock (_OfflineMessages) // hack for client to have to always work with that list
            {
                offlineMessagesToReset = _OfflineMessages
                        .Where(m => 
                            m.Id == id
                         && !m.IsPulse // reset only no pulse messages in offline mode
                            ).ToArray(); // need to create a copy because of different threads (WCF Service Manager Thread)
            }
            if (offlineMessagesToReset.Length > 0)
            {
                OfflineRemoveMessages(offlineMessagesToReset);
            }
        }

        private void OfflineRemoveMessages(IEnumerable<DiagnoseMessageModel> offlineMessagesToReset)
        {
            // The display is updated before the list. Items already removed by another thread are
            // ignored by List.Remove.
            _Display.RemoveMessages(offlineMessagesToReset);
            lock (_OfflineMessages) // hack for client to have to always work with that list
            {
                foreach (var offlineMessageToReset in offlineMessagesToReset)
                {
                    _OfflineMessages.Remove(offlineMessageToReset);
                }
            }
        }

        /// <summary>
        /// Reset message online.
        /// </summary>
        /// <param name="id">The id of the message to reset.</param>
        private void OnlineResetMessage(int id)
        {
            var messageToReset = new ResetMessage {Id = id, ArchitectureObjectInstanceName = _AoInstanceName};
            var messagesToReset = new[] {messageToReset};
            ConnectionBehaviour(
                () => _ClientProxy.TryCall(serviceCallter =>
                {
                    serviceCallter.ResetMessages(messagesToReset);
                    return true;
                }, () => false, 1),
                () =>
                    {
                        _CurrentLogger.WarnFormat("Couldn't reset message for id {0}", id);
                    }
            );
        }

        /// <summary>
        /// Reset all messages of the AO.
        /// </summary>
        public void ResetAll()
        {
            // The public reset keeps offline pulse messages.
            ResetAll(false);
        }
        /// <summary>
        /// Reset all messages of the AO.
        /// </summary>
        /// <param name="alsoPulses">pulses are reset as well if set to true</param>
        private void ResetAll(bool alsoPulses)
        {
            if (_CurrentLogger.IsInfoEnabled)
            {
                _CurrentLogger.InfoFormat("Reset all, AoName={0}", _AoInstanceName);
            }
            // The offline list below is cleaned whether or not the server call succeeded.
            ConnectionBehaviour(
                () => _ClientProxy.TryCall(
                    p =>
                        {
                            p.ResetAll(new InitResetAllRequest { ArchitectureObjectInstanceName = _AoInstanceName });
                            return true;
                        }, () => false, 1),
                () =>
                    {
                        _CurrentLogger.Warn("Couldn't reset all messages");
                    });

            DiagnoseMessageModel[] offlineMessagesToReset;
            lock (_OfflineMessages) // hack for client to have to always work with that list
            {
                if (alsoPulses) 
                {
                    // Clear follows at once inside the same lock, so the array holds every message
                    // that was in the list.
                    offlineMessagesToReset = _OfflineMessages.ToArray(); // reset all messages, no copy required because of "Clear below"
                    _OfflineMessages.Clear();
                }
                else
                {
                     offlineMessagesToReset = _OfflineMessages.Where(m => !m.IsPulse)
                        .ToArray(); // need to create a copy because of different threads (WCF Service Manager Thread)
                    foreach (var offlineMessageToReset in offlineMessagesToReset)
                    {
                        _OfflineMessages.Remove(offlineMessageToReset); // don't forget to remove from the list
                    }
                }
            }
            // Skips the display update when nothing was removed.
            if (offlineMessagesToReset.Length > 0) // UI refresh only if needed
            {
                _Display.RemoveMessages(offlineMessagesToReset);
            }
        }
        #endregion IDiagnoseSource

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs before the proxy is disposed so the server-side reset can still go out over
                // the live connection. Passing true also drops offline pulse messages, which a
                // public ResetAll keeps.
                ResetAll(true);
                if (_ClientProxy != null)
                {
					// The handlers are detached only after Dispose, so a ClosingConnection raised
					// while disposing is still handled.
					_ClientProxy.Dispose();
                    _ClientProxy.Connected -= ClientProxyConnected;
                    _ClientProxy.ClosingConnection -= ClientProxyClosingConnection;
                    _ClientProxy = null;
                }
                if (_Display != null)
                {
                    _Display.OfflineConfirmAll -= DisplayOfflineConfirmAll;
                }
            }
        }
        #endregion
    }
}
