/*
 * Checks LanguageManager and its subclass with a local culture. It covers where the texts come
 * from, which culture a lookup uses, how a local culture change stays local, and how UIAdjustments
 * keeps the current manager per thread. Creating a manager is expected to register it as the
 * calling thread's CurrentThreadLanguageManager.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;

using MiveTra.Base.UI.Language;

using Xunit;

namespace MiveTra.Base.UI.Tests
{
    /// <summary>
    /// LanguageManager and its resources; the thread slots of UIAdjustments.
    /// Under Mono no ResourceManager can be created for MiveTra.Base.UI (its ThemeInfo attribute
    /// names PresentationFramework), so the embedded texts are read with a ResourceReader here.
    /// </summary>
    public class LanguageManagerTests
    {
        /// <summary>
        /// Answers from a fixed table and records the culture it was asked for.
        /// </summary>
        private class TableResourceManager : ResourceManager
        {
            /// <summary>
            /// Holds the culture passed to the most recent GetObject call.
            /// </summary>
            public CultureInfo AskedCulture;

            public override object GetObject(string name, CultureInfo culture)
            {
                AskedCulture = culture;
                // Only "Title" is known, and it is answered with the culture name as a prefix so
                // that a test can see which culture reached the lookup. Any other name gives null.
                return name == "Title" ? culture.Name + ":Title" : null;
            }
        }

        [Fact]
        public void Resources_AreEmbeddedUnderTheNameTheDesignerReads()
        {
            var assembly = typeof(LanguageManager).Assembly;
            using (var stream = assembly.GetManifestResourceStream("MiveTra.Base.UI.Properties.Resources.resources"))
            using (var reader = new ResourceReader(stream))
            {
                var texts = reader.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => (string)e.Value);

                // The neutral resources hold 117 entries keyed by German text, so "Fehler" maps to
                // "Error".
                Assert.Equal(117, texts.Count);
                Assert.Equal("Error", texts["Fehler"]);
                Assert.Equal("Parameter", texts["Parameter"]);
            }
        }

        [Fact]
        public void GetString_AsksTheGivenResourceManagerInTheManagersCulture()
        {
            var manager = new LanguageManagerWithLocalOverride(new CultureInfo("de-DE"));
            var resources = new TableResourceManager();

            Assert.Same(manager, UIAdjustments.CurrentThreadLanguageManager);
            // A null culture falls back to the manager's own de-DE, and an explicit culture is
            // passed through. A missing key gives null rather than the bracketed form that
            // NotFoundKey builds.
            Assert.Equal("de-DE:Title", manager.GetString(resources, "Title", null));
            Assert.Equal("fr-FR:Title", manager.GetString(resources, "Title", new CultureInfo("fr-FR")));
            Assert.Null(manager.GetString(resources, "Missing", null));
            Assert.Equal("[Missing]", LanguageManager.NotFoundKey("Missing"));
        }

        [Fact]
        public void LocalOverride_ChangesItsOwnCultureOnlyAndRaisesCultureChanged()
        {
            var threadCulture = Thread.CurrentThread.CurrentUICulture;
            var manager = new LanguageManagerWithLocalOverride(null);
            int raised = 0;
            manager.CultureChanged += (s, e) => raised++;

            // When given null, the manager starts with the thread's UI culture.
            Assert.Equal(threadCulture, manager.CurrentCulture);

            manager.SetCulture(new CultureInfo("de-DE"));

            Assert.Equal("de-DE", manager.CurrentCulture.Name);
            // SetCulture changes only the manager's culture: the thread's UI culture is untouched,
            // and CultureChanged fires exactly once.
            Assert.Equal(threadCulture, Thread.CurrentThread.CurrentUICulture);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void ThreadSlots_BelongToTheThreadThatSetThem()
        {
            var manager = new LanguageManager();
            // The variable starts as a non-null value, so the null check below proves that the
            // other thread actually read its own empty slot.
            object seenOnOtherThread = manager;
            var thread = new Thread(() => seenOnOtherThread = UIAdjustments.CurrentThreadLanguageManager);
            thread.Start();
            thread.Join();

            Assert.Same(manager, UIAdjustments.CurrentThreadLanguageManager);
            Assert.Null(seenOnOtherThread);
        }
    }
}
