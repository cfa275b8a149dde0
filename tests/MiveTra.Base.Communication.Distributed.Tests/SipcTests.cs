/*
 * Tests the SIPC server and client over the in-process transport. The server registers interface
 * implementations, either as one shared instance or through a factory that runs once for each
 * client request. It must then be started on a transport before clients create proxies for the
 * same interfaces. Each test covers one path: a call through a proxy, a callback from server to
 * client, event forwarding, per-client lifetime with the call context, or a registration or
 * connection error. Most server-side effects arrive asynchronously, so the tests poll with WaitFor
 * against a shared ten-second limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MiveTra.Base.Communication.Distributed;
using MiveTra.Base.Communication.Distributed.Server;
using Xunit;

namespace MiveTra.Base.Communication.Distributed.Tests
{
    /// <summary>
    /// One member of each kind the tests cover: a call that returns a value, a call whose server
    /// exception travels back to the caller, and an event forwarded to proxy subscribers.
    /// </summary>
    public interface ICalc
    {
        int Add(int a, int b);
        void Fail(string message);
        event EventHandler<ValueEventArgs> ValueChanged;
    }

    /// <summary>
    /// ICalcPanel reaches ICalc through two levels of inheritance. EventForwarding uses it to show
    /// that the inherited ValueChanged is delivered only once.
    /// </summary>
    public interface ICalcView : ICalc { }

    public interface ICalcPanel : ICalcView { }

    public class CalcPanel : Calc, ICalcPanel { }

    /// <summary>
    /// ISession is registered with RegisterProxyWithDispose, so each per-client instance is
    /// disposed through IDisposable when its client goes away.
    /// </summary>
    public interface ISession : IDisposable
    {
        string WhoAmI();
    }

    public interface ICalcCallback
    {
        void Notify(string text);
    }

    /// <summary>
    /// This interface is never registered on any server, so a proxy for it fails with
    /// InterfaceNotRegisteredException.
    /// </summary>
    public interface INotRegistered
    {
        void Nothing();
    }

    /// <summary>
    /// Raised by the server-side Calc and received by the handler attached to the client proxy.
    /// Value is the only data the tests compare.
    /// </summary>
    [Serializable]
    public class ValueEventArgs : EventArgs
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// Serves both ICalc and ISession. Disposed and Request let the tests see the instance's
    /// lifetime and the request that created it.
    /// </summary>
    public class Calc : ICalc, ISession
    {
        public bool Disposed;
        /// <summary>
        /// Set only when the instance is created by a factory registration, from the
        /// ClientInterfaceRequest passed to the factory.
        /// </summary>
        public ClientInterfaceRequest Request;

        public int Add(int a, int b) { return a + b; }

        /// <summary>
        /// Throws on the server so the tests can check how the exception comes back. It arrives as
        /// a TargetInvocationException wrapping this exception.
        /// </summary>
        public void Fail(string message) { throw new InvalidOperationException(message); }

        public string WhoAmI()
        {
            // ServerCallContext describes the call being dispatched. Concatenating a null info
            // value gives an empty string, so with no client information the result ends in "|",
            // which is what PerClientInstancesAndCallContext expects after ClearInformation.
            var info = ServerCallContext.CurrentClientInformation;
            return ServerCallContext.CurrentClient.ClientId + "|" + ServerCallContext.CurrentProxyId + "|" + (info != null ? info["user"] : null);
        }

        public event EventHandler<ValueEventArgs> ValueChanged;

        public void Raise(int value)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException. The sender passed is always null.
            var handler = ValueChanged;
            if (handler != null) handler(null, new ValueEventArgs { Value = value });
        }

        public void Dispose() { Disposed = true; }
    }

    public class Callback : ICalcCallback
    {
        /// <summary>
        /// Notify can run on a transport thread while a test reads the list, so additions are made
        /// under a lock on the list.
        /// </summary>
        public readonly List<string> Received = new List<string>();
        /// <summary>
        /// Lets the WCF test block until the first callback arrives instead of polling.
        /// </summary>
        public readonly AutoResetEvent Signal = new AutoResetEvent(false);

        public void Notify(string text)
        {
            lock (Received) Received.Add(text);
            Signal.Set();
        }
    }

    public class SipcTests
    {
        /// <summary>
        /// The limit in milliseconds for every wait in these tests, which is 10 seconds.
        /// </summary>
        private const int Timeout = 10000;

        /// <summary>
        /// Polls the condition every 20 ms. It returns false once Timeout has passed instead of
        /// throwing, so every caller wraps it in Assert.True.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        // a call through the proxy runs on the server instance; a server exception is rethrown
        // at the caller; Stop disconnects.
        [Fact]
        public void RpcThroughProxy()
        {
            var transport = new InProcessTransport();
            using (var server = new SipcServer())
            {
                server.RegisterProxy<ICalc>(new Calc());
                server.Start(transport);
                using (var client = new SipcClient(transport, true))
                {
                    // The ConnectedChanged handler is attached before Start, so the connect
                    // notification cannot be missed. Both WaitConnected and the event must then
                    // signal.
                    var proxy = client.CreateProxy<ICalc>(false);
                    var connected = new ManualResetEvent(false);
                    proxy.ConnectedChanged += (s, e) => { if (e.Connected) connected.Set(); };
                    proxy.Start();
                    Assert.True(proxy.WaitConnected(Timeout));
                    Assert.True(connected.WaitOne(Timeout));
                    Assert.True(proxy.IsConnected);
                    Assert.Null(proxy.ConnectResult.ServerExceptionOnError);

                    Assert.Equal(5, proxy.ServerObject.Add(2, 3));
                    // the target's exception comes back as thrown by reflection
                    var ex = Assert.Throws<System.Reflection.TargetInvocationException>(() => proxy.ServerObject.Fail("boom"));
                    Assert.IsType<InvalidOperationException>(ex.InnerException);
                    Assert.Equal("boom", ex.InnerException.Message);

                    // After Stop, the proxy reports that it is disconnected and ServerObject
                    // becomes null, so any later call needs a new connection.
                    proxy.Stop();
                    Assert.False(proxy.IsConnected);
                    Assert.Null(proxy.ServerObject);
                }
                server.Terminate();
            }
        }

        // the server calls back all, a specific client and a specific proxy.
        [Fact]
        public void ServerToClientCallbacks()
        {
            var transport = new InProcessTransport();
            using (var server = new SipcServer())
            {
                // The generic overload with a callback interface takes a factory and returns a
                // callback proxy. Its Clients and ClientProxyIds address the connected clients and
                // their proxies.
                var callbackProxy = server.RegisterProxy<ICalc, ICalcCallback>(r => new Calc());
                var clientEvents = new List<bool>();
                // Records true on connect and false on disconnect. The event is raised on server
                // threads, so the list is locked.
                callbackProxy.Clients.ClientConnectedChanged += (s, e) => { lock (clientEvents) clientEvents.Add(e.Connected); };
                server.Start(transport);
                var callback = new Callback();
                using (var client = new SipcClient(transport, true))
                {
                    var proxy = client.CreateProxy<ICalc, ICalcCallback>(callback);
                    Assert.True(proxy.WaitConnected(Timeout));
                    // The server may list the client after WaitConnected has already returned, so
                    // the client list is polled.
                    Assert.True(WaitFor(() => callbackProxy.Clients.Any()));

                    // A broadcast to All is delivered asynchronously and is therefore awaited. The
                    // direct calls below are asserted at once, so a direct call has run the
                    // callback by the time it returns.
                    callbackProxy.Clients.All.Notify("all");
                    Assert.True(WaitFor(() => callback.Received.Contains("all")));

                    var clientInfo = callbackProxy.Clients.Single();
                    Assert.Equal(client.ClientInfo.ClientId, clientInfo.ClientId);
                    callbackProxy.Clients.CallDirect(clientInfo).Notify("direct");
                    Assert.Contains("direct", callback.Received);

                    Assert.Equal(proxy.Id, callbackProxy.ClientProxyIds.Single());
                    callbackProxy.ClientProxyIds.CallDirect(proxy.Id).Notify("proxy");
                    Assert.Contains("proxy", callback.Received);
                }
                // Leaving the using block disposes the client. The server later raises
                // ClientConnectedChanged with false.
                Assert.True(WaitFor(() => { lock (clientEvents) return clientEvents.Contains(false); }));
                Assert.Contains(true, clientEvents);

                // a known but disconnected client or proxy cannot be called directly.
                var left = callbackProxy.Clients.Single();
                // The departed client, and its proxy id, are still listed, but calling either of
                // them directly throws a not-found exception instead of doing nothing.
                Assert.Throws<ClientNotFoundException>(() => callbackProxy.Clients.CallDirect(left).Notify("late"));
                Assert.Throws<ProxyNotFoundException>(() => callbackProxy.ClientProxyIds.CallDirect(callbackProxy.ClientProxyIds.Single()).Notify("late"));
            }
        }

        // an event raised by the server instance reaches the handler added on the proxy.
        [Fact]
        public void EventForwarding()
        {
            var transport = new InProcessTransport();
            var calc = new Calc();
            var panel = new CalcPanel();
            using (var server = new SipcServer())
            {
                server.RegisterProxy<ICalc>(calc);
                // Each interface gets its own registration and its own server instance, so raising
                // on calc and raising on panel reach different proxies.
                server.RegisterProxy<ICalcPanel>(panel);
                server.Start(transport);
                using (var client = new SipcClient(transport, true))
                {
                    var proxy = client.CreateProxy<ICalc>();
                    Assert.True(proxy.WaitConnected(Timeout));
                    var received = new List<int>();
                    EventHandler<ValueEventArgs> handler = (s, e) => { lock (received) received.Add(e.Value); };
                    // Subscribing on the proxy's ServerObject is what causes events from the
                    // server instance to be forwarded to this handler.
                    proxy.ServerObject.ValueChanged += handler;

                    calc.Raise(42);
                    Assert.True(WaitFor(() => { lock (received) return received.Contains(42); }));

                    // an event inherited over two interface levels arrives once
                    var panelProxy = client.CreateProxy<ICalcPanel>();
                    Assert.True(panelProxy.WaitConnected(Timeout));
                    var panelReceived = new List<int>();
                    panelProxy.ServerObject.ValueChanged += (s, e) => { lock (panelReceived) panelReceived.Add(e.Value); };
                    panel.Raise(7);
                    Assert.True(WaitFor(() => { lock (panelReceived) return panelReceived.Count > 0; }));

                    proxy.ServerObject.ValueChanged -= handler;
                    calc.Raise(43);
                    // The absence of an event cannot be polled for, so the test waits a fixed 300
                    // ms before checking that 43 never arrived.
                    Thread.Sleep(300);
                    Assert.DoesNotContain(43, received);
                    // Exactly one entry, so the event inherited through ICalcView was not
                    // forwarded twice.
                    Assert.Equal(new[] { 7 }, panelReceived);
                }
            }
        }

        // one instance per client, disposed when the client leaves; the call context carries the
        // client, the proxy id and the client information.
        [Fact]
        public void PerClientInstancesAndCallContext()
        {
            var transport = new InProcessTransport();
            var instances = new List<Calc>();
            using (var server = new SipcServer())
            {
                // The factory runs once for each client proxy. Its instances list is locked
                // because the factory is invoked from the server side.
                server.RegisterProxyWithDispose<ISession>(r =>
                    {
                        var c = new Calc { Request = r };
                        lock (instances) instances.Add(c);
                        return c;
                    });
                server.Start(transport);
                var client = new SipcClient(transport, true);
                var proxy = client.CreateProxy<ISession>();
                Assert.True(proxy.WaitConnected(Timeout));
                // Client instances are tracked by the proxy id that requested them.
                Assert.True(server.IsClientInstanceRegistered(proxy.Id));

                var calc = instances.Single();
                Assert.Equal(typeof(ISession), calc.Request.InterfaceType);
                Assert.Equal(client.ClientInfo.ClientId, calc.Request.ClientInfo.ClientId);
                Assert.Equal(proxy.Id, calc.Request.ClientInstanceId);

                // The key and value set here travel with later calls until ClearInformation. The
                // finally block clears them so that the next call and later tests start without
                // them.
                ClientCallContext.SetInformation("user", "bob");
                try
                {
                    Assert.Equal(client.ClientInfo.ClientId + "|" + proxy.Id + "|bob", proxy.ServerObject.WhoAmI());
                }
                finally
                {
                    ClientCallContext.ClearInformation();
                }
                Assert.Equal(client.ClientInfo.ClientId + "|" + proxy.Id + "|", proxy.ServerObject.WhoAmI());

                // Disposing the client explicitly ends its session. The server then disposes the
                // per-client instance and drops its registration, which is checked next.
                client.Dispose();
                Assert.True(WaitFor(() => calc.Disposed));
                Assert.False(server.IsClientInstanceRegistered(proxy.Id));
            }
        }

        // registration rules, connect errors reported to the proxy and calls that cannot be made.
        [Fact]
        public void RulesAndErrorPaths()
        {
            var transport = new InProcessTransport();
            using (var server = new SipcServer())
            {
                // Only interfaces can be registered. Registering the same interface again without
                // a distinct name throws, and the "null" registration adds a factory that always
                // returns null.
                Assert.Throws<NotAnInterfaceException>(() => server.RegisterProxy<Calc>(new Calc()));
                server.RegisterProxy<ICalc>(new Calc());
                Assert.Throws<InvalidOperationException>(() => server.RegisterProxy<ICalc>(new Calc()));
                var callbackProxy = server.RegisterProxy<ICalc, ICalcCallback>(r => null, "null");
                server.Start(transport);
                // Once the server has started, new registrations are refused even under a new
                // name.
                Assert.Throws<InvalidOperationException>(() => server.RegisterProxy<ICalc>(new Calc(), "late"));

                using (var client = new SipcClient(transport, true))
                {
                    Assert.Throws<NotAnInterfaceException>(() => client.CreateProxy<Calc>());

                    // A proxy for an unregistered interface never connects. Its ConnectResult is
                    // filled in later with the server's exception, and calls through it throw
                    // ProxyNotConnectedException.
                    var unknown = client.CreateProxy<INotRegistered>();
                    Assert.False(unknown.WaitConnected(1000));
                    Assert.True(WaitFor(() => unknown.ConnectResult != null));
                    Assert.IsType<InterfaceNotRegisteredException>(unknown.ConnectResult.ServerExceptionOnError);
                    Assert.Throws<ProxyNotConnectedException>(() => unknown.ServerObject.Nothing());

                    // The name "null" selects the registration whose factory returns null, so
                    // instance creation fails on the server and the proxy reports
                    // ServerInstanceCreationFailedException.
                    var failing = client.CreateProxy<ICalc, ICalcCallback>(new Callback(), "null");
                    Assert.False(failing.WaitConnected(1000));
                    Assert.True(WaitFor(() => failing.ConnectResult != null));
                    Assert.IsType<ServerInstanceCreationFailedException>(failing.ConnectResult.ServerExceptionOnError);

                    // An unknown proxy id on a registration with no connected proxies throws
                    // ProxyNotConnectedException. A known proxy that has left throws
                    // ProxyNotFoundException instead.
                    Assert.Throws<ProxyNotConnectedException>(() => callbackProxy.ClientProxyIds.CallDirect(Guid.NewGuid()).Notify("x"));
                }
            }
        }
    }
}
