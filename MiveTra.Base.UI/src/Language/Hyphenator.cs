/*
 * Inserts soft hyphens (U+00AD) into text using an NHunspell hyphenation dictionary for the
 * caller's culture. GetString strips existing soft hyphens, splits the text into pieces with
 * SplitWords and replaces each piece with its hyphenated form. GetHyphenDict loads that dictionary
 * from an embedded resource. One dictionary is cached per instance for the last two-letter
 * language, so switching languages disposes the old one and loads the next. Dispose releases the
 * cached dictionary.
 */
namespace MiveTra.Base.UI.Language
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using MiveTra.Base.Logging;

    using NHunspell;

    #endregion


    public class Hyphenator : IHyphenator, IDisposable
    {
        #region Static Fields

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Hyphenator));

        #endregion

        #region Fields

        private Hyphen _ActualHyphen;

        private string _ActualLang = string.Empty;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Registers the new instance as UIAdjustments.CurrentThreadHyphenator.
        /// </summary>
        public Hyphenator()
        {
            UIAdjustments.CurrentThreadHyphenator = this;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns org unchanged when it is null or empty, when culture is null, or when no
        /// dictionary could be loaded.
        /// </summary>
        public string GetString(string org, CultureInfo culture)
        {
            Hyphen hyph = null;
            if (string.IsNullOrEmpty(org))
            {
                return org;
            }
            if (culture != null)
            {
                hyph = GetHyphenDict(culture);
            }
            if (hyph != null)
            {
                var builder = new StringBuilder(org);
                // Existing soft hyphens are removed so break points are not doubled. Literal '='
                // characters are parked as '¦' so that any '=' left after hyphenation can be
                // turned into a soft hyphen.
                builder = builder.Replace("\u00AD", string.Empty);
                builder = builder.Replace('=', '¦');
                var hyphString = builder.ToString();


                // Each piece is hyphenated at its own position, so a word is never replaced inside
                // another word and no break points are inserted twice.
                var output = new StringBuilder();
                int at = 0;
                foreach (string i in SplitWords(hyphString))
                {
                    // The search starts at the end of the previous piece, so a piece that also
                    // occurs earlier in the text is matched at its own position.
                    int idx = hyphString.IndexOf(i, at, StringComparison.Ordinal);
                    HyphenResult hyphenWord = hyph.Hyphenate(i);
                    output.Append(hyphString, at, idx - at).Append(hyphenWord.HyphenatedWord);
                    at = idx + i.Length;
                }
                output.Append(hyphString, at, hyphString.Length - at);
                builder = output;


                // '=' marks become soft hyphens first, then the parked '¦' characters turn back
                // into '=', restoring the caller's own equals signs.
                builder = builder.Replace('=', '\u00AD');
                builder = builder.Replace('¦', '=');
                {
                    var result = builder.ToString();
                    // If the number of '?' characters differs from the input, the hyphenated text
                    // is discarded and org is returned as given.
                    if (result.Count(i => i == '?') != org.Count(i => i == '?'))
                    {
                        return org;
                    }
                    return result;
                }
            }
            return org;
        }


        /// <summary>
        /// Cuts the text after every non-letter character and after the last character, so each
        /// delimiter ends the piece before it. For example, "Haus, gross" yields "Haus,", then a
        /// lone " " that is skipped as whitespace, then "gross".
        /// </summary>
        private static IEnumerable<string> SplitWords(string textToHypernate)
        {
            int startPos = 0;
            int pos = 0;
            int len = textToHypernate.Length;
            foreach (char u in textToHypernate)
            {
                if (!char.IsLetter(u) || len == pos + 1)
                {
                    int l = pos + 1 - startPos;
                    if (l > 0)
                    {
                        string word = textToHypernate.Substring(startPos, l);
                        startPos = pos + 1;
                        if (!string.IsNullOrWhiteSpace(word))
                        {
                            yield return word.Trim();
                        }
                    }
                }
                pos++;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the cached dictionary when the language matches. Because _ActualLang is set
        /// before loading, a failed load leaves null cached for that language and is not retried
        /// until the language changes.
        /// </summary>
        private Hyphen GetHyphenDict(CultureInfo culture)
        {
            if (culture == null)
            {
                return this._ActualHyphen;
            }

            if (string.Compare(this._ActualLang, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return this._ActualHyphen;
            }

            if (this._ActualHyphen != null)
            {
                this._ActualHyphen.Dispose();
                this._ActualHyphen = null;
            }

            this._ActualLang = culture.TwoLetterISOLanguageName;
            Assembly asm = this.GetType().Assembly;
            string assemblyName = asm.GetName().Name;
            // For assembly "MiveTra.Base.UI" and culture de-CH this gives
            // "MiveTra.Base.UI.Resources.Hyphenation.hyph_de.dic". The assembly is that of the
            // runtime type.
            string dictName = string.Format(
                CultureInfo.InvariantCulture,
                "{0}.Resources.Hyphenation.hyph_{1}.dic",
                assemblyName,
                culture.TwoLetterISOLanguageName);
            Stream stream = asm.GetManifestResourceStream(dictName);
            if (stream != null)
            {
                Hyphen hyph = null;
                try
                {
                    // The whole resource is read into one buffer, because the Hyphen constructor
                    // used here takes the dictionary as bytes.
                    var buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    hyph = new Hyphen(buffer);
                }
                catch (Exception ex)
                {
                    _Logger.ErrorFormat("Could not load Hyphen-Dictionary '{0}'.", dictName);
                    _Logger.Error(ex.Message, ex);
                }

                stream.Close();
                this._ActualHyphen = hyph;
                return hyph;
            }
            _Logger.ErrorFormat("Could not find Hyphen-Dictionary '{0}'.", dictName);
            return null;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the cached dictionary is released, and only on explicit disposal.
            if (disposing && this._ActualHyphen != null)
            {
                this._ActualHyphen.Dispose();
            }
        }

        #endregion
    }
}
