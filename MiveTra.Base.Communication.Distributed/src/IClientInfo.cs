/*
 * Declares the connection-change callback signature and the identity a client reports: id, host
 * name and process name.
 */
using System;

namespace MiveTra.Base.Communication.Distributed
{
    internal delegate void ConnectedChangedCallback(bool connected, ConnectResult result, object value);

    public interface IClientInfo
    {
        Guid ClientId { get; }
        String ClientHostName { get; }
        String ClientProcessName { get; }
    }
}
