namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// The answer of the licence server to a request.
    /// </summary>
    public class RequestResult
    {
        public RequestResult(Feature feature, License license, uint count, short resultCode, string errorText)
        {
            Feature = feature;
            License = license;
            Count = count;
            ResultCode = resultCode;
            ErrorText = errorText;
        }

        /// <summary>
        /// The requested feature.
        /// </summary>
        public Feature Feature { get; private set; }

        /// <summary>
        /// The granted licence.
        /// </summary>
        public License License { get; private set; }

        /// <summary>
        /// The remaining test days or starts.
        /// </summary>
        public uint Count { get; private set; }

        /// <summary>
        /// The result code of the licence server.
        /// </summary>
        public short ResultCode { get; private set; }

        /// <summary>
        /// The error text of the result code; empty when there is none.
        /// </summary>
        public string ErrorText { get; private set; }
    }
}
