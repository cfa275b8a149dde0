namespace MiveTra.Base.Services {
	/// <summary>
	/// Helper functions of the client side.
	/// </summary>
	internal static class ClientHelper {
		/// <summary>
		/// Determines whether the given host name or address is this computer.
		/// </summary>
		internal static bool IsLocalIPAddress(string hostName) {
			return FindService.IsLocalHost(hostName) == true;
		}
	}
}
