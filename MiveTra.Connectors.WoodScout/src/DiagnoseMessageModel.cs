namespace MiveTra.Connectors.WoodScout
{
   
    /// <summary>
    /// Represents the category of a message issued by the diagnose source.
    /// </summary>
    public enum DiagnoseSourceCategory
    {
        /// <summary>
        /// Represents an error.
        /// </summary>
        Error,

        /// <summary>
        /// Represents a warning.
        /// </summary>
        Warning,

        /// <summary>
        /// Represents a user instruction.
        /// </summary>
        UserInstruction,
    }

    /// <summary>
    /// Defines the interface for a diagnose message.
    /// </summary>
    public interface IDiagnoseMessage
    {
        /// <summary>
        /// Gets the id of the message.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the category of the message.
        /// </summary>
        DiagnoseSourceCategory Category { get; }

        /// <summary>
        /// Gets the localized text of the message with the filling words replaced.
        /// </summary>
        /// <param name="culture">The culture to use to get the localized text.</param>
        /// <returns>
        /// The localized text of the message with the filling words replaced.
        /// </returns>
        string GetLocalizedTextWithFillingWords(System.Globalization.CultureInfo culture);

        /// <summary>
        /// Gets the name of the architecture object which issued the message.
        /// </summary>
        string ArchitectureObjectInstanceName { get; }

        /// <summary>
        /// Determines whether the messages is a "pulse" message.
        /// </summary>
        bool IsPulse { get; }
    }
}
