/*
 * Runs WCF services over net.tcp on loopback inside the test process. EchoService is a duplex
 * per-session service: Echo records the caller's name for remote debugging, queues a Pong callback
 * on its CallOrderedContext and returns the text, while Fail always throws. The first test hosts
 * it with the helper behaviours and talks to it through ClientProxy, including the IRemoteDebug
 * endpoint. The second test checks that a plain request-reply service with StatisticBehavior still
 * answers.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Base.Services.Contracts;
using Xunit;

namespace MiveTra.Base.Tests
{
    /// <summary>
    /// Duplex contract: a client must supply an IEchoCallback so the service can send Pong.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IEchoCallback))]
    [InterfaceVersion(1, 0)]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);

        [OperationContract]
        string Fail();
    }

    public interface IEchoCallback
    {
        /// <summary>
        /// One-way, so sending Pong does not wait for a reply from the client.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Pong(string text);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EchoService : ServiceBase, IEcho
    {
        /// <summary>
        /// Callbacks of the session pass through this context, so they are sent one after another
        /// in call order.
        /// </summary>
        private readonly CallOrderedContext _Callbacks = new CallOrderedContext();

        public string Echo(string text)
        {
            // For Echo('hello') the name becomes 'client hello', which the debug endpoint is
            // expected to report below.
            RemoteDebuggingInfo.Name = "client " + text;
            var callback = OperationContext.Current.GetCallbackChannel<IEchoCallback>();
            // The callback channel is taken here because OperationContext.Current is tied to the
            // running call.
            CallbackHelper.CallClientOrdered(_Callbacks, () => callback, c => c.Pong(text), () => { });
            return text;
        }

        public string Fail()
        {
            throw new InvalidOperationException("broken");
        }
    }

    [ServiceContract]
    public interface IPing
    {
        [OperationContract]
        string Ping(string text);
    }

    public class PingService : IPing
    {
        public string Ping(string text)
        {
            return text;
        }
    }

    public class WcfTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the listener is stopped again so the
        /// host can use that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Client side of the duplex contract; Got is set when Pong arrives so the test can wait
        /// for it with a timeout.
        /// </summary>
        private sealed class Callback : IEchoCallback
        {
            public readonly ManualResetEvent Got = new ManualResetEvent(false);
            public string Text;
            public void Pong(string text) { Text = text; Got.Set(); }
        }

        // a host on net.tcp://127.0.0.1 with the default binding and
        // behaviours; a duplex ClientProxy found by its known address; remote debug data
        [Fact]
        public void HostAndClientProxy()
        {
            var port = FreePort();
            var address = new Uri("net.tcp://127.0.0.1:" + port + "/echo");
            var host = new ServiceHostWithTag<string>("tag", typeof(EchoService), address);
            host.AddServiceEndpoint(typeof(IEcho), ServiceHostHelper.DefaultBinding(BindingTimeouts.HostTimeouts), "");
            // Mono's net.tcp listener cannot share a port between endpoints
            var debugAddress = new Uri("net.tcp://127.0.0.1:" + FreePort() + "/debug");
            host.AddServiceEndpoint(typeof(IRemoteDebug), ServiceHostHelper.DefaultBinding(BindingTimeouts.HostTimeouts), debugAddress);
            host.AddDebugBehavior();
            host.AddHighServiceThrottlingBehavior();
            host.AddDiscoveryToAllEndpoints("echo", "1");
            host.Open();
            try
            {
                var callback = new Callback();
                int connected = 0;
                using (var client = new ClientProxy<IEcho>(LogManager.GetLogger(typeof(WcfTests)), callback))
                {
                    // The handler is attached before Init so the first connection is counted,
                    // giving exactly 1.
                    client.Connected += (s, e) => Interlocked.Increment(ref connected);
                    var binding = ServiceHostHelper.DefaultBinding(BindingTimeouts.ShortTimeouts);
                    // Init receives the host's address directly, together with the short-timeout
                    // binding.
                    client.Init(SearchStrategy.Never, binding, new MetadataSearchOptions { KnownAddress = address, OnlyLocal = true }, ReconnectTimer.None);
                    Assert.Equal("hello", client.CallDirect(p => p.Echo("hello")));
                    Assert.True(client.IsOnline());
                    Assert.True(client.IsServerLocal);
                    Assert.Equal(1, connected);
                    Assert.True(callback.Got.WaitOne(5000));
                    Assert.Equal("hello", callback.Text);
                    // With the host's debug behaviour the service exception reaches the client as
                    // FaultException<ExceptionDetail>, and TryCall passes it on instead of
                    // returning the default.
                    Assert.Throws<FaultException<ExceptionDetail>>(() => client.TryCall(p => p.Fail(), () => "default"));

                    using (var debug = new ClientProxy<IRemoteDebug>(null))
                    {
                        debug.Init(SearchStrategy.Never, binding, new MetadataSearchOptions { KnownAddress = debugAddress, OnlyLocal = true }, ReconnectTimer.None);
                        var clients = debug.CallDirect(p => p.Clients()).ToList();
                        // The echo session is listed as connected under the name set in Echo.
                        Assert.Contains(clients, c => c.IsConnected && c.InstanceName == "client hello");
                        Assert.NotEmpty(debug.CallDirect(p => p.PingClients(clients.Select(c => c.SessionId))));
                    }

                    // a failing call gives the default value (afterwards Mono cannot reopen the
                    // channel factory, so this comes last)
                    Assert.Equal("default", client.TryCall<string>(p => { throw new InvalidOperationException(); }, () => "default"));
                }
            }
            finally
            {
                host.Abort();
            }
        }

        // a request-reply service with StatisticBehavior (as the list and SIPC hosts add it)
        // answers; Mono hands its dispatch inspectors a null channel
        [Fact]
        public void StatisticBehaviorLetsRequestReplyCallsThrough()
        {
            var address = new Uri("net.tcp://127.0.0.1:" + FreePort() + "/ping");
            var host = new ServiceHost(typeof(PingService), address);
            host.AddServiceEndpoint(typeof(IPing), ServiceHostHelper.DefaultBinding(BindingTimeouts.HostTimeouts), "");
            // StatisticBehavior is added to the description before Open so it takes part in
            // building the dispatcher.
            host.Description.Behaviors.Add(new StatisticBehavior());
            host.Open();
            var factory = new ChannelFactory<IPing>(ServiceHostHelper.DefaultBinding(BindingTimeouts.ShortTimeouts), new EndpointAddress(address));
            try
            {
                Assert.Equal("hello", factory.CreateChannel().Ping("hello"));
            }
            finally
            {
                // Aborting in finally closes factory and host without waiting, even when the call
                // failed.
                factory.Abort();
                host.Abort();
            }
        }
    }
}
