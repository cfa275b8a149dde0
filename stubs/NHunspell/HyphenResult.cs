// Stand-in for NHunspell's HyphenResult (the NHunspell package wraps the native libhyphen):
// only the member MiveTra.Base.UI's Hyphenator reads.
namespace NHunspell
{
    /// <summary>
    /// Result of <see cref="Hyphen.Hyphenate"/>.
    /// </summary>
    public class HyphenResult
    {
        internal HyphenResult(string hyphenatedWord)
        {
            HyphenatedWord = hyphenatedWord;
        }

        /// <summary>The word with a '=' at each break point.</summary>
        public string HyphenatedWord { get; private set; }
    }
}
