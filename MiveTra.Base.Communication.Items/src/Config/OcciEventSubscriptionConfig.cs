using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Configuration of an OCCI subscription
    /// </summary>
    public class OcciEventSubscriptionConfig {
        /// <summary>
        /// Name of the interface
        /// </summary>
        [XmlAttribute("interface")]
        public string Interface { get; set; }

        /// <summary>
        /// If set requests historic data during subscription setup
        /// </summary>
        [XmlAttribute("withHistory")]
        public bool WithHistory { get; set; }

        /// <summary>
        /// Switches an event off or on
        /// </summary>
        [XmlAttribute("deactivated")]
        public bool Deactivated { get; set; }

        /// <summary>
        /// List of events (by name) to subscribe to
        /// </summary>
        [XmlArray("OcciEvents")]
        [XmlArrayItem("OcciEvent")]
        public Collection<string> EventNames { get { return _EventNames; } }
        /// <summary>
        /// Getter-only with a preset instance, so XmlSerializer fills this list in place during
        /// deserialization instead of assigning a new one.
        /// </summary>
        readonly Collection<string> _EventNames = new Collection<string>();
    }
}
