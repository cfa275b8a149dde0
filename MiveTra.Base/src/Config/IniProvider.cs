/*
 * Provides an INI configuration file as XML in two cached stages. PreRead converts the file with
 * IniFile.ConvertIni2Xml and keeps that raw document, and GetXml applies XsltTransform to it; each
 * stage first tries a cache file under ConfigCacheFolder. Both results are held in fields for
 * reuse, and GetXml triggers PreRead on its own when needed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Config
{
    using Path = System.IO.Path;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ini")]
    public class IniProvider : ProviderBase
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(IniProvider));

        #region class members

        /// <summary>
        /// Stored exactly as passed, so a relative path is resolved against the current directory
        /// each time it is used, not at construction.
        /// </summary>
        private readonly string _IniFileName;
        private XmlDocument _Doc;
        private XmlDocument _DocBefore;

        #endregion

        public IniProvider(string argument, IEnumerable<XmlElement> additionalElements) : base(additionalElements)
        {
            _IniFileName = argument;
        }

        /// <summary>
        /// Passes null additional elements to the base class, then records the XSLT assembly and
        /// file name; with a null assembly, GetXml skips writing the after-XSLT cache.
        /// </summary>
        public IniProvider(string argument, Assembly xsltAssembly, string xsltFileName) : this(argument, null)
        {
            XsltAssembly = xsltAssembly;
            XsltFileName = xsltFileName;
        }

        public override void PreRead()
        {
            if (_DocBefore == null)
            {
                if (_Logger.IsInfoEnabled) _Logger.InfoFormat("PreRead called with file {0}", _IniFileName);
                if (!File.Exists(_IniFileName))
                {
                    throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find configuration file {0}", _IniFileName), _IniFileName);
                }
                var configName = Path.GetFileNameWithoutExtension(_IniFileName);
                // Cache files go in a subfolder named after the folder that holds the INI file, so
                // settings/App/main.ini uses App/main.beforexslt.xml and App/main.afterxslt.xml.
                var configCategory = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_IniFileName)));
                var beforeXsltFileName = Path.Combine(ConfigCacheFolder, configCategory, configName + ".beforexslt.xml");
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, configCategory, configName + ".afterxslt.xml");
                ExclusiveWriteAccess(beforeXsltFileName, () =>
                {
                    var xmlFromCache = LoadBeforeXsltFromCache(beforeXsltFileName, afterXsltFileName, _IniFileName, typeof(IniProvider).Assembly);
                    if (xmlFromCache != null)
                    {
                        _DocBefore = xmlFromCache;
                        return;
                    }
                    // On a cache miss the INI file is converted and the raw document is saved to
                    // the before-XSLT cache file.
                    _DocBefore = IniFile.ConvertIni2Xml(_IniFileName, null);
                    SaveResultAsCacheFile(beforeXsltFileName, _IniFileName, _DocBefore, false, typeof(IniProvider).Assembly);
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
                _Logger.DebugFormat("Load ini config file {0}", _IniFileName);
                var configName = Path.GetFileNameWithoutExtension(_IniFileName);
                var configCategory = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(_IniFileName)));
                var afterXsltFileName = Path.Combine(ConfigCacheFolder, configCategory, configName + ".afterxslt.xml");
                ExclusiveWriteAccess(afterXsltFileName, () =>
                {
                    var xmlFromCache = LoadAfterXsltFromCache(afterXsltFileName);
                    if (xmlFromCache != null)
                    {
                        _Doc = xmlFromCache;
                        return;
                    }
                    // _Doc is checked again inside the callback, so a document already present
                    // when the callback runs is kept rather than transformed again.
                    if (_Doc == null)
                    {
                        _Doc = XsltTransform(_DocBefore);
                        if (XsltAssembly != null)
                        {
                            SaveResultAsCacheFile(afterXsltFileName, _IniFileName, _Doc, true);
                        }
                    }
                });
            }
            // An empty path returns the shared cached document. Otherwise the first XPath match is
            // deep-copied into a new document, which stays empty when nothing matches.
            if (string.IsNullOrEmpty(path))
            {
                return _Doc;
            }
            var retval = new XmlDocument();
            var xmlElement = _Doc.SelectSingleNode(path);
            if (xmlElement != null)
            {
                retval.AppendChild(retval.ImportNode(xmlElement, true));
            }
            return retval;
        }
    }
}
