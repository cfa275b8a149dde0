namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// A value of the formula parser: a double or a string.
    ///</summary>
    public class DiverseWrapper
    {
        ///<summary> The value type: 0 double, 1 string (the numbering of VariableType); -1 no value. </summary>
        public int Type { get; set; }

        ///<summary> The value when Type is 0. </summary>
        public double DoubleValue { get; set; }

        ///<summary> The value when Type is 1. </summary>
        public string StringValue { get; set; }
    }
}
