namespace MiveTra.Base.Parser
{
    /// <summary>
    /// Provides a variable.
    /// </summary>
    public interface IVariableListProvider
    {
        /// <summary>
        /// Sets a variable.
        /// </summary>
        /// <param name="name">
        /// The variables name.
        /// </param>
        /// <returns>
        /// The new variable.
        /// </returns>
        Variable SetVariable(string name);
    }
}
