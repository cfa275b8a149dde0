using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Fentavan.SParser;

namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// The part of the wrapper that hands formulas, trees and variables between the caller and the native parser.
    ///</summary>
    public partial class SParserWrapper
    {
        /// <summary>
        /// Computes the result of a formula
        /// </summary>
        /// <param name="formula">The formula to evaluate</param>
        /// <param name="result">The container for the result of the evaluation; Type -1 when there is no value</param>
        /// <param name="statusCode">A code for the execution status  </param>
        /// <param name="evaluate">false checks the syntax only</param>
        public unsafe void ParseAndEvaluate(string formula, out DiverseWrapper result, out int statusCode, bool evaluate)
        {
            object value;
            ErrorPosition position;
            statusCode = _PSParser->parseAndEvaluate(formula, evaluate, out value, out position);
            result = ToWrapper(value);

            this._isLastErrorPositionAvailable = position.Available;
            this._lastErrorLineNumber = position.Line;
            this._lastErrorColumnNumber = position.Column;
            this._lastErrorStringLength = position.Length;
        }

        ///<summary> The parse tree of the last formula, with the evaluated values; null when there is none. </summary>
        public unsafe TreeNodeWrapper GetParseTree()
        {
            return _PSParser->getParseTree(null);
        }

        ///<summary> The parse tree of the given formula (not evaluated); null when it cannot be parsed. </summary>
        public unsafe TreeNodeWrapper GetParseTree(string formula)
        {
            return _PSParser->getParseTree(formula ?? string.Empty);
        }

        ///<summary> The names of the variables of the last formula, in order of first use. </summary>
        public unsafe IEnumerable<string> GetVarNames()
        {
            return _PSParser->getVarNames();
        }

        ///<summary> 0 and the value the variable had in the last evaluation; 1 when it was not asked for. </summary>
        public unsafe int RetrieveVariableValue(string name, out DiverseWrapper value)
        {
            object lValue;
            if (_PSParser->getVariableValue(name, out lValue))
            {
                value = ToWrapper(lValue);
                return 0;
            }
            value = null;
            return 1;
        }

        private static DiverseWrapper ToWrapper(object value)
        {
            DiverseWrapper result = new DiverseWrapper { Type = -1 };
            if (value is double)
            {
                result.Type = 0;
                result.DoubleValue = (double)value;
            }
            else if (value is string)
            {
                result.Type = 1;
                result.StringValue = (string)value;
            }
            return result;
        }

        private unsafe void ReleaseNativeParser()
        {
            if (_PSParser != null)
            {
                _PSParser->Destroy();
                Marshal.FreeHGlobal(new IntPtr(_PSParser));
                _PSParser = null;
            }
        }
    }
}
