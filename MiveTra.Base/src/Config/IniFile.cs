using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace MiveTra.Base.Config
{
    /// <summary>
    /// Reads INI files: <c>[Section]</c> lines, <c>key=value</c> lines, and comment lines starting
    /// with <c>;</c> or <c>#</c>. Names and values are trimmed.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ini")]
    public static class IniFile
    {
        /// <summary>
        /// One entry of an INI file; Section is empty for keys before the first section.
        /// </summary>
        internal class Entry
        {
            public string Section;
            public string Key;
            public string Value;
        }

        /// <summary>
        /// Reads all entries of an INI file in file order; a null encoding means Encoding.Default.
        /// </summary>
        internal static IList<Entry> Read(string fileName, Encoding encoding)
        {
            var result = new List<Entry>();
            var section = string.Empty;
            foreach (var rawLine in File.ReadAllLines(fileName, encoding ?? Encoding.Default))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[')
                {
                    var end = line.IndexOf(']');
                    section = (end > 0 ? line.Substring(1, end - 1) : line.Substring(1)).Trim();
                    continue;
                }
                var n = line.IndexOf('=');
                if (n <= 0)
                {
                    continue;
                }
                result.Add(new Entry { Section = section, Key = line.Substring(0, n).Trim(), Value = line.Substring(n + 1).Trim() });
            }
            return result;
        }

        /// <summary>
        /// Converts an INI file to <c>&lt;root&gt;&lt;Section&gt;&lt;Key&gt;value&lt;/Key&gt;&lt;/Section&gt;&lt;/root&gt;</c>.
        /// Names that are no XML names are encoded with XmlConvert.EncodeLocalName; keys before the
        /// first section are direct children of root; a section that appears twice is merged.
        /// </summary>
        /// <param name="fileName">The INI file.</param>
        /// <param name="encoding">The encoding of the file; null means Encoding.Default.</param>
        public static XmlDocument ConvertIni2Xml(string fileName, Encoding encoding)
        {
            var document = new XmlDocument();
            var root = document.CreateElement("root");
            document.AppendChild(root);
            var sections = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in Read(fileName, encoding))
            {
                XmlElement parent = root;
                if (entry.Section.Length > 0 && !sections.TryGetValue(entry.Section, out parent))
                {
                    parent = document.CreateElement(XmlConvert.EncodeLocalName(entry.Section));
                    root.AppendChild(parent);
                    sections.Add(entry.Section, parent);
                }
                var keyElement = document.CreateElement(XmlConvert.EncodeLocalName(entry.Key));
                keyElement.InnerText = entry.Value;
                parent.AppendChild(keyElement);
            }
            return document;
        }
    }
}
