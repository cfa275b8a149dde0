using System;
using System.Linq;
using MiveTra.Connectors.Framework.Diagnose;

namespace Examples
{
    /// <summary>MiveTra.Connectors.Framework.Diagnose: starts the diagnose server, sets one message, stops it.</summary>
    public static class DiagnoseExample
    {
        public static void Run(string[] args)
        {
            // the host listens on loopback only (its default address carries the machine's name)
            MiveTra.Connectors.Framework.Diagnose.Services.Host.BaseAddressFunc = lAppName => new UriBuilder(MiveTra.Base.Services.ServiceHostHelper.ServiceHostBaseAddress(lAppName)) { Host = "127.0.0.1" }.Uri;
            using (var lServer = new DiagnoseServer("DiagnoseExample"))
            {
                // the application answers the viewers' text requests
                lServer.GetLocalizedText += (s, e) => e.LocalizedText = e.TextIds.Select(id => "[" + e.Locale + "] " + id).ToArray();
                lServer.StartServer(false);
                Console.WriteLine("Diagnose server started (endpoints Diagnose and Journal)");

                var lMessage = new Message { Id = "Saw.1", TextId = "saw.jam", ClassId = "Error", ClassCategory = MessageClassCategory.Error, State = MessageState.ActiveUnacknowledged, Priority = 1, SourceId = "Saw", TimeLastActive = DateTime.Now };
                lServer.SetMessage(lMessage);
                Console.WriteLine("Message set: Id={0} TextId={1} State={2}", lMessage.Id, lMessage.TextId, lMessage.State);

                lServer.StopServer();
                Console.WriteLine("Diagnose server stopped");
            }
        }
    }
}
