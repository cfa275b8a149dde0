using System.Windows;
using MiveTra.Base.UI.Themes.Resources;

namespace MiveTra.Base.UI.SoftKeys
{
    /// <summary>
    /// Background Colors for Soft Key GroupBoxBase 
    /// </summary>
    public enum SoftKeyGroupBoxBackColor
    {
        /// <summary>
        /// color A 
        /// </summary>
        ColorA,
        /// <summary>
        /// color B 
        /// </summary>
        ColorB,
        /// <summary>
        /// color C 
        /// </summary>
        ColorC,
        /// <summary>
        /// color D 
        /// </summary>
        ColorD,
        /// <summary>
        /// color E 
        /// </summary>
        ColorE
    }
}
