namespace MiveTra.Base.Config.ConfigResources
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Resources;
	using Interfaces;

	/// <summary>
	///		 A <see cref="ResourceSet"/> to get texts to display in UI.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	internal class ConfigResourceSet : ResourceSet
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigResourceSet"/> class.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="configManager">The config manager.</param>
		/// <param name="configurationEntryPath">The configuration entry path.</param>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public ConfigResourceSet(CultureInfo culture, IConfigManager configManager, string configurationEntryPath)
			: base(new ConfigResourceReader(culture, configManager, configurationEntryPath)) {
		}

		/// <summary>
		/// When overridden in a derived class, returns the <see cref="T:System.Type"/> of the default <see cref="T:System.Resources.IResourceReader"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="T:System.Type"/> of the default <see cref="T:System.Resources.IResourceReader"/>.
		/// </returns>
		public override Type GetDefaultReader() {
			// Names the reader type; the instance passed to the base constructor is what supplies
			// the texts.
			return typeof(ConfigResourceReader);
		}
	}
}
