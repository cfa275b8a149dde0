using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MiveTra.Base.UI.Controls;

using Telerik.Windows.Controls;

namespace MiveTra.Base.UI.Windows
{
    public class TableEditRowData
    {
        public object SelectedItem { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<GridViewCellInfo> CellInfo { get; set; }
    }

    /// <summary>
    /// Interaction logic for TableEditRowDialog.xaml
    /// </summary>
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class TableEditRowDialog : Dialog
    {
        public TableEditRowDialog(TableEditRowData data)
        {
            InitializeComponent();
            BuildEditControls(data);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void BuildEditControls(TableEditRowData data)
        {
            int row = 0;

            var editfieldContainer = EditfieldContainer;
            editfieldContainer.DataContext = data.SelectedItem;
            var columns = new Collection<GridViewCellInfo>();
            foreach (var column in data.CellInfo)
            {
                columns.Add(column);
            }

            var ordered = columns.OrderBy(c => c.Column.ColumnGroupName ?? string.Empty)
                .ThenBy(c => c.Column.DisplayIndex);

            // create the groups
            string currentGroup = string.Empty;

            Panel currentPanel = editfieldContainer;
            currentPanel.SetValue(Grid.IsSharedSizeScopeProperty, true);

            foreach (var column in ordered)
            {
                if (column.Column.GetType() == typeof(ContextMenuColumn))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(column.Column.ColumnGroupName))
                {
                    // if no grouping is specified, the current Panel is the EditParameterContainer
                    if (currentPanel == editfieldContainer)
                    {
                        var groupBox = new MiveTra.Base.UI.Controls.GroupBox();
                        currentPanel = GroupingGrid(2);
                        row = 0;
                        groupBox.Content = currentPanel;
                        groupBox.Header = MiveTra.Base.UI.Properties.Resources.Parameter;
                        editfieldContainer.Children.Add(groupBox);
                    }
                }
                else if (currentGroup != column.Column.ColumnGroupName)
                {
                    var groupBox = new MiveTra.Base.UI.Controls.GroupBox();
                    groupBox.Header = column.Column.ColumnGroupName;
                    currentPanel = GroupingGrid(2);
                    row = 0;
                    groupBox.Content = currentPanel;
                    editfieldContainer.Children.Add(groupBox);
                    currentGroup = column.Column.ColumnGroupName;
                }

                FrameworkElement editcontrol = null;
                var template = column.Column.CellEditTemplate;
                if (template == null && column.Column.CellEditTemplateSelector != null)
                {
                    template = column.Column.CellEditTemplateSelector.SelectTemplate(data.SelectedItem, null);
                }

                if (template != null)
                {
                    editcontrol = template.LoadContent() as FrameworkElement;
                    var inputField = editcontrol as InputField;
                    if (inputField != null)
                    {
                        inputField.IsReadOnly = column.Column.IsReadOnly;
                    }
                }

                var checkboxcolumn = column.Column as GridViewCheckBoxColumn;
                if (template == null && checkboxcolumn != null)
                {
                    editcontrol = new CheckBoxButton();
                    var checkbox = editcontrol as CheckBoxButton;
                    if (checkboxcolumn.DataMemberBinding != null && checkboxcolumn.DataMemberBinding.Path != null && checkboxcolumn.DataMemberBinding.Path.Path != null)
                    {
                        checkbox.Label = (string)checkboxcolumn.Header;
                        checkbox.IsImageVisible = false;
                        checkbox.IsEnabled = !checkboxcolumn.IsReadOnly;
                        editcontrol.SetBinding(CheckBox.IsCheckedProperty, checkboxcolumn.DataMemberBinding.CloneBinding(!checkboxcolumn.IsReadOnly));
                    }
                }

                if (editcontrol != null)
                {
                    var grid = currentPanel as Grid;
                    var gridrow = row / 2;
                    var gridcolumn = row % 2;
                    if (gridrow + 1 > grid.RowDefinitions.Count)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                    editcontrol.SetValue(Grid.RowProperty, gridrow);
                    editcontrol.SetValue(Grid.ColumnProperty, gridcolumn);
                    grid.Children.Add(editcontrol);
                    row++;
                }
            }
        }

        private static Grid GroupingGrid(int columnscount)
        {
            var grid = new Grid();
            for (int i = 0; i < columnscount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            return grid;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "called from XAML")]
        private void ButtonApplyClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "called from XAML")]
        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
