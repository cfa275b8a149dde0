/*
 * Parses and evaluates one formula against a single variable, supplied to the parser through an
 * IVariableListProvider. It prints the value and state, the error position when one is available,
 * and the parse tree indented by depth. The provider has to be set before Parse.
 */
using System;
using MiveTra.Base.Parser;

namespace Examples
{
    /// <summary>MiveTra.Base.Parser: evaluates a formula (first argument, default below) with the variable a (second argument, default 3).</summary>
    public static class ParserExample
    {
        /// <summary>
        /// Answers the parser's variable lookups by name.
        /// </summary>
        private class Variables : IVariableListProvider
        {
            public double A;

            public Variable SetVariable(string name)
            {
                // Only the exact, case-sensitive name "a" is known, returned as a double holding
                // A. Every other name gets null.
                return name == "a" ? new Variable { VariableType = VariableType.Double, DoubleValue = A } : null;
            }
        }

        public static void Run(string[] args)
        {
            string formula = args.Length > 0 ? args[0] : "if(a > 2; \"big\"; \"small\")";
            // The invariant culture makes "2.5" parse the same on every machine. A malformed
            // second argument throws FormatException.
            Variables variables = new Variables { A = args.Length > 1 ? double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 3 };
            using (Parser parser = new Parser())
            {
                parser.SetVariableList(variables);
                ParseResult result = parser.Parse(formula);
                // The ?? operator shows "(no value)" when the result carries no value.
                Console.WriteLine("{0} (a = {1}) -> {2} [{3}]", formula, variables.A, result.Value ?? "(no value)", result.State);
                if (result.IsLastErrorPositionAvailable)
                {
                    Console.WriteLine("error at line {0}, column {1}, length {2}", result.LastErrorLineNumber, result.LastErrorColumnNumber, result.LastErrorLength);
                }
                Print(parser.GetParseTree(), "");
            }
        }

        /// <summary>
        /// Depth-first preorder walk in which each level adds two spaces of indent. A null node or
        /// a node with no Name ends its branch, so its children are skipped too.
        /// </summary>
        private static void Print(TreeNode node, string indent)
        {
            if (node == null || node.Name == null)
            {
                return;
            }
            Console.WriteLine("{0}{1} ({2}) = {3}", indent, node.Name, node.TokenType, node.SubResult ?? "-");
            if (node.Children != null)
            {
                foreach (TreeNode child in node.Children)
                {
                    Print(child, indent + "  ");
                }
            }
        }
    }
}
