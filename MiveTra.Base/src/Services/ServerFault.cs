/*
 * Serializable fault detail carrying a reason text for WCF fault exceptions. The data contract
 * names fix the wire namespace and element names, independent of the CLR names.
 */
using System.Runtime.Serialization;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Base fault class for fault exceptions.
	/// </summary>
	[DataContract(Namespace = "http://www.vendor.example/services/framework/", Name = "ServerFault")]
	public class ServerFault : ExtensibleDataHelper {
		/// <summary>
		/// Initializes a new instance of the <see cref="ServerFault"/> class.
		/// </summary>
		/// <param name="reason">The reason.</param>
		public ServerFault(string reason) {
			// The reason is stored as given, including null.
			Reason = reason;
		}

		/// <summary>
		/// Property for exception reason (simple string is used because exceptions can't be serialized)
		/// </summary>
		[DataMember(Name = "Reason")]
		public string Reason { get; set; }
	}
}
