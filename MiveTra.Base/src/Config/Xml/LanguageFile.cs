/*
 * One XLIFF file element. It holds the trans-units under body, the language attributes, and a
 * by-id indexer that reads, updates, adds or removes units.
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
    /// datatype="xml"
    /// xml:space="preserve">
    /// <body>
    ///   <trans-unit id="No change operation required">
    ///     <source>No change operation required</source>
    ///     <target state="final">No change operation required</target>
    ///   </trans-unit>
    /// </body>
    /// </file>]]></summary>
    public class LanguageFile : ConfigBaseNode
    {
        private readonly Collection<LanguageUnit> _Texts = new Collection<LanguageUnit>();

        [XmlArray("body"), XmlArrayItem("trans-unit")]
        public Collection<LanguageUnit> Texts
        {
            get
            {
                return _Texts;
            }
        }

        [XmlAttribute("source-language")]
        public string SourceLanguage
        {
            get;
            set;
        }

        [XmlAttribute("target-language")]
        public string TargetLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// The target language wins over the source language, and the result is null only when both
        /// attributes are missing; LanguageNode looks up files by this value.
        /// </summary>
        public string Language
        {
            get
            {
                return TargetLanguage ?? SourceLanguage;
            }
        }

        /// <summary>
        /// The id lookup is ordinal, so it is case-sensitive, and it takes the first match. With
        /// duplicate ids only the first unit is read, changed or removed, and a missing id reads as
        /// null.
        /// </summary>
        public string this[string id]
        {
            get
            {
                var unit = Texts.FirstOrDefault(t => string.Equals(t.Id, id, StringComparison.Ordinal));
                return (unit != null) ? unit.Text : null;
            }
            set
            {
                var unit = Texts.FirstOrDefault(t => string.Equals(t.Id, id, StringComparison.Ordinal));
                // Assigning null deletes the unit, for example file["Start"] = null removes it;
                // when the id is absent this does nothing.
                if (value == null)
                {
                    if (unit != null)
                    {
                        Texts.Remove(unit);
                    }
                }
                else
                {
                    if (unit != null)
                    {
                        unit.Text = value;
                    }
                    else
                    {
                        // An unknown id is appended at the end of body. For example, file["Start"]
                        // = "Begin" on a file without that id adds one trans-unit with id Start
                        // and source text Begin.
                        unit = new LanguageUnit
                        {
                            Id = id,
                            Text = value
                        };

                        Texts.Add(unit);
                    }
                }
            }
        }
    }
}
