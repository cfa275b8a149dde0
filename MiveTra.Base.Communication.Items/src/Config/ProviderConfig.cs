using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Collection of provider configurations
    /// </summary>
    [XmlInclude(typeof(PlcItemFactoryAds))]
    [XmlInclude(typeof(OcciProviderConfig))]
    [XmlInclude(typeof(PlcItemFactoryDais))]
    [XmlInclude(typeof(PlcItemFactoryOpcUA))]
    [XmlInclude(typeof(PlcItemFactoryOpc))]
    public class ProviderConfigCollection : Collection<BaseProvider> {}

    /// <summary>
    /// Configuration for result objects (DAIS-, Occi- and other interfaces)
    /// </summary>
    public abstract class BaseProvider {
        /// <summary>
        /// Interface Id; must be uniquely defined for the whole configuration
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
        /// <summary>
        /// Filename of assembly, containing the ItemFactory
        /// </summary>
        [XmlAttribute("file")]
        public string Assembly { get; set; }
        /// <summary>
        /// Type of the ItemBrowser, containing the ItemFactory
        /// </summary>
        [XmlAttribute("class")]
        public string TypeName { get; set; }
        /// <summary>
        /// A prefix which is prepended to all addresses handled by this instance of <see cref="Communication.Items.IPlcItemFactory"/>
        /// </summary>
        [XmlAttribute("QualifiedItemPrefix")]
        public string QualifiedItemPrefix { get; set; }
    }

    /// <summary>
    /// Holds information about how to access the OCCI-Server
    /// </summary>
    [XmlType("Occi")]
    public class OcciProviderConfig : BaseProvider {
        /// <summary>
        /// Hostname of the OCCI-Server, e.g. "localhost"
        /// Attribute is checked
        /// </summary>
        [XmlAttribute("hostname")]
        public string HostName { get; set; }

        /// <summary>
        /// Server name of the OCCI-Server
        /// </summary>
        [XmlAttribute("serverName")]
        public string ServerName { get; set; }
    }

    /// <summary>
    /// Base class for DAIS-spec items, either accessible via COM,.NET-remote or DCOM
    /// </summary>
    public abstract class PlcItemFactoryBase : BaseProvider {
        /// <summary>
        /// Obsolete Setting for DAIS-interface
        /// </summary>
        [XmlAttribute("OrbOptions")]
        public string OrbOptions { get; set; }

        /// <summary>
        /// Obsolete Setting for DAIS-interface
        /// </summary>
        [XmlAttribute("OrbTimeout")]
        public string OrbTimeout { get; set; }

        /// <summary>
        /// Obsolete Setting for DAIS-interface
        /// </summary>
        [XmlAttribute("Tracing")]
        public string Tracing { get; set; }

        /// <summary>
        /// Obsolete Setting for DAIS-interface
        /// </summary>
        [XmlAttribute("ActivationContext")]
        public string ActivationContext { get; set; }
    }

    /// <summary>
    /// Configuration for a PlcItemFactory / ItemBrowser 
    /// to access a DAIS-server which provides a comRemoting proxy
    /// </summary>
    [XmlType("PlcItemFactoryDAIS")]
    public class PlcItemFactoryDais : PlcItemFactoryBase {
        /// <summary>
        /// Hostname, i.e. IP-address of the remote-accessible host
        /// </summary>
        [XmlAttribute("Hostname")]
        public string HostName { get; set; }

        /// <summary>
        /// Server Id <seealso cref="MiveTra.Base.Communication.Items.Config.OpcServerConfig"/>
        /// </summary>
        [XmlAttribute("ServerName")]
        public string ServerName { get; set; }
    }

    /// <summary>
    /// Configuration for a PlcItemFactory / ItemBrowser 
    /// to access a DAIS-server using a local DCOM-server
    /// </summary>
    [XmlType("PlcItemFactoryOPC")]
    public class PlcItemFactoryOpc : PlcItemFactoryBase {
        /// <summary>
        /// <see cref="MiveTra.Base.Communication.Items.Config.PlcItemFactoryDais"/>
        /// </summary>
        [XmlAttribute("Hostname")]
        public string HostName { get; set; }

        /// <summary>
        /// <see cref="MiveTra.Base.Communication.Items.Config.PlcItemFactoryDais"/>
        /// </summary>
        [XmlAttribute("ServerName")]
        public string ServerName { get; set; }
    }

    /// <summary>
    /// Configuration for a PlcItemFactory / ItemBrowser 
    /// to access an OPC-UA-server
    /// </summary>
    [XmlType("PlcItemFactoryOPC_UA")]
    public class PlcItemFactoryOpcUA : PlcItemFactoryBase {
        /// <summary>
        /// Url of the OPC-UA-server
        /// </summary>
        [XmlAttribute("Url")]
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Using string to avoid Uri complications")]
        public string Url { get; set; }

        /// <summary>
        /// Namespace for the OPC-UA-server, like DE, DE_UA, DE_VC5_UA....
        /// </summary>
        [XmlAttribute("Namespace")]
        public string Namespace { get; set; }
    }

    /// <summary>
    /// Configuration for a PlcItemFactory / ItemBrowser 
    /// to access a device via ADS
    /// </summary>
    [XmlType("PlcItemFactoryADS")]
    public class PlcItemFactoryAds : PlcItemFactoryBase {
        /// <summary>
        /// AMS net id of the ADS device
        /// </summary>
        [XmlAttribute("AmsNetId")]
        public string AmsNetId { get; set; }

        /// <summary>
        /// Port of the ADS device
        /// </summary>
        [XmlAttribute("Port")]
        public string Port { get; set; }
    }
}
