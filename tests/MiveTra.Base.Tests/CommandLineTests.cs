/*
 * Checks that CommandLineParser fills the attributed properties of a CommandLineBase subclass from
 * an argument array and reports each problem through a message callback. Parse takes the strings,
 * the target object and the sink, and returns true only when no message was raised. Both calls
 * share one message list, so the count checked after the second call holds only because the first
 * call added nothing.
 */
using System.Collections.Generic;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// Target of the parse: the Optional properties may be absent, Input is Required so leaving
        /// it out raises a message, and File takes the single unnamed value, b.txt in the first
        /// call.
        /// </summary>
        public class Args : CommandLineBase
        {
            [CommandLineArgument(CommandLineArgumentType.Optional, Name = "k")]
            public int Instance { get; set; }

            [CommandLineArgument(CommandLineArgumentType.Optional, Name = "silent")]
            public bool Silent { get; set; }

            [CommandLineArgument(CommandLineArgumentType.Required)]
            public string Input { get; set; }

            [CommandLineDefaultArgument(CommandLineArgumentType.Multiple)]
            public string File { get; set; }
        }

        // -name, /name, -name=value and -name:value; names ignore case; errors are reported,
        // the other arguments still assigned
        [Fact]
        public void ParseAndReport()
        {
            var messages = new List<string>();
            var args = new Args();
            Assert.True(CommandLineParser.Parse(new[] { "-k=3", "/av", "-THEME:dark", "-theme=light", "-input=a.txt", "b.txt" }, args, messages.Add));
            Assert.Empty(messages);
            Assert.Equal(3, args.Instance);
            Assert.True(args.AV);
            Assert.Equal("light", args.Theme);
            Assert.Equal("a.txt", args.Input);
            Assert.Equal("b.txt", args.File);

            args = new Args();
            Assert.False(CommandLineParser.Parse(new[] { "-s", "-k=1", "-k=2", "-k=x", "-silent", "-RootPath" }, args, messages.Add));
            Assert.Equal(5, messages.Count); // unknown -s, repeated -k twice, -RootPath without value, missing -Input
            // The first -k value stays; the later -k=2 and -k=x only add messages and do not
            // overwrite it.
            Assert.Equal(1, args.Instance);
            // A bool switch given without a value, as -silent here, is set to true.
            Assert.True(args.Silent);
            Assert.Contains(messages, m => m.Contains("Input"));

            Assert.NotNull(BaseArguments.Arguments);
        }
    }
}
