using System.ComponentModel;
using System.Windows;

using RenraTo.MakeST.UI.ViewModels;

namespace RenraTo.MakeST.UI.Views
{
    /// <summary>
    /// Language dialog; DataContext: LanguageModel. Closes as accepted when the model's
    /// DialogResult becomes true.
    /// </summary>
    public partial class LanguageView : MiveTra.Base.UI.Windows.Dialog
    {
        public LanguageView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as INotifyPropertyChanged;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            var newModel = e.NewValue as INotifyPropertyChanged;
            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as LanguageModel;
            if (model != null && e.PropertyName == "DialogResult" && model.DialogResult == true && IsLoaded)
            {
                DialogResult = true;
            }
        }
    }
}
