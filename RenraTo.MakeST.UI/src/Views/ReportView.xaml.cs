using System.Windows.Controls;

namespace RenraTo.MakeST.UI.Views
{
    /// <summary>
    /// Report screen; DataContext: ConfigurationReportModel.
    /// </summary>
    public partial class ReportView : UserControl
    {
        public ReportView()
        {
            InitializeComponent();
        }
    }
}
