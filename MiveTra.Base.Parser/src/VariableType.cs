/*
 * Names the two value kinds used by Variable and ParseResult.ValueType.
 */
namespace MiveTra.Base.Parser
{
    public enum VariableType
    {
        Double,

        String
    }
}
