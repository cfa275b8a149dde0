using dotNETOcci;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// OCCI provider defines the interface which has to be implemented by all providers using OCCI.
    /// </summary>
    internal interface IOcciProvider
    {
        /// <summary>
        /// Each OCCI provider maps an Item to its own OcciProvider.MappingValue.
        /// </summary>
        OcciProvider.MappingValue DetermineMappingValue(Item item);
        void DisconnectItem(Item item);
        /// <summary>
        /// This is nullable, so a provider can report no byte order.
        /// </summary>
        OCCI_BYTE_ORDER? DetermineByteOrder();
        ProviderState ConnectionState { get; }
    }
}
