using System.Windows;
using System.Windows.Controls;

namespace RenraTo.MakeST.UI.UserControls
{
    /// <summary>
    /// Function key bar for main menu view.
    /// </summary>
    public partial class MainFunctionKeyBar : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the MainFunctionKeyBar class.
        /// </summary>
        public MainFunctionKeyBar() 
        {
            // Builds the child elements declared in the XAML; fields tied to named elements are
            // null until this call runs.
            InitializeComponent();
        }
    }
}
