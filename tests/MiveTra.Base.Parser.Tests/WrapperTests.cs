/*
 * Drives SParserWrapper directly with a dictionary-backed IWrapperVarList, checking values,
 * variable lookup, replacing the list, error positions and the cache, tab and epsilon settings.
 * DictionaryVarList turns each stored value into a status and a DiverseWrapper. The test runs one
 * wrapper through a fixed sequence in which each setting is applied and then observed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.Parser.Wrapper;
using Xunit;

namespace MiveTra.Base.Parser.Tests
{
    /// <summary>A variable list over a dictionary; a name mapped to null makes the inquiry fail (2).</summary>
    internal class DictionaryVarList : IWrapperVarList
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public int GetVarValue(string name, out DiverseWrapper value)
        {
            // The out value is null on every non-zero return.
            value = null;
            object lValue;
            if (!Values.TryGetValue(name, out lValue))
            {
                return 1;
            }
            if (lValue == null)
            {
                return 2;
            }
            if (lValue is Exception)
            {
                // A stored exception is rethrown, letting tests see how the engine handles a list
                // that throws.
                throw (Exception)lValue;
            }
            if (lValue is int)
            {
                // An int is used as the Type code itself with no value, giving tests a value of a
                // type the engine does not accept.
                value = new DiverseWrapper { Type = (int)lValue };
                return 0;
            }
            // Anything that is not a string is cast to double, so stored values must be doubles or
            // strings.
            value = lValue is string ? new DiverseWrapper { Type = 1, StringValue = (string)lValue } : new DiverseWrapper { Type = 0, DoubleValue = (double)lValue };
            return 0;
        }
    }

    /// <summary>The wrapper used directly.</summary>
    public class WrapperTests
    {
        [Fact]
        public void WrapperEvaluatesWithVariablesSettingsAndErrorPositions()
        {
            DictionaryVarList lList = new DictionaryVarList();
            lList.Values["width"] = 2.5;
            using (SParserWrapper lWrapper = new SParserWrapper())
            {
                lWrapper.SetVarList(lList);
                DiverseWrapper lResult;
                int lStatus;
                // 2.5 * 4 + 2.5 = 12.5; width is used twice but GetVarNames lists it once.
                lWrapper.ParseAndEvaluate("width * 4 + width", out lResult, out lStatus, true);
                Assert.Equal(0, lStatus);
                Assert.Equal(0, lResult.Type);
                Assert.Equal(12.5, lResult.DoubleValue);
                Assert.Equal(new[] { "width" }, lWrapper.GetVarNames().ToArray());
                DiverseWrapper lVariable;
                Assert.Equal(0, lWrapper.RetrieveVariableValue("width", out lVariable));
                Assert.Equal(2.5, lVariable.DoubleValue);
                // height was never used in a formula, so retrieving it gives a non-zero status.
                Assert.NotEqual(0, lWrapper.RetrieveVariableValue("height", out lVariable));

                // a second list replaces the first one (the engine frees the old block)
                DictionaryVarList lOther = new DictionaryVarList();
                lOther.Values["width"] = "w";
                lWrapper.SetVarList(lOther);
                lWrapper.ParseAndEvaluate("width & 1", out lResult, out lStatus);
                Assert.Equal("w1", lResult.StringValue);

                lWrapper.ParseAndEvaluate("(1 +\n\t2", out lStatus);
                Assert.Equal(1120, lStatus);
                Assert.True(lWrapper.IsLastErrorPositionAvailable);
                Assert.Equal(2, lWrapper.LastErrorLineNumber);
                Assert.Equal(10, lWrapper.LastErrorColumnNumber);
                Assert.Equal(0, lWrapper.LastErrorStringLength);

                lWrapper.SetCacheSize(3);
                Assert.Equal(3, lWrapper.GetCacheSize());
                lWrapper.ClearCache();
                lWrapper.SetTabSize(4);
                Assert.Equal(4, lWrapper.GetTabSize());
                lWrapper.SetEpsilon(0.5);
                Assert.Equal(0.5, lWrapper.GetEpsilon());
                // With epsilon 0.5, 1 and 1.4 compare equal; a successful run also clears the
                // error position.
                lWrapper.ParseAndEvaluate("1 = 1.4", out lResult, out lStatus, true);
                Assert.Equal(1.0, lResult.DoubleValue);
                Assert.False(lWrapper.IsLastErrorPositionAvailable);
                Assert.Equal(0, lWrapper.LastErrorLineNumber);
            }
        }
    }
}
