using System;
using System.Globalization;
using System.Xml;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using MiveTra.Base.Config;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Abstraction of configuration management
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>
        /// Reads an XML-File
        /// </summary>
        /// <param name="path">the path to the XML-File separated by slash-signs, i.e: "NCOptimizer/Types/LabelType")</param>
        /// <returns>the XML at the given path</returns>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
        XmlDocument GetXml(string path);

		/// <summary>
		/// Gets the current optional Value for a section of configuration data
		/// </summary>
		/// <param name="path">the path inside the configuration-file e.g: "NCOptimizer/Types/LabelType"</param>
		/// <returns>The configured value or an empty string</returns>
		string GetValue(string path);

        /// <summary>
        /// Creates a ResourceManager for culture-specific resources located at an config entry.
        /// </summary>
        /// <param name="configurationEntryPath">The path of the config entry, e.g.: "Environment/Tools/Machine/Message/MachineInformationReader.xml" </param>
        /// <returns>A ResourceManager for the config entry.</returns>
        ResourceManager GetResourceManager(string configurationEntryPath);

        /// <summary>
        /// Provides access to Text-strings from a ResourceFile found in the master config file.
        /// </summary> 
        /// <remarks>
        /// Based on the description in the master config, this method atempts to open
        /// the file and extract the requested <paramref name="textId"/>.
        /// </remarks>
        /// <param name="textId">The id of the text string to be retrieved.</param>
        /// <param name="configurationEntryPath">The path of the config entry that specifies the resource file name.</param>
        /// <param name="culture">The desired CultureInfo.</param>
        /// <returns>Value as string</returns>
        string GetLocalizedText(string textId, string configurationEntryPath, CultureInfo culture);

        /// <summary>
        /// Adds an additional provider to the configuration manager.
        /// </summary>
        /// <remarks>
        /// Each added provider behaves like each other provider with following restrictions:
        /// 
        /// - it must expose a unique environment path
        /// - it cannot be removed until restart of the application
        /// And
        /// - The service must not provide more than 10 "layers" of access
        /// </remarks>
        /// <param name="provider">The provider that should be added.</param>
        void AddProvider(ProviderConfig provider);

        /// <summary>
        /// Reloads the ControlDataFile, i.e. the Machine Configuration.
        /// </summary>
        void LoadControlData();

        /// <summary>
        /// Gets called when the Machine environment State has changed
        /// </summary>
        event EventHandler MachineEnvironmentChanged;
    }
}
