using System.Runtime.Serialization;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Base class of data contracts that keeps unknown data members of newer versions.
	/// </summary>
	[DataContract(Namespace = "http://www.vendor.example/services/framework/")]
	public abstract class ExtensibleDataHelper : IExtensibleDataObject {
		/// <summary>
		/// Gets or sets the data members unknown to this version.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
	}
}
