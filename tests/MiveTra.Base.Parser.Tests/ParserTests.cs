/*
 * Exercises the Parser API as callers use it: Parse with and without evaluation, the resulting
 * ParseResult, the parse tree, the variable provider and the tab, epsilon and cache settings.
 * Provider records each name it is asked for and answers a, b, a throwing name and null for the
 * rest. NewParser attaches a fresh Provider and hands it back so tests can check which names were
 * inquired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MiveTra.Base.Parser.Tests
{
    /// <summary>The parser as a program uses it.</summary>
    public class ParserTests
    {
        private class Provider : IVariableListProvider
        {
            /// <summary>
            /// Records inquiries in order, letting tests prove a variable is asked once or not at
            /// all.
            /// </summary>
            public readonly List<string> Asked = new List<string>();

            public Variable SetVariable(string name)
            {
                Asked.Add(name);
                switch (name)
                {
                    case "a":
                        return new Variable { VariableType = VariableType.Double, DoubleValue = 3 };
                    case "b":
                        return new Variable { VariableType = VariableType.String, StringValue = "x" };
                    case "fails":
                        throw new InvalidOperationException("provider down");
                    default:
                        // Returning null is how the parser is told the name does not exist, which
                        // the tests expect as UnknownVariable.
                        return null;
                }
            }
        }

        private static Parser NewParser(out Provider provider)
        {
            Parser lParser = new Parser();
            provider = new Provider();
            lParser.SetVariableList(provider);
            return lParser;
        }

        [Fact]
        public void ParseEvaluatesToValueOrReportsTheError()
        {
            Provider lProvider;
            using (Parser lParser = NewParser(out lProvider))
            {
                // a is 3, so (3 + 1) * 2 = 8; on success every error position field is 0.
                ParseResult lResult = lParser.Parse("(a + 1) * 2");
                Assert.Equal(StatusCode.Ok, lResult.State);
                Assert.Equal(VariableType.Double, lResult.ValueType);
                Assert.Equal(8.0, lResult.Value);
                Assert.False(lResult.IsLastErrorPositionAvailable);
                Assert.Equal(0, lResult.LastErrorColumnNumber + lResult.LastErrorLineNumber + lResult.LastErrorLength);

                lResult = lParser.Parse("b & \"y\"");
                Assert.Equal(VariableType.String, lResult.ValueType);
                Assert.Equal("xy", lResult.Value);

                // 3 / (3 - 3) fails during evaluation, so Value is null and no source position is
                // given.
                lResult = lParser.Parse("a / (a - 3)");
                Assert.Equal(StatusCode.DivisionByZero, lResult.State);
                Assert.Null(lResult.Value);
                Assert.False(lResult.IsLastErrorPositionAvailable);

                lResult = lParser.Parse("a +\n  (b");
                Assert.Equal(StatusCode.MismatchedToken, lResult.State);
                Assert.True(lResult.IsLastErrorPositionAvailable);
                Assert.Equal(2, lResult.LastErrorLineNumber);
                Assert.Equal(5, lResult.LastErrorColumnNumber);
            }
        }

        [Fact]
        public void SyntaxCheckOnlyEvaluatesNothing()
        {
            Provider lProvider;
            using (Parser lParser = NewParser(out lProvider))
            {
                // Passing false only checks syntax: the provider is never asked, no division is
                // done and Value stays null, yet an incomplete formula still fails.
                ParseResult lResult = lParser.Parse("unknown / 0", false);
                Assert.Equal(StatusCode.Ok, lResult.State);
                Assert.Null(lResult.Value);
                Assert.Empty(lProvider.Asked);
                Assert.Equal(StatusCode.NoViableAltEndOfFile, lParser.Parse("unknown /", false).State);
            }
        }

        [Fact]
        public void ParseTreeShowsNodesAndSubResults()
        {
            Provider lProvider;
            using (Parser lParser = NewParser(out lProvider))
            {
                // a is 3 > 2, so the then branch runs; the comparison node holds "1" and a holds
                // "3".
                Assert.Equal("big", lParser.Parse("if(a > 2; \"big\"; 'small')").Value);
                TreeNode lRoot = lParser.GetParseTree();
                Assert.Equal(DesignatedTokenType.BranchIf, lRoot.TokenType);
                Assert.Equal("big", lRoot.SubResult);
                // A double-quoted literal is typed ConstantEscapedString and a single-quoted one
                // ConstantString.
                Assert.Equal(new[] { DesignatedTokenType.ComparisonGreater, DesignatedTokenType.ConstantEscapedString, DesignatedTokenType.ConstantString }, lRoot.Children.Select(x => x.TokenType).ToArray());
                Assert.Equal("1", lRoot.Children[0].SubResult);
                Assert.Equal(new[] { "a", "2" }, lRoot.Children[0].Children.Select(x => x.Name).ToArray());
                Assert.Equal("3", lRoot.Children[0].Children[0].SubResult);
                // The else branch is never evaluated, so its SubResult is null; a leaf has null
                // Children rather than an empty list.
                Assert.Null(lRoot.Children[2].SubResult);
                Assert.Null(lRoot.Children[2].Children);

                // GetParseTree with a formula only parses it, so no SubResult is set; a failed
                // parse gives a node with a null Name, not a null node.
                TreeNode lOther = lParser.GetParseTree("-sqrt(4)");
                Assert.Equal(DesignatedTokenType.SignMinus, lOther.TokenType);
                Assert.Equal(DesignatedTokenType.FunctionName, lOther.Children[0].TokenType);
                Assert.Equal("sqrt", lOther.Children[0].Name);
                Assert.Null(lOther.SubResult);
                Assert.Null(lParser.GetParseTree("1 +").Name);
                // The argumentless overload still returns the tree of the last Parse call, so the
                // parse-only calls above do not replace it.
                Assert.Equal("if", lParser.GetParseTree().Name);
            }
        }

        [Fact]
        public void VariablesComeFromTheProvider()
        {
            using (Parser lParser = new Parser())
            {
                // With no provider any variable gives InquiryFailure.
                Assert.Equal(StatusCode.InquiryFailure, lParser.Parse("a").State);
                Provider lProvider = new Provider();
                lParser.SetVariableList(lProvider);
                Assert.Equal(StatusCode.Ok, lParser.Parse("a + len(b) * a").State);
                Assert.Equal(new[] { "a", "b" }, lParser.UsedVariables.ToArray());
                // a appears twice but is asked once; names are listed in first-use order.
                Assert.Equal(new[] { "a", "b" }, lProvider.Asked.ToArray());
                Variable lVariable = lParser.GetVariable("b");
                Assert.Equal(VariableType.String, lVariable.VariableType);
                Assert.Equal("x", lVariable.StringValue);
                Assert.Null(lParser.GetVariable("c"));
                // A null answer from the provider gives UnknownVariable, and a throwing provider
                // gives InquiryFailure.
                Assert.Equal(StatusCode.UnknownVariable, lParser.Parse("c").State);
                Assert.Equal(StatusCode.InquiryFailure, lParser.Parse("fails").State);
            }
        }

        [Fact]
        public void TuningSettingsTakeEffect()
        {
            Provider lProvider;
            using (Parser lParser = NewParser(out lProvider))
            {
                Assert.Equal(8, lParser.TabSize);
                lParser.TabSize = 2;
                // With tab size 2 the two tabs advance to column 5, where $ is rejected.
                Assert.Equal(5, lParser.Parse("\t\t$").LastErrorColumnNumber);
                // 3 and 3.01 compare unequal by default and equal once Epsilon is 0.1.
                Assert.Equal(0.0, lParser.Parse("a = 3.01").Value);
                lParser.Epsilon = 0.1;
                Assert.Equal(0.1, lParser.Epsilon);
                Assert.Equal(1.0, lParser.Parse("a = 3.01").Value);

                // Results and UsedVariables must be the same with the cache off and with room for
                // one entry, where alternating formulas keep displacing each other; after
                // ClearCache the tree is rebuilt from the formula.
                foreach (int lSize in new[] { 0, 1 })
                {
                    lParser.CacheSize = lSize;
                    Assert.Equal(lSize, lParser.CacheSize);
                    Assert.Equal(6.0, lParser.Parse("a * 2").Value);
                    Assert.Equal(4.0, lParser.Parse("a + 1").Value);
                    Assert.Equal(6.0, lParser.Parse("a * 2").Value);
                    Assert.Equal(new[] { "a" }, lParser.UsedVariables.ToArray());
                    lParser.ClearCache();
                    Assert.Equal("a", lParser.GetParseTree("a * 2").Children[0].Name);
                }
            }
        }
    }
}
