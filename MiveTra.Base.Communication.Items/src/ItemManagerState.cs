namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// PlcItemManagerState: Represents the connection state for all PLCs managed by PlcItemManager.
    /// </summary>
    public enum ItemManagerState
    {
        /// <summary>
        /// PlcItemManager is not used (all PLC item factories are destroyed).
        /// </summary>
        NotUsed = 0,

        /// <summary>
        /// All PLCs are offline (all PLC item factories are not connected).
        /// </summary>
        Offline = 1,

        /// <summary>
        /// One or more PLC connections were established, but not all.
        /// </summary>
        PartlyOnline = 2,

        /// <summary>
        /// All PLCs are online (all PLC item factories are connected).
        /// </summary>
        Online = 3
    }
}
