/*
 * Turns a Node hierarchy into a list of dynamically built row objects for a grid, keeps those rows
 * current, and routes confirm clicks back out. Setting Root calls CreateItemsSource, which sizes a
 * DynamicFactory from the column counts and lets FillItemSource walk the tree, filling each row
 * through UpdateNodeFromData or UpdateParameterLineFromData. Every row keeps its source object in
 * "Self", shares one ConfirmCommand, and gets per-column properties whose names end in the column
 * index. RefreshItemByTag later rewrites the rows whose Node, ParameterLine or Parameter carries a
 * given tag, descending into nested "Objects" lists. ShowDeepStructure switches between one flat,
 * indented list of the whole tree and a one-level view in which node rows hold their children in
 * their own "Objects" list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MiveTra.Base.UserGuidedSystem.UI.DataClasses;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Controls;

// ReSharper disable InconsistentNaming

namespace MiveTra.Base.UserGuidedSystem.UI
{
    internal partial class ManualAdjustViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Rebuilds the row list for newRoot. A null root returns at once and leaves the previous
        /// list and NavigateToRoot untouched. A root without a column list skips the rebuild but
        /// still raises NavigateToRoot.
        /// </summary>
        internal void CreateItemsSource(Node newRoot)
        {
            _Logger.Debug("CreateItemsSource: Fill complete hierarchy on change of the root node");
            if (newRoot == null)
            {
                return;
            }
            // Spaltennummer nachführen
            if (newRoot.ColumnList != null && newRoot.ColumnList.Items != null)
            {
                // In deep mode all rows share one flat list and one row class, so the width must
                // cover the widest column list in the tree. Example: root has 3 columns and a
                // child node has 5, so the factory is built for 5.
                var maxWidth = newRoot.ColumnList.Items.Count;
                //
                // Gesamte Hierarchie durchsuchen
                //
                if (ShowDeepStructure)
                {
                    maxWidth = EvalLargestParameterList(newRoot, maxWidth);
                }
                // Every row added below, nested levels included, is created from this one factory,
                // so its width must cover every column index a row will use.
                var dynamicFactory = DynamicFactory.GetDynamicClassFactory(maxWidth);

                // Assigns the field, not the property, so no change is raised here; the Root
                // setter raises it after this call returns.
                _InternalItemsSource = new ObservableCollection<object>();
                FillItemSource(_InternalItemsSource, newRoot, dynamicFactory);
            }
            if (NavigateToRoot != null)
            {
                // Raised with null sender and null arguments.
                NavigateToRoot(null, null);
            }
        }

        /// <summary>
        /// Für selektives Confirm einer Größe, vorzugsweise in DiagnoseMode
        /// Es wird die Row mit dem angegebenen Tag gesucht, und es erfolgt dann
        /// ein Update passend zu IsRefreshNeeded
        /// </summary>
        /// <param name="tag">An dieser Stelle werden die internen Daten geändert, und dann die ObservableCollection mit dem ItemsSource aktualisiert</param>
        public void RefreshItemByTag(object tag)
        {
            // ToString is called on tag, so a null tag throws before any search starts.
            _Logger.DebugFormat("RefreshItemByTag: Process one selective confirmation {0}", tag.ToString());
            InternalRefreshItemByTag(tag, _InternalItemsSource);
        }


        /// <summary>
        /// Decides whether a row must be rewritten. It matches the node itself, the parameter line,
        /// or any single parameter in that line. Because tag is typed object, == compares
        /// references, so the caller has to pass the same tag instance the data holds.
        /// </summary>
        private static bool IsRefreshNeeded(object tag, Node thisNode, ParameterLine thisParameterLine)
        {
            if (thisNode != null && thisNode.Tag == tag)
            {
                return true;
            }
            if (thisParameterLine != null)
            {
                if (thisParameterLine.Tag == tag)
                {
                    return true;
                }
                // A match on one parameter refreshes the whole line, because a line row carries
                // all of its columns.
                if(thisParameterLine.Items.Any(parm => parm.Tag == tag))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Receives the Tag of the confirmed node or parameter. Its CanExecute(null) also gates
        /// every row button, see ConfirmThisTreeCommandCanExecute.
        /// </summary>
        public RelayCommand ExternalConfirmCommand { get; set; }
 
        /// <summary>
        /// Finds what was clicked from the button's DataContext (the row) and its Tag (the column
        /// index), then forwards the matching tag.
        /// </summary>
        internal void ConfirmThisTreeCommandExecute(object parameter)
        {
            _Logger.Debug("ConfirmThisTreeCommandExecute: Confirm a node or leaf");
            var actionButton = parameter as FrameworkElement;
            if (actionButton == null)
            {
                _Logger.Error("ConfirmThisTreeCommandExecute: Event not raised from Actionbutton");
                return;
            }
            // The row is a runtime-generated class, so Self is looked up through dynamic at run
            // time.
            dynamic rowContext = actionButton.DataContext;
            var thisNode = rowContext.Self as Node;
            // A node is confirmed even in diagnose mode. If ExternalConfirmCommand is null, a node
            // falls through, its ParameterLine cast gives null, and the method returns at the next
            // check.
            if (thisNode != null && ExternalConfirmCommand != null)
            {
                _Logger.Debug("ConfirmThisTreeCommandExecute: Confirm of a Node");
                ExternalConfirmCommand.Execute(thisNode.Tag);
                return;
            }
            //
            // Wenn auf ein Leaf/Parameter geklickt wurde
            //
            var thisParameterLine = rowContext.Self as ParameterLine;
            // The button Tag holds the column index as text. For example, "2" selects
            // ColumnList.Items[2] of the line's parent node.
            string tagAsString = actionButton.Tag as string;
            if (thisParameterLine == null || tagAsString == null)
            {
                return;
            }
            //
            // Wert im Tag des Buttons muß Zahl sein
            //
            int columnNum;
            // Unlike the CanExecute overload, this path does not check that the parsed number lies
            // within the column list.
            if (!Int32.TryParse(tagAsString, out columnNum))
            {
                _Logger.ErrorFormat("ConfirmThisTreeCommandExecute: Invalid Columnnumber from Tag {0}", actionButton.Tag);
                return;
            }
            //
            // Wenn wir hier rauskommen ist es ein gültiger Parameter einer Spalte.
            //
            var column = thisParameterLine.Parent.ColumnList.Items[columnNum];
            // A line may have no parameter in a given column; in that case nothing is confirmed.
            var thisParameter = thisParameterLine.Items.FirstOrDefault(p => p.Column == column);
            if (thisParameter == null)
            {
                return;
            }
            //
            // Im DiagnoseMode Event rausschicken der von außen abgefangen wird
            //
            if (IsDiagnoseModeActive)
            {
                // The handler is copied to a local before the null check, so a handler removed in
                // between does not lead to a call on null.
                var show = ShowInfo;
                if (show != null)
                {
                    _Logger.DebugFormat("ConfirmThisTreeCommandExecute: Confirm of {0}", thisParameter.Tag);
                    // In diagnose mode the command parameter must be an ActionButton, because this
                    // cast throws for any other FrameworkElement.
                    show((ActionButton)actionButton, thisParameter);
                }
                return;
            }
            if (ExternalConfirmCommand == null)
            {
                return;
            }
            _Logger.DebugFormat("ConfirmThisTreeCommandExecute: Confirm of {0}", thisParameter.Tag);
            // Outside diagnose mode a parameter confirmation goes to ExternalConfirmCommand with
            // the parameter's own Tag.
            ExternalConfirmCommand.Execute(thisParameter.Tag);
        }
       

        /// <summary>
        /// Enables a row button. Nodes use their row flag, a line-level button without Tag uses the
        /// line's flag, and a column button defers to the overload below.
        /// </summary>
        internal bool ConfirmThisTreeCommandCanExecute(object parameter)
        {
            // A missing ExternalConfirmCommand does not disable buttons. Only an existing command
            // that refuses disables all of them.
            if (ExternalConfirmCommand != null && !ExternalConfirmCommand.CanExecute(null))
            {
                return false;
            }

            var actionButton = parameter as FrameworkElement;
            if (actionButton == null)
            {
                _Logger.Error("ConfirmThisTreeCommandCanExecute: Not a Framework Element");
                return false;
            }
            dynamic rowContext = actionButton.DataContext;
            // Guards the dynamic lookups that follow; a row whose Self is null counts as invalid.
            if (rowContext == null || rowContext.Self == null)
            {
                _Logger.Error("ConfirmThisTreeCommandCanExecute: RowContext is not valid");
                return false;
            }
            // IsAggregatConfirmAllowed is the row property that UpdateNodeFromData copies from
            // node.IsConfirmAllowed.
            if (rowContext.Self is Node)
            {
                //
                // Wenn auf ein Node geklickt wurde
                //
                return rowContext.IsAggregatConfirmAllowed;
            }

            // 
            // Wenn auf ein Leaf/Parameter geklickt wurde
            // 
            ParameterLine thisParameterLine = rowContext.Self as ParameterLine;
            if (thisParameterLine != null)
            {
                // A button without Tag stands for the whole line rather than one column.
                if (actionButton.Tag == null)
                {
                    return thisParameterLine.IsConfirmAllowed;
                }
                var tagAsString = actionButton.Tag as string;
                if (tagAsString != null)
                {
                    // A non-string Tag, or a Self that is not a ParameterLine, falls through to
                    // false.
                    return ConfirmThisTreeCommandCanExecute(tagAsString, thisParameterLine);
                }
            }
            return false;
        }

        /// <summary>
        /// Parses and range-checks the column index, then finds the line's parameter in that
        /// column.
        /// </summary>
        private bool ConfirmThisTreeCommandCanExecute(string columnNumberAsTag, ParameterLine parameterLine)
        {
            int columnNum;
            if (!Int32.TryParse(columnNumberAsTag, out columnNum))
            {
                return false;
            }
            // Example: with 3 columns, "3" and "-1" both give false.
            if (columnNum < 0 || columnNum >= parameterLine.Parent.ColumnList.Items.Count)
            {
                return false;
            }
            var column = parameterLine.Parent.ColumnList.Items[columnNum];
            var thisParameter = parameterLine.Items.FirstOrDefault(p => p.Column == column);
            // No parameter in that column means there is nothing to confirm, so the button is
            // disabled.
            if (thisParameter != null)
            {
                if (IsDiagnoseModeActive)
                {
                    // In diagnose mode a button is enabled only when DiagnoseInfo exists, whatever
                    // IsConfirmAllowed says.
                    return (thisParameter.DiagnoseInfo != null);
                }
                return thisParameter.IsConfirmAllowed;
            }
            return false;
        }


        #region Events

        /// <summary>
        /// Event, das zur Wurzel navigiert
        /// </summary>
        internal event EventHandler NavigateToRoot;
        /// <summary>
        /// Event, das angefordert wird, wenn ein einzelner Parameter im DiagnoseMode bestätigt wird
        /// </summary>
        internal delegate void ShowInfoEventHandler(ActionButton button, Parameter parameter);
        /// <summary>
        /// Raised from ConfirmThisTreeCommandExecute in place of ExternalConfirmCommand when a
        /// column button is clicked in diagnose mode.
        /// </summary>
        internal event ShowInfoEventHandler ShowInfo;

        #endregion

        #region Properties

        /// <summary>
        /// Created once in the constructor and stored into every row as "ConfirmCommand".
        /// </summary>
        private readonly RelayCommand _ConfirmThisTreeCommand;
        private ObservableCollection<object> _InternalItemsSource;
        public ObservableCollection<object> InternalItemsSource
        {
            get { return _InternalItemsSource; }
            set
            {
                _InternalItemsSource = value;
                RaisePropertyChanged(() => InternalItemsSource);
            }
        }

        /// <summary>
        /// DiagnoseMode für Fehlermeldungen
        /// </summary>
        private bool _IsDiagnoseModeActive;
        /// <summary>
        /// Changes only how confirm clicks and their enablement are handled; the rows are not
        /// rebuilt.
        /// </summary>
        public bool IsDiagnoseModeActive
        {
            get { return _IsDiagnoseModeActive; }
            set
            {
                _IsDiagnoseModeActive = value;
                RaisePropertyChanged(() => IsDiagnoseModeActive);
            }
        }

        /// <summary>
        /// Anzeige der gesamten Hierarchie
        /// </summary>
        private bool _ShowDeepStructure;
        /// <summary>
        /// Changing this does not rebuild the list; it takes effect on the next Root assignment or
        /// refresh.
        /// </summary>
        public bool ShowDeepStructure
        {
            get { return _ShowDeepStructure; }
            set
            {
                _ShowDeepStructure = value;
                RaisePropertyChanged(() => ShowDeepStructure);
            }
        }

        /// <summary>
        /// Wurzel der Hierarchie
        /// </summary>
        private Node _Root;
        /// <summary>
        /// Assigning Root always rebuilds the rows and raises a change for InternalItemsSource, not
        /// for Root.
        /// </summary>
        public Node Root
        {
            get { return _Root; }

            set
            {
                _Root = value;
                CreateItemsSource(_Root);
                RaisePropertyChanged(() => InternalItemsSource);
            }
        }

        /// <summary>
        /// Hintergrundfarbe des Headers
        /// </summary>
        private Color _HeaderBackground;
        public Color HeaderBackground
        {
            get { return _HeaderBackground; }

            set
            {
                _HeaderBackground = value;
                RaisePropertyChanged(() => HeaderBackground);
            }
        }

        #endregion

        /// <summary>
        /// Deep mode is the default. It is set through the field, so no change notification fires
        /// during construction.
        /// </summary>
        public ManualAdjustViewModel()
        {
            _Logger.Debug("ViewModel of UserGuidedSystem created");
            _ShowDeepStructure = true;
            _ConfirmThisTreeCommand = new RelayCommand(ConfirmThisTreeCommandExecute, ConfirmThisTreeCommandCanExecute);
        }

        private void UpdateParameterLineFromData(DynamicFactory rowFactory, ParameterLine parameterLine, object row)
        {
            _Logger.Debug("UpdateParameterLineFromData: invoked ");
            // Outside deep mode levelCount stays 0, and GetIndent returns 0 anyway.
            var levelCount = 0;
            var parentNode = parameterLine.Parent;
            if (ShowDeepStructure)
            {
                // Example: GetDepth 3 gives levelCount 2, and GetIndent(2) gives (2+1)*34 = 102.
                levelCount = parameterLine.GetDepth() - 1;
            }

            //
            // Self für internes Handling
            //
            rowFactory.SetProperty(row, "Self", parameterLine);
            rowFactory.SetProperty(row, "ToolTip", parameterLine.ToolTip);
            rowFactory.SetProperty(row, "Parent", parameterLine.Parent /* In diesem Fall ein Node */);
            // An empty collection makes InternalRefreshItemByTag skip recursing into line rows,
            // since their Count is 0.
            rowFactory.SetProperty(row, "Objects", new Collection<object>());
            rowFactory.SetProperty(row, "ConfirmCommand", _ConfirmThisTreeCommand);
            rowFactory.SetProperty(row, "WidthFromDepth", GetIndent(levelCount));
            rowFactory.SetProperty(row, "DataType", DataTypeOfDataItem.Parameter);

            rowFactory.SetProperty(row, "LineText", parameterLine.Text);
            rowFactory.SetProperty(row, "LineIcon", parameterLine.Icon);
            //
            // Alle Daten in die zugehörige Spalte
            //
            for (int paramIndex = 0; paramIndex < parameterLine.Items.Count; paramIndex++)
            {
                var parameter = parameterLine.Items[paramIndex];
                // -1 marks a parameter whose column is not in the parent's list; such a parameter
                // is skipped. If the same column appears twice, the last index wins.
                var colNr = -1;
                for (int k = 0; k < parentNode.ColumnList.Items.Count; k++)
                {
                    if (parameter.Column == parentNode.ColumnList.Items[k])
                    {
                        colNr = k;
                    }
                }
                if (colNr >= 0)
                {
                    // Property names carry the column index, for example "ParameterText2", so the
                    // row class must have at least colNr+1 column slots.
                    rowFactory.SetProperty(row, "ParameterText" + colNr, parameter.Text);
                    rowFactory.SetProperty(row, "ParameterToolTip" + colNr, parameter.ToolTip);
                    rowFactory.SetProperty(row, "ParameterValue" + colNr, parameter.DesiredValue);
                    rowFactory.SetProperty(row, "ParameterUnit" + colNr, parameter.UnitOfMeasure);
                    rowFactory.SetProperty(row, "ParameterItemsDesignation" + colNr, parameter.ItemDesignation);

                    // Confirmation state is reduced to two booleans per column: Confirmed, and
                    // whether the confirmation came from a sensor.
                    rowFactory.SetProperty(row, "ParameterConfirmed" + colNr, parameter.ConfirmState == ConfirmStateType.Confirmed);
                    rowFactory.SetProperty(row, "ParameterConfirmedBySensor" + colNr, parameter.ConfirmMode == ConfirmModeType.BySensor);

                    rowFactory.SetProperty(row, "ParameterIsConfirmAllowed" + colNr, parameter.IsConfirmAllowed);
                }
            }
        }

        /// <summary>
        /// Writes a node's display data, its confirm flags and its column headers into a row.
        /// Outside deep mode it also attaches the node's children as a nested list.
        /// </summary>
        private void UpdateNodeFromData(DynamicFactory rowFactory, Node node, object row)
        {
            _Logger.Debug("UpdateNodeFromData: invoked ");
            var levelCount = 0;
            // Reads the field directly; this has the same effect as the ShowDeepStructure getter.
            if (_ShowDeepStructure)
            {
                levelCount = node.GetDepth() - 1;
            }
            //
            // Alle Daten
            //
            rowFactory.SetProperty(row, "Text", node.Text);
            rowFactory.SetProperty(row, "ToolTip", node.ToolTip);
            //
            // Self für internes Handling
            //
            rowFactory.SetProperty(row, "Self", node);
            rowFactory.SetProperty(row, "Parent", node.Parent);
            // Nodes share the same command as parameter lines, and CanExecute tells them apart
            // through Self.
            rowFactory.SetProperty(row, "ConfirmCommand", _ConfirmThisTreeCommand);
            rowFactory.SetProperty(row, "WidthFromDepth", GetIndent(levelCount));
            rowFactory.SetProperty(row, "DataType", DataTypeOfDataItem.Aggregat);

            //
            // Daten für einzelnen Confirm-Button
            //
            rowFactory.SetProperty(row, "AggregatConfirmed", node.Confirmed);
            rowFactory.SetProperty(row, "IsAggregatConfirmAllowed", node.IsConfirmAllowed);
            rowFactory.SetProperty(row, "AggregatIcon", node.Icon);
            rowFactory.SetProperty(row, "AggregatText", node.Text);


            //
            // Kopfinformationen
            //
            if (_ShowDeepStructure)
            {
                // ShowHeaders is set only when the node directly holds parameter lines; otherwise
                // the row keeps its initial value.
                var any = node.Items.OfType<ParameterLine>().Any();
                if (any)
                {
                    //
                    // Schalter, ob HeaderLine über der jeweiligen Row angezeigt wird
                    // wie im WizardView
                    //
                    rowFactory.SetProperty(row, "ShowHeaders", true);
                }
            }
            else
            {
                //
                // Kopfinformation nur auf der internen, aktuellen Darstellungsebene
                // wie im ManualGridView
                //
                try
                {
                    //
                    // Die Unterelemente der Node werden als eigene Objectlist in der Row abgelegt,
                    // damit sie später in einer eigenen Darstellung gezeichnet werden können.
                    //
                    var dataCollection = rowFactory.GetProperty(row, "Objects");
                    // The nested list is built only while Objects is still null, so a refresh does
                    // not rebuild it. Its FillItemSource call runs with deep mode off, so each
                    // child node builds its own nested list through this same method. Any
                    // exception, for example from a missing column list, is swallowed and leaves
                    // Objects unset.
                    if (dataCollection == null)
                    {
                        var internalItemsSource = new ObservableCollection<object>();
                        var maxWidth = node.ColumnList.Items.Count;
                        var dynamicFactory = DynamicFactory.GetDynamicClassFactory(maxWidth);
                        FillItemSource(internalItemsSource, node, dynamicFactory);
                        rowFactory.SetProperty(row, "Objects", internalItemsSource);
                    }
                }
                catch (Exception)
                {
                    //
                    // Nix drin ist o.k. dann Kopfline nicht anzeigen.
                    //
                }
            }
            //
            // Header setzen
            //
            for (int i = 0; i < node.ColumnList.Items.Count; i++)
            {
                // Headers come from this node's own columns, not from the widest list in the tree.
                rowFactory.SetProperty(row, "ParameterHeader" + i, node.ColumnList.Items[i].Text);
                rowFactory.SetProperty(row, "ParameterHeaderIcon" + i, node.ColumnList.Items[i].Icon);
            }
        }

        /// <summary>
        /// Sucht die Node, bzw. Parameter-Zeile in rekursiv in der Hierarchie und setzt neue Werte
        /// </summary>
        /// <param name="tag">Identifikation der Node / des Parameters</param>
        /// <param name="internalItemsSource">Itemssource, der aktualisiert wird.</param>
        private void InternalRefreshItemByTag(object tag, ObservableCollection<object> internalItemsSource)
        {
            //
            // Erst suchen, ob überhaupt was zum ändern da ist
            //
            foreach (dynamic dataItem in internalItemsSource)
            {
                // Rows are matched by reference to their source objects. A row whose Parent is not
                // a Node, such as the root row when the root has no parent, is never rewritten.
                var parentNode = dataItem.Parent as Node;
                var thisNode = dataItem.Self as Node;
                var thisParameterLine = dataItem.Self as ParameterLine;
                // Searching continues after a match, so every row carrying the tag is refreshed,
                // including rows in nested lists.
                if (IsRefreshNeeded(tag, thisNode, thisParameterLine))
                {
                    //
                    // Daten auffrischen
                    //
                    if(parentNode != null)
                    {
                        // Recomputes the width the same way CreateItemsSource did, so the
                        // factory's column count matches the one the rows were built with.
                        var maxWidth = parentNode.ColumnList.Items.Count;
                        if (_ShowDeepStructure)
                        {
                            // Searches the whole tree from _Root, not just parentNode, so the
                            // width equals the one used when the list was built.
                            maxWidth = EvalLargestParameterList(_Root, maxWidth);
                        }
                        var dynamicFactory = DynamicFactory.GetDynamicClassFactory(maxWidth);
                        if (thisNode != null)
                        {
                            UpdateNodeFromData(dynamicFactory, thisNode, dataItem);
                        }
                        if (thisParameterLine != null)
                        {
                            UpdateParameterLineFromData(dynamicFactory, thisParameterLine, dataItem);
                        }
                    }
                }
                // Descends into nested lists that were attached in the non-deep view.
                if (dataItem.Objects != null && dataItem.Objects.Count != 0)
                {
                    InternalRefreshItemByTag(tag, dataItem.Objects);
                }
            }
        }



        /// <summary>
        /// Fill items source recursively
        /// </summary>
        /// <param name="internalItemsSource">Result.</param>
        /// <param name="actualNode">Actual pos.</param>
        /// <param name="rowFactory">Row-Dataset.</param>
        private void FillItemSource(ObservableCollection<object> internalItemsSource, Node actualNode, DynamicFactory rowFactory)
        {
            // Appends rows for actualNode's children in order. In deep mode it recurses
            // depth-first, so each node row is followed by all of its descendants. Example:
            // Root{A{p1}, p2} gives Root, A, p1, p2.
            _Logger.Debug("FillItemSource: Fill recursively the itemssource for the display. ");
            //
            // Root nur in den Items einfügen, wenn auch eine Hierarchie gewünscht wird
            //
            if (ShowDeepStructure && actualNode == _Root)
            {
                // Only the top-level call in deep mode adds the root itself; nested lists never
                // contain their own node.
                var row = rowFactory.Create();
                UpdateNodeFromData(rowFactory, actualNode, row);
                internalItemsSource.Add(row);
            }
            // loop through the child nodes
            foreach (BaseNode childNode in actualNode.Items)
            {
                // A row is created for every child, but it is added only if the child is a Node or
                // a ParameterLine.
                var row = rowFactory.Create();
                //
                // Innere Node
                //
                var childUserNode = childNode as Node;
                if (childUserNode != null)
                {
                    UpdateNodeFromData(rowFactory, childUserNode, row);
                    internalItemsSource.Add(row);
                    if (_ShowDeepStructure)
                    {
                        // Outside deep mode a child node's content is not added here;
                        // UpdateNodeFromData places it in the row's Objects instead.
                        FillItemSource(internalItemsSource, childUserNode, rowFactory);
                    }
                }
                //
                // Innere Node Parameterzeile
                //
                var parameterLine = childNode as ParameterLine;
                // The ParameterLine check is not an else branch, so a child that is both a Node
                // and a ParameterLine would be added twice.
                if (parameterLine != null)
                {
                    UpdateParameterLineFromData(rowFactory, parameterLine, row);
                    internalItemsSource.Add(row);
                }
            }
        }

        #region Helper

        /// <summary>
        /// Sucht die größte Spaltenanzahl in der Hierarchie
        /// </summary>
        private static int EvalLargestParameterList(Node node, int actualLevel)
        {
            // Returns the larger of actualLevel and the biggest column count in the subtree.
            // Example: node 2, children 4 and 3, actualLevel 3 gives 4.
            int largestIndex = node.ColumnList.Items.Count;
            // Only child Nodes are searched, because ParameterLines have no column list of their
            // own.
            foreach (Node subNode in node.Items.OfType<Node>())
            {
                var subLevelCount = EvalLargestParameterList(subNode, largestIndex);
                if (subLevelCount > largestIndex)
                {
                    largestIndex = subLevelCount;
                }
            }
            // The running maximum passed in is kept when the subtree is narrower.
            if (largestIndex > actualLevel)
            {
                return largestIndex;
            }
            return actualLevel;
        }

        private int GetIndent(int depth)
        {
            int indent;
            if (_ShowDeepStructure)
            {
                // Each level adds 34, so depth 0 gives 34 and depth 2 gives 102.
                indent = (depth + 1)*34;
            }
            else
            {
                indent = 0;
            }
            // Depth -1 gives 0, and any lower depth would go negative, so the result is clamped to
            // 0.
            if (indent < 0)
            {
                indent = 0;
            }
            return indent;
        }

        #endregion
    }
}
