/*
 * Checks that Hyphenator inserts soft hyphens (U+00AD) at the syllable breaks of the given
 * culture's dictionary and leaves other characters alone. It also checks that the text comes back
 * unchanged when there is no dictionary or no culture. Each test disposes the hyphenator after
 * use.
 */
using System.Globalization;

using MiveTra.Base.UI.Language;

using Xunit;

namespace MiveTra.Base.UI.Tests
{
    /// <summary>
    /// Soft hyphens from the embedded dictionaries (through stubs/NHunspell).
    /// </summary>
    public class HyphenatorTests
    {
        [Theory]
        [InlineData("de-DE", "Silbentrennung", "Sil\u00ADben\u00ADtren\u00ADnung")]
        [InlineData("en-US", "hyphenation", "hy\u00ADphen\u00ADation")]
        [InlineData("en-GB", "hyphenation", "hy\u00ADphen\u00ADation")]
        [InlineData("de-AT", "Silbentrennung", "Sil\u00ADben\u00ADtren\u00ADnung")]
        [InlineData("de-DE", "Silbentrennung Silbentrennungsregeln", "Sil\u00ADben\u00ADtren\u00ADnung Sil\u00ADben\u00ADtren\u00ADnungs\u00ADre\u00ADgeln")]
        public void GetString_PutsSoftHyphensAtTheBreaksOfTheLanguage(string culture, string word, string expected)
        {
            using (var hyphenator = new Hyphenator())
            {
                Assert.Equal(expected, hyphenator.GetString(word, new CultureInfo(culture)));
            }
        }

        [Fact]
        public void GetString_KeepsEqualSignsAndPunctuationAndReplacesOldSoftHyphens()
        {
            using (var hyphenator = new Hyphenator())
            {
                // Soft hyphens already in the input are dropped and replaced by the dictionary's
                // breaks. The "=", commas and "!" stay as they are.
                string result = hyphenator.GetString("a=b, Sil\u00ADbentrennung!", new CultureInfo("de-DE"));

                Assert.Equal("a=b, Sil\u00ADben\u00ADtren\u00ADnung!", result);
            }
        }

        [Fact]
        public void GetString_WithoutDictionaryOrCultureReturnsTheText()
        {
            using (var hyphenator = new Hyphenator())
            {
                // fr-FR has no dictionary here, and a null culture is accepted without error.
                Assert.Equal("Silbentrennung", hyphenator.GetString("Silbentrennung", new CultureInfo("fr-FR")));
                Assert.Equal("Silbentrennung", hyphenator.GetString("Silbentrennung", null));
            }
        }
    }
}
