/*
 * Shows a tree of nodes and parameter lines in a table, PART_SpecialTable, and rebuilds that
 * table's columns whenever the root, the display flags or the table's data change. Dependency
 * property callbacks pass values on to a private view model and then call InternalOnDataLoaded.
 * That method picks the node whose children are on screen, works out how many parameter columns
 * are needed and hands off to AdjustTableLook. AdjustTableLook cuts the table back to its first
 * two columns and appends structure, splitter, parameter and filler columns, each parameter column
 * using a per-index template built and cached by CreateParameterTemplates. Property changes
 * anywhere in the attached tree make the view model refresh the matching item, and its ShowInfo
 * event opens a diagnose balloon.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;

using MiveTra.Base.Logging;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Controls;
using MiveTra.Base.UserGuidedSystem.UI.DataClasses;

using Telerik.Windows.Controls;

using GridViewDataColumn = MiveTra.Base.UI.Controls.GridViewDataColumn;


namespace MiveTra.Base.UserGuidedSystem.UI
{
    /// <summary>
    ///   Interaktionslogik für ManualAdjust.xaml
    /// </summary>
    public partial class ManualAdjust : INotifyPropertyChanged
    {
        #region Events
        /// <summary>
        /// Raised only from the CLR setters of ShowDeepStructure and ShowLastColumn, so a change
        /// made through a binding or style on the dependency property does not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        /// <summary>
        /// One logger is shared by every instance of the control.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ManualAdjust));

        /// <summary>
        /// Created on the first diagnose request and reused after that; its settings are applied
        /// again on every request.
        /// </summary>
        private InfoBalloon _Balloon;

        /// <summary>
        /// Created in the constructor and used as the table's DataContext; the dependency property
        /// callbacks copy their values into it.
        /// </summary>
        private readonly ManualAdjustViewModel _ViewModel;

        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty ConfirmCommandProperty =
            DependencyProperty.Register("ConfirmCommand", typeof (ICommand), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(null, OnConfirmCommandChanged));

        /// <summary>
        /// Casts the new value to RelayCommand, so any other ICommand implementation reaches the
        /// view model as null.
        /// </summary>
        private static void OnConfirmCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            _Logger.Debug("OnConfirmCommandChanged: invoked");
            var instance = sender as ManualAdjust;
            if (instance != null)
            {
                instance._ViewModel.ExternalConfirmCommand = e.NewValue as RelayCommand;
            }
        }

        public ICommand ConfirmCommand
        {
            get { return (ICommand) GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value); }
        }

        public static readonly DependencyProperty RootProperty =
            DependencyProperty.Register("Root", typeof (Node), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(null, OnRootChanged));

        /// <summary>
        /// Removes handlers from the old tree before adding them to the new one, so edits to a
        /// replaced tree no longer refresh this view. The view model gets the new root before the
        /// table is laid out again.
        /// </summary>
        private static void OnRootChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            _Logger.Debug("OnRootChanged: invoked");
            var instance = sender as ManualAdjust;
            if (instance != null)
            {
                detachEventHandler(e.OldValue as Node, instance);
                attachEventHandler(e.NewValue as Node, instance);
                instance._ViewModel.Root = e.NewValue as Node;
                // Passes the table itself as the sender, because InternalOnDataLoaded only lays
                // out when the sender is a Table; the null event args are never read.
                instance.InternalOnDataLoaded(instance.PART_SpecialTable, null);
            }
        }

        /// <summary>
        /// Subscribes OnPropertyChanged on the given node and recurses into a Node's items; for a
        /// ParameterLine it also subscribes on each of its parameters. A null node ends the branch.
        /// </summary>
        private static void attachEventHandler(BaseNode node, ManualAdjust actualInstance)
        {
            if (node == null) return;
            node.PropertyChanged += actualInstance.OnPropertyChanged;

            var tmpNode = node as Node;
            if (tmpNode != null) foreach (var item in tmpNode.Items) attachEventHandler(item, actualInstance);
            var tmpParmItem = node as ParameterLine;
            if (tmpParmItem != null)
            {
                tmpParmItem.PropertyChanged += actualInstance.OnPropertyChanged;
                foreach (var parameter in tmpParmItem.Items) parameter.PropertyChanged += actualInstance.OnPropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors attachEventHandler with -=, so the two must walk the same members, or handlers
        /// stay attached to a tree that was replaced.
        /// </summary>
        private static void detachEventHandler(BaseNode node, ManualAdjust actualInstance)
        {
            if (node == null) return;
            node.PropertyChanged -= actualInstance.OnPropertyChanged;
            var tmpNode = node as Node;
            if (tmpNode != null) foreach (var item in tmpNode.Items) detachEventHandler(item, actualInstance);
            var tmpParmItem = node as ParameterLine;
            if (tmpParmItem != null)
            {
                tmpParmItem.PropertyChanged -= actualInstance.OnPropertyChanged;
                foreach (var parameter in tmpParmItem.Items) parameter.PropertyChanged -= actualInstance.OnPropertyChanged;
            }
        }

        public Node Root
        {
            get { return (Node) GetValue(RootProperty); }
            set { SetValue(RootProperty, value); }
        }

        public static readonly DependencyProperty ShowDeepStructureProperty =
            DependencyProperty.Register("ShowDeepStructure", typeof (bool), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(true, OnShowDeepStructureChanged));

        private static void OnShowDeepStructureChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as ManualAdjust;
            // Ignores senders that are not this control and values that are not bool.
            if (instance == null || !(e.NewValue is bool)) return;
            instance._ViewModel.ShowDeepStructure = (bool) e.NewValue;
            // The flag is set first, then Root is assigned to itself so the view model's Root
            // setter runs again with the new flag before the columns are rebuilt.
            instance._ViewModel.Root = instance._ViewModel.Root;
            instance.InternalOnDataLoaded(instance.PART_SpecialTable, null);
        }

        public bool ShowDeepStructure
        {
            get { return (bool) GetValue(ShowDeepStructureProperty); }
            set
            {
                SetValue(ShowDeepStructureProperty, value);
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowDeepStructure"));
            }
        }

        public static readonly DependencyProperty ShowLastColumnProperty =
            DependencyProperty.Register("ShowLastColumn", typeof (bool), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(true, OnShowLastColumnChanged));

        private static void OnShowLastColumnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as ManualAdjust;
            if (instance == null || !(e.NewValue is bool)) return;
            // The flag is not copied to the view model; AdjustTableLook reads ShowLastColumn
            // straight from this control when it rebuilds the columns.
            instance._ViewModel.Root = instance._ViewModel.Root;
            instance.InternalOnDataLoaded(instance.PART_SpecialTable, null);
        }

        public bool ShowLastColumn
        {
            get { return (bool) GetValue(ShowLastColumnProperty); }
            set
            {
                SetValue(ShowLastColumnProperty, value);
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowLastColumn"));
            }
        }

        public static readonly DependencyProperty IsDiagnoseModeActiveProperty =
            DependencyProperty.Register("IsDiagnoseModeActive", typeof (bool), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(false, OnIsDiagnoseModeActiveChanged));

        private static void OnIsDiagnoseModeActiveChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as ManualAdjust;
            if (instance == null || !(e.NewValue is bool)) return;
            // Only copied to the view model; the table layout is not rebuilt.
            instance._ViewModel.IsDiagnoseModeActive = (bool) e.NewValue;
        }

        public bool IsDiagnoseModeActive
        {
            get { return (bool) GetValue(IsDiagnoseModeActiveProperty); }
            set { SetValue(IsDiagnoseModeActiveProperty, value); }
        }

        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.Register("IconVisibility", typeof (Visibility), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(Visibility.Visible, OnIconVisibilityChanged));

        private static void OnIconVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public Visibility IconVisibility
        {
            get { return (Visibility) GetValue(IconVisibilityProperty); }
            set { SetValue(IconVisibilityProperty, value); }
        }


        /// <summary>
        /// Used as the ContentTemplate of the balloon content that ViewModelOnShowInfo builds.
        /// </summary>
        public static readonly DependencyProperty DiagnoseTemplateProperty =
            DependencyProperty.Register("DiagnoseTemplate", typeof (DataTemplate), typeof (ManualAdjust),
                                        new FrameworkPropertyMetadata(null, OnDiagnoseTemplateChanged));

        private static void OnDiagnoseTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public DataTemplate DiagnoseTemplate
        {
            get { return (DataTemplate) GetValue(DiagnoseTemplateProperty); }
            set { SetValue(DiagnoseTemplateProperty, value); }
        }

        #endregion DependencyProperties

        #region Events

        /// <summary>
        ///   Constructor
        /// </summary>
        public ManualAdjust()
        {
            _Logger.Debug("ManualAdjust: instance created");
            InitializeComponent();

            //Add icon dictionaries
            var image = new ResourceDictionary();
            // Merges the icon resource dictionary into this control's resources, so templates
            // looked up from here can reach those icons.
            image.Source = new Uri("MiveTra.Base.UserGuidedSystem.UI;component/Themes/Resources/Images/Icons.xaml",
                UriKind.Relative);
            image.BeginInit();
            Resources.MergedDictionaries.Add(image);

            _ViewModel = new ManualAdjustViewModel();
            // Only the table gets the view model as DataContext; the control's own DataContext is
            // left alone.
            PART_SpecialTable.DataContext = _ViewModel;
            _ViewModel.ShowInfo += ViewModelOnShowInfo;
            // The table is sent to its hierarchy home unless its breadcrumb holds exactly one
            // entry.
            _ViewModel.NavigateToRoot +=
                delegate
                {
                    if (PART_SpecialTable == null) return;
                    if (PART_SpecialTable.HierarchyBreadcrumb.Count != 1) PART_SpecialTable.HierarchyNavigateHome();
                };
        }

        #region Diagnose methods
        /// <summary>
        /// Anchors the balloon above the pressed button and binds it to the parameter's
        /// DiagnoseInfo. A fresh ContentControl with DiagnoseTemplate is created on each call,
        /// while the balloon object itself is reused. With StaysOpen false and TimeToClose 0 the
        /// balloon has no close button and no timer.
        /// </summary>
        private void ViewModelOnShowInfo(ActionButton target, Parameter parameter)
        {
            _Logger.Debug("ViewModelOnShowInfo: Show diagnose Info");
            if (_Balloon == null) _Balloon = new InfoBalloon();
            UIAdjustments.SetScaleWindow(_Balloon, true);
            _Balloon.PlacementTarget = target;
            _Balloon.Placement = InfoBalloonPlacement.Top;
            _Balloon.DeviceState = DeviceState.Macro;
            _Balloon.TimeToClose = 0;
            _Balloon.HasCloseButton = false;
            _Balloon.StaysOpen = false;
            var content = new ContentControl();
            content.ContentTemplate = DiagnoseTemplate;
            _Balloon.Content = content;

            _Balloon.DataContext = parameter.DiagnoseInfo;

            _Balloon.IsOpen = true;
        }

        #endregion

        #endregion

        #region Event Handler

        /// <summary>
        /// Reads Tag through dynamic, so every sender subscribed by attachEventHandler needs a Tag
        /// member; if it has none, the call fails at runtime.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _ViewModel.RefreshItemByTag(((dynamic) sender).Tag);
        }


        /// <summary>
        /// Logs and swallows any exception from the layout. The dependency property callbacks call
        /// InternalOnDataLoaded directly, so their errors are not caught here.
        /// </summary>
        private void OnDataLoaded(object sender, EventArgs e)
        {
            _Logger.Debug("OnDataLoaded: Table has got new information");
            try
            {
                InternalOnDataLoaded(sender, e);
            }
            catch (Exception exc)
            {
                _Logger.Error("Error on loading data to grid", exc);
            }
        }

        /// <summary>
        /// Treats a new DataContext like a data load; the sender is passed on unchanged, so layout
        /// only happens when the sender is a Table.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _Logger.Debug("OnDataContextChanged: DataContext has changed");
            OnDataLoaded(sender, new EventArgs());
        }

        /// <summary>
        /// Works out the node whose children the table shows. If the source collection has items,
        /// it takes the first item's Self: when that is Root it uses Root, otherwise that item's
        /// Parent. An empty or non-Collection&lt;object&gt; source falls back to Root. For example,
        /// after drilling into child node N, the first row's Self has N as its Parent, so N's
        /// ColumnList supplies the headers.
        /// </summary>
        private void InternalOnDataLoaded(object sender, EventArgs e)
        {
            _Logger.Debug("InternalOnDataLoaded: Arrange the table to show the correct column headers according to the columnlist");
            var table = sender as Table;
            if (table == null)
            {
                _Logger.Error("internalOnDataLoaded: Table not found");
                return;
            }
            if (table.Items == null)
            {
                _Logger.Error("internalOnDataLoaded: Table has no items");
                return;
            }

            var actualBaseNode = table.Items.SourceCollection as Collection<object>;
            Node actualNode;
            if (actualBaseNode != null && actualBaseNode.Count > 0)
            {
                // Self is read through dynamic, so rows without a Self member fail at runtime.
                if ((BaseNode) ((dynamic) actualBaseNode[0]).Self == Root)
                    actualNode = Root;
                else
                    actualNode = ((BaseNode) ((dynamic) actualBaseNode[0]).Self).Parent;
            }
            else
            {
                actualNode = Root;
            }

            if (actualNode == null)
            {
                _Logger.Error("No data found on loading the ManualAdjust table");
                return;
            }
            if (actualNode.ColumnList == null)
            {
                _Logger.Error("actual  data to be displayed has no attached Columnlist. Rendering aborted!!");
                return;
            }

            //eval the nunmber of header columns.
            int requiredParameterColumns = actualNode.ColumnList.Items.Count;

            if (ShowDeepStructure)
            {
                //search all dependend items for the largest list (because the header has to be widened..)
                requiredParameterColumns = EvalLargestParameterList(Root, requiredParameterColumns);
            }
            //make static values in the grid
            //1. look of the table and its columns
            AdjustTableLook(table, requiredParameterColumns, actualNode);

            //2. templates used from within the code
            AggregatLineTemplateSelector.LineTemplate =
                (DataTemplate) TryFindResource("LineTemplateContent");
            AggregatLineTemplateSelector.NodeTemplate =
                (DataTemplate) TryFindResource("AggregatTemplateContent");
        }

        /// <summary>
        /// Keeps columns 0 and 1 and rebuilds the rest, so the table must already have at least two
        /// columns. Without deep structure and with 4 parameter columns plus the last column, the
        /// result is 2 + structure + splitter + 4 + filler = 9 columns; in deep mode the structure
        /// column is left out, giving 8.
        /// </summary>
        private void AdjustTableLook(Table table, int parameterColumns, Node actualNode)
        {
            _Logger.Debug("AdjustTableLook: Show the correct headers. Format the table programmatically");
            //delete Columns from existing to fullfill the parameterColumn and parameterMeatball fields and add up to 4 fields (name, (aggregat)meatball, <parameter>, state)
            for (int i = table.Columns.Count - 1; i > 1; i--)
                table.Columns.Remove(table.Columns[i]);

            //create value for Left upper corner
            table.Columns[1].Header = string.Empty;

            // In deep mode the whole tree sits in one flat grid, so the table has no child
            // template and no headers, and uses Fit extent with two fixed columns.
            if (ShowDeepStructure)
            {
                table.Columns[1].IsVisible = false;
                table.HierarchyChildTemplate = null;
                table.FixedColumnsCount = 2;
                table.SetValue(Table.ExtentProperty, ExtentTable.Fit);
                table.ShowColumnHeaders = false;
            }
            else
            {
                // Outside deep mode, column 1 and the new structure-button column appear only when
                // the shown node has child Nodes, and headers appear only when it has
                // ParameterLine children.
                table.Columns[1].IsVisible = actualNode.Items.OfType<Node>().Any();
                var deepStructureColumn = new GridViewDataColumn
                                          {
                                              IsReadOnly = true,
                                              CellTemplate = (DataTemplate) TryFindResource("AggregatTemplateButton"),
                                              MinWidth = 100,
                                              Header = string.Empty,
                                              IsVisible = actualNode.Items.OfType<Node>().Any()
                                          };
                //reinsert the aggregat meatball column
                table.Columns.Add(deepStructureColumn);
                // Child rows use the ChildTable template, and the extra structure column raises
                // the fixed column count to 3.
                table.HierarchyChildTemplate = (DataTemplate) table.TryFindResource("ChildTable");
                table.FixedColumnsCount = 3;
                table.SetValue(Table.ExtentProperty, ExtentTable.Collapsed);
                table.ShowColumnHeaders = actualNode.Items.OfType<ParameterLine>().Any();
            }

            //insert the aggregat/line splitter
            var lineSplitterColumn = new GridViewDataColumn
                                     {
                                         IsReadOnly = true,
                                         Header = string.Empty,
                                         CellTemplateSelector =
                                             (DataTemplateSelector) TryFindResource("AggregatLineTemplateSelector"),
                                         MinWidth = 100,
                                         Width = new GridViewLength(1, GridViewLengthUnitType.Auto)
                                     };
            table.Columns.Add(lineSplitterColumn);

            //create the parameter columns
            for (int i = 0; i < parameterColumns; i++)
            {
                // Must run before the column below looks up "ParameterTemplateContent" + i,
                // because that resource exists only once this call has created it.
                CreateParameterTemplates(i);

                var newColumn = new GridViewDataColumn
                                {
                                    IsReadOnly = true,
                                    CellTemplate = (DataTemplate) TryFindResource("ParameterTemplateContent" + i)
                                };
                // Only indices inside the shown node's ColumnList get a header; with 3 entries and
                // 5 required columns, columns 3 and 4 have none.
                if (i < actualNode.ColumnList.Items.Count)
                    newColumn.Header = actualNode.ColumnList.Items[i].Text;
                newColumn.MinWidth = 250;
                table.Columns.Add(newColumn);
            }

            //create the 4th things oth ColumnHeaders  if required
            if (ShowLastColumn)
            {
                // A star-width filler that takes up the rest of the table width after the
                // parameter columns.
                var gridViewDataColumn1 = new GridViewDataColumn
                                          {
                                              IsReadOnly = true,
                                              Width = new GridViewLength(1, GridViewLengthUnitType.Star),
                                              MinWidth = 1
                                          };
                table.Columns.Add(gridViewDataColumn1);
            }
        }

        /// <summary>
        /// Builds one template per column index from the shared ParameterTemplateContent by saving
        /// it as XAML text and swapping placeholder markup for index-specific bindings. For i = 2,
        /// "{DynamicResource ParameterValueBinding}" becomes "{Binding ParameterValue2}" and the
        /// UOM placeholder becomes "{Binding ParameterUnit2}". The swap is exact string matching on
        /// XamlWriter's output, so a placeholder written any other way is left unchanged.
        /// </summary>
        private void CreateParameterTemplates(int i)
        {
            _Logger.Debug("CreateParameterTemplates: Assert the template for a specific column of parameters");
            // Contains checks only this control's own dictionary, which is where the templates are
            // stored below, so each index is built once per control.
            if (Resources.Contains("ParameterTemplateContent" + i)) return;
            var originalTemplate = TryFindResource("ParameterTemplateContent");
            string settings = XamlWriter.Save(originalTemplate);
            settings = settings.Replace("{DynamicResource ParameterTextBinding}",
                                        "{Binding ParameterText" + i + "}");
            settings = settings.Replace("{DynamicResource ToolTipBinding}",
                                        "{Binding ParameterToolTip" + i + "}");
            settings = settings.Replace("{DynamicResource ParameterHeaderBinding}",
                                        "{Binding ParameterHeader" + i + "}");
            settings = settings.Replace("{DynamicResource ParameterHeaderIconBinding}",
                                        "{Binding ParameterHeaderIcon" + i + "}");
            settings = settings.Replace("{DynamicResource ParameterValueBinding}",
                                        "{Binding ParameterValue" + i + "}");
            settings = settings.Replace("{DynamicResource ParameterUOMBinding}",
                                        "{Binding ParameterUnit" + i + "}");
            settings = settings.Replace("{DynamicResource ParameterItemsDesignationBinding}",
                                        "{Binding ParameterItemsDesignation" + i + "}");
            settings = settings.Replace("{Binding Path=ParameterConfirmed}",
                                        "{Binding ParameterConfirmed" + i + "}");
            settings = settings.Replace("{Binding Path=ParameterConfirmedBySensor}",
                                        "{Binding ParameterConfirmedBySensor" + i + "}");
            settings = settings.Replace("{Binding Path=ParameterText}",
                                        "{Binding ParameterText" + i + "}");

            //the known replace begins here:
            settings = settings.Replace("{DynamicResource ColNumber}",
                                        i.ToString(CultureInfo.InvariantCulture));
            // ColNumber becomes the plain column number, written with invariant culture so the
            // XAML text parses the same in every locale.
            settings = settings.Replace("{DynamicResource ConfirmCommand}", "{Binding ConfirmCommand}");
            settings = settings.Replace("{DynamicResource RelativeSource}", "{Binding RelativeSource={RelativeSource Self}}");

            //Load the original data template from the new template definition
            using (var Stream = new StringReader(settings))
            {
                var Reader = new XmlTextReader(Stream);
                // The edited text is parsed back into a DataTemplate and sealed before it is
                // stored under its indexed key, which AdjustTableLook then finds through
                // TryFindResource.
                var Template = (DataTemplate) XamlReader.Load(Reader);
                Template.Seal();

                //Save the template
                Resources.Add("ParameterTemplateContent" + i, Template);
            }
        }

        /// <summary>
        ///   Recursive search in all dependend items for the largest column/parameter list. The header has to be widened..
        /// </summary>
        /// <param name="node"> a dependend object </param>
        /// <param name="actualLevel"> </param>
        /// <returns> </returns>
        private static int EvalLargestParameterList(Node node, int actualLevel)
        {
            // Returns the largest of actualLevel and the ColumnList counts of this node and every
            // descendant Node, so each Node in the tree needs a ColumnList. For example, with
            // actualLevel 3, a node count of 2 and child counts of 4 and 6, the result is 6.
            int parmLength = node.ColumnList.Items.Count;
            foreach (var baseNode in node.Items.OfType<Node>())
            {
                int depParmLength = EvalLargestParameterList(baseNode, parmLength);
                if (depParmLength > parmLength) parmLength = depParmLength;
            }
            return parmLength > actualLevel ? parmLength : actualLevel;
        }

        #endregion
    }
}
