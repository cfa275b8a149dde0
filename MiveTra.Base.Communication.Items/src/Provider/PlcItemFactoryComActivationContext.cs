namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// Activation context setting (e.g. required for ADS usage).
    /// </summary>
    public enum PlcItemFactoryComActivationContext
    {
        /// <summary>
        /// Activation context should not be used/created.
        /// </summary>
        No = 0,

        /// <summary>
        /// Activation context should be used (required for ADS).
        /// </summary>
        Use = 1,

        /// <summary>
        /// Activation context should be used and manifest file is created (required for ADS).
        /// </summary>
        UseAndCreateManifestFile = 2

    }
}
