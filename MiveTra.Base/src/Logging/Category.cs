namespace MiveTra.Base.Logging
{
    /// <summary>
    /// Describes the severity of the reported message
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// Normal startup diagnostics and debugging information
        /// </summary>
        Debug,
        
        /// <summary>
        /// General information
        /// </summary>
        Info,

        /// <summary>
        /// Warnings. System may be able to recover.
        /// </summary>
        Warn,
        
        /// <summary>
        /// Errors which are invalid inputs or resource not found.
        /// </summary>
        Error,

        /// <summary>
        /// Fatal Errors which require application to terminate immediately.
        /// </summary>
        Fatal
    }
}
