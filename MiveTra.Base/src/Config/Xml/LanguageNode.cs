/*
 * Maps the xliff root element: each file child becomes one LanguageFile with no wrapper element,
 * and the indexer finds a file by its language.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    /// <summary>
    /// <![CDATA[<?xml version="1.0" encoding="UTF-8"?>
    /// <file original="Texts.xml" product-name="DENDX210" source-language="en" target-language="en"
    ///       datatype="xml"
    ///       xml:space="preserve">
    /// </file>]]></summary>
    [XmlRoot(Namespace = "urn:oasis:names:tc:xliff:document:1.1", ElementName = "xliff")]
    public class LanguageNode : ConfigBaseNode
    {
        [XmlElement("file")]
        public Collection<LanguageFile> Languages
        {
            get;
            private set;
        }

        /// <summary>
        /// Matches LanguageFile.Language ordinally, the first match wins, and the result is null if
        /// nothing matches. A file with source-language en and target-language de is found by "de",
        /// not by "en".
        /// </summary>
        public LanguageFile this[string language]
        {
            get
            {
                return Languages.FirstOrDefault(l => string.Equals(l.Language, language, StringComparison.Ordinal));
            }
        }

        public LanguageNode()
        {
            Languages = new Collection<LanguageFile>();
        }
    }
}
