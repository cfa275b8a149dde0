namespace MiveTra.Base.Communication.Items.Events
{
    /// <summary>
    /// This enum defines the possible event priority.
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// No priority.
        /// </summary>
        None,

        /// <summary>
        /// High event priority.
        /// </summary>
        High,

        /// <summary>
        /// Medium high event priority.
        /// </summary>
        MediumHigh,

        /// <summary>
        /// Medium event priority.
        /// </summary>
        Medium,

        /// <summary>
        /// Medium low event priority.
        /// </summary>
        MediumLow,

        /// <summary>
        /// Low event priority.
        /// </summary>
        Low
    }
}
