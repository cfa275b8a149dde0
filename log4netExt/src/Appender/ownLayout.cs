using System;
namespace log4net.Appender
{
    /// <summary>
    /// Holds a layout name and its conversion pattern as plain strings; nothing here checks or
    /// parses them.
    /// </summary>
    public class ownLayout
    {

        #region private members

        private string m_layout;
        private String m_conversionPattern;

        #endregion

        #region setter/getter
        /// <summary>
        /// Returns or sets layout name
        /// </summary>
        public string Layout { get { return m_layout; } set { m_layout = value; } }
        /// <summary>
        /// Returns or sets layout ConversionPattern
        /// </summary>
        public string ConversionPattern { get { return m_conversionPattern; } set { m_conversionPattern = value; } }

        #endregion
    }
}
