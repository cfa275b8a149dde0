/*
 * Covers the open-schema ADO.NET appender without contacting a database. It checks the default
 * parameter set and how added parameters map to table columns, and how table names follow from a
 * main logging table name. It also checks connection-string parsing, trimming of the
 * OrganizedHashtable id cache, and how parameters fill a SqlCommand. The command never gets a
 * connection, and only its parameter collection is inspected.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    public class OpenSchemaTests
    {
        // default parameters, the OverrideParameters rule and table names
        [Fact]
        public void AdoNetOSAppender_ParametersAndTableNames()
        {
            AdoNetOSAppender appender = new AdoNetOSAppender { MainLoggingTab = "Press" };
            // A new appender starts with these four parameters in this order.
            Assert.Equal(new[] { "@log_date", "@log_level", "@loggerID", "@message" }, appender.Parameters.Select(p => p.ParameterName));

            AdoNetOSAppenderParameter level = new AdoNetOSAppenderParameter { ParameterName = "@log_level", SourceColumn = "[Lvl]" };
            // Without OverrideParameters, adding a parameter whose name already exists keeps the
            // default column mapping [Level].
            appender.AddParameter(level);
            Assert.Equal("[Level]", appender.SqlTableProperties["@log_level"]);
            // With OverrideParameters set, the same parameter replaces the default: it moves to
            // the end, its SourceColumn [Lvl] takes over, and the count stays four.
            appender.OverrideParameters = true;
            appender.AddParameter(level);
            Assert.Equal("@log_level", appender.Parameters.Last().ParameterName);
            Assert.Equal("[Lvl]", appender.SqlTableProperties["@log_level"]);
            Assert.Equal(4, appender.Parameters.Count);

            // For MainLoggingTab Press the tables are OS_Press_Main and OS_Press_StringRef.
            Assert.Equal("OS_Press_Main", appender.OSTab_Main);
            Assert.Equal("OS_Press_StringRef", appender.OSTab_StringRef);
            // The bool decides whether the OS_ prefix is added or stripped before _Main is
            // appended. GetLoggingTabName strips both the prefix and the _Main suffix.
            Assert.Equal("OS_Log_Main", SqlDatabase.GetMainLoggingTabName("Log", true));
            Assert.Equal("Log_Main", SqlDatabase.GetMainLoggingTabName("OS_Log", false));
            Assert.Equal("Log", SqlDatabase.GetLoggingTabName("OS_Log_Main"));
        }

        // connection-string parsing, id cache trimming and parameter values on a command without connection
        [Fact]
        public void ConnectionStringCacheAndParameterValues()
        {
            const string cs = "Data Source=127.0.0.1;Initial Catalog=MaR;User ID=logger;Password=pw";
            Assert.Equal("127.0.0.1", SqlDatabase.GetDataSourceFromConnectionString(cs));
            Assert.Equal("MaR", SqlDatabase.GetDataBaseFromConnectionString(cs));
            Assert.Equal("logger", SqlDatabase.GetUserNameFromConnectionString(cs));
            Assert.Equal("pw", SqlDatabase.GetPasswordFromConnectionString(cs));
            // Only the first '=' separates key from value, so a password containing '=' survives
            // whole.
            Assert.Equal("p=w", SqlDatabase.GetPasswordFromConnectionString("Data Source=x;Password=p=w"));

            OrganizedHashtable cache = new OrganizedHashtable();
            cache.Add("a", 1L);
            cache.Add("b", 2L);
            cache.Add("c", 3L);
            // After these reads 'c' has two hits and 'b' one, while 'a' is never read after being
            // added.
            object read = cache["c"];
            read = cache["b"];
            read = cache["c"];
            // Trimming to two entries must drop 'a', the only key never read. The keys are sorted
            // before comparing because a hashtable gives no order.
            cache.DeleteOrganized(2);
            Assert.Equal(new[] { "b", "c" }, cache.Keys.Cast<string>().OrderBy(k => k));

            AdoNetOSAppenderParameter message = new AdoNetOSAppenderParameter
            {
                ParameterName = "@message", DbType = DbType.String, Size = 4000, SourceColumn = "[Message]",
                Layout = new Layout2RawLayoutAdapter(new PatternLayout("%message"))
            };
            AdoNetOSAppenderParameter date = new AdoNetOSAppenderParameter
            {
                ParameterName = "@date", DbType = DbType.DateTime, SourceColumn = "[Time]",
                Layout = new Layout2RawLayoutAdapter(new PatternLayout("%property{NONE}"))
            };
            SqlCommand command = new SqlCommand();
            // Prepare is called on both parameters first, then FormatValue sets their values on
            // the same command.
            message.Prepare(command);
            date.Prepare(command);
            LoggingEvent e = new LoggingEvent(typeof(OpenSchemaTests), LoggerManager.CreateRepository("T" + Guid.NewGuid().ToString("N")), "L", Level.Info, "hello", null);
            message.FormatValue(command, e);
            date.FormatValue(command, e);
            // The declared Size 4000 must carry over onto the SqlParameter.
            Assert.Equal(4000, command.Parameters["@message"].Size);
            Assert.Equal("hello", command.Parameters["@message"].Value);
            // The date layout renders nothing usable for the missing property NONE, and the
            // parameter must end up as DBNull rather than failing.
            Assert.Equal(DBNull.Value, command.Parameters["@date"].Value);
        }
    }
}
