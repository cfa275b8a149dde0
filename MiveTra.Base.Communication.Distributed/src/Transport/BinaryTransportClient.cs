using System;
using System.Globalization;
using System.Linq;
using System.Text;

using IInvocation = global::Castle.DynamicProxy.IInvocation;
using MiveTra.Base.Communication.Distributed.Server;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Distributed.Transport
{
    /// <summary>
    /// simplify writing a binary transport client.
    /// </summary>
    public abstract class BinaryTransportClient : IClientTransport, IDisposable
    {
        /// <summary>
        /// the logger instance to use for logging in derived classes.
        /// </summary>
        private readonly ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryTransportClient"/> class.
        /// </summary>
        protected BinaryTransportClient()
        {
            // GetType() names the logger after the concrete derived class, not this base.
            _Logger = LogManager.GetLogger(GetType());
        }

        /// <summary>
        /// kicks of the connection process for this transport.<br/>
        /// should invoke <see cref="RaiseConnectedChanged"/> once the transport client is connected via <see langword="true"/>.
        /// </summary>
        protected abstract void StartConnect();

        /// <summary>
        /// kicks of the disconnection process for this transport.<br/>
        /// should invoke <see cref="RaiseConnectedChanged"/> once the transport client has been disconnected via <see langword="false"/>.
        /// </summary>
        protected abstract void StartDisconnect();

        /// <summary>
        /// should be implemented to return a bool value indicating whether the transport client is connected or not. Used by the framework code.
        /// </summary>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// used to make a call to the connected server including its response.
        /// </summary>
        /// <param name="data">the data to be sent to the server.</param>
        /// <returns>the server response.</returns>
        protected abstract byte[] CallServerSync(byte[] data);

        /// <summary>
        /// The explicit interface members forward to the protected abstract ones, so derived
        /// classes implement them without making them public.
        /// </summary>
        void IClientTransport.StartConnect()
        {
            StartConnect();
        }

        void IClientTransport.StartDisconnect()
        {
            StartDisconnect();
        }

        /// <summary>
        /// Occurs when the connected state changed.
        /// </summary>
        public event EventHandler<TransportConnectedEventArgs> ConnectedChanged;

        /// <summary>
        /// raises the ConnectedChanged event.
        /// </summary>
        /// <param name="connected">the new Connected value.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaiseConnectedChanged(bool connected)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate,
            // even if a handler unsubscribes between them.
            var deleg = ConnectedChanged;
            if (deleg != null)
            {
                deleg(this, new TransportConnectedEventArgs { IsConnected = connected });
            }
        }

        void IClientTransport.CallServerSync(IInvocation invocation)
        {
            // The null check only guards the debug message. The invocation is passed on below
            // either way.
            if (_Logger.IsDebugEnabled)
            {
                if (invocation != null)
                {
                    _Logger.DebugFormat("CallServerSync: TargetType: {0}, method: {1}", invocation.TargetType, invocation.Method);
                }
            }
            var inv = new TextBinaryInvocation(invocation, ClientCallContext.InformationInternal, null);
            byte[] data = CallServerSync(inv.ToByteArray());
            // With a null reply nothing is applied, so the invocation's return value is left as it
            // was.
            if (data != null)
            {
                TextBinaryInvocation resource = TextBinaryInvocation.FromByteArray(data).Invocation;
                // A server-side failure comes back inside the reply and is thrown here, on the
                // caller's thread, instead of return values being applied.
                if (resource.ServerException != null)
                {
                    throw resource.ServerException;
                }
                resource.FillReturnValuesInInvocation(invocation);
            }
        }

        /// <summary>
        /// Occurs when the client is called.
        /// </summary>
        public event EventHandler<TransportClientCalledEventArgs> ClientCalled;

        /// <summary>
        /// the method that needs to be invoked by derived classes in case of a wcf callback from the server.
        /// </summary>
        /// <param name="data">the wcf invocation data.</param>
        /// <returns>the return value data.</returns>
        protected byte[] CallbackFromServer(byte[] data)
        {
            if (_Logger.IsDebugEnabled)
            {
                // Only the length logging depends on data being non-null. Decoding still runs on
                // whatever was passed.
                if (data != null)
                {
                    _Logger.DebugFormat("CallbackFromServer: Len: {0}", data.Length);
                }
            }
            // Copying the event to a local keeps the null check and the call on the same delegate,
            // even if a handler unsubscribes between them. When nobody is subscribed the data is
            // never decoded and null is returned.
            EventHandler<TransportClientCalledEventArgs> deleg = ClientCalled;
            if (deleg != null)
            {
                TextBinaryInvocation invocation = null;
                try
                {
                    invocation = TextBinaryInvocation.FromByteArray(data).Invocation;

                    if (_Logger.IsDebugEnabled)
                    {
                        _Logger.DebugFormat("CallbackFromServer: ClientInstanceId: {0}, InstanceName: {1}, Method: {2}, InterfaceName: {3}",
                            invocation.ClientInstanceId, invocation.InstanceName, invocation.Method, invocation.InterfaceName);
                    }

                    IInvocation inv = invocation.ToInvocation();
                    var e = new TransportClientCalledEventArgs
                                {
                                    Invocation = inv,
                                    CallbackInstanceId = invocation.ClientInstanceId,
                                    ProxyIds = invocation.ProxyIds
                                };

                    deleg(this, e);

                    // Handlers set UseReturnValues to have the return value they produced sent
                    // back. Otherwise the unused values are reset before the reply is serialized.
                    if (e.UseReturnValues)
                    {
                        invocation.ReturnValue = inv.ReturnValue;
                    }
                    else
                    {
                        invocation.ResetUnusedValuesForReturn();
                    }

                    // The reply is the same decoded invocation serialized again, so it carries the
                    // same ids and method back to the server.
                    return invocation.ToByteArray();
                }
                catch (Exception ex)
                {
                    // If decoding failed, invocation is still null and only the exception itself
                    // is logged.
                    var sb = new StringBuilder();
                    sb.AppendFormat("Exception during callback from server: {0}", ex);
                    if (invocation != null)
                    {
                        sb.AppendLine();
                        sb.Append("Invocation: ");
                        if (invocation.Method != null)
                        {
                            sb.AppendLine();
                            sb.AppendFormat("  Method: {0} - {1} - {2}", invocation.Method.Name, invocation.Method.DeclaringType, invocation.Method.ReflectedType);
                        }
                        if (invocation.Arguments != null)
                        {
                            sb.AppendLine();
                            sb.Append("  Arguments:");
                            foreach (object obj in invocation.Arguments)
                            {
                                sb.AppendLine();
                                if (obj != null)
                                {
                                    sb.AppendFormat("    Arg: {0}: ", obj.GetType().FullName);
                                    // An argument's ToString may throw. Catching it here lets the
                                    // remaining arguments and the original exception still be
                                    // logged.
                                    try
                                    {
                                        sb.Append(obj);
                                    }
                                    catch (Exception exc)
                                    {
                                        sb.AppendFormat("Exception: {0}", exc);
                                    }
                                }
                                else
                                {
                                    sb.AppendFormat("    Arg: {0}", "(null)");
                                }
                            }
                        }

                        if (invocation.ReturnValue != null)
                        {
                            sb.AppendLine();
                            sb.AppendFormat("  ReturnValue: {0}", invocation.ReturnValue.GetType().FullName);
                        }
                    }

                    _Logger.Error(sb.ToString(), ex);
                    // A bare throw keeps the original stack trace, and the derived transport sees
                    // the failure instead of receiving a reply.
                    throw;
                }
            }

            return null;
        }

        void IClientTransport.TryConnectProxies(RegisterProxyData data)
        {
            TryConnectProxies(data);
        }

        /// <summary>
        /// to test whether <see langword="this"/> proxy can be connected to the server.<br/>
        /// depends the Application Version compatibility on the server.
        /// </summary>
        /// <param name="data">the proxies to register with the server.</param>
        protected void TryConnectProxies(RegisterProxyData data)
        {
            // Checked outside the try so a null argument reaches the caller instead of being
            // logged and swallowed.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Any failure in here is logged and not rethrown. A failure before the copy loop
            // leaves the caller's data as it was sent.
            try
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("TryConnectProxies: {0}",
                        string.Join(" / ", data.ProxyInformation.Select(p =>
                            string.Format(CultureInfo.InvariantCulture, "{0} - {1} - {2}", p.ClientInstanceId, p.InstanceName, p.ServerInterface.FullName)))
                        );
                }
                byte[] data2 = CallServerSync(TextBinaryInvocation.ToByteArray(data));
                // A null reply leaves the registration data exactly as it was sent.
                if (data2 != null)
                {
                    var data3 = TextBinaryInvocation.FromByteArray(data2).Registration;
                    // The copy below is positional: reply entry i replaces request entry i. So the
                    // reply must hold exactly as many entries as were sent, e.g. 3 sent and 3
                    // returned.
                    if (data3.ProxyInformation.Length != data.ProxyInformation.Length)
                    {
                        throw new InvalidOperationException("Proxy information does not match!");
                    }
                    for (int i = 0; i < data3.ProxyInformation.Length; i++)
                    {
                        // Writes into the caller's own array, so the caller sees the server's
                        // version of each proxy entry after this returns.
                        data.ProxyInformation[i] = data3.ProxyInformation[i];
                    }
                }
            }
            catch (Exception exc)
            {
                _Logger.Error(exc);
            }
        }

        #region dispose pattern

        /// <summary>
        /// Releases all resource used by the <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/> object.
        /// </summary>
        /// <remarks>Call <see cref="Dispose()"/> when you are finished using the
        /// <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/>. The
        /// <see cref="Dispose()"/> method leaves the
        /// <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/> in an unusable state. After calling
        /// <see cref="Dispose()"/>, you must release all references to the
        /// <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/> so the garbage collector can reclaim the memory that
        /// the <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/> was occupying.</remarks>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is skipped because Dispose(true) has already released everything.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MiveTra.Base.Communication.Distributed.Transport.BinaryTransportClient"/> class.
        /// </summary>
        ~BinaryTransportClient()
        {
            // Runs only when Dispose was never called. With false, implementations must not touch
            // other managed objects.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both
        /// managed and unmanaged resources; <c>false</c> to
        /// release only unmanaged resources.</param>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// the logger.
        /// </summary>
        protected ILogger Logger { get { return _Logger; } }
        #endregion dispose pattern
    }
}
