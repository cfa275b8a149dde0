namespace MiveTra.Base.UI.HelpSystem.KeyMapping
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A help document and the named destination inside it.
    /// </summary>
    public class MappingData
    {
        public MappingData(String helpDocument, String documentAnchor)
        {
            HelpDocument = helpDocument;
            DocumentAnchor = documentAnchor;
        }

        public String HelpDocument { get; private set; }

        public String DocumentAnchor { get; private set; }
    }

    /// <summary>
    /// Reads the help mapping of a folder once and keeps it.
    /// The mapping is the text file HelpMapping.txt in that folder (UTF-8), one key per line:
    /// <c>key=document</c> or <c>key=document#anchor</c>. Keys are compared without regard to
    /// case; empty lines and lines starting with ';' are skipped; a key given twice keeps its
    /// first line.
    /// </summary>
    public static class KeyCache
    {
        /// <summary>
        /// Name of the mapping file inside the mapping folder.
        /// </summary>
        public const String MappingFileName = "HelpMapping.txt";

        private static readonly Dictionary<String, Dictionary<String, MappingData>> _Cache =
            new Dictionary<String, Dictionary<String, MappingData>>(StringComparer.OrdinalIgnoreCase);

        private static readonly Object _Lock = new Object();

        /// <summary>
        /// The document mapped to the key in the mapping folder, or null.
        /// </summary>
        public static MappingData GetMappingData(String mappingPath, String helpKey)
        {
            if (mappingPath == null || helpKey == null)
            {
                return null;
            }
            Dictionary<String, MappingData> mapping;
            lock (_Lock)
            {
                if (!_Cache.TryGetValue(mappingPath, out mapping))
                {
                    mapping = Load(System.IO.Path.Combine(mappingPath, MappingFileName));
                    _Cache.Add(mappingPath, mapping);
                }
            }
            MappingData data;
            return mapping.TryGetValue(helpKey.Trim(), out data) ? data : null;
        }

        private static Dictionary<String, MappingData> Load(String fileName)
        {
            var mapping = new Dictionary<String, MappingData>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(fileName))
            {
                HelpViewer.Logger.WarnFormat("Help mapping '{0}' not found", fileName);
                return mapping;
            }
            foreach (String rawLine in File.ReadAllLines(fileName))
            {
                String line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';')
                {
                    continue;
                }
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    HelpViewer.Logger.WarnFormat("Help mapping '{0}': line '{1}' skipped", fileName, line);
                    continue;
                }
                String key = line.Substring(0, separator).Trim();
                String target = line.Substring(separator + 1).Trim();
                int anchorStart = target.IndexOf('#');
                String document = anchorStart < 0 ? target : target.Substring(0, anchorStart);
                String anchor = anchorStart < 0 ? String.Empty : target.Substring(anchorStart + 1);
                if (!mapping.ContainsKey(key))
                {
                    mapping.Add(key, new MappingData(document.Trim(), anchor.Trim()));
                }
            }
            return mapping;
        }
    }
}
