/*
 * Checks the formula engine's precedence, string, comparison, branching and error rules through
 * SParserWrapper. Run builds a fixed variable list, applies an optional setup to the wrapper,
 * evaluates and returns the status code. Value requires status 0 and renders a double result in
 * invariant culture or a string result in single quotes, so each case compares one string. The
 * error tests also require result Type -1, meaning no value was produced.
 */
using System;
using System.Globalization;
using MiveTra.Base.Parser.Wrapper;
using Xunit;

namespace MiveTra.Base.Parser.Tests
{
    /// <summary>The language rules and error paths of the formula engine, through the wrapper.</summary>
    public class EngineRulesTests
    {
        private static int Run(string formula, out DiverseWrapper result, Action<SParserWrapper> setup = null)
        {
            // x is 5.0 and s is "text"; missing maps to null so the inquiry returns 2, broken
            // throws from the list, and odd is an int that the list turns into a DiverseWrapper of
            // Type 7 with no value.
            DictionaryVarList lList = new DictionaryVarList();
            lList.Values["x"] = 5.0;
            lList.Values["s"] = "text";
            lList.Values["missing"] = null;
            lList.Values["broken"] = new InvalidOperationException("lookup");
            lList.Values["odd"] = 7;
            using (SParserWrapper lWrapper = new SParserWrapper())
            {
                lWrapper.SetVarList(lList);
                if (setup != null)
                {
                    // Setup runs after the list is set and before evaluation, so settings like
                    // epsilon apply to this formula.
                    setup(lWrapper);
                }
                int lStatus;
                lWrapper.ParseAndEvaluate(formula, out result, out lStatus, true);
                return lStatus;
            }
        }

        private static string Value(string formula)
        {
            DiverseWrapper lResult;
            Assert.Equal(0, Run(formula, out lResult));
            // Type 0 means a double; any other type is shown as a string, e.g. 1 + 2 * 3 ^ 2 gives
            // "19" while IF(...; 'big'; ...) gives "'big'".
            return lResult.Type == 0 ? lResult.DoubleValue.ToString(CultureInfo.InvariantCulture) : "'" + lResult.StringValue + "'";
        }

        /// <summary>
        /// Traces: 1 + 2 * 9 = 19; -2^2 = -4 so power binds tighter than sign; 2^3^2 = 2^9 = 512 so
        /// power is right-associative; 0.5 * 16 / 0.5 = 16; 8 - 3 - 2 = 3 so minus is
        /// left-associative.
        /// </summary>
        [Theory]
        [InlineData("1 + 2 * 3 ^ 2", "19")]
        [InlineData("-2^2", "-4")]
        [InlineData("2^3^2", "512")]
        [InlineData("2^-1 * (1 + 1.5e1) / .5", "16")]
        [InlineData("8 - 3 - 2", "3")]
        public void ArithmeticFollowsPrecedenceAndAssociativity(string formula, string expected)
        {
            Assert.Equal(expected, Value(formula));
        }

        /// <summary>
        /// &amp; joins values as text, so 1.5 &amp; x gives "1.55"; 1 + 2 &amp; 'x' is '3x' so +
        /// binds tighter than &amp;; 'B' &lt; 'a' holds; a gap of 1e-11 still compares equal; and
        /// binds tighter than or; IF skips the untaken 1 / 0; mid is 1-based; x + 4 = 9 falls
        /// outside interval(2; 5) and takes default.
        /// </summary>
        [Theory]
        [InlineData("'a\\n' & \"b\\\"c\\t\" & 1.5 & x", "'a\\nb\"c\t1.55'")]
        [InlineData("1 + 2 & 'x' = '3x'", "1")]
        [InlineData("'abc' < 'abd' and 'B' < 'a'", "1")]
        [InlineData("0.1 + 0.2 = 0.3", "1")]
        [InlineData("1 <> 1 + 1e-11", "0")]
        [InlineData("x >= 5 and x <= 5 and not x > 5", "1")]
        [InlineData("1 or 0 and 0", "1")]
        [InlineData("1 xor 1", "0")]
        [InlineData("IF(x > 2; 'big'; 1 / 0)", "'big'")]
        [InlineData("min('b'; 'a') & max(2; 3) & round(2.345; 2) & mid('hello'; 2; 3)", "'a32.35ell'")]
        [InlineData("switch(x; case(1; 'one'); case(interval(2; 5); 'some'); default('many'))", "'some'")]
        [InlineData("switch(x + 4; case(1; 'one'); case(interval(2; 5); 'some'); default('many'))", "'many'")]
        [InlineData("switch(s; case('text'; 1); default(2))", "1")]
        public void StringsComparisonsLogicAndBranches(string formula, string expected)
        {
            Assert.Equal(expected, Value(formula));
        }

        [Fact]
        public void EpsilonWidensEquality()
        {
            DiverseWrapper lResult;
            // With the default tolerance 5 and 5.001 differ; an epsilon of 0.01 makes both = and
            // >= treat them as equal.
            Assert.Equal(0, Run("x = 5.001", out lResult));
            Assert.Equal(0.0, lResult.DoubleValue);
            Assert.Equal(0, Run("x = 5.001 and x >= 5.001", out lResult, w => w.SetEpsilon(0.01)));
            Assert.Equal(1.0, lResult.DoubleValue);
        }

        /// <summary>
        /// Each row pairs a failing formula with the status it must give, e.g. 1 / (x - 5) divides
        /// by zero because x is 5, odd fails on the unknown Type 7, and broken shows that an
        /// exception thrown by the variable list becomes status 500 instead of escaping.
        /// </summary>
        [Theory]
        [InlineData("1 / (x - 5)", 101)]
        [InlineData("sqrt(-1)", 102)]
        [InlineData("(-8) ^ (1 / 3)", 102)]
        [InlineData("tan(pi() / 2)", 103)]
        [InlineData("switch(x; case(1; 2))", 103)]
        [InlineData("asin(2)", 104)]
        [InlineData("10 ^ 400", 100)]
        [InlineData("unknown + 1", 201)]
        [InlineData("missing", 203)]
        [InlineData("odd", 300)]
        [InlineData("broken", 500)]
        [InlineData("s + 1", 301)]
        [InlineData("switch(x; case('5'; 1))", 301)]
        [InlineData("s * s", 302)]
        [InlineData("num('abc')", 400)]
        [InlineData("foo(1)", 401)]
        [InlineData("sqrt(1; 2)", 402)]
        [InlineData("mod(1)", 403)]
        [InlineData("round(1; 2; 3)", 404)]
        [InlineData("sqrt(s)", 405)]
        public void SemanticErrorsGiveTheirStatusAndNoValue(string formula, int status)
        {
            DiverseWrapper lResult;
            Assert.Equal(status, Run(formula, out lResult));
            Assert.Equal(-1, lResult.Type);
        }

        [Fact]
        public void MissingVariableListAndEmptyFormulaAreReported()
        {
            using (SParserWrapper lWrapper = new SParserWrapper())
            {
                DiverseWrapper lResult;
                int lStatus;
                // Without any variable list a variable reference gives 202; a formula of only
                // whitespace gives 1 and leaves no parse tree.
                lWrapper.ParseAndEvaluate("a + 1", out lResult, out lStatus, true);
                Assert.Equal(202, lStatus);
                lWrapper.ParseAndEvaluate("  \n ", out lResult, out lStatus, true);
                Assert.Equal(1, lStatus);
                Assert.Null(lWrapper.GetParseTree());
            }
        }

        /// <summary>
        /// Columns are 1-based and a tab moves to the next tab stop: with size 8, two tabs put ) at
        /// column 17; with size 4, x is at 1, the tab moves + to 5 and the second tab puts ) at 9.
        /// Errors at end of input report length 0.
        /// </summary>
        [Theory]
        [InlineData("1 +", 8, 1141, 1, 4, 0)]
        [InlineData("(1 + 2", 8, 1120, 1, 7, 0)]
        [InlineData("1 2", 8, 1120, 1, 3, 1)]
        [InlineData("1 + and", 8, 1140, 1, 5, 3)]
        [InlineData("1 $ 2", 8, 1150, 1, 3, 1)]
        [InlineData("1 +\n  'abc", 8, 1110, 2, 3, 4)]
        [InlineData("\"a\\q\"", 8, 1110, 1, 3, 2)]
        [InlineData("1.e3", 8, 1110, 1, 3, 1)]
        [InlineData("1 +\r\n\t\t)", 8, 1140, 2, 17, 1)]
        [InlineData("x\t+ \t)", 4, 1140, 1, 9, 1)]
        public void SyntaxErrorsReportCodeAndPosition(string formula, int tabSize, int status, int line, int column, int length)
        {
            using (SParserWrapper lWrapper = new SParserWrapper())
            {
                lWrapper.SetTabSize(tabSize);
                int lStatus;
                lWrapper.ParseAndEvaluate(formula, out lStatus);
                Assert.Equal(status, lStatus);
                Assert.True(lWrapper.IsLastErrorPositionAvailable);
                Assert.Equal(new[] { line, column, length }, new[] { lWrapper.LastErrorLineNumber, lWrapper.LastErrorColumnNumber, lWrapper.LastErrorStringLength });
                Assert.Null(lWrapper.GetParseTree());
            }
        }
    }
}
