namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// The licence a feature runs under.
    /// </summary>
    public enum License
    {
        Unknown = 0,
        Demo = 1,
        Test = 2,
        Full = 3
    }

    /// <summary>
    /// The licence level of a feature.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Sent as "Hard".
        /// </summary>
        Required = 0,

        /// <summary>
        /// Sent as "Low".
        /// </summary>
        Low = 1,

        /// <summary>
        /// No level; sent as an empty string.
        /// </summary>
        None = 2
    }

    /// <summary>
    /// What the test count of a feature counts.
    /// </summary>
    public enum TestMode
    {
        CountDays = 0,
        CountStarts = 1
    }

    /// <summary>
    /// The state of a licence instance as the licence server reports it.
    /// </summary>
    public enum InstanceState
    {
        /// <summary>
        /// The instance is not running.
        /// </summary>
        NOT_RUNNING = 0,

        /// <summary>
        /// The instance is running.
        /// </summary>
        LIVE = 1,

        /// <summary>
        /// The instance is running and counts its days down.
        /// </summary>
        LIVE_CDWN = 2
    }
}
