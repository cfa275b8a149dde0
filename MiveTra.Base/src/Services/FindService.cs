/*
 * Locates WCF services through WS-Discovery, either over UDP on the loopback interface or on a
 * remote host through a discovery endpoint reached by net.tcp on port 3702. FindMetadata
 * normalises a MetadataSearchOptions, writing HostName and OnlyLocal back into the caller's
 * object, and turns session, application and instance values into scope URIs. FindMetadataInternal
 * then runs either a Find by contract type and scopes or, when KnownAddress is set, a Resolve of
 * that address, and always closes or aborts its client afterwards. MulticastSearch goes the other
 * way: it lists every reachable service as options that can be fed back into FindMetadata. Network
 * failures are logged and become null or an empty result rather than exceptions.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Methods to discover services in a local network.
	/// </summary>
	public static class FindService {

		/// <summary>
		/// Searches and returns the active discovery service based on
		/// specified search variants.
		/// </summary>
		/// <param name="typeOfService">Type of service.</param>
		/// <param name="searchOptions">The search options.</param>
		/// <returns>Discovered service metadata or null if not found.</returns>
		/// <exception cref="ArgumentNullException">A required variable is null.</exception>
		public static EndpointDiscoveryMetadata FindMetadata(Type typeOfService, MetadataSearchOptions searchOptions)
		{
			// typeOfService is not checked here. It is only read when a Find runs, so a Resolve by
			// KnownAddress works even with a null type.
			if (searchOptions == null)
				throw new ArgumentNullException("searchOptions");

			// The option object passed in is changed in place, so a caller that reuses it keeps
			// the normalised HostName and OnlyLocal.
			if (searchOptions.OnlyLocal) // If only local service discovery is true set HostName to local host name
				searchOptions.HostName = _LocalHost; // (ensures that only services on the local host match the filter criteria)

			List<string> searchScopes = new List<string>();

			if (searchOptions.KnownAddress != null) // If KnownAddress is specified use in preference to HostName
				searchOptions.HostName = searchOptions.KnownAddress.Host;

			// Check if specified HostName refers to loop back or is the local host name
			// If so set OnlyLocal to true to search in the loop back interface only
			// This avoids timeouts when the client is on the same host
			if (!searchOptions.OnlyLocal && IsLocalHost(searchOptions.HostName) == true)
				searchOptions.OnlyLocal = true;

			// Zero means no session filter. Any other id becomes the session prefix followed by
			// the number, e.g. 2 gives "…/session/2".
			if (searchOptions.SessionId != 0)
				searchScopes.Add(GetSessionIdScope(searchOptions.SessionId));

			if (!string.IsNullOrEmpty(searchOptions.Application))
				searchScopes.Add(GetAppNameScope(searchOptions.Application));

			if (!string.IsNullOrEmpty(searchOptions.InstanceId))
				searchScopes.Add(GetInstanceIdScope(searchOptions.InstanceId));

			// With KnownAddress set, the collected scopes are built but ignored, because only the
			// Resolve path runs.
			return FindMetadataInternal(typeOfService, searchScopes, searchOptions);
		}


		/// <summary>
		/// Searches and returns the active discovery service based on
		/// specified search variants.
		/// </summary>
		/// <param name="type">Type of service.</param>
		/// <param name="scopes">The scopes to search for the service.</param>
		/// <param name="searchOptions">The search options.</param>
		/// <returns>Discovered service metadata or null if not found.</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Wenn ich Dispose auf einen DiscoveryClient aufrufe, der bereits Faulted ist, dann wird eine ObjectFaultedException geworfen." +
			"Ich arbeite lieber direkt auf dem Channel und mache ein Close bzw. Abort.")]
		private static EndpointDiscoveryMetadata FindMetadataInternal(Type type, IEnumerable<string> scopes, MetadataSearchOptions searchOptions)
		{
			FindCriteria findCriteria = null;
			ResolveCriteria resolveCriteria = null;
			// Exactly one of the two criteria is built. The later branches test KnownAddress again
			// to pick the matching one.
			if (searchOptions.KnownAddress == null)
				findCriteria = BuildFindCriteria(type, scopes);
			else
				resolveCriteria = BuildResolveCriteria(searchOptions);

			DiscoveryClient client = null;

			EndpointDiscoveryMetadata result = null;

			DiscoveryClient discoveryClient;
			try
			{
				// The local search uses UDP multicast bound to the loopback interface. The remote
				// one talks to the discovery endpoint on HostName at port 3702 over unsecured
				// net.tcp without reliable session.
				if (searchOptions.OnlyLocal)
				{
					client = new DiscoveryClient(LocalhostUdpDiscoveryEndpoint());
					discoveryClient = client;
				}
				else
				{
					var discoveryBinding = new NetTcpBinding(SecurityMode.None, false);
					var discoveryUri = new UriBuilder("net.tcp://", searchOptions.HostName, _DiscoveryManagedPort).Uri;
					client = new DiscoveryClient(new DiscoveryEndpoint(discoveryBinding, new EndpointAddress(discoveryUri)));
					discoveryClient = client;
				}

				if (searchOptions.KnownAddress == null)
				{
					var result1 = FindDiscoveryClient(discoveryClient, findCriteria, searchOptions.LogLevelCategory);
					if (result1 != null && result1.Any())
						result = result1.First();
				}
				else
					result = ResolveDiscoveryClient(discoveryClient, resolveCriteria, searchOptions.LogLevelCategory);
			}
			finally
			{
				// A faulted client cannot be closed, so Close is attempted only in the Opened
				// state. Every other state, and a failed Close, ends in Abort, so the channel is
				// always released.
				if (client != null)
				{
					var socket = client as ICommunicationObject;
					if (socket.State == CommunicationState.Opened)
					{
						try
						{
							client.Close();
						}
						catch (CommunicationException ex)
						{
							_Logger.Warn ("Could not close connection to managed discovery service", ex);
							socket.Abort();
						}
					}
					else
						socket.Abort();
					client = null;
				}
			}

			// The Find path keeps only the first endpoint, and BuildFindCriteria already limits
			// the search to one result.
			if (result != null)
			{
				if (_Logger.IsInfoEnabled)
					_Logger.InfoFormat("Service {0} found: {1}", type.Name, result.Address);

				// Correct external HostName. Server can be known only by names of his NICs.
				// If client has other network configuration, HostName of server must be corrected
				if (!searchOptions.OnlyLocal && !result.Address.Uri.Host.Equals(searchOptions.HostName, StringComparison.OrdinalIgnoreCase))
				{
					UriBuilder endpointAddressUriBuilder = new UriBuilder(result.Address.Uri);
					if (_Logger.IsInfoEnabled)
						_Logger.InfoFormat("Change internal hostname {0} to external hostname {1}", endpointAddressUriBuilder.Host, searchOptions.HostName);

					endpointAddressUriBuilder.Host = searchOptions.HostName;
					result.Address = new EndpointAddress(endpointAddressUriBuilder.Uri, result.Address.Identity, result.Address.Headers);
				}

				return result;
			}
			else
			{
				// A failed Resolve is already logged in ResolveDiscoveryClient, so only a failed
				// Find logs here.
				if (searchOptions.KnownAddress == null)
					_Logger.WriteFormat(searchOptions.LogLevelCategory, "Service {0} not found", type.Name);

				return null;
			}
		}

		private static ResolveCriteria BuildResolveCriteria(MetadataSearchOptions searchOptions)
		{
			// The Resolve waits at most the shared 3 second search duration.
			return new ResolveCriteria(new EndpointAddress(searchOptions.KnownAddress))
			{
				Duration = _SearchDuration
			};
		}

		private static FindCriteria BuildFindCriteria(Type type, IEnumerable<string> scopes)
		{
			// A single result is enough for FindMetadata. MulticastSearch raises MaxResults
			// afterwards on the criteria it gets back.
			FindCriteria findCriteria = new FindCriteria(type)
			{
				MaxResults = 1,
				Duration = _SearchDuration,
			};

			if (scopes != null)
			{
				foreach (string scopeName in scopes)
				{
					// Empty entries are skipped. Each scope is upper-cased with the invariant
					// culture before it becomes a Uri, so matching does not depend on the casing
					// of application or instance names.
					if (!string.IsNullOrEmpty(scopeName))
						findCriteria.Scopes.Add(new Uri(scopeName.ToUpperInvariant()));
				}
			}

			return findCriteria;
		}

		private static IEnumerable<EndpointDiscoveryMetadata> FindDiscoveryClient(DiscoveryClient discoveryClient, FindCriteria findCriteria,
			Logging.Category category)
		{
			// Never returns null on failure: after logging it returns an empty collection, so
			// callers can always enumerate the result.
			try
			{
				var result = discoveryClient.Find(findCriteria);
				return result.Endpoints;
			}
			catch (CommunicationObjectFaultedException ex)
			{
				_Logger.Write(category, "Something wrong while 'Find' of DiscoveryClient. Maybe the managed discovery service is not running", ex);
			}
			catch (EndpointNotFoundException ex)
			{
				_Logger.Write(category, "Something wrong while 'Find' of DiscoveryClient. Discovery service is not running", ex);
			}
			catch (CommunicationException ex)
			{
				_Logger.Write(category, "Something wrong while 'Find' of DiscoveryClient", ex);
			}
			catch (TimeoutException ex)
			{
				_Logger.Write(category, "Something wrong while 'Find' of DiscoveryClient", ex);
			}
			catch (TargetInvocationException ex)
			{
				_Logger.Write(category, "Something wrong while 'Find' of DiscoveryClient", ex);
			}
			catch (ObjectDisposedException ex)
			{
				// Disposal is always logged as an error, whatever category the caller passed.
				_Logger.Error("Something wrong while 'Find' of DiscoveryClient", ex);
			}

			return new Collection<EndpointDiscoveryMetadata> ();
		}

		private static EndpointDiscoveryMetadata ResolveDiscoveryClient(DiscoveryClient discoveryClient, ResolveCriteria resolveCriteria,
			Logging.Category category)
		{
			// Unlike the Find helper, this returns null on every caught failure.
			try
			{
				var resolved = discoveryClient.Resolve(resolveCriteria);
				return resolved.EndpointDiscoveryMetadata;
			}
			catch (CommunicationObjectFaultedException ex)
			{
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient. Maybe the managed discovery service is not running", ex);
			}
			catch (EndpointNotFoundException ex)
			{
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient. Discovery service is not running", ex);
			}
			catch (CommunicationException ex)
			{
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient", ex);
			}
			catch (TimeoutException ex)
			{
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient", ex);
			}
			catch (TargetInvocationException ex)
			{
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient", ex);
			}
			catch (InvalidOperationException ex)
			{
				// ObjectDisposedException, and Mono's "ChannelFactory ... at Opened state"
				_Logger.Write(category, "Something wrong while 'Resolve' of DiscoveryClient", ex);
			}

			return null;
		}

		/// <summary>
		/// Returns the full session scope string for the session this process runs in, not the bare
		/// id.
		/// </summary>
		internal static string GetCurrentSessionId()
		{
			return GetSessionIdScope(_CurrentSessionId);
		}

		private static string GetSessionIdScope(int sessionId)
		{
			return _SessionScope + sessionId;
		}

		internal static string GetAppNameScope(string appName)
		{
			if (string.IsNullOrEmpty(appName))
				throw new ArgumentNullException("appName");

			return _AppScope + appName;
		}

		internal static string GetInstanceIdScope(string instanceId)
		{
			if (string.IsNullOrEmpty(instanceId))
				throw new ArgumentNullException("instanceId");

			return _InstanceScope + instanceId;
		}

		/// <summary>
		/// Uses three tests in order of cost: the literal "localhost", the machine name, and then
		/// an address comparison. Null or empty input throws instead of returning false.
		/// </summary>
		internal static bool IsLocalHost(string hostName)
		{
			if (string.IsNullOrEmpty(hostName))
				throw new ArgumentNullException("hostName");

			if (string.Equals(hostName, _LocalHost, StringComparison.OrdinalIgnoreCase))
				return true;

			IPAddress[] hostIps;
			string localHostName;
			try
			{
				localHostName = Dns.GetHostName();
				if (string.Equals(localHostName, hostName, StringComparison.OrdinalIgnoreCase))
					return true;

				// In case of linux Dns.GetHostAddresses takes a long time, if some components are switched off. Therefore here is cancellation with 1 second
				var getHostAddressesHandler = new GetHostAddressesHandler(Dns.GetHostAddresses);
				// The lookup runs on an asynchronous delegate so the wait can end after 1000 ms.
				// On timeout the host counts as remote and the lookup is left running.
				var getHostAddressesAsync = getHostAddressesHandler.BeginInvoke(hostName, null, null);
				if (getHostAddressesAsync.AsyncWaitHandle.WaitOne(_GetHostAddressesTimeout, false))
				{
					hostIps = getHostAddressesHandler.EndInvoke(getHostAddressesAsync);
				}
				else
				{
					return false;
				}

				// The local addresses are resolved without a time limit. A host counts as local
				// when any of its addresses is a loopback address or one of this machine's
				// addresses.
				IPAddress[] localIps = Dns.GetHostAddresses(localHostName);
				return hostIps.Any(hostIp => IPAddress.IsLoopback(hostIp) || localIps.Contains(hostIp));
			}
			catch (SocketException ex)
			{
				// DNS failures are logged and reported as "not local", so discovery falls back to
				// the remote path.
				_Logger.Error("Unable to resolve DNS information. Please check your network configuration!", ex);
			}

			return false;
		}

		/// <summary>
		/// A discovery endpoint for usage with a discovery client locally.
		/// </summary>
		/// <example>
		/// <code>
		///	using (var discoveryClient = new DiscoveryClient(LocalhostUdpDiscoveryEndpoint()))
		///	{
		///	    var result = discoveryClient.Find(findCriteria);
		///	    return result.Endpoints.FirstOrDefault();
		///	}
		/// </code>
		/// </example>
		/// <remarks>
		/// Use this <see cref="UdpDiscoveryEndpoint"/> for discovery client usage only because it addresses a loopback ip stack.
		/// </remarks>
		public static DiscoveryEndpoint LocalhostUdpDiscoveryEndpoint()
		{
			var result = DiscoveryHelper.CustomUdpDiscoveryEndpoint();
			// Pins multicast to the loopback interface, so only services on this machine answer.
			result.TransportSettings.MulticastInterfaceId = LoopbackInterfaceId;
			return result;
		}

		private static string LoopbackInterfaceId
		{
			get
			{
				// The id is looked up once and cached for the rest of the process. First throws
				// InvalidOperationException when no loopback interface exists.
				if (_LoopbackInterfaceId == null)
				{
					var allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
					var loopbackInterface = allInterfaces.First(n => (n.NetworkInterfaceType == NetworkInterfaceType.Loopback));
					_LoopbackInterfaceId = loopbackInterface.Id;
				}

				return _LoopbackInterfaceId;
			}
		}

		/// <summary>
		/// Searches all services by multicast discovery.
		/// </summary>
		/// <param name="typeOfService">Type of the service.</param>
		/// <param name="onlyLocal">if set to <c>true</c> [only local].</param>
		/// <returns>Search results.</returns>
		public static IEnumerable<MetadataSearchOptions> MulticastSearch(Type typeOfService, bool onlyLocal = false)
		{
			List<MetadataSearchOptions> result = new List<MetadataSearchOptions>();

			var findCriteria = BuildFindCriteria(typeOfService, new string[0]);
			// With no limit on results, Find collects answers for the full 3 second duration
			// instead of stopping at the first.
			findCriteria.MaxResults = int.MaxValue;
			// A new client each search, so a client faulted by an earlier search is not used again.
			var client = new DiscoveryClient(onlyLocal ? LocalhostUdpDiscoveryEndpoint() : DiscoveryHelper.CustomUdpDiscoveryEndpoint());
			IEnumerable<EndpointDiscoveryMetadata> profiles;
			try
			{
				profiles = FindDiscoveryClient(client, findCriteria, Logging.Category.Warn);
			}
			finally
			{
				((ICommunicationObject)client).Abort();
			}
			// Each profile costs an IsLocalHost check, which can take up to about a second when
			// DNS is slow.
			foreach (var profile in profiles)
			{
				var metadataSearchOptions = new MetadataSearchOptions();

				// Setting KnownAddress means that passing this object to FindMetadata later
				// performs a Resolve of exactly this endpoint.
				metadataSearchOptions.KnownAddress = profile.Address.Uri;
				metadataSearchOptions.HostName = profile.Address.Uri.Host;
				metadataSearchOptions.OnlyLocal = IsLocalHost(metadataSearchOptions.HostName);

				// The prefix is compared case-insensitively because scopes may come back
				// upper-cased, as BuildFindCriteria sends them. For example, "…/SESSION/2" yields
				// SessionId 2.
				var uri = profile.Scopes.FirstOrDefault(s => s.ToString().StartsWith(_SessionScope, StringComparison.OrdinalIgnoreCase));
				if (uri != null)
					metadataSearchOptions.SessionId = Converters.ToInt32(uri.ToString().Substring(_SessionScope.Length));

				var appUri = profile.Scopes.FirstOrDefault(s => s.ToString().StartsWith(_AppScope, StringComparison.OrdinalIgnoreCase));
				// The text after the prefix is kept in whatever casing the service advertised.
				if (appUri != null)
					metadataSearchOptions.Application = appUri.ToString().Substring(_AppScope.Length);

				var instanceUri = profile.Scopes.FirstOrDefault(s => s.ToString().StartsWith(_InstanceScope, StringComparison.OrdinalIgnoreCase));
				if (instanceUri != null)
					metadataSearchOptions.InstanceId = instanceUri.ToString().Substring(_InstanceScope.Length);

				result.Add(metadataSearchOptions);
			}

			return result;
		}

		const string _SessionScope = "urn://www.vendor.example/session/";
		const string _AppScope = "urn://www.vendor.example/app/";
		const string _InstanceScope = "urn://www.vendor.example/instance/";

		const string _LocalHost = "localhost";
		/// <summary>
		/// 3702 is the standard WS-Discovery port. Here it is used with net.tcp to reach a remote
		/// discovery endpoint.
		/// </summary>
		const int _DiscoveryManagedPort = 3702;

		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(FindService));
		/// <summary>
		/// Read once when the class is initialised. It is the operating-system session of the
		/// current process.
		/// </summary>
		private static readonly int _CurrentSessionId = Process.GetCurrentProcess().SessionId;

		/// <summary>
		/// Applies to every Find and Resolve this class issues.
		/// </summary>
		private static readonly TimeSpan _SearchDuration = TimeSpan.FromSeconds(3);

		/// <summary>
		/// Milliseconds that IsLocalHost waits for the remote host's DNS lookup.
		/// </summary>
		private const int _GetHostAddressesTimeout = 1000;
		private delegate IPAddress[] GetHostAddressesHandler(string name);

		private static string _LoopbackInterfaceId;
	}
}
