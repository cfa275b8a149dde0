/*
 * Defines the numeric status codes and the exception type that the lexer, parser and function
 * library throw. A caller gets one FormulaException with a code, a message and, for syntax errors,
 * where in the text the error lies. Evaluation failures are grouped by hundreds: 1xx maths, 2xx
 * variables, 3xx types, 4xx functions and 500 custom. The codes above 1000 are the syntax errors
 * of the lexer and parser.
 */
using System;

namespace Fentavan.SParser
{
    ///<summary> The status codes of the parser (same numbers as MiveTra.Base.Parser.StatusCode). </summary>
    internal static class Status
    {
        public const int Ok = 0;
        public const int NoParseTreeProduced = 1;
        public const int UnknownError = 10;
        public const int MathematicFailure = 100;
        public const int DivisionByZero = 101;
        public const int NoRealResult = 102;
        public const int UndefinedResult = 103;
        public const int ValueOutOfDomain = 104;
        public const int VariableFailure = 200;
        public const int UnknownVariable = 201;
        public const int NoVariableListSpecified = 202;
        public const int InquiryFailure = 203;
        public const int TypeFailure = 300;
        public const int IncompatibleTypes = 301;
        public const int WrongType = 302;
        public const int FunctionFailure = 400;
        public const int FunctionUnknown = 401;
        public const int TooManyArguments = 402;
        public const int TooFewArguments = 403;
        public const int WrongArgumentCount = 404;
        public const int ParametersMatchNoOverload = 405;
        public const int CustomFailure = 500;
        /// <summary>
        /// Codes from here on are syntax errors: the lexer throws 1110 and 1150, and the parser
        /// throws 1120, 1140 and 1141.
        /// </summary>
        public const int MismatchedChar = 1110;
        public const int MismatchedToken = 1120;
        public const int NoViableAlt = 1140;
        public const int NoViableAltEndOfFile = 1141;
        public const int NoViableAltForChar = 1150;
    }

    ///<summary> Where the last syntax error lies (line and column from 1). </summary>
    internal struct ErrorPosition
    {
        /// <summary>
        /// False when the exception was built without a position, because the struct then keeps its
        /// default. Line, Column and Length are then all zero.
        /// </summary>
        public bool Available;
        public int Line;
        public int Column;
        /// <summary>
        /// Number of characters the error spans; 0 marks a point such as the end of the text.
        /// </summary>
        public int Length;
    }

    ///<summary> A syntax or evaluation error with its status code. </summary>
    internal class FormulaException : Exception
    {
        public FormulaException(int status, string message)
            : base(message)
        {
            Status = status;
        }

        public FormulaException(int status, string message, int line, int column, int length)
            : this(status, message)
        {
            Position = new ErrorPosition { Available = true, Line = line, Column = column, Length = length };
        }

        /// <summary>
        /// Private setters keep the code and the position fixed once the exception is built.
        /// </summary>
        public int Status { get; private set; }

        public ErrorPosition Position { get; private set; }
    }
}
