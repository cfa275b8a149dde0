using System;

namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Serializable copy of a client's identity (row lock holder, active client); it travels inside the entries and
  /// locking results sent to the clients.
  /// </summary>
  [Serializable]
  internal sealed class ClientInfoCopy : IClientInfo
  {
    public ClientInfoCopy(IClientInfo clientInfo)
    {
      if (clientInfo == null) throw new ArgumentNullException("clientInfo");
      ClientId = clientInfo.ClientId;
      ClientHostName = clientInfo.ClientHostName;
      ClientProcessName = clientInfo.ClientProcessName;
    }

    public Guid ClientId { get; private set; }
    public string ClientHostName { get; private set; }
    public string ClientProcessName { get; private set; }

    public override string ToString()
    {
      return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} - {1} - {2}", ClientId, ClientProcessName, ClientHostName);
    }
  }
}
