namespace MiveTra.Base.Parser
{
    /// <summary>
    /// The status code returned from a parse operation.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        ///  Parsing was successful.
        /// </summary>
        Ok = 0, 

        /// <summary>
        ///  No tree generated to examine. You can get a valid parse tree in case of success or valid semantic error.
        /// </summary>
        NoParseTreeProduced = 1, 

        /// <summary>
        /// Unknown parser error.
        /// </summary>
        UnknownError = 10, 

        /// <summary>
        /// A mathematical error occured.
        /// </summary>
        MathematicFailure = 100, 

        /// <summary>
        /// A division by zero occured.
        /// </summary>
        DivisionByZero = 101, 

        /// <summary>
        /// The result is not a real number.
        /// </summary>
        NoRealResult = 102, 

        /// <summary>
        /// The result is undefined.
        /// </summary>
        UndefinedResult = 103, 

        /// <summary>
        /// A parameter is not in the domain of the function.
        /// </summary>
        ValueOutOfDomain = 104, 

        /// <summary>
        /// A variable error occured.
        /// </summary>
        VariableFailure = 200, 

        /// <summary>
        /// Unknown variable.
        /// </summary>
        UnknownVariable = 201, 

        /// <summary>
        /// No variable list specified.
        /// </summary>
        NoVariableListSpecified = 202, 

        /// <summary>
        /// The variable inquiry failed.
        /// </summary>
        InquiryFailure = 203, 

        /// <summary>
        /// Unknown type of parameter
        /// </summary>
        TypeFailure = 300, 

        /// <summary>
        /// The types of the parameters are not compatible.
        /// </summary>
        IncompatibleTypes = 301, 

        /// <summary>
        /// The type of the given parameters is not usable.
        /// </summary>
        WrongType = 302, 

        /// <summary>
        /// Occurs when something goes wrong in a function.
        /// </summary>
        FunctionFailure = 400, 

        /// <summary>
        /// Unknown function.
        /// </summary>
        FunctionUnknown = 401, 

        /// <summary>
        /// Too many arguments fot the function.
        /// </summary>
        TooManyArguments = 402, 

        /// <summary>
        /// To few arguments for the functions.
        /// </summary>
        TooFewArguments = 403, 

        /// <summary>
        /// The number of the arguments is wrong.
        /// </summary>
        WrongArgumentCount = 404, 

        /// <summary>
        /// No matching function found.
        /// </summary>
        ParametersMatchNoOverload = 405, 

        /// <summary>
        /// Something nobody expected went wrong
        /// </summary>
        CustomFailure = 500, 

        /// <summary>
        /// Internal recognition failure.
        /// </summary>
        InternalParserFailure = 1000, 

        /// <summary>
        /// Recognition failed, looks like a syntax error.
        /// </summary>
        RecognitionFailure = 1100, 

        /// <summary>
        /// Expected character to match.
        /// </summary>
        MismatchedChar = 1110, 

        /// <summary>
        ///  Expected token to match
        /// </summary>
        MismatchedToken = 1120, 

        /// <summary>
        /// Expected token not to match:
        /// </summary>
        MismatchedNotToken = 1121, 

        /// <summary>
        /// Expected token in this range to match.
        /// </summary>
        MismatchedTokenRange = 1122, 

        /// <summary>
        /// Expected token not in this range to match.
        /// </summary>
        MismatchedTokenNotRange = 1123, 

        /// <summary>
        /// Expected token to be in set to match.
        /// </summary>
        MismatchedTokenSet = 1124, 

        /// <summary>
        /// Semantic failure in parser rule.
        /// </summary>
        SemanticFailure = 1130, 

        /// <summary>
        /// No viable alt, type 1.
        /// </summary>
        NoViableAlt = 1140, 

        /// <summary>
        /// No viable alt caused by premature end of file
        /// </summary>
        NoViableAltEndOfFile = 1141, 

        /// <summary>
        ///  No viable char alt
        /// </summary>
        NoViableAltForChar = 1150, 

        /// <summary>
        /// Token stream failure.
        /// </summary>
        TokenStreamFailure = 1200, 

        /// <summary>
        /// Token can't be recognized by any rule.
        /// </summary>
        TokenStreamRetryFailure = 1210, 

        /// <summary>
        /// Expected token to match.
        /// </summary>
        TokenStreamRecognitionFailure = 1220, 

        /// <summary>
        /// Token stream IO failure.
        /// </summary>
        TokenStreamIOFailure = 1230, 

        /// <summary>
        ///  Lexer reported a failure.
        /// </summary>
        CharStreamFailure = 1300, 

        /// <summary>
        /// Char stream IO failure.
        /// </summary>
        CharStreamIOFailure = 1310, 

        /// <summary>
        ///  IO failure.
        /// </summary>
        IOFailure = 1400
    }
}
