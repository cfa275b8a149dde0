namespace MiveTra.Base.Services
{
  using System;
  using System.Linq;
  using System.ServiceModel;
  using System.ServiceModel.Channels;
  using System.ServiceModel.Description;
  using System.ServiceModel.Discovery;
  using System.Xml.Linq;

  /// <summary>
  /// Helper to use WCF discovery.
  /// </summary>
  public static class DiscoveryHelper
  {
    /// <summary>
    /// Add discovery endpoint for service endpoint.
    /// </summary>
    /// <param name="serviceEndpoint">
    /// Service endpoint.
    /// </param>
    /// <param name="name">
    /// Service name.
    /// </param>
    /// <param name="instanceId">
    /// Instance id for service name and instance id the machine name will be appended.
    /// </param>
    /// <param name="xmlElements">
    /// More xml elements to put to discavery info.
    /// </param>
    public static void AddDiscoveryEndpoint(ServiceEndpoint serviceEndpoint, string name, string instanceId, params XElement[] xmlElements)
    {
      if (serviceEndpoint == null)
      {
        throw new ArgumentNullException("serviceEndpoint");
      }

      // An endpoint that already has a discovery behavior is left as it is. Repeated calls add no
      // second set of scopes, and name, instanceId and xmlElements are ignored for it.
      if (serviceEndpoint.Behaviors.Find<EndpointDiscoveryBehavior>() != null)
      {
        return;
      }
        
      var endpointDiscoveryBehavior = new EndpointDiscoveryBehavior();
      // Inherited attributes count, and only the first one found is used for VersionInfo.
      var interfaceVersions = (InterfaceVersionAttribute[])serviceEndpoint.Contract.ContractType.GetCustomAttributes(typeof(InterfaceVersionAttribute), true);
      if (interfaceVersions.Length >= 1)
      {
        endpointDiscoveryBehavior.Extensions.Add(new XElement("VersionInfo", new XAttribute("Major", interfaceVersions[0].Major), new XAttribute("Minor", interfaceVersions[0].Minor)));
      }

      // add start time
      endpointDiscoveryBehavior.Extensions.Add(new XElement("Start", new XAttribute("UtcTime", DateTime.UtcNow)));

      // add more xml
      if (xmlElements != null)
      {
        foreach (var xmlElement in xmlElements)
        {
          endpointDiscoveryBehavior.Extensions.Add(xmlElement);
        }
      }

      // add more scopes
      endpointDiscoveryBehavior.Scopes.Add(new Uri(FindService.GetCurrentSessionId().ToUpperInvariant()));
      // The session scope above is always added, while a null or empty name or instanceId adds
      // nothing. Scope strings are upper-cased with the invariant culture, so names differing only
      // in case give the same scope. Each must form an absolute URI, or the Uri constructor
      // throws.
      if (!string.IsNullOrEmpty(name))
      {
          endpointDiscoveryBehavior.Scopes.Add(new Uri(FindService.GetAppNameScope(name).ToUpperInvariant()));
      }

      if (!string.IsNullOrEmpty(instanceId))
      {
          endpointDiscoveryBehavior.Scopes.Add(new Uri(FindService.GetInstanceIdScope(instanceId).ToUpperInvariant()));
      }

      // The behavior is attached only after all extensions and scopes are set.
      serviceEndpoint.Behaviors.Add(endpointDiscoveryBehavior);
    }

    /// <summary>
    /// Add discovery to all endpoints.
    /// </summary>
    /// <param name="serviceHost">
    /// The service host.
    /// </param>
    /// <param name="name">
    /// The name of the service.
    /// </param>
    /// <param name="instanceId">
    /// Instance id for service name and instance id the machine name will be appended.
    /// </param>
    /// <param name="xmlElements">
    /// The xml elements.
    /// </param>
    public static void AddDiscoveryToAllEndpoints(this ServiceHostBase serviceHost, string name, string instanceId, params XElement[] xmlElements)
    {
      if (serviceHost == null)
      {
        throw new ArgumentNullException("serviceHost");
      }

      // Server-side discovery cannot run under Mono; there clients connect by known address.
      if (Type.GetType("Mono.Runtime") != null) return;

      // This runs first, so the UDP discovery endpoint it adds is also in Description.Endpoints
      // and gets a discovery behavior in the loop below.
      AddDiscovery(serviceHost);

      foreach (var endpoint in serviceHost.Description.Endpoints)
      {
        AddDiscoveryEndpoint(endpoint, name, instanceId, xmlElements);
      }
    }

    /// <summary>
    /// Add discovery to all endpoints.
    /// </summary>
    /// <param name="serviceHost">
    /// The service host.
    /// </param>
    /// <param name="name">
    /// The name of the service.
    /// </param>
    /// <param name="instanceId">
    /// Instance id for service name and instance id the machine name will be appended.
    /// </param>
    public static void AddDiscoveryToAllEndpoints(this ServiceHostBase serviceHost, string name, string instanceId = null)
    {
      AddDiscoveryToAllEndpoints(serviceHost, name, instanceId, null);
    }  

      /// <summary>
      /// Add discovery endpoint for service endpoint.
      /// </summary>
      /// <param name="serviceEndpoint">
      /// Service endpoint.
      /// </param>
      /// <param name="name">
      /// Service name.
      /// </param>
      /// <param name="instanceId">
      /// Instance id for service name and instance id the machine name will be appended.
      /// </param>
      public static void AddDiscoveryEndpoint(ServiceEndpoint serviceEndpoint, string name, string instanceId = null)
      {
          // The cast picks the params overload in its normal form, passing a null array rather
          // than an array holding one null element.
          AddDiscoveryEndpoint(serviceEndpoint, name, instanceId, (XElement[])null);
      }

      /// <summary>
        /// Add discovery endpoint for service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">
        /// Service endpoint.
        /// </param>
        /// <param name="name">
        /// Service name.
        /// </param>
        public static void AddDiscoveryEndpoint(ServiceEndpoint serviceEndpoint, string name = null)
        {
            // Forwards null instanceId and null xmlElements, so only the session scope and the
            // optional name scope are added.
            AddDiscoveryEndpoint(serviceEndpoint, name, null, null);
        }

      /// <summary>
      /// Add discovery endpoint for service.
      /// </summary>
      /// <param name="serviceEndpoint">
      /// Service endpoint.
      /// </param>
      /// <param name="xmlElements">
      /// More xml elements to put to discavery info.
      /// </param>
      public static void AddDiscoveryEndpoint(ServiceEndpoint serviceEndpoint, params XElement[] xmlElements)
      {
        // Null name and instanceId leave the session scope as the only scope.
        AddDiscoveryEndpoint(serviceEndpoint, null, null, xmlElements);
      }  
    
    /// <summary>
    /// Add discovery service to host.
    /// </summary>
    /// <param name="serviceHost">
    /// service host.
    /// </param>
    public static void AddDiscovery(ServiceHostBase serviceHost)
    {
      if (serviceHost == null)
      {
        throw new ArgumentNullException("serviceHost");
      }

      // A host that already has ServiceDiscoveryBehavior is left unchanged, so no second UDP
      // discovery endpoint is added.
      var sdb = serviceHost.Description.Behaviors.Find<ServiceDiscoveryBehavior>();
      if (sdb != null)
      {
        return;
      }
        
      var behavior = new ServiceDiscoveryBehavior();
      // Announcements go out over UDP when the host opens and closes.
      behavior.AnnouncementEndpoints.Add(new UdpAnnouncementEndpoint());
      serviceHost.Description.Behaviors.Add(behavior);

      // Lets the host answer probe requests over UDP.
      serviceHost.AddServiceEndpoint(CustomUdpDiscoveryEndpoint());
    }

    /// <summary>
    /// Set parameter for the udp endpoint where parameter has
    /// no public setter.
    /// </summary>
    /// <returns>
    /// The udp endpoint.
    /// </returns>
    internal static UdpDiscoveryEndpoint CustomUdpDiscoveryEndpoint()
    {
      var udpDiscoveryEndpoint = new UdpDiscoveryEndpoint();

      // Need to do some magic to avoid error:
      // Message larger than maximum message size quota (65,535 bytes) for buffering at the transport level.
      var customBinding = (CustomBinding)udpDiscoveryEndpoint.Binding;

      // There is no way to set MaxBufferPoolSize or MaxReceivedMessageSize in the DiscoveryEndpoint object.
      var bindingElement = customBinding.Elements.OfType<TransportBindingElement>().First();
      // A received discovery message larger than 8191 bytes is rejected by this transport.
      bindingElement.MaxBufferPoolSize = 32767;
      bindingElement.MaxReceivedMessageSize = 8191;

      return udpDiscoveryEndpoint;
    }
  }
}
