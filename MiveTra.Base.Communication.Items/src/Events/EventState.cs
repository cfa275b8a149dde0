namespace MiveTra.Base.Communication.Items.Events
{
    /// <summary>
    /// This enum defines the possible event sstate.
    /// </summary>
    public enum EventState
    {
        /// <summary>
        /// No state.
        /// </summary>
        No,

        /// <summary>
        /// Event active.
        /// </summary>
        Active,

        /// <summary>
        /// Event acknowledged.
        /// </summary>
        Acknowledged,

        /// <summary>
        /// TypeAcknowledged
        /// </summary>
        TypeAcknowledged,

        /// <summary>
        /// AllAcknowledged
        /// </summary>
        AllAcknowledged
    }
}
