using System.Linq;

using RenraTo.MakeST.UI.Data;
using Xunit;

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// Database column names and their display names.
    /// </summary>
    public class ColumnNameTests
    {
        [Fact]
        public void CheckAndCorrectName_TranslatesBothWays()
        {
            GlobDef.InitTranslationTable();

            Assert.Equal("Panelcode", GlobDef.CheckAndCorrectName("Identnummer", true));
            Assert.Equal("IDENTNUMMER", GlobDef.CheckAndCorrectName("panelcode", false));
            Assert.Equal("Empty column", GlobDef.CheckAndCorrectName("LEERESPALTE", true));
            Assert.Equal("LEERESPALTE", GlobDef.CheckAndCorrectName("Empty column", false));
            Assert.Equal("Unknown", GlobDef.CheckAndCorrectName("Unknown", true));
            // ANZAHL must not be found for ANZAHLEIN (first exact match wins)
            Assert.Equal("Count infeed", GlobDef.CheckAndCorrectName("AnzahlEin", true));

            // the reverse lookup takes the first match, so the 33 display names must be unique
            Assert.Equal(33, GlobDef.TranslationDictionary.Count);
            Assert.Equal(33, GlobDef.TranslationDictionary.Values.Select(v => v.ToUpperInvariant()).Distinct().Count());
            Assert.DoesNotContain(GlobDef.TranslationDictionary.Values, string.IsNullOrEmpty);
        }
    }
}
