using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace MiveTra.Base.Services.Contracts
{
    /// <summary>
    /// The remote debug data of one client session of a <see cref="ServiceBase"/>.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/services/remotedebug")]
    public class RemoteDebugInfo : RemoteDebugInfoBase
    {
        public RemoteDebugInfo()
        {
            HistoryEntriesInternal = new List<string>();
        }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public bool IsConnected { get; set; }

        [DataMember]
        public bool IsFaulted { get; set; }

        [DataMember]
        public DateTime? ConnectedTime { get; set; }

        [DataMember]
        public DateTime? DisconnectedTime { get; set; }

        [DataMember]
        public Uri LocalAddress { get; set; }

        [DataMember]
        public IEnumerable<string> HistoryEntries { get; set; }

        internal List<string> HistoryEntriesInternal { get; private set; }

        internal ServiceBase ServiceInstance { get; set; }

        internal IContextChannel InnerChannel { get; set; }

        internal CallOrderedContext CallbackContext { get; set; }
    }
}
