using System.Windows.Controls;

namespace RenraTo.MakeST.UI.Views
{
    /// <summary>
    /// Export file screen; DataContext: ConfigurationFileModel.
    /// </summary>
    public partial class FileView : UserControl
    {
        public FileView()
        {
            InitializeComponent();
        }
    }
}
