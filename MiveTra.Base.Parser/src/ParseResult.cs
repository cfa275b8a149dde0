namespace MiveTra.Base.Parser
{
    /// <summary>
    /// The parse result.
    /// </summary>
    public class ParseResult
    {
        /// <summary>
        /// Gets the state. Is <see cref="StatusCode.Ok"/> if parsing was successful.
        /// </summary>
        public StatusCode State { get; internal set; }

        /// <summary>
        /// Gets the parse result value.
        /// </summary>
        public object Value { get; internal set; }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        public VariableType ValueType { get; internal set; }

        /// <summary>
        /// If parsing failed gets a value indicating whether error position is available.
        /// <para>
        /// Getting a value indicating whether error position is available.  
        /// Returns false if syntax error is reported or if the parser fails due to semantic problems  
        /// e.g. a mathematical error (tan(pi/2) = undefined).
        /// </para>
        /// </summary>
        public bool IsLastErrorPositionAvailable { get; internal set; }

        /// <summary>
        /// If parsing failed gets the nonzero based column number where the error occured.
        /// If no error occured, the method returns zero.
        /// </summary>
        public int LastErrorColumnNumber { get; internal set; }

        /// <summary>
        /// If parsing failed gets the nonzero based line number where the error occured
        /// If no error occured, the method returns zero.
        /// </summary>
        public int LastErrorLineNumber { get; internal set; }

        /// <summary>
        /// If parsing failed gets the token length to select the error expression
        /// If no error occured, the method returns zero.
        /// </summary>
        public int LastErrorLength { get; internal set; }
    }
}
