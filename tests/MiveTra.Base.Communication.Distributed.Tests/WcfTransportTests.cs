/*
 * Runs the SIPC call and callback checks over the WCF net.tcp transport on the loopback address. A
 * free port is chosen first, and the transport's two hook functions fix the service host's base
 * address and point the client's metadata search straight at it, local only. The waits are 20
 * seconds, longer than the in-process tests, because sessions are set up over real sockets.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MiveTra.Base.Services;
using Xunit;

namespace MiveTra.Base.Communication.Distributed.Tests
{
    public class WcfTransportTests
    {
        private static int FreePort()
        {
            // Port 0 asks the operating system for any free port, which is read back from the
            // bound endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped at once so the WCF service host can bind to the same port.
            listener.Stop();
            return port;
        }

        // the WCF transport on 127.0.0.1, host address and client search set through the
        // transport's own hooks; calls and callbacks pass the net.tcp session.
        [Fact]
        public void CallsAndCallbacksOverLoopback()
        {
            var baseAddress = new Uri("net.tcp://127.0.0.1:" + FreePort() + "/SipcTest");
            var transport = new WcfTransport("SipcTest", "1", BindingTimeouts.ShortTimeouts)
            {
                ServiceHostBaseAddressesFunc = app => new[] { baseAddress },
                MetadataSearchOptionsFunc = (host, app, instance) => new MetadataSearchOptions
                {
                    KnownAddress = new Uri(baseAddress + "/SIPC"),
                    OnlyLocal = true,
                    Application = app,
                    InstanceId = instance
                }
            };
            using (var server = new SipcServer())
            {
                var callbackProxy = server.RegisterProxy<ICalc, ICalcCallback>(r => new Calc());
                server.Start(transport);
                var callback = new Callback();
                using (var client = new SipcClient(transport, true))
                {
                    var proxy = client.CreateProxy<ICalc, ICalcCallback>(callback);
                    Assert.True(proxy.WaitConnected(20000));
                    Assert.Equal(7, proxy.ServerObject.Add(3, 4));

                    callbackProxy.Clients.All.Notify("wcf");
                    // The callback's signal is awaited instead of polling the received list.
                    Assert.True(callback.Signal.WaitOne(20000));
                    Assert.Contains("wcf", callback.Received);
                }
                server.Terminate();
            }
        }
    }
}
