using System;
using System.Globalization;
using System.Threading;

using MiveTra.Base.UI.Language;

using Xunit;

namespace MiveTra.Base.UI.Tests
{
    /// <summary>
    /// U5: LanguageManager with the 117 resources; U7: the thread slots of UIAdjustments.
    /// </summary>
    public class LanguageManagerTests
    {
        [Fact]
        public void Resources_AreEmbeddedUnderTheNameTheDesignerReads()
        {
            Assert.Equal("Error", Properties.Resources.Fehler);
            Assert.Equal("Parameter", Properties.Resources.Parameter);
        }

        [Fact]
        public void GetString_WithoutResourceManagerSearchesTheOwnResources()
        {
            var manager = new LanguageManager();

            Assert.Same(manager, UIAdjustments.CurrentThreadLanguageManager);
            Assert.Equal("Delete", manager.GetString(null, "Loeschen", null));
            Assert.Equal("Apply", manager.GetString(Properties.Resources.ResourceManager, "Uebernehmen", CultureInfo.InvariantCulture));
            Assert.Null(manager.GetString(null, "NoSuchKey", null));
            Assert.Equal("[NoSuchKey]", LanguageManager.NotFoundKey("NoSuchKey"));
        }

        [Fact]
        public void LocalOverride_ChangesItsOwnCultureOnlyAndRaisesCultureChanged()
        {
            var threadCulture = Thread.CurrentThread.CurrentUICulture;
            var manager = new LanguageManagerWithLocalOverride(null);
            int raised = 0;
            manager.CultureChanged += (s, e) => raised++;

            Assert.Equal(threadCulture, manager.CurrentCulture);

            manager.SetCulture(new CultureInfo("de-DE"));

            Assert.Equal("de-DE", manager.CurrentCulture.Name);
            Assert.Equal(threadCulture, Thread.CurrentThread.CurrentUICulture);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void ThreadSlots_BelongToTheThreadThatSetThem()
        {
            var manager = new LanguageManager();
            object seenOnOtherThread = manager;
            var thread = new Thread(() => seenOnOtherThread = UIAdjustments.CurrentThreadLanguageManager);
            thread.Start();
            thread.Join();

            Assert.Same(manager, UIAdjustments.CurrentThreadLanguageManager);
            Assert.Null(seenOnOtherThread);
        }
    }
}
