namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// Supplies the values of the variables a formula uses.
    ///</summary>
    public interface IWrapperVarList
    {
        ///<summary>
        /// Looks a variable up: returns 0 with value set, 1 when the variable is unknown, 2 when the inquiry failed.
        ///</summary>
        int GetVarValue(string name, out DiverseWrapper value);
    }
}
