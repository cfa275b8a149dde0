/*
 * Drives CommandLineParser.Parse with hand-built argument arrays and checks both the fields it
 * sets on CommandLineArgs and the messages it reports.
 */
using System.Collections.Generic;

using MiveTra.Base;
using RenraTo.MakeST.UI.CommandLine;
using Xunit;

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// The switches of MakeST through MiveTra.Base's parser, as App's constructor parses them.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Routes parser messages into errors instead of throwing; the bool result says whether
        /// every switch parsed.
        /// </summary>
        private static bool Parse(CommandLineArgs args, List<string> errors, params string[] commandLine)
        {
            return CommandLineParser.Parse<CommandLineArgs>(commandLine, args, m => errors.Add(m));
        }

        [Fact]
        public void Switches_AreAssigned()
        {
            var args = new CommandLineArgs();
            var errors = new List<string>();

            // On failure, the collected messages joined with | become the assertion message.
            Assert.True(Parse(args, errors, "-k=3", "-silent", "-S", "-powerTouch"), string.Join("|", errors));
            Assert.Equal(3, args.InstanceNo);
            Assert.True(args.SilentMode);
            Assert.True(args.ForceStoredProcedure);
            Assert.True(args.PowerTouchAV);
            Assert.False(args.ShowHelp);
        }

        [Fact]
        public void Defaults_HelpAndNoPrefixMatching()
        {
            var args = new CommandLineArgs();
            var errors = new List<string>();

            Assert.True(Parse(args, errors, "-?", "-S"), string.Join("|", errors));
            Assert.True(args.ShowHelp);
            Assert.True(args.ForceStoredProcedure);
            // -S is not an abbreviation of -silent; -k defaults to 1
            Assert.False(args.SilentMode);
            Assert.Equal(1, args.InstanceNo);
        }

        [Fact]
        public void BadValue_IsReportedNotThrown()
        {
            var args = new CommandLineArgs();
            var errors = new List<string>();

            // A bad -k value makes Parse return false and add a message, yet the later -silent
            // switch is still applied.
            Assert.False(Parse(args, errors, "-k=abc", "-silent"));
            Assert.NotEmpty(errors);
            Assert.True(args.SilentMode);
        }
    }
}
