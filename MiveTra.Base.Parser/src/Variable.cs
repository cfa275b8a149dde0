/*
 * Holds a variable's type alongside separate slots for a numeric and a string value.
 */
namespace MiveTra.Base.Parser
{
    public class Variable
    {
        public VariableType VariableType { get; set; }

        public double DoubleValue { get; set; }

        public string StringValue { get; set; }
    }
}
