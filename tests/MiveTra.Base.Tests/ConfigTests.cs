/*
 * Exercises ConfigManager, which merges the files of several providers into one XML tree addressed
 * by XPath-style paths. A ConfigConfig lists the providers, each with a file and usually a logical
 * root node, and the manager is built either from that object or from a config-system file, with
 * problems sent to an error handler. The tests cover the shipped base config, the H1 and INI text
 * formats, rereading a file whose time has changed, and localized texts taken from XLIFF files
 * placed beside an XML config.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using MiveTra.Base.Config;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class ConfigTests
    {
        // the config tree as the program builds it reads the shipped BaseConfig.xml through the
        // config engine and BaseConfig.xml.xslt; ConfigSystem.xml gives the same provider
        [Fact]
        public void ShippedBaseConfigAndConfigSystem()
        {
            var configConfig = new ConfigConfig();
            configConfig.AddBaseProvider();
            var configManager = new ConfigManager(configConfig);
            // GetValue returns the text of an attribute; GetXml returns a document rooted at the
            // requested node, so its first child is the Base subtree.
            Assert.Equal("21.5", configManager.GetValue("/Config/Software/Base/Screen/@Diagonal"));
            Assert.Equal("Base", configManager.GetXml("/Config/Software").DocumentElement.FirstChild.Name);

            // Loading the default file from the ConfigBase folder must give exactly one provider,
            // one that points at the same BaseConfig.xml, so both managers read the same values.
            var loaded = ConfigConfig.Load(System.IO.Path.Combine(Path.ConfigBase, ConfigConfig.DefaultFileName));
            var provider = Assert.Single(loaded.Providers);
            Assert.Equal("/Config/Software/Base", provider.LogicalRootNode);
            Assert.Equal(System.IO.Path.Combine(Path.ConfigBase, "BaseConfig.xml"), provider.ConfigFileName);
            var errors = new RecordingErrorHandler();
            var fromFile = new ConfigManager(errors, System.IO.Path.Combine(Path.ConfigBase, ConfigConfig.DefaultFileName));
            Assert.Empty(errors.Messages);
            Assert.Equal("21.5", fromFile.GetValue("/Config/Software/Base/Screen/@Diagonal"));
        }

        // H1 and INI providers in one tree; a changed file is read again (cache miss), an
        // unknown path throws, a missing config file is a fatal error
        [Fact]
        public void H1AndIniProvidersAndCache()
        {
            var folder = TestFolder.Create();
            var h1 = System.IO.Path.Combine(folder, "h1");
            // H1 text: a header, a dashed separator line, then lines of name, value and a ';'
            // comment, ending with END. The provider has no logical root set here, and the test
            // reads its nodes under /Control.
            File.WriteAllText(h1, "header\n-----------------------------------------------------------------------\nSpeed 1200 ; max\nA 5 ; max -\nEND\nLater 1\n");
            var ini = System.IO.Path.Combine(folder, "machine.ini");
            // INI sections become elements under /Config/Machine after RenameIni.xslt from the
            // test assembly is applied; the section named 'Axis X' contains a space, which is why
            // the path below encodes it with XmlConvert.EncodeLocalName.
            File.WriteAllText(ini, "; comment\n[Axis X]\nLength = 3000\n[Spindle]\nRpm=18000\n");

            var config = new ConfigConfig();
            config.Providers.Add(new H1ProviderConfig { ConfigFileName = h1 });
            config.Providers.Add(new IniProviderConfig
            {
                LogicalRootNode = "/Config/Machine", ConfigFileName = ini,
                XsltAssembly = typeof(ConfigTests).Assembly, XsltFileName = "RenameIni.xslt"
            });
            var manager = new ConfigManager(config);
            Assert.Equal("1200", manager.GetValue("/Control/Speed"));
            Assert.Equal("A", manager.GetXml("/Control/A[1]").DocumentElement.Name);
            Assert.Equal("3000", manager.GetValue("/Config/Machine/" + XmlConvert.EncodeLocalName("Axis X") + "/Length"));
            Assert.Equal("18000", manager.GetValue("/Config/Machine/Spindle/Rpm"));
            // Asking for an attribute that the Speed node does not have throws XmlException rather
            // than returning an empty string.
            Assert.Throws<XmlException>(() => manager.GetValue("/Control/Speed/@unit"));
            Assert.Equal(string.Empty, manager.GetValue("/Control/Later"));

            File.WriteAllText(h1, "-----------------------------------------------------------------------\nSpeed 900\n");
            // The write time is moved one minute ahead so the new content counts as newer even if
            // both writes fall within the same clock tick; a fresh manager then reads 900, not the
            // cached 1200.
            File.SetLastWriteTimeUtc(h1, DateTime.UtcNow.AddMinutes(1));
            var again = new ConfigConfig();
            again.Providers.Add(new H1ProviderConfig { ConfigFileName = h1 });
            Assert.Equal("900", new ConfigManager(again).GetValue("/Control/Speed"));

            var errors = new RecordingErrorHandler();
            // A config-system file that does not exist produces exactly one message on the
            // handler, and the constructor does not throw.
            new ConfigManager(errors, System.IO.Path.Combine(folder, "missing.xml"));
            Assert.Single(errors.Messages);
        }

        // texts of the XLIFF side files, by culture with fallback to the main language
        [Fact]
        public void LocalizedTexts()
        {
            var folder = TestFolder.Create();
            var file = System.IO.Path.Combine(folder, "Messages.xml");
            File.WriteAllText(file, "<Messages><Message id='1' nameId='t1'/></Messages>");
            // The XLIFF files are named after the config file plus a three-letter language code;
            // DEU is the source language, and only the ENG file carries target texts.
            const string xlf = "<xliff version='1.1' xmlns='urn:oasis:names:tc:xliff:document:1.1'><file original='Messages.xml' datatype='plaintext' source-language='DEU'{0}><body>{1}</body></file></xliff>";
            File.WriteAllText(System.IO.Path.Combine(folder, "MessagesDEU.XLF"), string.Format(xlf, "",
                "<trans-unit id='t1'><source>Hallo</source></trans-unit><trans-unit id='t2'><source>Nur deutsch</source></trans-unit>"));
            File.WriteAllText(System.IO.Path.Combine(folder, "MessagesENG.XLF"), string.Format(xlf, " target-language='ENG'",
                "<trans-unit id='t1'><source>Hallo</source><target>Hello</target></trans-unit>"));

            var config = new ConfigConfig();
            config.Providers.Add(new XmlProviderConfig { LogicalRootNode = "/Config/Messages", ConfigFileName = file });
            var manager = new ConfigManager(config);
            Assert.Equal("t1", manager.GetValue("/Config/Messages/Message[@id=1]/@nameId"));
            // en-US takes the ENG target; de-DE takes the DEU source; t2 exists only in the DEU
            // file, so en-GB falls back to it.
            Assert.Equal("Hello", manager.GetLocalizedText("t1", "/Config/Messages", new CultureInfo("en-US")));
            Assert.Equal("Hallo", manager.GetLocalizedText("t1", "/Config/Messages", new CultureInfo("de-DE")));
            Assert.Equal("Nur deutsch", manager.GetLocalizedText("t2", "/Config/Messages", new CultureInfo("en-GB")));
            // Resource managers are cached per root path, and the lookup ignores case.
            Assert.Same(manager.GetResourceManager("/Config/Messages"), manager.GetResourceManager("/config/messages"));
        }
    }
}
