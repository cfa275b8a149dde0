/*
 * Named group of OCCI event subscriptions, deserialized from each OcciEventGroup element under
 * OcciEventMappings.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {

    public class OcciEventGroup {

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlArrayItem("OcciEventSubscription")]
        public Collection<OcciEventSubscriptionConfig> OcciEventSubscriptions { get { return _OcciEventSubscriptions; } }
        /// <summary>
        /// Read-only, so XML deserialization adds subscriptions into this instance instead of
        /// replacing it.
        /// </summary>
        readonly Collection<OcciEventSubscriptionConfig> _OcciEventSubscriptions = new Collection<OcciEventSubscriptionConfig>();
    }
}
