/*
 * Declares the concrete soft key button that only points WPF to its own default theme style and
 * inherits all behavior from SoftKeyButtonBase.
 */
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    ///<summary>
    /// Normal SoftKey
    ///</summary>
    public class SoftKeyButton : SoftKeyButtonBase
    {
        #region Construktors and stuff

        static SoftKeyButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyButton), new FrameworkPropertyMetadata(typeof(SoftKeyButton)));
        }

        #endregion Construktors and stuff
    }
}
