namespace MiveTra.Base.Communication.Items.Events
{
    /// <summary>
    /// This enum defines the possible event category,
    /// </summary>
    public enum EventCategory
    {
        /// <summary>
        /// Alarm message
        /// </summary>
        Alarm,

        /// <summary>
        /// Waring message
        /// </summary>
        Warning,

        /// <summary>
        /// Info Message
        /// </summary>
        Message
    }
}
