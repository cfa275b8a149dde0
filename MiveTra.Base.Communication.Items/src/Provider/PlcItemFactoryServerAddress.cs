using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// OCCI IDs used by PLC item factory.
    /// </summary>
    public enum PlcItemFactoryServerAddress
    {
        /// <summary>
        /// Driver identification: DAIS, OPC, OPC_UA or ADS.
        /// </summary>
        Driver = 0,

        /// <summary>
        /// Hostname of the OPC_UA server.
        /// </summary>
        HostName = 1,

        /// <summary>
        /// Name of the server.
        /// </summary>
        ServerName = 2,

        /// <summary>
        /// URL of the OPC UA server.
        /// </summary>
        Url = 3,

        /// <summary>
        /// Namespace required for OPC UA server.
        /// </summary>
        Namespace = 4,

        /// <summary>
        /// Address of ADS device (required for ADS).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
        AmsNetId = 5,

        /// <summary>
        /// Port of ADS device (required for ADS).
        /// </summary>
        Port = 6,

        /// <summary>
        /// Certificate file of UPC UA server (required for OPC UA).
        /// </summary>
        SslCertificateRevocationListLocation = 7,

        /// <summary>
        /// Certificate file of UPC UA server (required for OPC UA).
        /// </summary>
        SslCertificateTrustListLocation = 8,

        /// <summary>
        /// Client certificate file (required for OPC UA).
        /// </summary>
        SslClientCertificateFile = 9,

        /// <summary>
        /// Client key file (required for OPC UA).
        /// </summary>
        SslClientPrivateKeyFile = 10,

        /// <summary>
        /// Server certificate file (required for OPC UA).
        /// </summary>
        SslServerCertificateFile = 11

    }
}
