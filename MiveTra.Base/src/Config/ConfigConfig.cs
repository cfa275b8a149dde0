/*
 * Reads the top-level configuration file into a list of provider entries. Load expands and
 * absolutizes the file name, has XmlProvider produce an XmlDocument with a transform named from
 * this assembly, deserializes that document with XmlSerializer, then rewrites each entry's file
 * name. AddBaseProvider appends one more XML entry for the base settings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;


namespace MiveTra.Base.Config
{
	public class ConfigConfig
	{
		public const string DefaultFileName = "ConfigSystem.xml";

		public const string DefaultXsltFileName = @".\ConfigSystem.xml.xslt";



		public static ConfigConfig Load(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentNullException("fileName");


			// Environment variables are expanded before GetFullPath, so a name such as
			// %APPDATA%\x.xml becomes an absolute path.
			fileName = System.IO.Path.GetFullPath(Environment.ExpandEnvironmentVariables(fileName));


			string path = System.IO.Path.GetDirectoryName(fileName);


			XmlProvider provider = new XmlProvider(fileName, typeof(ConfigConfig).Assembly, "Config.ConfigSystem.xml.xslt");


			XmlDocument node = provider.GetXml(null);


			using (XmlNodeReader reader = new XmlNodeReader(node))
			{
				XmlSerializer ser = new XmlSerializer(typeof(ConfigConfig));

				ConfigConfig config = ser.Deserialize(reader) as ConfigConfig;


				foreach (ProviderConfig entry in config.Providers)
				{
					entry.ConfigFileName = Environment.ExpandEnvironmentVariables(entry.ConfigFileName);


					// Relative entry names are resolved against the loaded file's directory, not
					// the working directory. With the file in C:\cfg, "sub\a.xml" becomes
					// C:\cfg\sub\a.xml, while "D:\x.xml" is kept.
					if (string.IsNullOrEmpty(System.IO.Path.GetPathRoot(entry.ConfigFileName)))
						entry.ConfigFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(path, entry.ConfigFileName));
				}


				return config;
			}
		}



		public void AddBaseProvider()
		{
			Assembly asm = typeof(ConfigConfig).Assembly;


			// Rooted at /Config/Software/Base, so requests below that path match this entry; it is
			// appended after any loaded entries.
			XmlProviderConfig xmlConfig = new	XmlProviderConfig
				{
					LogicalRootNode = "/Config/Software/Base",
					ConfigFileName = System.IO.Path.Combine(Path.ConfigBase, "BaseConfig.xml"),
					XsltAssembly = asm,
					XsltFileName = @"Config\BaseConfig.xml.xslt",
				};

			Providers.Add(xmlConfig);
		}



		private readonly ProviderConfigCollection _Providers = new ProviderConfigCollection();

		public ProviderConfigCollection Providers
		{
			get
			{
				return _Providers;
			}
		}
	}
}
