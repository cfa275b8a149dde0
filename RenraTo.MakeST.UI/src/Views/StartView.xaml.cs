using System.Windows;
using System.Windows.Controls;

using RenraTo.MakeST.UI.ViewModels;

namespace RenraTo.MakeST.UI.Views
{
    /// <summary>
    /// Start screen; DataContext: StartModel.
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The browse buttons carry their DialogType in Tag; the chosen path is written back.
        /// </summary>
        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            var model = DataContext as StartModel;
            if (model == null)
            {
                return;
            }
            var dialogType = (DialogType)System.Enum.Parse(typeof(DialogType), (string)((FrameworkElement)sender).Tag);
            switch (dialogType)
            {
                case DialogType.InventoryFile:
                    model.StrStockFile = model.OpenCommand.Execute(model.StrStockFile, dialogType);
                    break;
                case DialogType.ReportFile:
                    model.StrReportFile = model.OpenCommand.Execute(model.StrReportFile, dialogType);
                    break;
                case DialogType.InputFile:
                    model.StrInputFile = model.OpenCommand.Execute(model.StrInputFile, dialogType);
                    break;
                case DialogType.OutputFile:
                    model.StrOutputFile = model.OpenCommand.Execute(model.StrOutputFile, dialogType);
                    break;
            }
        }
    }
}
