/*
 * Turns a line-based configuration file into XML: the lines after a dashed marker line, up to a
 * line reading END, become child elements of a root element, one per keyword, and any text after a
 * semicolon is kept as an XML comment. PreRead parses the file once and caches that raw document
 * under ConfigCacheFolder. GetXml then gets the transformed document either from a second cache
 * file or by running XsltTransform over the raw one. Both results are held in fields for reuse,
 * and GetXml runs PreRead itself when it has not yet run, so callers need no fixed call order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using MiveTra.Base.Logging;
using System.Reflection;

namespace MiveTra.Base.Config
{
    using Path = System.IO.Path;

    public class H1Provider : ProviderBase
    {
        #region class members
        /// <summary>
        /// Parsing begins on the line after the first line that contains this run of dashes
        /// anywhere in it.
        /// </summary>
        private const string _BeginIndicator = "-----------------------------------------------------------------------";
        /// <summary>
        /// Parsing stops at the first letter-initial line equal to this text, ignoring case; a line
        /// such as 'END ; done' does not match, so it is read and then dropped because it has no
        /// space after its keyword.
        /// </summary>
        private const string _EndIndicator = "END";

        /// <summary>
        /// Resolved to an absolute path once, against the current directory at construction time,
        /// so later directory changes do not affect which file is read.
        /// </summary>
        private readonly string _FileName;

        #endregion

        public H1Provider(string argument, IEnumerable<XmlElement> additionalElements) : base(additionalElements)
        {
            _FileName = Path.GetFullPath(argument);
        }

        /// <summary>
        /// Starts with no additional elements and records the assembly and file name that the base
        /// class uses for the XSLT step; when xsltAssembly is null, GetXml does not write the
        /// after-XSLT cache.
        /// </summary>
        public H1Provider(string argument, Assembly xsltAssembly, string xsltFileName)
            : this(argument, new XmlElement[0])
        {
            XsltAssembly = xsltAssembly;
            XsltFileName = xsltFileName;
        }

        /// <summary>
        /// Parsed file before the XSLT step; null until PreRead succeeds.
        /// </summary>
        private XmlDocument _DocBefore;
        /// <summary>
        /// Transformed document returned by GetXml; null until its first call.
        /// </summary>
        private XmlDocument _Doc;

        public override void PreRead()
        {
            if (_DocBefore == null)
            {
                if (!File.Exists(_FileName))
                {
                    throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find configuration file {0}", _FileName), _FileName);
                }
                var configName = Path.GetFileNameWithoutExtension(_FileName);
                // The cache is grouped by the name of the folder holding the file: for
                // cfg/Machine/axis.h1 the raw cache is
                // ConfigCacheFolder/Machine/axis.beforexslt.xml, so files with the same name in
                // folders with the same name share cache files.
                var category = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_FileName)));
                var beforeXsltFileName = Path.Combine(ConfigCacheFolder, category, configName + ".beforexslt.xml");
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, category, configName + ".afterxslt.xml");
                ExclusiveWriteAccess(beforeXsltFileName, () =>
                {
                    // A non-null result from the cache is used as is, and the source file is not
                    // parsed.
                    var xmlFromCache = LoadBeforeXsltFromCache(beforeXsltFileName, afterXsltFileName, _FileName, typeof(H1Provider).Assembly);
                    if (xmlFromCache != null)
                    {
                        _DocBefore = xmlFromCache;
                        return;
                    }
                    // On a cache miss the file is parsed here and the raw document is written to
                    // the before-XSLT cache path.
                    _DocBefore = ReadFile();
                    SaveResultAsCacheFile(beforeXsltFileName, _FileName, _DocBefore, false, typeof(H1Provider).Assembly);
                    _Logger.InfoFormat("Pre readed file is saved as {0}", beforeXsltFileName);
                });
            }
            else
            {
                _Logger.Debug("PreRead for this config already done");
            }
        }

        public override XmlDocument GetXml(string path)
        {
            if (_DocBefore == null)
            {
                PreRead();
            }
            if (_Doc == null)
            {
                var configName = Path.GetFileNameWithoutExtension(_FileName);
                var category = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_FileName)));
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, category, configName + ".afterxslt.xml");
                ExclusiveWriteAccess(afterXsltFileName, () =>
                {
                    var xmlFromCache = LoadAfterXsltFromCache(afterXsltFileName);
                    if (xmlFromCache != null)
                    {
                        _Doc = xmlFromCache;
                        return;
                    }
                    // The transform always starts from the raw document filled in by PreRead.
                    _Doc = XsltTransform(_DocBefore);
                    if (XsltAssembly != null)
                    {
                        SaveResultAsCacheFile(afterXsltFileName, _FileName, _Doc, true);
                    }
                });
            }
            // Without a path the cached document itself is returned, not a copy, so changes made
            // by a caller are seen by every later call.
            if (string.IsNullOrEmpty(path))
            {
                return _Doc;
            }
            // With a path, only the first node matching the XPath expression is deep-copied into a
            // fresh document; when nothing matches, the result is an empty document with no root
            // element.
            var retval = new XmlDocument();
            var xmlElement = _Doc.SelectSingleNode(path);
            if (xmlElement != null)
            {
                retval.AppendChild(retval.ImportNode(xmlElement, true));
            }
            return retval;
        }

        #region implementation detail (static methods)

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(H1Provider));

        /// <summary>
        /// Builds a document with a single root element and adds one child per accepted line; the
        /// file is read with the system default encoding.
        /// </summary>
        private XmlDocument ReadFile()
        {
            IEnumerable<string> lines = File.ReadAllLines(_FileName, System.Text.Encoding.Default);
            // Keeps the lines after the marker line that are non-empty and start with a letter, so
            // blank, indented and symbol-led lines are dropped, and stops at END; with no marker
            // line the root stays empty.
            lines = lines.SkipWhile(l => l.IndexOf(_BeginIndicator, StringComparison.OrdinalIgnoreCase) == -1)
                .Skip(1).Where(l => !string.IsNullOrEmpty(l) && char.IsLetter(l, 0)).TakeWhile(l => !l.Equals(_EndIndicator, StringComparison.OrdinalIgnoreCase));

            var document = new XmlDocument();
            var rootNode = document.CreateElement("root");
            document.AppendChild(rootNode);
            foreach (var line in lines)
            {

                // An XmlException on one line is logged and stored as a comment in the root, and
                // parsing continues with the next line.
                try
                {
                    // split off comment
                    var n = line.IndexOf(";", StringComparison.OrdinalIgnoreCase);
                    var comment = string.Empty;
                    string h1Line;
                    // Text after the first semicolon is the line's comment: 'Speed 100 ; max rate'
                    // gives the keyword line 'Speed 100' and the comment ' max rate'.
                    if (n != -1)
                    {
                        h1Line = line.Substring(0, n).Trim();
                        comment = line.Substring(n + 1);
                    }
                    else
                    {
                        h1Line = line.Trim();
                    }
                    if (!string.IsNullOrEmpty(h1Line))
                    {
                        // search first whitespace after key-word
                        var m = h1Line.IndexOf(" ", StringComparison.OrdinalIgnoreCase);
                        // A line with no space after its keyword, such as a bare 'Flag', yields no
                        // element and is skipped without logging.
                        if (m != -1)
                        {
                            // The keyword is everything up to the first space, and it becomes the
                            // element name only if every character is valid in an XML name;
                            // otherwise an error comment is added instead. Repeated keywords yield
                            // sibling elements with the same name.
                            var keyWord = h1Line.Substring(0, m);
                            // create node
                            if (keyWord.All(XmlConvert.IsNCNameChar))
                            {
                                var keyWordElement = document.CreateElement(keyWord);
                                // content is behind whitespace
                                var content = h1Line.Substring(m + 1);
                                keyWordElement.InnerText = content; // will XmlConvert.Encoding for us
                                // The trimmed comment text becomes an XML comment inside the
                                // element, so the example above gives <Speed>100<!--max
                                // rate--></Speed>.
                                var h1Comment = comment.Trim();
                                if (!string.IsNullOrEmpty(h1Comment))
                                {
                                    // No double dash in comments (see http://www.w3.org/TR/2008/REC-xml-20081126/#sec-comments )
                                    var commentText = ReplaceAll(h1Comment, "--", "-");
                                    // A comment must not end with a dash either
                                    if (commentText.EndsWith("-", StringComparison.Ordinal))
                                    {
                                        // The trailing space keeps a comment such as 'x-' from
                                        // ending in a dash.
                                        commentText += " ";
                                    }
                                    keyWordElement.AppendChild(document.CreateComment(commentText));
                                }
                                rootNode.AppendChild(keyWordElement);
                            }
                            else
                            {
                                _Logger.ErrorFormat("Invalid name '{0}' for a xml node in this line '{1}'", keyWord, line);
                                rootNode.AppendChild(document.CreateComment("Invalid node name " + keyWord));
                            }
                        }
                    }
                }
                // ignore invalid lines
                catch (XmlException ex)
                {
                    _Logger.Error("Something wrong while parsing file in this line: " + line, ex);
                    rootNode.AppendChild(document.CreateComment(ex.Message));
                }
            }
            return document;
        }

        /// <summary>
        /// Repeats the replacement until the text holds no match, because one pass can leave new
        /// matches: 'a---b' becomes 'a--b' and then 'a-b'. For the '--' to '-' call each pass
        /// shortens the text, which ends the loop.
        /// </summary>
        private static string ReplaceAll(string text, string found, string replace)
        {
            do
            {
                text = text.Replace(found, replace);
            } while (text.IndexOf(found, StringComparison.Ordinal) != -1);
            return text;
        }
        #endregion
    }
}
