namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Describes the type of address.
    /// </summary>
    public enum AddressType
    {
        /// <summary>
        /// The address is a configured and hierarchical organized.
        /// </summary>
        ConfigPath = 0,
        /// <summary>
        /// The address is a physical address like ADS.
        /// </summary>
        Physical = 1,
    }
}
