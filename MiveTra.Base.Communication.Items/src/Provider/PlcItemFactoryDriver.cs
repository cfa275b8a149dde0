using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// OCCI driver used for different PLCs (e.g. ADS).
    /// </summary>
    public enum PlcItemFactoryDriver
    {
        /// <summary>
        /// Driver is DAIS (only required under specific conditions).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        DAIS = 0,

        /// <summary>
        /// Driver is OPC (only required under specific conditions).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        OPC = 1,

        /// <summary>
        /// Driver is ADS (required for TwinCAT).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        ADS = 2,

        /// <summary>
        /// Driver is OPCUA (only required under specific conditions).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        OPC_UA = 3,
    }
}
