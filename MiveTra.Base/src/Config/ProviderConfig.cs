/*
 * Describes one configuration source mapped to a logical path, and builds the provider that reads
 * it. LogicalRootNode is split into nodes, which Match compares case-insensitively with a
 * requested path. The Provider property creates the provider on first use under a lock, and
 * ReadAgain replaces it. The base class picks an XML or INI provider from ProviderName, while
 * subclasses override CreateProvider to fix the provider type, the XSLT source and the base
 * directory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using MiveTra.Base.Logging;
using System.Reflection;


namespace MiveTra.Base.Config
{
	public class ProviderConfig
	{
		protected ILogger Logger
		{
			get
			{
				if (_Logger == null)
					_Logger = LogManager.GetLogger(typeof(ProviderConfig));

				return _Logger;
			}
		}



		[XmlAttribute("logicalRootPath")]
		public string LogicalRootNode
		{
			get
			{
				return _LogicalRootNode;
			}
			// Keeps _NodeNodes in step with the path, also when XmlSerializer sets it. A leading
			// slash gives an empty first node: "/Config/Base" splits to "", "Config", "Base". Null
			// gives one empty node.
			set
			{
				_LogicalRootNode = value;

				if (_LogicalRootNode != null)
					_NodeNodes = _LogicalRootNode.Split('/');
				else
					_NodeNodes = new string[] { string.Empty };
			}
		}

		private string[] _NodeNodes;

		private string _LogicalRootNode;

		private ILogger _Logger;



		[XmlAttribute("provider")]
		public string ProviderName { get; set; }



		[XmlIgnore]
		public Assembly XsltAssembly { get; set; }

		[XmlAttribute("xsltFileName")]
		public string XsltFileName { get; set; }

		[XmlAttribute("xsltContent")]
		public string XsltContent { get; set; }

		/// <summary>
		/// Collects child elements the serializer does not map; the base CreateProvider passes them
		/// to the XML or INI provider.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[XmlAnyElement]
		public XmlElement[] AllElements { get; set; }



		[XmlIgnore]
		public bool IsControlContent { get; set; }

		[XmlAttribute("arg")]
		public string ConfigFileName { get; set; }



		protected virtual ProviderBase CreateProvider()
		{
			if (string.Compare(
						this.ProviderName,
						"XML",
						System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new XmlProvider(
											this.ConfigFileName,
											AllElements);
			}
			else if (string.Compare(
										this.ProviderName,
										"INI",
										System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new IniProvider(
											this.ConfigFileName,
											AllElements);
			}


			// Unknown names give null, which Provider does not cache, so each later access calls
			// CreateProvider again.
			return null;
		}

		private readonly object _ProviderLock = new object();

		internal ProviderBase Provider
		{
			get
			{
				lock (_ProviderLock)
				{
					if (_Provider == null)
						_Provider = CreateProvider();


					return _Provider;
				}
			}
		}
		private ProviderBase _Provider;



		/// <summary>
		/// Walks both node arrays in step. Equal length with every node equal returns true with
		/// both outputs null. A longer request sets providerEntryPath from the root's last node on:
		/// root "", "Config", "Base" with request "", "Config", "Base", "Item" gives "Base/Item". A
		/// shorter request sets restNodes to the root's remaining nodes, so request "", "Config"
		/// gives "Base". Any differing node returns false.
		/// </summary>
		internal bool Match(string[] pathNodes, out string providerEntryPath, out string[] restNodes)
		{
			providerEntryPath = null;
			restNodes = null;


			for (int i = 0; ; ++i)
			{
				if (_NodeNodes.Length == pathNodes.Length && _NodeNodes.Length == i)
					return true;

				if (_NodeNodes.Length <= i)
				{
					providerEntryPath = string.Join("/", pathNodes, i - 1, pathNodes.Length - i + 1);

					return true;
				}

				if (pathNodes.Length <= i)
				{
					restNodes = new string[_NodeNodes.Length - i];

					Array.Copy(_NodeNodes, i, restNodes, 0, restNodes.Length);


					return true;
				}

				if (string.Compare(_NodeNodes[i], pathNodes[i], StringComparison.OrdinalIgnoreCase) != 0)
					return false;
			}
		}



		/// <summary>
		/// Only a provider that already exists is rebuilt; one never requested stays null and is
		/// still created lazily.
		/// </summary>
		internal void ReadAgain()
		{
			lock (_ProviderLock)
			{
				if (_Provider != null)
					_Provider = CreateProvider();
			}
		}
	}



	public class XmlProviderConfig : ProviderConfig
	{
		protected override ProviderBase CreateProvider()
		{
			try
			{
				// Rooted names are used as they are; others go under the control-data or config
				// directory, chosen by IsControlContent.
				if (System.IO.Path.IsPathRooted(ConfigFileName))
				{
					return new XmlProvider(ConfigFileName, XsltAssembly, XsltFileName);
				}


				return new XmlProvider(System.IO.Path.Combine(IsControlContent ? Path.ControlData : Path.Config, ConfigFileName), XsltAssembly, XsltFileName);
			}
			catch (ArgumentException ex)
			{
				// The name is logged and the exception rethrown, so it reaches whoever read
				// Provider.
				Logger.Fatal(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid characters in configuration file name {0}", ConfigFileName), ex);


				throw;
			}
		}
	}



	public class XmlTransformProviderConfig : ProviderConfig
	{
		/// <summary>
		/// Same path rules as XmlProviderConfig, but the transform comes as text from XsltContent
		/// instead of an assembly and file name.
		/// </summary>
		protected override ProviderBase CreateProvider()
		{
			try
			{
				if (System.IO.Path.IsPathRooted(ConfigFileName))
				{
					return new XmlProvider(ConfigFileName, XsltContent);
				}


				return new XmlProvider(System.IO.Path.Combine(IsControlContent ? Path.ControlData : Path.Config, ConfigFileName), XsltContent);
			}
			catch (ArgumentException ex)
			{
				Logger.Fatal(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid characters in configuration file name {0}", ConfigFileName), ex);


				throw;
			}
		}
	}



	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ini")]
	public class IniProviderConfig : ProviderConfig
	{
		/// <summary>
		/// The name is always combined with a base directory here, with no check for a rooted path.
		/// </summary>
		protected override ProviderBase CreateProvider()
		{
			return new IniProvider(
										System.IO.Path.Combine(IsControlContent ? Path.ControlData : Path.Config, ConfigFileName),
										XsltAssembly,
										XsltFileName);
		}
	}



	public class H1ProviderConfig : ProviderConfig
	{
		/// <summary>
		/// Fixed defaults: serves the /Control subtree from "h1" under the control-data directory,
		/// with a transform named from this assembly.
		/// </summary>
		public H1ProviderConfig()
		{
			LogicalRootNode = "/Control";

			XsltAssembly = typeof(H1ProviderConfig).Assembly;
			XsltFileName = "Config.KnownH1Tags.xml.xslt";

			ConfigFileName = "h1";

			IsControlContent = true;
		}



		protected override ProviderBase CreateProvider()
		{
			return
				new H1Provider(
										System.IO.Path.Combine(IsControlContent ? Path.ControlData : Path.Config, ConfigFileName),
										XsltAssembly,
										XsltFileName);
		}
	}



	public class ProviderConfigCollection : Collection<ProviderConfig>
	{
	}
}
