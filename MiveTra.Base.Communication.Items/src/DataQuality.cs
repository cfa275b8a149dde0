namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Possible data quality values returned on read/write for a specific item.
    /// </summary>
    public enum DataQuality
    {
        /// <summary>
        /// Data quality is unknown.
        /// </summary>
        Unknown = 0, 

        /// <summary>
        /// Item is connected.
        /// </summary>
        Connected = 1, 

        /// <summary>
        /// Item is not connected.
        /// </summary>
        NotConnected = 2,

        /// <summary>
        /// Bad data quality.
        /// </summary>
        Bad = 3, 

        /// <summary>
        /// Good data quality.
        /// </summary>
        Good = 4
    };
}
