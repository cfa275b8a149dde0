namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// A licensed feature as the licence server knows it.
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// The feature id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The feature name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The parent feature; null means the feature is its own parent.
        /// </summary>
        public Feature Parent { get; set; }

        /// <summary>
        /// The licence level.
        /// </summary>
        public Level Level { get; set; }

        /// <summary>
        /// What the test count counts.
        /// </summary>
        public TestMode Mode { get; set; }

        /// <summary>
        /// The number of test days or test starts.
        /// </summary>
        public uint TestCount { get; set; }
    }
}
