using System;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Describes which service endpoint <see cref="FindService"/> and <see cref="ClientProxy{T}"/> look for.
	/// </summary>
	public class MetadataSearchOptions {
		/// <summary>
		/// Gets or sets a value indicating whether only services on the local host are searched.
		/// </summary>
		public bool OnlyLocal { get; set; }

		/// <summary>
		/// Gets or sets the host name of the service.
		/// </summary>
		public string HostName { get; set; }

		/// <summary>
		/// Gets or sets the address of the service; if set, it is used without discovery search.
		/// </summary>
		public Uri KnownAddress { get; set; }

		/// <summary>
		/// Gets or sets the Windows session id of the service (0 = any).
		/// </summary>
		public int SessionId { get; set; }

		/// <summary>
		/// Gets or sets the application name of the service (null = any).
		/// </summary>
		public string Application { get; set; }

		/// <summary>
		/// Gets or sets the instance id of the service (null = any).
		/// </summary>
		public string InstanceId { get; set; }

		/// <summary>
		/// Gets or sets the category with which failed searches are logged.
		/// </summary>
		public Category LogLevelCategory { get; set; }
	}
}
