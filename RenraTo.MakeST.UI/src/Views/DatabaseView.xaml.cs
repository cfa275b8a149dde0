using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using RenraTo.MakeST.UI.ViewModels;

namespace RenraTo.MakeST.UI.Views
{
    /// <summary>
    /// Database screen; DataContext: ConfigurationDatabaseModel.
    /// </summary>
    public partial class DatabaseView : UserControl
    {
        public DatabaseView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Validates a name field through the model's ValidationDatabaseCommand.
    /// </summary>
    public class DatabaseValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return ValidationResult.ValidResult;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo, BindingExpressionBase owner)
        {
            var expression = owner as BindingExpression;
            var model = expression != null ? expression.DataItem as ConfigurationDatabaseModel : null;
            if (model == null || value == null)
            {
                return ValidationResult.ValidResult;
            }
            return model.ValidationDatabaseCommand.Validate(value, null, null) ?? ValidationResult.ValidResult;
        }
    }
}
