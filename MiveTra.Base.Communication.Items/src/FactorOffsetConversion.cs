namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Factor/Offset conversion
    /// </summary>
    public partial class FactorOffsetConversion : IItemConversion
    {
        /// <summary>
        /// Constructor for FactorOffsetConversion
        /// </summary>
        /// <param name="factor">Factor</param>
        /// <param name="offset">Offset</param>
        public FactorOffsetConversion(double? factor, double? offset)
        {
            // Both values may be null; the conversion then counts the factor as 1 and the offset
            // as 0.
            Factor = factor;
            Offset = offset;
        }

        /// <summary>
        /// Factor
        /// </summary>
        public double? Factor { get; private set; }


        /// <summary>
        /// Offset
        /// </summary>
        public double? Offset { get; private set; }
    }
}
