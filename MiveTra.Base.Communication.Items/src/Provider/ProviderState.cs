namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// PlcItemFactorySubscription States
    /// </summary>
    public enum ProviderState
    {
        /// <summary>
        /// Item provider is not used (item factory is destroyed).
        /// </summary>
        NotUsed = 0,

        /// <summary>
        /// Item provider is not connected to the PLC.
        /// </summary>
        Offline = 1,

        /// <summary>
        /// Item provider is connected to the PLC.
        /// </summary>
        Online = 2
    }
}
