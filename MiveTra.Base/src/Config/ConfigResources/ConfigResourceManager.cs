using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using MiveTra.Base.Interfaces;

namespace MiveTra.Base.Config.ConfigResources
{
	/// <summary>
	/// A <see cref="ResourceManager"/> for getting texts to display in UI.
	/// </summary>
	internal class ConfigResourceManager : ResourceManager
	{
		private readonly string _ConfigurationEntryPath;
		private readonly IConfigManager _ConfigManager;
		private object _LockObj = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigResourceManager"/> class.
		/// </summary>
		/// <param name="configManager">The config manager.</param>
		/// <param name="configurationEntryPath">A string which represents a path to configurated text resource files.</param>
		/// <exception cref="ArgumentNullException"><paramref name="configManager"/> is a null reference, or <paramref name="configurationEntryPath"/> is a null reference or <see cref="string.Empty"/>.</exception>
		public ConfigResourceManager(IConfigManager configManager, string configurationEntryPath)
		{
			if (configManager == null)
			{
				throw new ArgumentNullException("configManager");
			}

			_ConfigManager = configManager;

			if (string.IsNullOrEmpty(configurationEntryPath))
			{
				throw new ArgumentNullException("configurationEntryPath");
			}

			_ConfigurationEntryPath = configurationEntryPath;
			// Replaces the base table so culture names are matched ignoring case; keys are culture
			// names, not CultureInfo objects.
			ResourceSets = new Hashtable(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns the <see cref="ResourceSet"/> for a particular culture, without possibly loading a parent <see cref="ResourceSet"/>.
		/// </summary>
		/// <param name="culture">The culture for which a resource set should be returned.</param>
		/// <param name="createIfNotExists">
		/// <c>true</c> if the <see cref="ResourceSet"/> should be created if it does
		/// not already exist, otherwise <c>false</c>.
		/// </param>
		/// <param name="tryParents">Is ignored because we don't use inheritance.</param>
		/// <returns>A <see cref="ResourceSet"/> for the specified culture.</returns>
		/// <see cref="ResourceManager.InternalGetResourceSet"/>
		/// <seealso cref="ResourceManager.GetResourceSet"/>
		protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
		{
			// A null culture returns null, which the base ResourceManager treats as not found.
			ConfigResourceSet retValue = null;

			if (culture != null)
			{
				// One set per culture name, created at most once even under concurrent lookups;
				// tryParents and createIfNotExists are not consulted, so no fallback to a parent
				// culture happens here.
				lock (_LockObj)
				{
					if (ResourceSets.Contains(culture.Name))
					{
						retValue = (ConfigResourceSet)ResourceSets[culture.Name];
					}
					else
					{
						retValue = new ConfigResourceSet(culture, _ConfigManager, _ConfigurationEntryPath);
						ResourceSets.Add(culture.Name, retValue);
					}
				}
			}

			return retValue;
		}
	}
}
