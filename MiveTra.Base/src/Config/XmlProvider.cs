/*
 * Supplies a configuration document from an XML file in two cached stages. PreRead loads and
 * validates the raw file once per instance into _DocBefore, or takes it from the before-XSLT cache
 * file when LoadBeforeXsltFromCache returns one. GetXml then builds _Doc by running the provider's
 * XSLT over _DocBefore and adding a Texts block, again trying the after-XSLT cache first. The
 * before-XSLT cache carries a sidecar .xlf stamp, so ConfigFileNotModifiedSinceLastRead reports
 * false once the file's XLF files change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using MiveTra.Base.Config.Xml;
using MiveTra.Base.Logging;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Home = MiveTra.RenneTo.Config.DotNetWrapper.Home;

namespace MiveTra.Base.Config
{
    using Path = System.IO.Path;

    public class XmlProvider : ProviderBase
    {
        private readonly string _XmlFileName;
        private XmlDocument _Doc;
        /// <summary>
        /// Validated file content before any XSLT, set by PreRead. Once it is set, PreRead and
        /// GetXml skip loading the file again.
        /// </summary>
        private XmlDocument _DocBefore;
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(XmlProvider));

        public XmlProvider(string argument, IEnumerable<XmlElement> additionalElements)
            : base(additionalElements)
        {
            _XmlFileName = Path.GetFullPath(argument);
        }

        /// <summary>
        /// Provides the XSLT by assembly and file name with no additional elements; GetXml writes
        /// the after-XSLT cache only when XsltAssembly is set.
        /// </summary>
        public XmlProvider(string argument, Assembly xsltAssembly, string xsltFileName)
            : this(argument, new XmlElement[] { })
        {
            XsltAssembly = xsltAssembly;
            XsltFileName = xsltFileName;
        }

        internal XmlProvider(string argument, string xsltContent)
            : base(xsltContent)
        {
            _XmlFileName = argument;
        }

        public override void PreRead()
        {
            if (_DocBefore == null)
            {
                if (_Logger.IsInfoEnabled)
                {
                    _Logger.InfoFormat("PreRead called with file {0}", this._XmlFileName);
                }

                // check if given file exists
                if (!File.Exists(this._XmlFileName))
                {
                    throw new FileNotFoundException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Could not find configuration file {0}", this._XmlFileName), this._XmlFileName);
                }

                // Determine name for before file
                var baseName = Path.GetFileNameWithoutExtension(_XmlFileName);
                // The cache subfolder is the config file's parent folder name, so
                // ...\ABC\Machine.xml maps to ConfigCacheFolder\ABC\Machine.beforexslt.xml and
                // Machine.afterxslt.xml.
                var itk = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_XmlFileName)));
                var beforeXsltFileName = Path.Combine(ConfigCacheFolder, itk, baseName + ".beforexslt.xml");
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, itk, baseName + ".afterxslt.xml");

                // Loading runs inside ExclusiveWriteAccess for the before-XSLT cache file, and the
                // assembly of Home goes to both cache calls as an extra dependency.
                ExclusiveWriteAccess(beforeXsltFileName, () =>
                {
                    var fentavanSystemAssembly = typeof(Home).Assembly;
                    // Try load configuration from XML-File
                    var loadedDoc = LoadBeforeXsltFromCache(beforeXsltFileName, afterXsltFileName,
                                                            _XmlFileName, fentavanSystemAssembly);
                    if (loadedDoc != null)
                    {
                        _DocBefore = loadedDoc;
                        return;
                    }

                    // On a cache miss, LoadFile validates and exports the raw file, which is then
                    // parsed and saved with afterXsltProcess false, so the override below also
                    // writes the .xlf stamp.
                    var doc = XmlHelper.LoadFile(_XmlFileName);
                    _DocBefore = new XmlDocument();
                    _DocBefore.LoadXml(doc);
                    SaveResultAsCacheFile(beforeXsltFileName, _XmlFileName, _DocBefore, false, fentavanSystemAssembly);

                    _Logger.InfoFormat("Pre readed file is saved as {0}", beforeXsltFileName);
                });
            }
            else
            {
                _Logger.Debug("PreRead for this config already done");
            }
        }

        internal override bool ConfigFileNotModifiedSinceLastRead(string configFileName,string beforeXsltFile)
        {
            // The stamp sits next to the before-XSLT cache file, so Machine.beforexslt.xml pairs
            // with Machine.beforexslt.xlf; without the stamp the file counts as modified.
            string xlfFileChecksumFile = Path.ChangeExtension(beforeXsltFile, ".xlf");
            if (File.Exists(xlfFileChecksumFile))
            {
                string checkSum = CalculateXlfCheckSum(configFileName);
                return String.CompareOrdinal(File.ReadAllText(xlfFileChecksumFile), checkSum) == 0;
            }

            return false;
        }

        /// <summary>
        /// Builds a plain text stamp, not a hash. It covers each file in the config's folder named
        /// with the base name, up to three more characters and extension XLF, in the order GetFiles
        /// returns them. For example, Machine_de.xlf adds "Machine_de-" plus its UTC last-write
        /// ticks and "|", and with no matches the stamp is empty.
        /// </summary>
        private static string CalculateXlfCheckSum(string configFileName)
        {
            string[] xlfFiles = Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(configFileName)), Path.GetFileNameWithoutExtension(configFileName)+"???.XLF");
            var checkSum = new StringBuilder();
            foreach (string xlfFile in xlfFiles)
            {
                checkSum.Append(Path.GetFileNameWithoutExtension(xlfFile));
                checkSum.Append('-');
                checkSum.Append(File.GetLastWriteTimeUtc(xlfFile).Ticks);
                checkSum.Append('|');
           }
            return checkSum.ToString();
        }

        protected internal override void SaveResultAsCacheFile(string cachedFileName, string configFileName, XmlDocument doc, bool afterXsltProcess, Assembly additionalDependency)
        {
            base.SaveResultAsCacheFile(cachedFileName, configFileName, doc, afterXsltProcess, additionalDependency);
            if (!afterXsltProcess)
            {
                // store "checksum" as to be able to check whether XLF files have been changed since last creation of cache file
                string xlfFileChecksumFile = Path.ChangeExtension(cachedFileName, ".xlf");
                string checkSum = CalculateXlfCheckSum(configFileName);
                File.WriteAllText(xlfFileChecksumFile, checkSum);
            }
        }

        public override XmlDocument GetXml(string path)
        {
            // GetXml works without a prior PreRead, so a missing configuration file can surface
            // here as FileNotFoundException.
            if (_DocBefore == null)
            {
                PreRead();
            }

            if (_Doc == null)
            {
                // Determine name for after file
                var baseName = Path.GetFileNameWithoutExtension(_XmlFileName);
                var itk = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_XmlFileName)));
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, itk, baseName + ".afterxslt.xml");

                ExclusiveWriteAccess(afterXsltFileName, () =>
                {
                    // Try load configuration from XML-File
                    var loadedDoc = LoadAfterXsltFromCache(afterXsltFileName);
                    if (loadedDoc != null)
                    {
                        _Doc = loadedDoc;
                        // No need to set language again as this has been already done before storing after xslt
                        // file.
                        return;
                    }

                    // Texts are added after the provider's XSLT, so a stored after-XSLT cache
                    // already includes them. Without XsltAssembly no cache is written, and each
                    // new instance repeats the transform.
                    _Doc = this.XsltTransform(_DocBefore);
                    PrepareConfigTexts();

                    if (XsltAssembly != null)
                    {
                        SaveResultAsCacheFile(afterXsltFileName, _XmlFileName, _Doc, true, null);
                    }
                });
            }

            // A null or empty path returns the shared _Doc itself, so changes a caller makes to it
            // show up in later GetXml calls on this instance.
            if (string.IsNullOrEmpty(path))
            {
                return _Doc;
            }

            // Otherwise the first node matching the XPath is deep-copied into a fresh document;
            // for example, "//Global" yields a document whose root is a copy of that element, and
            // no match yields an empty XmlDocument.
            var node = _Doc.SelectSingleNode(path);
            var ret = new XmlDocument();
            if (node != null)
            {
                ret.AppendChild(ret.ImportNode(node, true));
            }

            return ret;
        }

        private void PrepareConfigTexts()
        {
            // We store after xslt transformation in _Doc.
            // so, if node Texts isn't found (from caching process), we need to do PrepareConfigTexts()
            if (_Doc.DocumentElement.SelectSingleNode("Texts") == null)
            {
                // We need to do this on before state
                var preparedConfig = XsltTransform(_DocBefore, "Config.PrepareConfigTexts.xslt", typeof(XmlProvider).Assembly);
                // The prepared result's root element is appended as a whole to _Doc's root, and
                // only when it has child nodes; an empty result leaves _Doc unchanged.
                if (preparedConfig.DocumentElement.ChildNodes.Count > 0)
                {
                    XmlNode importedTexts = _Doc.ImportNode(preparedConfig.DocumentElement, true);
                    _Doc.DocumentElement.AppendChild(importedTexts);
                }
            }
        }
    }
}
