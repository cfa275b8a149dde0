namespace MiveTra.Base.Config
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using System.Xml;
	using ConfigResources;
	using Interfaces;
	using Logging;

    /// <summary>
    /// Manages configuration via providers.
    /// </summary>
    public class ConfigManager : IConfigManager {
		/// <summary>
		/// Registered once per process; RegisterWindowMessage returns the same id for the same name
		/// in every process, so other programs can broadcast this change notice.
		/// </summary>
		private static readonly uint _LegacyIniChangedWindowsMessage = NativeMethods.RegisterWindowMessage("WW40INICHANGED");
		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ConfigManager));
		private readonly IErrorHandler _ErrorHandler;
		private readonly ConfigConfig _Config;
		private Hashtable _TextResourceTables;
		private WindowMessageReceiver _MessageReceiver;

		/// <summary>
		/// <see cref="MachineEnvironmentChanged"/>
		/// </summary>
		private event EventHandler InternalMachineEnvironmentChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigManager"/> class.
		/// The configuration data is read from the file <c>ConfigSystem.xml</c>.
		/// </summary>
		/// <param name="errorHandler">An error handler which is used to display error messages in case of problems.</param>
		[ServiceLocatorConstructor]
		public ConfigManager(IErrorHandler errorHandler)
			: this(errorHandler, "ConfigSystem.xml") {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigManager"/> class.
		/// </summary>
		/// <param name="errorHandler">An error handler which is used to display error messages in case of problems.</param>
		/// <param name="fileName">Path to the configuration data file.</param>
		public ConfigManager(IErrorHandler errorHandler, string fileName) {
			_ErrorHandler = errorHandler;
			try {
				if (_Logger.IsInfoEnabled) {
					_Logger.InfoFormat("Loading the configuration for ConfigManager. File: {0}", fileName);
				}

				// Any of the caught exceptions below ends the application through the error
				// handler, so a half-loaded configuration is never used.
				_Config = ConfigConfig.Load(fileName);
				PrepareConfigSystem();
			} catch (FileNotFoundException fnfe) {
				_ErrorHandler.FatalApplicationExit(fnfe.ToString());
			} catch (XmlException xe) {
				_ErrorHandler.FatalApplicationExit(xe.ToString());
			} catch (InvalidOperationException ioe) {
				_ErrorHandler.FatalApplicationExit(ioe.ToString());
			} catch (System.Xml.Xsl.XsltException xslte) {
				_ErrorHandler.FatalApplicationExit(xslte.ToString());
			} catch (ArgumentNullException ae) {
				_ErrorHandler.FatalApplicationExit(ae.ToString());
			}

			// Runs even after a caught failure, so the receiver exists whenever the error handler
			// returned.
			InitWindowsMessageReceiver();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigManager"/> class.
		/// </summary>
		/// <param name="config">The complete configuarion for this class, coming from <see cref="ConfigConfig.Load(string)"/>.</param>
		public ConfigManager(ConfigConfig config) {
			_Config = config;
			PrepareConfigSystem();
			InitWindowsMessageReceiver();
		}

		/// <summary>
		/// Occurs when the machine environment changed.
		/// </summary>
		public event EventHandler MachineEnvironmentChanged {
			add {
				// Hooks the receiver only for the first subscriber, so one window message raises
				// the event once however many handlers are attached.
				if (_MessageReceiver != null && InternalMachineEnvironmentChanged == null) {
					_MessageReceiver.MessageReceived += MessageReceiverMessageReceived;
				}

				// Outside the environment that creates a receiver, subscriptions are dropped
				// silently and the event never fires.
				if (_MessageReceiver != null) {
					InternalMachineEnvironmentChanged += value;
				}
			}

			remove {
				if (_MessageReceiver != null) {
					InternalMachineEnvironmentChanged -= value;
				}

				// Unhooks after the last subscriber leaves, so the receiver holds no reference to
				// this instance while nobody listens.
				if (_MessageReceiver != null && InternalMachineEnvironmentChanged == null) {
					_MessageReceiver.MessageReceived -= MessageReceiverMessageReceived;
				}
			}
		}

		/// <summary>
		/// Gets the value for a specific configuration path.
		/// </summary>
		/// <param name="path">Slash separated path to requested configuration value
		///  (like a file path in a file system, but including the root node).</param>
		/// <exception cref="ArgumentNullException"><paramref name="path"/> is a null reference.</exception>
		/// <returns>The value for the requested configuration path</returns>
		public string GetValue(string path) {
			if (string.IsNullOrEmpty(path)) {
				_Logger.Warn("GetValue called with an empty path");
				throw new ArgumentNullException("path");
			}

			if (_Logger.IsDebugEnabled) {
				_Logger.DebugFormat("GeValue called with {0}", path);
			}

			XmlDocument xml;
			// Example: "Root/Machine/@type" gives the document for "Root/Machine" and the XPath
			// "/Machine/@type"; "Root/Machine/Speed" gives the document for the full path and
			// "/Speed".
			string localpath = path.TrimEnd('/');
			string[] paths = localpath.Split('/');
			// An attribute step needs its owning element as the document root, so the document is
			// built for the path without that step and the last two segments are queried.
			if (paths[paths.Length - 1].StartsWith("@", StringComparison.Ordinal)) {
				xml = InternalGetXml(string.Join("/", paths, 0, paths.Length - 1));
				localpath = "/" + string.Join("/", paths, paths.Length - 2, 2);
			} else {
				xml = InternalGetXml(string.Join("/", paths, 0, paths.Length));
				localpath = "/" + string.Join("/", paths, paths.Length - 1, 1);
			}

			XmlNode node = xml.SelectSingleNode(localpath);

			// A missing value is an error, never an empty string; the message carries the whole
			// document to show what was present.
			if (node == null) {
				_Logger.Warn("SelectSingleNode failed");
				throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Path not valid. path: {0}; Doc: {1}", path, xml.InnerXml));
			}

			// überfluessig im Release-Betrieb (daher der Logger-Guard)
			if (_Logger.IsInfoEnabled) {
				_Logger.InfoFormat("GetValue ({0}) returned: {1}", path, node.InnerText);
			}

			return node.InnerText;
		}

		/// <summary>
		/// Gets the configuration values for a specific configuration path.
		/// </summary>
		/// <param name="path">
		/// Slash separated path to a configuration node (like a dir path in a file system, but including the root node)
		/// from which all other configuration values are requested.
		/// </param>
		/// <returns>A <see cref="XmlDocument"/> containing the requested configuration data.</returns>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes",
			MessageId = "System.Xml.XmlNode")]
		public XmlDocument GetXml(string path) {
			if (_Logger.IsInfoEnabled) {
				_Logger.InfoFormat("GetXml called with {0}", path);
			}

			return InternalGetXml(path);
		}

		/// <summary>
		/// Gets the configuration data for the given path.
		/// </summary>
		/// <param name="path">The path to the configuration data.</param>
		/// <returns>
		/// An <see cref="XmlDocument"/> containing the configuration data for the requested path.
		/// </returns>
		private XmlDocument InternalGetXml(string path) {
			XmlDocument retDoc = new XmlDocument();
			// A null path becomes one empty segment, which yields the "__ROOT__" placeholder
			// element below.
			string[] paths = path != null ? path.TrimEnd('/').Split('/') : new[] { string.Empty };
			string rootNodeName = paths[paths.Length - 1];

			int squareBracketStart = rootNodeName.IndexOf("[", StringComparison.Ordinal);
			// Strips an XPath predicate such as "Axis[2]" so the name is a valid element name; the
			// check is "> 0", so a bracket at index 0 is kept.
			if (squareBracketStart > 0) {
				rootNodeName = rootNodeName.Substring(0, squareBracketStart);
			}

			XmlElement rootNode;
			if (string.IsNullOrEmpty(rootNodeName)) {
				rootNodeName = "__ROOT__";
				rootNode = retDoc.CreateElement(rootNodeName);
			} else {
				rootNode = retDoc.CreateElement(rootNodeName);
			}

			retDoc.AppendChild(rootNode);

			// Every matching provider contributes, in list order, so several providers can fill
			// the same tree; later ones append after earlier ones.
			foreach (ProviderConfig pct in _Config.Providers) {
				string[] restNodes;
				string providerPath;
				if (pct.Match(paths, out providerPath, out restNodes)) {
					if (_Logger.IsDebugEnabled) {
						_Logger.DebugFormat("provider '{0}' found for determinded root node '{1}'", providerPath, rootNodeName);
					}

					// Builds or reuses the intermediate elements between the requested root and
					// the provider's mount point.
					XmlNode entryNode = GetEntryNode(retDoc, rootNode, restNodes);
					XmlDocument providerDoc = pct.Provider.GetXml(providerPath);
					MergeDocument2Node(retDoc, entryNode, providerDoc);
				}
			}

			return retDoc;
		}

		/// <summary>
		/// Prepares the config system.
		/// </summary>
		private void PrepareConfigSystem() {
			_Logger.Info("Preparing the ConfigSystem: Validate und preread most config files");
			// Configs lesen und cachen
			foreach (ProviderConfig pdt in _Config.Providers) {
				pdt.Provider.PreRead();
			}
		}

		/// <summary>
		/// Merges the provider document to a node.
		/// </summary>
		/// <param name="doc">The doc.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="providerDoc">The provider doc.</param>
		private static void MergeDocument2Node(XmlDocument doc, XmlNode parent, XmlDocument providerDoc) {
			// A provider document without a root element contributes nothing.
			if (providerDoc.DocumentElement != null) {
				// take over all child nodes
				XmlNode providerNode = doc.ImportNode(providerDoc.DocumentElement, true);
				// Appending moves the node out of providerNode, so index 0 always holds the next
				// child and the loop ends when it is empty.
				while (providerNode.ChildNodes.Count > 0) {
					XmlNode siblingNode = providerNode.ChildNodes[0];
					parent.AppendChild(siblingNode);
				}

				// take over all attributes
				foreach (XmlAttribute attribute in providerDoc.DocumentElement.Attributes) {
					XmlNode clone = doc.ImportNode(attribute, true);
					XmlAttribute xmlAttribute = clone as XmlAttribute;
					parent.Attributes.Append(xmlAttribute);
				}
			}
		}

		/// <summary>
		/// Gets the entry node.
		/// </summary>
		/// <param name="myDoc">My doc.</param>
		/// <param name="rootNode">The root node.</param>
		/// <param name="restNodes">The rest nodes.</param>
		private static XmlNode GetEntryNode(XmlDocument myDoc, XmlNode rootNode, IEnumerable<string> restNodes) {
			// Null means the provider is mounted exactly at the requested root.
			if (restNodes == null) {
				return rootNode;
			}

			XmlNode actNode = rootNode;
			foreach (string restNode in restNodes) {
				actNode = GetOrCreateNode(myDoc, actNode, restNode);
			}

			return actNode;
		}

		/// <summary>
		/// Gets or creates the node.
		/// </summary>
		/// <param name="doc">The doc.</param>
		/// <param name="actNode">The act node.</param>
		/// <param name="nodeName">Name of the node.</param>
		private static XmlNode GetOrCreateNode(XmlDocument doc, XmlNode actNode, string nodeName) {
			for (int i = 0; i < actNode.ChildNodes.Count; i++) {
				XmlNode tempNode = actNode.ChildNodes[i];
				// Matching ignores case, so "Axis" and "axis" from different providers merge into
				// one element; text and comment nodes are skipped.
				if (tempNode.NodeType == XmlNodeType.Element && string.Compare(tempNode.LocalName, nodeName, StringComparison.OrdinalIgnoreCase) == 0) {
					return tempNode;
				}
			}

			// The created element keeps the spelling of the first path segment that asked for it.
			XmlElement retValue = doc.CreateElement(nodeName);
			actNode.AppendChild(retValue);

			return retValue;
		}

		/// <summary>
		/// Gets a resource manager which contain language relevant strings.
		/// </summary>
		/// <param name="configurationEntryPath">The configuration entry path.</param>
		/// <returns>
		/// The requested <see cref="ResourceManager" />.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="configurationEntryPath"/> is a null reference or <see cref="string.Empty"/>.</exception>
		public ResourceManager GetResourceManager(string configurationEntryPath) {
			if (string.IsNullOrEmpty(configurationEntryPath)) {
				_Logger.Warn("GetResourceManager called with an empty configurationEntryPath");
				throw new ArgumentNullException("configurationEntryPath");
			}

			if (_Logger.IsDebugEnabled) {
				_Logger.DebugFormat("GetResourceManager: entrypath {0}", configurationEntryPath);
			}

			// Erst wird gecheckt, ob ein Wrapper fuer die fragliche entryPath in _TextResourceTables schon vorhanden ist.
			// Wenn keiner vorhanden ist, wird ein neuer angelegt und in _TextResourceTables eingetragen.

			lock (_TextResourceTables ?? (_TextResourceTables = new Hashtable(StringComparer.OrdinalIgnoreCase))) {
				if (_TextResourceTables.ContainsKey(configurationEntryPath)) {
					return _TextResourceTables[configurationEntryPath] as ResourceManager;
				}

				ConfigResourceManager resourceManager = new ConfigResourceManager(this, configurationEntryPath);
				_TextResourceTables.Add(configurationEntryPath, resourceManager);
				return resourceManager;
			}
		}

		/// <summary>
		/// Gets a localized text.
		/// </summary>
		/// <param name="textId">The text id.</param>
		/// <param name="configurationEntryPath">The configuration entry path.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>
		/// The requested text.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="textId" /> or <paramref name="configurationEntryPath" /> is a null reference.</exception>
		public string GetLocalizedText(string textId, string configurationEntryPath, CultureInfo culture) {
			if (string.IsNullOrEmpty(textId)) {
				throw new ArgumentNullException("textId");
			}

			if (string.IsNullOrEmpty(configurationEntryPath)) {
				throw new ArgumentNullException("configurationEntryPath");
			}

			// Erst wird gecheckt, ob ein Wrapper fuer die fragliche entryPath in _TextResourceTables schon vorhanden ist.
			// Wenn keiner vorhanden ist, wird ein neuer angelegt und in _TextResourceTables eingetragen.
			ResourceManager resourceManager = GetResourceManager(configurationEntryPath);

			// Lookup goes through the overridden InternalGetResourceSet, which loads texts for the
			// culture on first use.
			return resourceManager.GetString(textId, culture);
		}

		/// <summary>
		/// Adds a provider to the _config object, so specific configurations can be got.
		/// </summary>
		/// <param name="provider">An <see cref="ProviderConfig"/> object describing which provider is to add.</param>
		public void AddProvider(ProviderConfig provider) {
			if (provider == null) {
				throw new ArgumentNullException("provider");
			}

			// Locks on the same list that LoadControlData locks; InternalGetXml enumerates it
			// without this lock.
			lock (_Config.Providers) {
				_Config.Providers.Add(provider);
				// PreRead runs under the lock, so a reload cannot run between adding and preparing
				// this provider.
				provider.Provider.PreRead();
			}
		}

		/// <summary>
		/// Initializes the windows message receiver.
		/// </summary>
		private void InitWindowsMessageReceiver() {
			// Only this target environment listens for the change message; elsewhere
			// _MessageReceiver stays null and MachineEnvironmentChanged is inert.
			if (MiveTra.Base.Path.TargetEnvironment == TargetMode.AV) {
				_MessageReceiver = new WindowMessageReceiver(null);
				_MessageReceiver.RegisterMessage((int)_LegacyIniChangedWindowsMessage);
			}
		}

		/// <summary>
		/// Loads the control data.
		/// </summary>
		public void LoadControlData() {
			// iControl.ini, clConstants, clMaschine, Berechnungskonstanten einlesen
			MiveTra.Base.Path.InitControlData();

			// ReadAgain runs for every provider after control data is reinitialized, so providers
			// see the new values.
			lock (_Config.Providers) {
				foreach (ProviderConfig pdt in _Config.Providers) {
					// ProviderConfigs cachen, z.B. iControl
					pdt.ReadAgain();
				}
			}
		}

			/// <summary>
		/// Handles the MessageReceived event of the MessageReceiver control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MiveTra.Base.Config.MessageReceivedEventArgs"/> instance containing the event data.</param>
		private void MessageReceiverMessageReceived(object sender, MessageReceivedEventArgs e) {
			OnMachineEnvironmentChanged();
		}

		/// <summary>
		/// Raises the <see cref="MachineEnvironmentChanged"/> event.
		/// </summary>
		private void OnMachineEnvironmentChanged() {
			// Copying to a local keeps the null check and the call on the same delegate if a
			// handler unsubscribes in between.
			EventHandler handler = InternalMachineEnvironmentChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
	}
}
