/*
 * Picks an example class by the first argument and calls its static Run method by reflection,
 * passing on the remaining arguments. An unknown or missing name prints the usage and returns 1.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Examples
{
    /// <summary>
    /// Runs one example, chosen by the first argument: the class "Examples.&lt;name&gt;Example" and its static Run(string[]).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Each name is the lower-cased stem of the type name, so "LoggingExample" becomes
            // "logging". Only types with a public Run method count, and the names are sorted for
            // the usage text.
            var lNames = typeof(Program).Assembly.GetTypes()
                .Where(t => t.Name.EndsWith("Example") && t.GetMethod("Run") != null)
                .Select(t => t.Name.Substring(0, t.Name.Length - "Example".Length).ToLowerInvariant())
                .OrderBy(n => n).ToArray();
            // Both sides are lower-cased, so "Logging" and "logging" both match.
            if (args.Length == 0 || !lNames.Contains(args[0].ToLowerInvariant()))
            {
                Console.WriteLine("usage: Examples.exe <" + string.Join("|", lNames) + "> [arguments]");
                return 1;
            }
            // The check above guarantees a type with this name exists, so First finds it.
            var lType = typeof(Program).Assembly.GetTypes().First(t => t.Name.Equals(args[0] + "Example", StringComparison.OrdinalIgnoreCase));
            // The remaining arguments are passed as one string[] parameter. An exception thrown
            // inside Run arrives wrapped in a TargetInvocationException.
            lType.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
