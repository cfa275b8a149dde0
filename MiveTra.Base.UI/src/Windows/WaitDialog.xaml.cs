/*
 * Code-behind for the wait dialog, whose constructor only loads its XAML-defined components.
 */
namespace MiveTra.Base.UI.Windows
{
    using System.Windows;
    using System.Windows.Media.Animation;

    internal partial class WaitDialog
    {
        #region Constructors and Destructors

        internal WaitDialog()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
