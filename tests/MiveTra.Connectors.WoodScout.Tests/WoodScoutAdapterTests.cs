/*
 * Tests the WoodScout adapter in two modes. Offline, messages go to a local display and their
 * texts come from a diaginfo XML. Online, they go to a StandInDiagnoseServer through a framework
 * client proxy and fall back to the display when the proxy is offline. The constructor writes a
 * temporary diaginfo file with three message ids, English neutral texts and one German text, and
 * Dispose deletes the folder after each test. ListDisplay records what the adapter shows and lets
 * a test fire the operator's confirm-all.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MiveTra.Base.Config;
using MiveTra.Base.Services;
using MiveTra.Connectors.WoodScout.Contracts;
using MiveTra.Connectors.WoodScout.UI;
using MiveTra.Framework.Stubs;
using Xunit;

namespace MiveTra.Connectors.WoodScout.Tests
{
    public class WoodScoutAdapterTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps parallel tests from sharing the diaginfo file.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "WoodScout" + Guid.NewGuid().ToString("N"));
        private readonly string _DiagInfo;

        /// <summary>
        /// The host's own message window, here a list of what it shows.
        /// </summary>
        private sealed class ListDisplay : IDiagnoseMessageDisplay
        {
            public readonly List<IDiagnoseMessage> Shown = new List<IDiagnoseMessage>();
            public void AddMessages(IEnumerable<IDiagnoseMessage> messages) { Shown.AddRange(messages); }
            /// <summary>
            /// The sequence is copied first, so removing from Shown cannot disturb it while it is
            /// walked.
            /// </summary>
            public void RemoveMessages(IEnumerable<IDiagnoseMessage> messages) { foreach (var lMessage in messages.ToArray()) Shown.Remove(lMessage); }
            public event EventHandler OfflineConfirmAll;
            /// <summary>
            /// Raises without a null check, so the adapter must already have subscribed.
            /// </summary>
            public void UserConfirmsAll() { OfflineConfirmAll(this, EventArgs.Empty); }
        }

        public WoodScoutAdapterTests()
        {
            Directory.CreateDirectory(_Folder);
            _DiagInfo = Path.Combine(_Folder, "diaginfo_Saw.xml");
            // Message 3 has no text in any culture, EN is the neutral fallback, and #1# and #2#
            // are the slots for filling words.
            File.WriteAllText(_DiagInfo,
@"<?xml version=""1.0"" encoding=""utf-8""?>
<DiagInfo>
  <AOClass name=""Saw"">
    <Message id=""1"" nameId=""saw.jam"" />
    <Message id=""2"" nameId=""saw.door"" />
    <Message id=""3"" nameId=""saw.untranslated"" />
  </AOClass>
  <Texts>
    <EN neutralCulture=""True"">
      <Text id=""saw.jam"" content=""Saw #1# jammed at #2#"" />
      <Text id=""saw.door"" content=""Door open"" />
    </EN>
    <DE-DE>
      <Text id=""saw.jam"" content=""Säge #1# klemmt bei #2#"" />
    </DE-DE>
  </Texts>
</DiagInfo>");
        }

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
        }

        private static string Text(IDiagnoseMessage lMessage, string lCulture)
        {
            return lMessage.GetLocalizedTextWithFillingWords(CultureInfo.GetCultureInfo(lCulture));
        }

        [Fact]
        public void OfflineMessagesGoToTheLocalDisplayWithTheirTexts()
        {
            var lDisplay = new ListDisplay();
            // Built from the diaginfo path with the display and no server, so IsServerAvailable is
            // false.
            using (var lAdapter = new WoodScoutAdapter(_DiagInfo, "Saw_1", lDisplay, null, null, true))
            {
                int lConfirmed = 0;
                lAdapter.ConfirmAll += (s, e) => { Assert.Same(lAdapter, e.Source); lConfirmed++; };
                Assert.False(lAdapter.IsServerAvailable);

                lAdapter.SetMessage(1, DiagnoseSourceCategory.Error, new[] { "A", "3 mm" });
                lAdapter.PulseMessage(2, DiagnoseSourceCategory.UserInstruction, null);
                // A second pulse of id 2 with an empty array adds no second entry.
                lAdapter.PulseMessage(2, DiagnoseSourceCategory.UserInstruction, new string[0]);
                lAdapter.SetMessage(3, DiagnoseSourceCategory.Warning, null);
                lAdapter.SetMessage(9, DiagnoseSourceCategory.Warning, null);
                // Setting id 9 again, even with new words, keeps one entry; an id missing from the
                // file is still shown.
                lAdapter.SetMessage(9, DiagnoseSourceCategory.Warning, new[] { "again" });
                Assert.Equal(new[] { 1, 2, 3, 9 }, lDisplay.Shown.Select(m => m.Id));
                Assert.Equal("Saw_1", lDisplay.Shown[0].ArchitectureObjectInstanceName);
                Assert.Equal(DiagnoseSourceCategory.Error, lDisplay.Shown[0].Category);

                // nameId, then the text of the culture (or the neutral one), #n# filled
                Assert.Equal("Säge A klemmt bei 3 mm", Text(lDisplay.Shown[0], "de-DE"));
                Assert.Equal("Saw A jammed at 3 mm", Text(lDisplay.Shown[0], "en-US"));
                Assert.Equal("Door open", Text(lDisplay.Shown[1], "de-DE"));
                // With no text for its nameId a message shows "ID: " followed by its id.
                Assert.Equal("ID: 3", Text(lDisplay.Shown[2], "en-US"));
                Assert.Equal("ID: 9", Text(lDisplay.Shown[3], "en-US"));
                // A null filling word is rejected with ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => lAdapter.SetMessage(1, DiagnoseSourceCategory.Error, new string[] { null }));

                // a reset removes set messages only; the operator's confirmation removes the pulses
                lAdapter.ResetMessage(2);
                lAdapter.ResetMessage(1);
                Assert.Equal(new[] { 2, 3, 9 }, lDisplay.Shown.Select(m => m.Id));
                // The confirmation raises ConfirmAll once and removes pulse 2, while the set
                // messages 3 and 9 stay.
                lDisplay.UserConfirmsAll();
                Assert.Equal(1, lConfirmed);
                Assert.Equal(new[] { 3, 9 }, lDisplay.Shown.Select(m => m.Id));

                lAdapter.PulseMessage(2, DiagnoseSourceCategory.UserInstruction, null);
                // ResetAll removes the set messages 3 and 9 and leaves the new pulse.
                lAdapter.ResetAll();
                Assert.Equal(new[] { 2 }, lDisplay.Shown.Select(m => m.Id));
            }
            // Disposing clears everything the adapter showed, pulses included.
            Assert.Empty(lDisplay.Shown);
        }

        [Fact]
        public void OnlineMessagesGoToTheDiagnoseServerAndFallBackWhenItIsGone()
        {
            var lConfig = new ConfigConfig();
            // The diaginfo file is read through the config manager with the XSLT found in the
            // adapter's assembly.
            lConfig.Providers.Add(new XmlProviderConfig { LogicalRootNode = "/DiagInfo", ConfigFileName = _DiagInfo, XsltAssembly = typeof(WoodScoutAdapter).Assembly, XsltFileName = "diaginfo.xml.xslt" });
            var lServer = new StandInDiagnoseServer();
            var lProxy = new FrameworkClientProxy<IDiagnoseServer>(lServer);
            var lDisplay = new ListDisplay();
            // Built with the proxy, so it registers its instance name at the server and turns the
            // reconnect timer on.
            using (var lAdapter = new WoodScoutAdapter("Saw_1", lDisplay, null, null, new ConfigManager(lConfig), false, lProxy))
            {
                // Set after construction, so the server can raise confirm-all on the adapter.
                lServer.Callback = lAdapter;
                int lConfirmed = 0;
                lAdapter.ConfirmAll += (s, e) => lConfirmed++;
                Assert.True(lAdapter.IsServerAvailable);
                Assert.Equal("Saw_1", lServer.RegisteredInstance);
                Assert.Equal(ReconnectTimer.On, lProxy.LastReconnectTimer);

                lAdapter.PulseMessage(1, DiagnoseSourceCategory.Warning, new[] { "A", "B" });
                var lPulse = lServer.Pulsed.Single();
                Assert.Equal(1, lPulse.Id);
                Assert.Equal("Saw_1", lPulse.ArchitectureObjectInstanceName);
                // The source category is converted to the server's DiagnoseCategory.
                Assert.Equal(DiagnoseCategory.Warning, lPulse.Category);
                Assert.Equal(new[] { "A", "B" }, lPulse.FillingWords);
                lAdapter.SetMessage(2, DiagnoseSourceCategory.Error, null);
                Assert.Equal(DiagnoseCategory.Error, lServer.Active.Single().Category);
                lAdapter.ResetMessage(2);
                Assert.Empty(lServer.Active);
                // While online, nothing reaches the local display.
                Assert.Empty(lDisplay.Shown);

                lServer.RaiseConfirmAll();
                Assert.Equal(1, lConfirmed);

                // With the proxy offline, new messages fall back to the display, with texts taken
                // from the XML loaded through the config.
                lProxy.Online = false;
                Assert.False(lAdapter.IsServerAvailable);
                lAdapter.SetMessage(2, DiagnoseSourceCategory.Error, null);
                Assert.Equal("Door open", Text(lDisplay.Shown.Single(), "en-US"));

                lProxy.Online = true;
                Assert.True(lAdapter.IsServerAvailable);
                lAdapter.SetMessage(3, DiagnoseSourceCategory.Error, null);
                // Once online again, new messages go to the server.
                Assert.Equal(3, lServer.Active.Single().Id);
            }
            // disposing resets the object's messages at the server and locally, then unregisters
            Assert.Equal("Saw_1", lServer.ResetAllRequests.Single());
            Assert.Empty(lServer.Active);
            Assert.Empty(lDisplay.Shown);
            Assert.Null(lServer.RegisteredInstance);
        }
    }
}
