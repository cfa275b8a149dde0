namespace MiveTra.Base.Parser
{
    /// <summary>
    /// The designated token type, taken from the tokenizer
    /// </summary>
    public enum DesignatedTokenType
    {
        /// <summary>
        /// The variable name.
        /// </summary>
        VariableName = 0, 

        /// <summary>
        /// The function name.
        /// </summary>
        FunctionName = 1, 

        /// <summary>
        /// The constant number.
        /// </summary>
        ConstantNumber = 2, 

        /// <summary>
        /// The constant string.
        /// </summary>
        ConstantString = 3, 

        /// <summary>
        /// The constant escaped string.
        /// </summary>
        ConstantEscapedString = 4, 

        /// <summary>
        /// The logic and.
        /// </summary>
        LogicAnd = 5, 

        /// <summary>
        /// The logic or.
        /// </summary>
        LogicOr = 6, 

        /// <summary>
        /// The logic exlusive or.
        /// </summary>
        LogicXor = 7, 

        /// <summary>
        /// The logic not.
        /// </summary>
        LogicNot = 8, 

        /// <summary>
        /// The branch operator if.
        /// </summary>
        BranchIf = 9, 

        /// <summary>
        /// The branch operator switch.
        /// </summary>
        BranchSwitch = 10, 

        /// <summary>
        /// The branch operator case.
        /// </summary>
        BranchCase = 11, 

        /// <summary>
        /// The branch operator default.
        /// </summary>
        BranchDefault = 12, 

        /// <summary>
        /// The branch operator interval.
        /// </summary>
        BranchInterval = 13, 

        /// <summary>
        /// The operator plus.
        /// </summary>
        OperatorPlus = 14, 

        /// <summary>
        /// The operator minus.
        /// </summary>
        OperatorMinus = 15, 

        /// <summary>
        /// The operator multiplication.
        /// </summary>
        OperatorMultiplication = 16, 

        /// <summary>
        /// The operator division.
        /// </summary>
        OperatorDivision = 17, 

        /// <summary>
        /// The operator power.
        /// </summary>
        OperatorPower = 18, 

        /// <summary>
        /// The string operator and.
        /// </summary>
        StringOperatorAnd = 19, 

        /// <summary>
        /// The sign plus.
        /// </summary>
        SignPlus = 20, 

        /// <summary>
        /// The sing minus.
        /// </summary>
        SignMinus = 21, 

        /// <summary>
        /// The comparison greater than.
        /// </summary>
        ComparisonGreater = 22, 

        /// <summary>
        /// The comparison greater or equal than.
        /// </summary>
        ComparisonGreaterOrEqual = 23, 

        /// <summary>
        /// The comparison less than.
        /// </summary>
        ComparisonLess = 24, 

        /// <summary>
        /// The comparison less or equal than.
        /// </summary>
        ComparisonLessOrEqual = 25, 

        /// <summary>
        /// The comparison equal.
        /// </summary>
        ComparisonEqual = 26, 

        /// <summary>
        /// The comparison unequal.
        /// </summary>
        ComparisonUnequal = 27, 

        /// <summary>
        /// The end of stream.
        /// </summary>
        EndOfStream = 28, 

        /// <summary>
        /// The invalid.
        /// </summary>
        Invalid = 2147483647
    }
}
