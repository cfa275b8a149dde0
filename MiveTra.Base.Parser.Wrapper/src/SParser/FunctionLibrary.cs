/*
 * Holds the built-in functions and picks the overload that fits each call. The static constructor
 * registers every function through Add, which groups overloads under one name in the order they
 * are registered. Call first narrows the overloads by argument count, then by whether each
 * argument is a double, and runs the first one that fits. The bodies read their arguments through
 * D and S, and they report domain failures by throwing FormulaException through Fail and the small
 * checkers below.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fentavan.SParser
{
    ///<summary>
    /// The built-in functions. A function may have overloads by argument count and by argument type
    /// ('d' double, 's' string). Names are case-insensitive.
    ///</summary>
    internal static class FunctionLibrary
    {
        private class Overload
        {
            /// <summary>
            /// One letter per parameter, so its length is the arity: 'sdd' takes a string and two
            /// doubles.
            /// </summary>
            public string Types;
            public Func<object[], object> Body;
        }

        private static readonly Dictionary<string, List<Overload>> _Functions = new Dictionary<string, List<Overload>>(StringComparer.OrdinalIgnoreCase);

        static FunctionLibrary()
        {
            Add("pi", "", a => Math.PI);
            Add("abs", "d", a => Math.Abs(D(a, 0)));
            Add("sqrt", "d", a => D(a, 0) < 0 ? Fail(Status.NoRealResult, "sqrt of a negative number") : Math.Sqrt(D(a, 0)));
            Add("exp", "d", a => Math.Exp(D(a, 0)));
            Add("ln", "d", a => Math.Log(Positive(D(a, 0))));
            Add("log", "d", a => Math.Log10(Positive(D(a, 0))));
            // The base must be above 0 and not 1; log(8; 2) gives 3.
            Add("log", "dd", a => D(a, 1) <= 0 || D(a, 1) == 1 ? Fail(Status.ValueOutOfDomain, "log base out of domain") : Math.Log(Positive(D(a, 0)), D(a, 1)));
            Add("sin", "d", a => Math.Sin(D(a, 0)));
            Add("cos", "d", a => Math.Cos(D(a, 0)));
            // tan fails where the cosine is within 1e-12 of zero.
            Add("tan", "d", a => Math.Abs(Math.Cos(D(a, 0))) < 1e-12 ? Fail(Status.UndefinedResult, "tan is undefined here") : Math.Tan(D(a, 0)));
            Add("asin", "d", a => Math.Asin(Unit(D(a, 0))));
            Add("acos", "d", a => Math.Acos(Unit(D(a, 0))));
            Add("atan", "d", a => Math.Atan(D(a, 0)));
            // Halves round away from zero: round(2.5) is 3 and round(-2.5) is -3.
            Add("round", "d", a => Math.Round(D(a, 0), MidpointRounding.AwayFromZero));
            // The digit count is limited to a whole number from 0 to 15.
            Add("round", "dd", a => Math.Round(D(a, 0), Count(D(a, 1), 15), MidpointRounding.AwayFromZero));
            Add("floor", "d", a => Math.Floor(D(a, 0)));
            Add("ceil", "d", a => Math.Ceiling(D(a, 0)));
            // The result keeps the sign of the dividend: mod(-7; 3) is -1.
            Add("mod", "dd", a => D(a, 1) == 0 ? Fail(Status.DivisionByZero, "mod by zero") : D(a, 0) % D(a, 1));
            Add("min", "dd", a => Math.Min(D(a, 0), D(a, 1)));
            // Strings compare by ordinal character codes, so 'B' counts as less than 'a'; the
            // chosen argument itself is returned.
            Add("min", "ss", a => string.CompareOrdinal(S(a, 0), S(a, 1)) <= 0 ? a[0] : a[1]);
            Add("max", "dd", a => Math.Max(D(a, 0), D(a, 1)));
            Add("max", "ss", a => string.CompareOrdinal(S(a, 0), S(a, 1)) >= 0 ? a[0] : a[1]);
            Add("len", "s", a => (double)S(a, 0).Length);
            Add("upper", "s", a => S(a, 0).ToUpperInvariant());
            Add("lower", "s", a => S(a, 0).ToLowerInvariant());
            Add("trim", "s", a => S(a, 0).Trim());
            Add("left", "sd", a => S(a, 0).Substring(0, Math.Min(Count(D(a, 1), int.MaxValue), S(a, 0).Length)));
            // right('abc'; 2) starts at 3 - 2 = 1 and gives 'bc'; a count above the length gives
            // the whole text.
            Add("right", "sd", a => S(a, 0).Substring(S(a, 0).Length - Math.Min(Count(D(a, 1), int.MaxValue), S(a, 0).Length)));
            Add("mid", "sdd", a => Mid(S(a, 0), D(a, 1), D(a, 2)));
            // Hands the value to FormulaEvaluator.ToText.
            Add("str", "d", a => FormulaEvaluator.ToText(a[0]));
            Add("num", "s", a => Num(S(a, 0)));
        }

        private static void Add(string name, string types, Func<object[], object> body)
        {
            List<Overload> lOverloads;
            if (!_Functions.TryGetValue(name, out lOverloads))
            {
                lOverloads = new List<Overload>();
                _Functions.Add(name, lOverloads);
            }
            lOverloads.Add(new Overload { Types = types, Body = body });
        }

        ///<summary>
        /// Calls a function. A count no overload takes gives 402/403 when all overloads take one count,
        /// 404 when they take several; the right count with wrong types gives 405.
        ///</summary>
        public static object Call(string name, object[] arguments)
        {
            List<Overload> lOverloads;
            if (!_Functions.TryGetValue(name, out lOverloads))
            {
                throw new FormulaException(Status.FunctionUnknown, "unknown function " + name);
            }
            // Example: round takes 1 or 2 arguments, so round(1;2;3) gets 404, while sqrt(1;2) and
            // pi(1) get 402.
            List<Overload> lByCount = lOverloads.Where(x => x.Types.Length == arguments.Length).ToList();
            if (lByCount.Count == 0)
            {
                List<int> lCounts = lOverloads.Select(x => x.Types.Length).Distinct().ToList();
                if (lCounts.Count > 1)
                {
                    throw new FormulaException(Status.WrongArgumentCount, name + " takes no " + arguments.Length + " arguments");
                }
                throw arguments.Length > lCounts[0]
                    ? new FormulaException(Status.TooManyArguments, "too many arguments for " + name)
                    : new FormulaException(Status.TooFewArguments, "too few arguments for " + name);
            }
            foreach (Overload lOverload in lByCount)
            {
                bool lMatch = true;
                for (int i = 0; i < arguments.Length; i++)
                {
                    // A 'd' slot needs a double and an 's' slot takes any argument that is not a
                    // double; the first overload in registration order that fits wins.
                    lMatch &= (lOverload.Types[i] == 'd') == (arguments[i] is double);
                }
                if (lMatch)
                {
                    return lOverload.Body(arguments);
                }
            }
            throw new FormulaException(Status.ParametersMatchNoOverload, "no overload of " + name + " takes these types");
        }

        private static double D(object[] arguments, int index)
        {
            return (double)arguments[index];
        }

        private static string S(object[] arguments, int index)
        {
            return (string)arguments[index];
        }

        /// <summary>
        /// Declared to return double so it can stand in a ternary beside a double result; it always
        /// throws.
        /// </summary>
        private static double Fail(int status, string message)
        {
            throw new FormulaException(status, message);
        }

        private static double Positive(double value)
        {
            return value > 0 ? value : Fail(Status.ValueOutOfDomain, "logarithm of a number not above zero");
        }

        private static double Unit(double value)
        {
            return Math.Abs(value) <= 1 ? value : Fail(Status.ValueOutOfDomain, "argument outside [-1, 1]");
        }

        ///<summary> A whole number from 0 to max (a count or a digit number). </summary>
        private static int Count(double value, int max)
        {
            // NaN fails too, since NaN is never equal to its own floor.
            if (value < 0 || value > max || value != Math.Floor(value))
            {
                Fail(Status.ValueOutOfDomain, "not a whole number from 0 to " + max);
            }
            return (int)value;
        }

        ///<summary> mid(text; start; length): start counts from 1. </summary>
        private static string Mid(string text, double start, double length)
        {
            // mid('hello'; 2; 3) gives 'ell': the substring starts at index 1 and its length is
            // min(3; 5 - 2 + 1).
            int lStart = Count(start, int.MaxValue);
            if (lStart < 1)
            {
                Fail(Status.ValueOutOfDomain, "mid starts at 1");
            }
            // A start past the end gives empty text without checking the length argument.
            if (lStart > text.Length)
            {
                return string.Empty;
            }
            return text.Substring(lStart - 1, Math.Min(Count(length, int.MaxValue), text.Length - lStart + 1));
        }

        private static double Num(string text)
        {
            double lValue;
            // Surrounding spaces are ignored and only '.' is read as the decimal point, so '1e3'
            // gives 1000 but '1,5' fails.
            if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lValue))
            {
                throw new FormulaException(Status.FunctionFailure, "'" + text + "' is no number");
            }
            return lValue;
        }
    }
}
