// NLS texts of a document or description, with their XLIFF forms (formats: README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>
    /// Keeps each text as a CfgNlsText with one value per language code. Create is the single path
    /// that adds texts, for callers and for both XLIFF readers, and it registers every language it
    /// writes in.
    /// </summary>
    internal sealed class CfgNls : CfgObject
    {
        public const string DefaultLanguage = "ENG";
        private static readonly XNamespace _Xl = CfgNs.Xliff;

        /// <summary>The document the texts belong to (null for a description's texts).</summary>
        public readonly CfgDocument Document;
        /// <summary>
        /// Starts as ENG. SetMainLanguage also keeps Languages in step; assigning this field
        /// directly skips that.
        /// </summary>
        public string MainLanguage = DefaultLanguage;
        /// <summary>
        /// Null makes ActualLanguage follow MainLanguage.
        /// </summary>
        private string _actualLanguage;
        /// <summary>
        /// Has no duplicates as long as entries come through AddLanguage. ToStandardXliff writes
        /// one file per entry, in this order.
        /// </summary>
        public readonly List<string> Languages = new List<string> { DefaultLanguage };
        public readonly List<CfgNlsText> Texts = new List<CfgNlsText>();
        /// <summary>
        /// Counter for generated ids. It only increases, so a generated number is never handed out
        /// twice.
        /// </summary>
        private int _nextId = 1;

        public CfgNls(CfgManager manager, CfgDocument document)
        {
            Mgr = manager;
            Document = document;
        }

        public string ActualLanguage
        {
            // Setting null makes the getter follow MainLanguage again, including later changes to
            // it.
            get { return _actualLanguage ?? MainLanguage; }
            set { _actualLanguage = value; }
        }

        /// <summary>Sets the main language; the old one stays a language only while a text uses it.</summary>
        public void SetMainLanguage(string language)
        {
            // The old main language is dropped only when no text has a value in it. For example,
            // after texts are read only in DEU, the initial ENG disappears once DEU becomes main.
            if (!Texts.Any(t => t.Values.ContainsKey(MainLanguage)))
            {
                Languages.Remove(MainLanguage);
            }
            MainLanguage = language;
            // A language that is already listed keeps its place, so switching back does not
            // reorder Languages.
            AddLanguage(language);
        }

        public void AddLanguage(string language)
        {
            if (!Languages.Contains(language))
            {
                Languages.Add(language);
            }
        }

        public CfgNlsText Find(string id)
        {
            return Texts.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>Creates a text; a missing id is generated ("NLS_n"), a missing language is the main language.</summary>
        public CfgNlsText Create(string language, string id, string sourceText)
        {
            if (string.IsNullOrEmpty(id))
            {
                do
                {
                    // Generated ids skip taken ones. For example, with NLS_1 already loaded and
                    // the counter at 1, the loop yields NLS_2 and leaves the counter at 3.
                    id = "NLS_" + (_nextId++).ToString(CultureInfo.InvariantCulture);
                }
                while (Find(id) != null);
            }
            // A known id is reused, not duplicated; the call then only sets or overwrites that
            // text's value for the language.
            var text = Find(id);
            if (text == null)
            {
                text = new CfgNlsText { Mgr = Mgr, Nls = this, Id = id };
                Texts.Add(text);
            }
            string lang = string.IsNullOrEmpty(language) ? MainLanguage : language;
            AddLanguage(lang);
            // A null source text is stored as an empty string.
            text.Values[lang] = sourceText ?? string.Empty;
            return text;
        }

        /// <summary>Three-letter ISO 639-2 code (upper case) of a two-letter code.</summary>
        public static string Iso639_1To2(string code)
        {
            try
            {
                // For example, "de" gives DEU. An unknown code throws CultureNotFoundException and
                // null throws ArgumentNullException; both derive from ArgumentException, so both
                // give an empty result.
                return new CultureInfo(code).ThreeLetterISOLanguageName.ToUpperInvariant();
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        /// <summary>Two-letter ISO 639-1 code of a three-letter code.</summary>
        public static string Iso639_2To1(string code)
        {
            // Searches the neutral cultures case-insensitively, so "DEU" or "deu" gives "de". The
            // first match wins, and no match gives an empty string.
            var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => string.Equals(c.ThreeLetterISOLanguageName, code, StringComparison.OrdinalIgnoreCase));
            return culture == null ? string.Empty : culture.TwoLetterISOLanguageName;
        }

        #region XLIFF

        /// <summary>The xl:xliff block of the standard XML: one file per language, each holding that language's text in source; the main language's file has no target-language.</summary>
        public XElement ToStandardXliff()
        {
            var xliff = new XElement(_Xl + "xliff", new XAttribute(XNamespace.Xmlns + "xl", CfgNs.Xliff), new XAttribute("version", "1.1"));
            foreach (var language in Languages)
            {
                // Every file names the main language as source-language. A file is written even
                // for a language that no text uses, with an empty body.
                var file = new XElement(_Xl + "file",
                    new XAttribute("original", "config"),
                    new XAttribute("datatype", "plaintext"),
                    new XAttribute("source-language", language == MainLanguage ? language : MainLanguage));
                if (language != MainLanguage)
                {
                    file.Add(new XAttribute("target-language", language));
                }
                var body = new XElement(_Xl + "body");
                // A text without a value in this language is left out of that file, not written as
                // empty.
                foreach (var text in Texts.Where(t => t.Values.ContainsKey(language)))
                {
                    var unit = new XElement(_Xl + "trans-unit", new XAttribute("id", text.Id), new XAttribute("translate", text.Translate ? "yes" : "no"),
                        new XElement(_Xl + "source", text.Values[language]));
                    // Empty notes are not written, so a read-back text keeps its initial empty
                    // Note.
                    if (!string.IsNullOrEmpty(text.Note))
                    {
                        unit.Add(new XElement(_Xl + "note", text.Note));
                    }
                    body.Add(unit);
                }
                file.Add(body);
                xliff.Add(file);
            }
            return xliff;
        }

        /// <summary>Reads an xl:xliff block of the standard XML form.</summary>
        public void ReadStandardXliff(XElement xliff)
        {
            // Files are matched by local name only; their namespace is not checked.
            foreach (var file in xliff.Elements().Where(e => e.Name.LocalName == "file"))
            {
                var target = (string)file.Attribute("target-language");
                var source = (string)file.Attribute("source-language");
                // Only a file without target-language names the main language, which is how
                // ToStandardXliff marks it. A file with neither attribute has no language, and
                // ReadUnits skips it.
                if (target == null && source != null)
                {
                    SetMainLanguage(source);
                }
                // Passes false because this form keeps each language's text in source.
                ReadUnits(file, target ?? source, false);
            }
        }

        private void ReadUnits(XElement file, string language, bool preferTarget)
        {
            // Without a language, nothing is read and no language is added.
            if (string.IsNullOrEmpty(language))
            {
                return;
            }
            AddLanguage(language);
            // Descendants also finds trans-units nested deeper than body.
            foreach (var unit in file.Descendants().Where(e => e.Name.LocalName == "trans-unit"))
            {
                var source = unit.Elements().FirstOrDefault(e => e.Name.LocalName == "source");
                var targetText = unit.Elements().FirstOrDefault(e => e.Name.LocalName == "target");
                var note = unit.Elements().FirstOrDefault(e => e.Name.LocalName == "note");
                // Side files take target first and fall back to source. A unit with neither
                // element gives an empty value.
                var value = preferTarget && targetText != null ? targetText.Value : (source == null ? string.Empty : source.Value);
                // A unit without an id gets a generated NLS_n id. A known id gets this language's
                // value added or overwritten.
                var text = Create(language, (string)unit.Attribute("id"), value);
                // Translate is false only for the exact value "no"; a missing attribute means
                // true.
                text.Translate = (string)unit.Attribute("translate") != "no";
                // A missing note keeps the note the text already has, for example one read for
                // another language.
                if (note != null)
                {
                    text.Note = note.Value;
                }
            }
        }

        /// <summary>Name of the side file of one language: &lt;base&gt;LLL.XLF next to the config file.</summary>
        public static string SideFileName(string configFile, string language)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(configFile));
            // For example, Plant.xml in folder cfg with language deu gives PlantDEU.XLF in cfg's
            // full path.
            return Path.Combine(folder, Path.GetFileNameWithoutExtension(configFile) + language.ToUpperInvariant() + ".XLF");
        }

        /// <summary>Writes one XLIFF 1.1 file per language.</summary>
        public void WriteSideFiles(string configFile)
        {
            foreach (var language in Languages)
            {
                // Only three-letter languages that some text uses get a file, because
                // ReadSideFiles takes the language from exactly three characters of the name. The
                // main language qualifies too, with the same text as both source and target.
                if (language.Length != 3 || !Texts.Any(t => t.Values.ContainsKey(language)))
                {
                    continue;
                }
                var body = new XElement(_Xl + "body");
                foreach (var text in Texts.Where(t => t.Values.ContainsKey(language)))
                {
                    string main;
                    // main stays null when the text has no main-language value; the source then
                    // repeats the language's own value.
                    text.Values.TryGetValue(MainLanguage, out main);
                    var unit = new XElement(_Xl + "trans-unit", new XAttribute("id", text.Id), new XAttribute("translate", text.Translate ? "yes" : "no"),
                        new XElement(_Xl + "source", main ?? text.Values[language]),
                        new XElement(_Xl + "target", new XAttribute("state", "translated"), text.Values[language]));
                    if (!string.IsNullOrEmpty(text.Note))
                    {
                        unit.Add(new XElement(_Xl + "note", text.Note));
                    }
                    body.Add(unit);
                }
                var xliff = new XElement(_Xl + "xliff", new XAttribute("version", "1.1"),
                    new XElement(_Xl + "file",
                        new XAttribute("original", Path.GetFileName(configFile)),
                        new XAttribute("datatype", "plaintext"),
                        new XAttribute("source-language", MainLanguage),
                        new XAttribute("target-language", language),
                        body));
                // Save replaces an existing side file of the same name.
                new XDocument(new XDeclaration("1.0", "utf-8", null), xliff).Save(SideFileName(configFile, language));
            }
        }

        /// <summary>Reads every &lt;base&gt;LLL.XLF next to the config file.</summary>
        public void ReadSideFiles(string configFile)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(configFile));
            string baseName = Path.GetFileNameWithoutExtension(configFile);
            // A missing folder means there are no side files, not an error.
            if (!Directory.Exists(folder))
            {
                return;
            }
            // Ordinal order fixes the read order, and so which file sets the main language last.
            foreach (var path in Directory.GetFiles(folder, baseName + "*.XLF").OrderBy(p => p, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(path);
                // Keeps only the base name plus three characters plus .XLF, compared ordinally.
                // For base Plant, PlantDEU.XLF passes (12 = 5 + 7), while PlantDE.XLF,
                // PlantDEUX.XLF and lower-case extensions are skipped.
                if (name.Length != baseName.Length + 7 || !name.StartsWith(baseName, StringComparison.Ordinal) || !name.EndsWith(".XLF", StringComparison.Ordinal))
                {
                    continue;
                }
                // The language comes from the file name, in the case it has there, not from
                // target-language.
                string language = name.Substring(baseName.Length, 3);
                // Only the first file element of a side file is read.
                var file = XDocument.Load(path).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "file");
                if (file == null)
                {
                    continue;
                }
                var source = (string)file.Attribute("source-language");
                if (!string.IsNullOrEmpty(source))
                {
                    // Each file's source-language becomes main, so with several files the last one
                    // read decides.
                    SetMainLanguage(source);
                }
                ReadUnits(file, language, true);
            }
        }

        #endregion
    }

    internal sealed class CfgNlsText : CfgObject
    {
        public CfgNls Nls;
        public string Id;
        public string Note = string.Empty;
        public bool Translate = true;
        /// <summary>
        /// Keys are compared case-sensitively, so "deu" and "DEU" are separate entries.
        /// </summary>
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string Get(string language)
        {
            string value;
            // A missing language gives an empty string, never null, so callers cannot tell it
            // apart from an empty value.
            return Values.TryGetValue(language, out value) ? value : string.Empty;
        }

        /// <summary>The text in the actual language.</summary>
        public string Text { get { return Get(Nls.ActualLanguage); } }
    }

    /// <summary>One problem found by CheckNlsTexts.</summary>
    internal sealed class CfgNlsTextError : CfgObject
    {
        public string Source;
        public CfgError Error;
    }
}
