/*
 * Exercises the LaR logging helpers: a context bag whose keys ignore case, thread and global
 * property wrappers, and repository name building. The property values are read back through
 * log4net's own ThreadContext and GlobalContext, so the wrappers write into those shared stores
 * and not into private copies.
 */
using Fentavan.LaR;
using log4net.Util;
using Xunit;

namespace Fentavan.Tests
{
    public class LaRTests
    {
        // the case-insensitive context bag, thread/global properties and repository naming
        [Fact]
        public void ContextBagPropertiesAndRepositoryNames()
        {
            Context context = new Context();
            context.Add("order", 1);
            context.Add("Order", 2);
            context.Add("user", "bob");
            context.Remove("USER");
            Assert.True(context.Contains("ORDER"));
            // Adding "Order" after "order" leaves a single entry, not two, and it holds the later
            // value, 2. Its key is reported upper-cased, and removing "USER" drops the "user"
            // entry.
            Assert.Equal(new[] { "ORDER" }, context.GetKeys());
            ReadOnlyPropertiesDictionary dictionary = Assert.IsType<ReadOnlyPropertiesDictionary>(context.GetDictionary());
            Assert.Equal(2, dictionary["ORDER"]);

            ThreadContext.Properties["station"] = "S1";
            GlobalContext.Properties["line"] = "L1";
            Assert.Equal("S1", log4net.ThreadContext.Properties["STATION"]);
            Assert.Equal("L1", log4net.GlobalContext.Properties["LINE"]);
            ThreadContext.Properties.Remove("station");
            GlobalContext.Properties.Remove("line");
            Assert.Null(log4net.ThreadContext.Properties["STATION"]);

            // The vshost part of the host name is dropped to give the plain executable name. A
            // null second argument leaves nothing between the two underscores.
            Assert.Equal("Press.exe_A_logging", Util.GetRepositoryName("Press.vshost.exe", "A", RepositoryType.Logging));
            Assert.Equal("Press.exe__reporting", Util.GetRepositoryName("Press.exe", null, RepositoryType.Reporting));
        }
    }
}
