namespace log4netExt.Layout
{
    using log4net.Layout;
    using log4net.Layout.Pattern;

    /// <summary>
    /// Custom Layout that enhances the Log4Net PatternLayout with some more possibilities
    /// </summary>
    public class ExtendedPatternLayout : PatternLayout
    {
        public ExtendedPatternLayout()
            : base()
        {
            // Makes %propertyFiltered available in this layout's conversion pattern.
            base.AddConverter("propertyFiltered", typeof(PropertyPatternRegexConverter));
        }
    }
}
