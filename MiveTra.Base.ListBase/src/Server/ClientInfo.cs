/*
 * Server-side record of one registered client: its identity plus a weak reference to its callback
 * channel.
 */
using System;
using MiveTra.Base.ListBase.Contracts;

namespace MiveTra.Base.ListBase.Server
{
  internal class ClientInfo : IClientInfo
  {
    public WeakReference CallbackInterface;

    public Guid ClientId { get; set; }
    public string ClientHostName { get; set; }
    public string ClientProcessName { get; set; }
  }
}
