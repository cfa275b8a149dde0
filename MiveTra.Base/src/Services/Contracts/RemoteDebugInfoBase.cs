using System.Runtime.Serialization;

namespace MiveTra.Base.Services.Contracts
{
    /// <summary>
    /// What a service tells about a connected client for remote debugging.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/services/remotedebug")]
    public abstract class RemoteDebugInfoBase
    {
        /// <summary>
        /// Gets or sets the host name of the client.
        /// </summary>
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the instance name of the client.
        /// </summary>
        [DataMember]
        public string InstanceName { get; set; }

        /// <summary>
        /// Gets or sets the process name of the client.
        /// </summary>
        [DataMember]
        public string ProcessName { get; set; }

        /// <summary>
        /// Gets or sets the name of the client; the same as <see cref="InstanceName"/>.
        /// </summary>
        public string Name
        {
            get { return InstanceName; }
            set { InstanceName = value; }
        }
    }
}
