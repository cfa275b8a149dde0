using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiveTra.Base.Services.Contracts
{
    /// <summary>
    /// The call statistics of one client session.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/services/remotedebug")]
    public class StatisticsInfo
    {
        [DataMember]
        public IEnumerable<LastActionInfo> LastActions { get; set; }

        [DataMember]
        public IEnumerable<OperationStatisticsInfo> Operations { get; set; }
    }

    /// <summary>
    /// One of the last actions of a client session.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/services/remotedebug")]
    public class LastActionInfo
    {
        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public DateTime UtcTime { get; set; }
    }

    /// <summary>
    /// The sums of one operation of a client session.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/services/remotedebug")]
    public class OperationStatisticsInfo
    {
        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public int Bytes { get; set; }

        [DataMember]
        public int Calls { get; set; }
    }
}
