/*
 * Tests the property bag log4net.Context.Context and the Fentavan thread and global contexts.
 * Properties are set under lower-case keys and read back under upper-case ones, both through
 * log4net's ThreadContext and from a logged event. The finally block removes them because thread
 * and global properties outlive the test.
 */
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace log4netExt.Tests
{
    public class ContextTests
    {
        // context bag; thread and global properties stored under upper-cased keys reach events
        [Fact]
        public void ContextBagAndUpperCasedThreadAndGlobalProperties()
        {
            log4net.Context.Context bag = new log4net.Context.Context();
            // Adding A a second time keeps one entry with the later value; removing B leaves only
            // A.
            bag.Add("A", 1);
            bag.Add("A", 2);
            bag.Add("B", 3);
            bag.Remove("B");
            Assert.Equal(1, bag.Count());
            Assert.Equal(2, bag.GetDictionary()["A"]);

            FentavanHierarchy hierarchy = Repo.Create(Repo.MemoryRoot);
            FentavanThreadContext.Properties["user"] = "bob";
            FentavanGlobalContext.Properties["site"] = "north";
            try
            {
                // The value stored as "user" is found under "USER" in log4net's own ThreadContext.
                Assert.Equal("bob", ThreadContext.Properties["USER"]);
                FentavanLogManager.GetLogger(hierarchy.Name, "ctx").Info("m");
                LoggingEvent e = Repo.Memory(hierarchy).GetEvents()[0];
                Assert.Equal("bob", e.LookupProperty("USER"));
                Assert.Equal("north", e.LookupProperty("SITE"));
            }
            finally
            {
                // Removing with the lower-case key also clears the upper-cased entry, as the check
                // after the block shows.
                FentavanThreadContext.Properties.Remove("user");
                FentavanGlobalContext.Properties.Remove("site");
            }
            Assert.Null(ThreadContext.Properties["USER"]);
        }
    }
}
