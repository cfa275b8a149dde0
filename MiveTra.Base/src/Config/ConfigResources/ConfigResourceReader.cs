namespace MiveTra.Base.Config.ConfigResources
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Resources;
	using System.Xml;
	using Interfaces;
	using Logging;

	/// <summary>
	/// A <see cref="IResourceReader"/> for getting texts to display in UI.
	/// </summary>
	internal sealed class ConfigResourceReader : IResourceReader {
		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ConfigResourceReader));
		private readonly CultureInfo _Culture;
		private readonly string _ConfigurationEntryPath;
		private readonly IConfigManager _ConfigManager;
		private Hashtable _LocalizedTexts;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigResourceReader"/> class.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="configManager">The config manager.</param>
		/// <param name="configurationEntryPath">The configuration entry path.</param>
		public ConfigResourceReader(CultureInfo culture, IConfigManager configManager, string configurationEntryPath) {
			_Culture = culture;
			_ConfigManager = configManager;
			_ConfigurationEntryPath = configurationEntryPath;
		}

		/// <summary>
		/// Closes the <see cref="IResourceReader"/> and releases any
		/// system resources associated with the reader.
		/// </summary>
		public void Close()
		{
			// alle Daten bewusst halten (denn GetEnumerator wird nach Close gerufen).
		}

		/// <summary>
		/// Returns an <see cref="IDictionaryEnumerator"/> for a stream of resources.
		/// </summary>
		/// <returns>
		/// An <see cref="IDictionaryEnumerator"/> for a resource reader.
		/// </returns>
		public IDictionaryEnumerator GetEnumerator() {
			// Texts are read once per reader and then reused; the reader keeps its data, so
			// enumerating after Close or Dispose still works.
			if (_LocalizedTexts == null) {
				// Eine Liste mit allen Texten vorbereiten.
				Hashtable localTexts = new Hashtable(StringComparer.OrdinalIgnoreCase);

				// alle textIds heraussuchen und ihre Inhalte zu den CultureId-Quellen sammeln
				try {
					XmlDocument localisedTextsXml = _ConfigManager.GetXml(_ConfigurationEntryPath);

					string xPathQueryString;
					// The invariant culture has an empty name and selects texts marked as neutral.
					if (_Culture == null || string.IsNullOrEmpty(_Culture.Name)) {
						// diejenigen mit Neutralkultur sind der Fallback
						xPathQueryString = "/descendant-or-self::node()/Texts/*[@neutralCulture='True']/Text";
					} else {
						string cultureName = _Culture.Name.ToUpperInvariant();
						// Texts for Norwegian Bokmål are looked up under the element name "NO-NO".
						if (cultureName.Equals("NB-NO", StringComparison.Ordinal)) {
							cultureName = "NO-NO";
						}

						// The culture name, upper-cased, is used directly as an element name, for
						// example "DE-DE" for de-DE.
						xPathQueryString = "/descendant-or-self::node()/Texts/" + cultureName + "/Text";
					}

					XmlNodeList localisedTexts = localisedTextsXml.SelectNodes(xPathQueryString);
					foreach (XmlNode node in localisedTexts) {
						XmlElement el = node as XmlElement;
						if (el != null) {
							string id = el.GetAttribute("id");
							string content = el.GetAttribute("content");
							// The first text with a given id wins; later duplicates, and entries
							// without an id, are skipped.
							if (content != null && !string.IsNullOrEmpty(id) && !localTexts.ContainsKey(id)) {
								localTexts.Add(id, content);
							}
						}
					}

					_Logger.Debug("Texts found and added");
				} catch (Exception e) {
					_Logger.Warn("Could not get any texts");
					// Any failure, including an invalid path or XPath, is rethrown as XmlException
					// with the original as inner exception.
					throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Could not get any texts. configuration path: {0}", _ConfigurationEntryPath), e);
				}

				_LocalizedTexts = localTexts;
			}

			return _LocalizedTexts.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator over the localized texts.
		/// </summary>
		/// <returns>An <see cref="IDictionaryEnumerator"/> for a resource reader.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Will be called implicit after <see cref="Close"/>.
		/// </summary>
		public void Dispose()
		{
			// Alle Daten bewusst halten, denn GetEnumerator wird evtl nach Dispose gerufen.
		}
	}
}
