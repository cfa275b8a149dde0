/*
 * Moves configuration files between disk and plain XML strings through the Home document-manager
 * wrapper, and applies XSLT to documents. LoadFile reads and validates a file and exports it,
 * throwing XmlException with the collected validation messages when the file is not valid.
 * SaveFile imports XML against a definition file, generates, validates and writes it, then reloads
 * it through LoadFile. A ConfigException on either path is logged and rethrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using MiveTra.Base.Logging;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.Base.Config.Xml
{
    /// <summary>
    /// Loads and Saves a XML configuration file
    /// </summary>
    internal static class XmlHelper
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(XmlHelper));

        internal static string LoadFile(string xmlFileName)
        {
            string retVal;
            try
            {
                using (var hgConfig = new Home())
                {
                    var docMan = hgConfig.CreateAndAddDocumentManager();
                    docMan.FileName = xmlFileName;
                    docMan.Read();
                    docMan.Validate();

                    // check if not valid contain Error
                    if (docMan.ValidationState != ValidationState.Valid)
                    {
                        // Only validations in the Invalid state are reported; if the state is not
                        // Valid but none is Invalid, the generic Unknown Error message is thrown
                        // instead.
                        var validations = docMan.FindValidationsByValidationState(ValidationState.Invalid);
                        if (!validations.Any())
                        {
                            throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Could not load XML file {0}. Unknown Error", xmlFileName));
                        }

                        // Each validation message becomes its own "Id: text" line, so several
                        // problems appear together in one exception message.
                        var _MainMessage = new StringBuilder();
                        foreach (var v in validations)
                        {
                            foreach (var info in v.ValidationInfo)
                            {
                                _MainMessage.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", info.Id, info.ResolvedText);
                                _MainMessage.AppendLine();
                            }
                        }

                        throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Could not load XML file {0}. Error: {1}", xmlFileName, _MainMessage.ToString()));
                    }

                    retVal = docMan.ExportToStandardXml(false);
                }
            }
            catch (ConfigException ex)
            {
                // Rethrowing with throw; hands callers the original exception with its stack trace
                // intact.
                _Logger.Error("Something wrong while reading configuration", ex);
                throw;
            }

            return retVal;
        }

        internal static void SaveFile(string xmlFileName, string definitionFileName, string standardXml)
        {
            try
            {
                using (var hgConfig = new Home())
                {
                    var docMan = hgConfig.CreateAndAddDocumentManager();
                    docMan.AddDocumentDescription(definitionFileName);
                    docMan.ImportFromStandardXml(standardXml);
                    docMan.Generate();
                    docMan.Validate();
                    docMan.FileName = xmlFileName;
                    docMan.Write();
                }
            }
            catch (ConfigException ex)
            {
                _Logger.Error("Something wrong while writing configuration", ex);
                throw;
            }

            // Reloading the written file runs validation again and discards the text, so this call
            // only throws XmlException when the file on disk is not valid.
            LoadFile(xmlFileName);
        }

        /// <summary>Helper to transform a document with a given xslt document</summary>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode", Justification = "Ich brauche ein XmlDocument sonst bekomme ich kein DocumentElement.")]
        internal static XmlDocument XsltTransform(IXPathNavigable doc, IXPathNavigable xsltDoc, string xsltFileName = null)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // XsltSettings(true, false) allows the XSLT document() function and forbids embedded
            // script blocks.
            var settings = new XsltSettings(true, false)
            {
                EnableDocumentFunction = true,
            };

            var target = new XmlDocument();
            var navigator = target.CreateNavigator();
            if (navigator == null)
            {
                throw new XmlException("Could not create XML path navigator for 'new document'");
            }

            var transform = new XslCompiledTransform();
            // XmlUrlResolver lets the stylesheet resolve xsl:include, xsl:import and document()
            // URIs.
            transform.Load(xsltDoc, settings, new XmlUrlResolver());
            // The transform writes through the navigator's AppendChild into the empty target, so
            // it produces an XmlDocument directly. The using block closes the writer so the nodes
            // are in place before target is returned.
            using (var writer = navigator.AppendChild())
            {
                var source = doc.CreateNavigator();
                // Only an XmlDocument source has a BaseURI to name in messages; any other
                // IXPathNavigable input is reported as _unknown_.
                var sourceDoc = doc as XmlDocument;
                if (source == null)
                {
                    throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Could not create XML path navigator for '{0}'", (sourceDoc != null) ? sourceDoc.BaseURI : "_unknown_"));
                }
                try
                {
                    transform.Transform(source, writer);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format(CultureInfo.InvariantCulture, "Could not transform '{0}' with {1}",
                                                        (sourceDoc != null) ? sourceDoc.BaseURI : "_unknown_", xsltFileName ?? string.Empty);
                    throw new XmlException(errorMessage, ex);
                }
            }

            return target;
        }
    }
}
