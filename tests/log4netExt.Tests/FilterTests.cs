/*
 * Tests the filters of FilteredAppenderSkeleton through CaptureAppender, and tests NestedFilter
 * and LayoutFilter directly. Each appender test loads XML with message and property blacklists, a
 * messageFilter tree and propertyFilter entries, logs a few events, then calls Flush so the
 * buffered events reach SendBuffer. CaptureAppender keeps what SendBuffer receives after property
 * stripping. In the assertions, a dropped event is missing from Sent and a stripped property is an
 * absent key.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Filter;
using log4net.Repository.Hierarchy;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    /// <summary>Keeps what a FilteredAppenderSkeleton passes on, property-filtered like the remote appender does.</summary>
    public class CaptureAppender : FilteredAppenderSkeleton
    {
        /// <summary>
        /// Public so tests can inspect it after Flush; it grows with every send and is never
        /// cleared.
        /// </summary>
        public readonly List<LoggingEvent> Sent = new List<LoggingEvent>();

        protected override void SendBuffer(LoggingEvent[] events)
        {
            // Each event goes through RemoveBlacklistedOrFilteredProperties before it is stored,
            // so Sent holds the events as they are after property filtering.
            Sent.AddRange(events.Select(RemoveBlacklistedOrFilteredProperties));
        }
    }

    public class FilterTests
    {
        // message blacklist, OR message filter tree with an inverted branch, property filter and property blacklist on a copy
        [Fact]
        public void FilteredAppender_DropsAndStripsByConfiguredFilters()
        {
            // The messageBlacklist drops events carrying a SECRET property. The OR tree accepts a
            // message containing "alpha" or any event whose level is not DEBUG. The propertyFilter
            // removes PWD through a DenyAllFilter, and the propertyBlacklist removes TMP.
            FentavanHierarchy hierarchy = Repo.Create(
                "<appender name='cap' type='log4netExt.Tests.CaptureAppender, log4netExt.Tests'>" +
                "<messageBlacklist><property value='SECRET' /></messageBlacklist>" +
                "<propertyBlacklist><property value='TMP' /></propertyBlacklist>" +
                "<messageFilter><nestedFilter type='log4net.Filter.NestedFilter'><filterMode value='OR' />" +
                "  <filter type='log4net.Filter.StringMatchFilter'><stringToMatch value='alpha' /></filter>" +
                "  <nestedFilter type='log4net.Filter.NestedFilter'><inverted value='true' />" +
                "    <filter type='log4net.Filter.LevelMatchFilter'><levelToMatch value='DEBUG' /></filter>" +
                "  </nestedFilter>" +
                "</nestedFilter></messageFilter>" +
                "<propertyFilter><key value='PWD' /><nestedFilter type='log4net.Filter.NestedFilter'>" +
                "  <filter type='log4net.Filter.DenyAllFilter' /></nestedFilter></propertyFilter>" +
                "</appender><root><level value='ALL' /><appender-ref ref='cap' /></root>");
            LoggerExtended log = FentavanLogManager.GetLoggerExtended(hierarchy.Name, "filter");
            PropertiesDictionary secret = new PropertiesDictionary();
            secret["SECRET"] = 1;
            PropertiesDictionary props = new PropertiesDictionary();
            props["PWD"] = "p";
            props["TMP"] = "t";
            props["KEEP"] = "k";

            // Dropped even though it contains "alpha": the blacklist wins over the tree's accept.
            log.Info(secret, "alpha blacklisted", null);
            log.Info(props, "alpha kept", null);
            // DEBUG without "alpha" fails the string branch and is rejected by the inverted level
            // branch, so the OR tree denies it.
            log.Debug("gamma denied by the tree");
            // INFO without "alpha" passes through the inverted DEBUG branch.
            log.Info("beta accepted by the inverted level branch");

            CaptureAppender capture = hierarchy.GetAppenders().OfType<CaptureAppender>().Single();
            // Flush pushes the buffered events into SendBuffer; without it, Sent could still be
            // empty.
            capture.Flush();
            Assert.Equal(new[] { "alpha kept", "beta accepted by the inverted level branch" }, capture.Sent.Select(e => e.RenderedMessage));
            LoggingEvent kept = capture.Sent[0];
            Assert.Equal("k", kept.Properties["KEEP"]);
            // The DenyAllFilter under the PWD propertyFilter removes PWD, the blacklist removes
            // TMP, and KEEP stays.
            Assert.False(kept.Properties.Contains("PWD"));
            Assert.False(kept.Properties.Contains("TMP"));
        }

        // a property blacklist with more keys than the event has still strips the listed ones
        [Fact]
        public void PropertyBlacklist_LongerThanEventKeys_Strips()
        {
            FentavanHierarchy hierarchy = Repo.Create(
                "<appender name='cap' type='log4netExt.Tests.CaptureAppender, log4netExt.Tests'><propertyBlacklist><property value='TMP' />" +
                string.Concat(Enumerable.Range(0, 20).Select(i => "<property value='K" + i + "' />")) +
                "</propertyBlacklist></appender><root><level value='ALL' /><appender-ref ref='cap' /></root>");
            PropertiesDictionary props = new PropertiesDictionary();
            props["TMP"] = "secret";
            props["KEEP"] = "k";
            FentavanLogManager.GetLoggerExtended(hierarchy.Name, "filter").Info(props, "few keys", null);

            CaptureAppender capture = hierarchy.GetAppenders().OfType<CaptureAppender>().Single();
            capture.Flush();
            Assert.False(capture.Sent.Single().Properties.Contains("TMP"));
            Assert.Equal("k", capture.Sent.Single().Properties["KEEP"]);
        }

        // a layout filter inside a property filter decides on the copy (which keeps the repository)
        [Fact]
        public void PropertyFilter_WithLayoutFilter_StripsMatchedProperty()
        {
            FentavanHierarchy hierarchy = Repo.Create(
                "<appender name='cap' type='log4netExt.Tests.CaptureAppender, log4netExt.Tests'>" +
                "<propertyFilter><key value='PWD' /><nestedFilter type='log4net.Filter.NestedFilter'>" +
                "  <filter type='log4net.Filter.LayoutFilter'><layout type='log4net.Layout.PatternLayout'><conversionPattern value='%property{PWD}' /></layout>" +
                "  <stringToMatch value='p' /><acceptOnMatch value='false' /></filter></nestedFilter></propertyFilter>" +
                "</appender><root><level value='ALL' /><appender-ref ref='cap' /></root>");
            PropertiesDictionary props = new PropertiesDictionary();
            props["PWD"] = "p";
            props["KEEP"] = "k";
            FentavanLogManager.GetLoggerExtended(hierarchy.Name, "filter").Info(props, "layout filtered", null);

            CaptureAppender capture = hierarchy.GetAppenders().OfType<CaptureAppender>().Single();
            capture.Flush();
            Assert.False(capture.Sent.Single().Properties.Contains("PWD"));
            Assert.Equal("k", capture.Sent.Single().Properties["KEEP"]);
        }

        // AND tree, inversion, and the layout filter matching on layout output
        [Fact]
        public void NestedFilter_AndModeInversionAndLayoutMatch()
        {
            // A fresh repository with a unique name gives the event a repository of its own,
            // without any configuration.
            LoggingEvent e = new LoggingEvent(typeof(FilterTests), LoggerManager.CreateRepository("T" + System.Guid.NewGuid().ToString("N")), "L", Level.Info, "msg", null);
            e.Properties["USER"] = "bob";
            // The layout renders the USER property, which is "bob", so StringToMatch matches.
            LayoutFilter byUser = new LayoutFilter { Layout = new log4net.Layout.Layout2RawLayoutAdapter(new log4net.Layout.PatternLayout("%property{USER}")), StringToMatch = "bob" };
            // ActivateOptions is called after the options are set and before Decide, as log4net
            // filters expect.
            byUser.ActivateOptions();
            Assert.Equal(FilterDecision.Accept, byUser.Decide(e));

            // With default settings one non-matching child is enough to deny: byUser accepts, but
            // the WARN branch does not match this INFO event, so the result is Deny.
            NestedFilter and = new NestedFilter();
            and.AddFilter(byUser);
            NestedFilter levelWarn = new NestedFilter();
            levelWarn.AddFilter(new LevelMatchFilter { LevelToMatch = Level.Warn });
            and.AddNestedFilter(levelWarn);
            Assert.Equal(FilterDecision.Deny, and.Decide(e));
            // Inverted turns the combined Deny into Accept.
            and.Inverted = true;
            Assert.Equal(FilterDecision.Accept, and.Decide(e));
        }
    }
}
