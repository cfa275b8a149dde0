using log4net.Layout.Pattern;

namespace log4net.Layout
{
    /// <summary>
    /// PatternLayout that also knows <c>%loggerID</c> and <c>%utcdate{PROPERTY}</c>.
    /// </summary>
    public class FentavanPatternLayout : PatternLayout
    {
        public FentavanPatternLayout(string pattern) : base()
        {
            AddConverter("loggerID", typeof(LoggerIDPatternConverter));
            AddConverter("utcdate", typeof(UtcDatePatternConverter));
            ConversionPattern = pattern;
            ActivateOptions();
        }
    }
}
