namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// OCCI configuration setting provided by the PLC item factory.
    /// </summary>
    public enum PlcItemFactoryConfiguration
    {
        /// <summary>
        /// Initial setting of group active state.
        /// </summary>
        InitialGroupActiveState = 0,

        /// <summary>
        /// Auto reconnect time (required for ADS).
        /// </summary>
        AutoReconnectTime = 1,
    }
}
