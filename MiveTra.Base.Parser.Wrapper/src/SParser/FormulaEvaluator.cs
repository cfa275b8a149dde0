/*
 * Evaluates a parsed formula tree recursively. Evaluate wraps Compute, rejects NaN and infinite
 * numbers, and records each node's value in Results. Compute handles constants, variables,
 * functions, if, switch and unary operators directly. Every other node is treated as a binary
 * operator whose operands must share one type. Variables are fetched from the wrapper variable
 * list once per evaluator and cached in VarValues, and numbers are compared with a tolerance of
 * epsilon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MiveTra.Base.Parser.Wrapper;

namespace Fentavan.SParser
{
    ///<summary>
    /// Evaluates a parsed formula. Values are double or string; a truth value is a double (0 false,
    /// else true; results 1 or 0). Every evaluated node's value is kept in Results for the tree export.
    ///</summary>
    internal class FormulaEvaluator
    {
        /// <summary>
        /// This is the tolerance of every comparison: numbers whose difference is at most epsilon
        /// count as equal.
        /// </summary>
        private readonly double _Epsilon;
        private readonly IWrapperVarList _VarList;

        public FormulaEvaluator(double epsilon, IWrapperVarList varList)
        {
            _Epsilon = epsilon;
            _VarList = varList;
            // Results and VarValues are never cleared, so they hold every value seen during this
            // evaluator's lifetime.
            Results = new Dictionary<Node, object>();
            VarValues = new Dictionary<string, object>();
        }

        public Dictionary<Node, object> Results { get; private set; }

        public Dictionary<string, object> VarValues { get; private set; }

        ///<summary> Number to text, culture-invariant (also used for the tree and for '&amp;'). </summary>
        public static string ToText(object value)
        {
            // Doubles are formatted culture-invariant and strings are returned as they are. For
            // example, 2.5 always becomes "2.5", even under a culture that writes "2,5".
            return value is double ? ((double)value).ToString(CultureInfo.InvariantCulture) : (string)value;
        }

        public object Evaluate(Node node)
        {
            object lValue = Compute(node);
            if (lValue is double)
            {
                double lNumber = (double)lValue;
                // Math.Pow(-8, 0.5) gives NaN and is reported as NoRealResult. Math.Pow(10, 400)
                // gives infinity and is reported as MathematicFailure.
                if (double.IsNaN(lNumber))
                {
                    throw new FormulaException(Status.NoRealResult, node.Name + " has no real result");
                }
                if (double.IsInfinity(lNumber))
                {
                    throw new FormulaException(Status.MathematicFailure, node.Name + " overflows");
                }
            }
            // Only values that pass the checks are recorded, so a failing node leaves no entry.
            Results[node] = lValue;
            return lValue;
        }

        private object Compute(Node node)
        {
            switch (node.Type)
            {
                case NodeType.ConstantNumber:
                case NodeType.ConstantString:
                case NodeType.ConstantEscapedString:
                    return node.Constant;
                case NodeType.VariableName:
                    return GetVariable(node.Name);
                case NodeType.FunctionName:
                    object[] lArguments = new object[node.Children.Length];
                    for (int i = 0; i < lArguments.Length; i++)
                    {
                        // Arguments are evaluated left to right before the function is called.
                        lArguments[i] = Evaluate(node.Children[i]);
                    }
                    return FunctionLibrary.Call(node.Name, lArguments);
                case NodeType.BranchIf:
                    // Children are the condition, the then-branch and the else-branch. Only the
                    // chosen branch is evaluated, so the other one can neither fail nor appear in
                    // Results.
                    return Evaluate(node.Children[Truth(Number(node, Evaluate(node.Children[0]))) ? 1 : 2]);
                case NodeType.BranchSwitch:
                    return Switch(node);
                case NodeType.SignPlus:
                    return Number(node, Evaluate(node.Children[0]));
                case NodeType.SignMinus:
                    return -Number(node, Evaluate(node.Children[0]));
                case NodeType.LogicNot:
                    return Truth(Number(node, Evaluate(node.Children[0]))) ? 0.0 : 1.0;
                case NodeType.StringOperatorAnd:
                    // Both sides are converted to text, so 1 & "a" gives "1a" and not a type
                    // error.
                    return ToText(Evaluate(node.Children[0])) + ToText(Evaluate(node.Children[1]));
            }
            // Both operands are always evaluated, so and, or and xor do not short-circuit. A
            // string operand fails them with WrongType.
            object lLeft = Evaluate(node.Children[0]);
            object lRight = Evaluate(node.Children[1]);
            // Mixing types, such as 1 = "1", is IncompatibleTypes and never a false result.
            if (lLeft.GetType() != lRight.GetType())
            {
                throw new FormulaException(Status.IncompatibleTypes, "operands of '" + node.Name + "' differ in type");
            }
            // This relies on every comparison node type being numbered at or above
            // ComparisonGreater.
            if (node.Type >= NodeType.ComparisonGreater)
            {
                return Compare(node.Type, lLeft, lRight) ? 1.0 : 0.0;
            }
            double lA = Number(node, lLeft);
            double lB = Number(node, lRight);
            switch (node.Type)
            {
                case NodeType.LogicAnd:
                    return Truth(lA) && Truth(lB) ? 1.0 : 0.0;
                case NodeType.LogicOr:
                    return Truth(lA) || Truth(lB) ? 1.0 : 0.0;
                case NodeType.LogicXor:
                    return Truth(lA) != Truth(lB) ? 1.0 : 0.0;
                case NodeType.OperatorPlus:
                    return lA + lB;
                case NodeType.OperatorMinus:
                    return lA - lB;
                case NodeType.OperatorMultiplication:
                    return lA * lB;
                case NodeType.OperatorDivision:
                    // Division by an exact zero is an error. A tiny nonzero divisor can still
                    // overflow and then fail in Evaluate.
                    if (lB == 0)
                    {
                        throw new FormulaException(Status.DivisionByZero, "division by zero");
                    }
                    return lA / lB;
                case NodeType.OperatorPower:
                    // Zero to a negative power would give infinity, so it is reported as division
                    // by zero.
                    if (lA == 0 && lB < 0)
                    {
                        throw new FormulaException(Status.DivisionByZero, "zero to a negative power");
                    }
                    return Math.Pow(lA, lB);
            }
            throw new FormulaException(Status.UnknownError, "unknown node " + node.Type);
        }

        private static bool Truth(double value)
        {
            // Any nonzero value is true, including NaN and negative numbers.
            return value != 0;
        }

        private static double Number(Node node, object value)
        {
            if (!(value is double))
            {
                throw new FormulaException(Status.WrongType, "'" + node.Name + "' takes no string");
            }
            return (double)value;
        }

        ///<summary> Compares two values of one type: doubles within epsilon, strings ordinal. </summary>
        private bool Compare(int type, object left, object right)
        {
            int lOrder;
            if (left is double)
            {
                double lDifference = (double)left - (double)right;
                // Differences within epsilon count as equal. For example, with epsilon 1e-9, 0.1 +
                // 0.2 compared with 0.3 differs by about 5.5e-17, so the values are equal.
                lOrder = Math.Abs(lDifference) <= _Epsilon ? 0 : Math.Sign(lDifference);
            }
            else
            {
                // The ordinal comparison is case-sensitive and independent of culture.
                lOrder = Math.Sign(string.CompareOrdinal((string)left, (string)right));
            }
            switch (type)
            {
                case NodeType.ComparisonGreater:
                    return lOrder > 0;
                case NodeType.ComparisonGreaterOrEqual:
                    return lOrder >= 0;
                case NodeType.ComparisonLess:
                    return lOrder < 0;
                case NodeType.ComparisonLessOrEqual:
                    return lOrder <= 0;
                case NodeType.ComparisonEqual:
                    return lOrder == 0;
                default:
                    // Every other type value is treated as not-equal.
                    return lOrder != 0;
            }
        }

        ///<summary>
        /// switch(value; case(label; result); case(interval(low; high); result); default(result)):
        /// the first matching case wins; interval bounds are included.
        ///</summary>
        private object Switch(Node node)
        {
            object lSelector = Evaluate(node.Children[0]);
            for (int i = 1; i < node.Children.Length; i++)
            {
                Node lCase = node.Children[i];
                // A child that is not a BranchCase is the default, which always matches, so a
                // default placed before other cases hides them.
                bool lMatch = true;
                if (lCase.Type == NodeType.BranchCase)
                {
                    Node lLabel = lCase.Children[0];
                    if (lLabel.Type == NodeType.BranchInterval)
                    {
                        // Interval labels require a numeric selector. The bounds are included with
                        // the epsilon tolerance, so a selector of 5 matches interval(1; 5).
                        double lValue = Number(lLabel, lSelector);
                        double lLow = Number(lLabel, Evaluate(lLabel.Children[0]));
                        double lHigh = Number(lLabel, Evaluate(lLabel.Children[1]));
                        lMatch = Compare(NodeType.ComparisonGreaterOrEqual, lValue, lLow) && Compare(NodeType.ComparisonLessOrEqual, lValue, lHigh);
                        // The interval label gets 1 or 0 in Results, for the tree export.
                        Results[lLabel] = lMatch ? 1.0 : 0.0;
                    }
                    else
                    {
                        object lLabelValue = Evaluate(lLabel);
                        if (lLabelValue.GetType() != lSelector.GetType())
                        {
                            throw new FormulaException(Status.IncompatibleTypes, "case label and switch value differ in type");
                        }
                        lMatch = Compare(NodeType.ComparisonEqual, lSelector, lLabelValue);
                    }
                }
                if (lMatch)
                {
                    // The result is always the last child, both for a case and for the default.
                    object lResult = Evaluate(lCase.Children[lCase.Children.Length - 1]);
                    Results[lCase] = lResult;
                    return lResult;
                }
            }
            // When no case and no default matches, the result is UndefinedResult.
            throw new FormulaException(Status.UndefinedResult, "no case matches and there is no default");
        }

        ///<summary> Asks the variable list once per evaluation for each variable. </summary>
        private object GetVariable(string name)
        {
            object lValue;
            // A cached value is returned, so a variable keeps the value it had when first read.
            if (VarValues.TryGetValue(name, out lValue))
            {
                return lValue;
            }
            if (_VarList == null)
            {
                throw new FormulaException(Status.NoVariableListSpecified, "no variable list");
            }
            DiverseWrapper lWrapper;
            int lState;
            try
            {
                lState = _VarList.GetVarValue(name, out lWrapper);
            }
            catch (Exception e)
            {
                // Any exception from the variable list becomes a CustomFailure that carries only
                // the message text.
                throw new FormulaException(Status.CustomFailure, "variable list failed: " + e.Message);
            }
            switch (lState)
            {
                // A state of 0 is success. States 1 and 2 map to the statuses below, and any other
                // state is a VariableFailure.
                case 0:
                    break;
                case 1:
                    throw new FormulaException(Status.UnknownVariable, "unknown variable " + name);
                case 2:
                    throw new FormulaException(Status.InquiryFailure, "inquiry of variable " + name + " failed");
                default:
                    throw new FormulaException(Status.VariableFailure, "variable list answered " + lState);
            }
            if (lWrapper == null)
            {
                throw new FormulaException(Status.VariableFailure, "variable list gave no value");
            }
            // Wrapper type 0 yields a double and type 1 yields a string, with null turned into an
            // empty string. Any other type fails.
            if (lWrapper.Type == 0)
            {
                lValue = lWrapper.DoubleValue;
            }
            else if (lWrapper.Type == 1)
            {
                lValue = lWrapper.StringValue ?? string.Empty;
            }
            else
            {
                throw new FormulaException(Status.TypeFailure, "variable " + name + " has unknown type " + lWrapper.Type);
            }
            VarValues[name] = lValue;
            return lValue;
        }
    }
}
