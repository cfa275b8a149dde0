using System;

namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Object to describe one client of a service.
  /// </summary>
  public interface IClientInfo
  {
    /// <summary>
    /// Gets the unique identifier of the client
    /// </summary>
    Guid ClientId { get; }

    /// <summary>
    /// Gets the host name of the client - to identify one process of one 
    /// host within multiple connections.
    /// </summary> 
    string ClientHostName { get; }

    /// <summary>
    /// Gets the process name of the client - to identify one process of one 
    /// host within multiple connections.
    /// </summary>
    string ClientProcessName { get; }
  }
}
