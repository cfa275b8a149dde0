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
            // Both values may be null; this class only stores them, and nothing here applies
            // factor or offset to a value.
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
