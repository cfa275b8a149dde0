/*
 * Round-trips XmlSerializer output through a document manager that has no description. The XML is
 * imported, written to a file, read by a second manager, validated and exported again. It is then
 * deserialized and compared with the original values. The input carries a UTF-16 declaration, the
 * prefixes registered here and a root in the urn:settings namespace.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Xunit;

namespace MiveTra.RenneTo.Config.DotNetWrapper.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Mode and xml:lang become attributes of the root, while Path becomes a child element. The
        /// round trip therefore covers both kinds of node and an attribute in the reserved xml
        /// namespace.
        /// </summary>
        [XmlRoot("Settings", Namespace = "urn:settings")]
        public class Settings
        {
            [XmlAttribute("Mode")]
            public string Mode { get; set; }

            [XmlElement("Path")]
            public string Path { get; set; }

            [XmlAttribute("lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
            public string Language { get; set; }
        }

        // The SaveFile/LoadFile path with XmlSerializer output (utf-16 declaration, the serializer's prefixes, a root namespace).
        [Fact]
        public void SerializerOutputSurvivesImportWriteReadAndExport()
        {
            // All four prefixes are declared on the root even though the data uses few of them.
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("xl", "urn:oasis:names:tc:xliff:document:1.1");
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            namespaces.Add("pd", "http://www.fentavan.de/prodef");
            namespaces.Add("s", "urn:settings");
            var writer = new StringWriter();
            new XmlSerializer(typeof(Settings)).Serialize(writer, new Settings { Mode = "Fast", Path = "C:\\x", Language = "de" }, namespaces);

            using (var f = new Fixture(false))
            {
                f.Manager.ImportFromStandardXml(writer.ToString());
                // FileName must be set before Write; the second manager reads from the same path.
                f.Manager.FileName = f.File("settings.xml");
                f.Manager.Write();
                var back = f.NewManager();
                back.FileName = f.File("settings.xml");
                back.Read();
                // Even without a description, validation must report Valid.
                back.Validate();
                Assert.Equal(ValidationState.Valid, back.ValidationState);
                // Exactly Mode and xml:lang are listed, in that order, so namespace declarations
                // are not counted as attributes.
                Assert.Equal(new[] { "Mode", "xml:lang" }, back.Documents.Single().RootElements.Single().Attributes.Select(a => a.Name));

                // The text exported with false must still deserialize to the same three values.
                var read = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(new StringReader(back.ExportToStandardXml(false)));
                Assert.Equal("Fast", read.Mode);
                Assert.Equal("C:\\x", read.Path);
                Assert.Equal("de", read.Language);
            }
        }
    }
}
