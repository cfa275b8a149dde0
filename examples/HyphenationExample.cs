using System;
using System.Globalization;
using System.Linq;
using MiveTra.Base.UI.Language;

namespace Examples
{
    /// <summary>MiveTra.Base.UI: hyphenates German words (soft hyphens shown as '-'); arguments: words, default "Silbentrennungsregeln".</summary>
    public static class HyphenationExample
    {
        public static void Run(string[] args)
        {
            var lCulture = new CultureInfo("de-DE");
            using (var lHyphenator = new Hyphenator())
            {
                // With no arguments a single default word is used.
                foreach (string lWord in args.Any() ? args : new[] { "Silbentrennungsregeln" })
                {
                    Console.WriteLine("{0} -> {1}", lWord, lHyphenator.GetString(lWord, lCulture).Replace('\u00AD', '-'));
                }
            }
        }
    }
}
