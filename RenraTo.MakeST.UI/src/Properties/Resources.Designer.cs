namespace RenraTo.MakeST.UI.Properties
{
    using System;

    /// <summary>
    /// A strongly-typed resource class for looking up the localized strings of Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenraTo.MakeST.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups using
        /// this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to The following environment variables are missing:.
        /// </summary>
        public static string MissingEnvironmentVariables
        {
            get { return ResourceManager.GetString("MissingEnvironmentVariables", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to MakeST.
        /// </summary>
        public static string MakeStTitle
        {
            get { return ResourceManager.GetString("MakeStTitle", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The database could not be read..
        /// </summary>
        public static string DatabaseError
        {
            get { return ResourceManager.GetString("DatabaseError", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The database connection settings are incomplete..
        /// </summary>
        public static string MissingDatabaseConnection
        {
            get { return ResourceManager.GetString("MissingDatabaseConnection", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Connected.
        /// </summary>
        public static string Connected
        {
            get { return ResourceManager.GetString("Connected", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Disconnected.
        /// </summary>
        public static string Disconnected
        {
            get { return ResourceManager.GetString("Disconnected", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Show this help.
        /// </summary>
        public static string ShowHelp
        {
            get { return ResourceManager.GetString("ShowHelp", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Start with configuration number &lt;n&gt; (1 to 10).
        /// </summary>
        public static string StartKonfigNumber
        {
            get { return ResourceManager.GetString("StartKonfigNumber", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Run the export of the configuration without user interface.
        /// </summary>
        public static string StartSilent
        {
            get { return ResourceManager.GetString("StartSilent", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Start without PowerTouch.
        /// </summary>
        public static string StartWithoutPowerTouch
        {
            get { return ResourceManager.GetString("StartWithoutPowerTouch", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Always use the stored procedure.
        /// </summary>
        public static string StartWithStoredProcedure
        {
            get { return ResourceManager.GetString("StartWithStoredProcedure", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to BDX file.
        /// </summary>
        public static string FileFormatBDX
        {
            get { return ResourceManager.GetString("FileFormatBDX", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to CSV file.
        /// </summary>
        public static string FileFormatCSV
        {
            get { return ResourceManager.GetString("FileFormatCSV", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Excel file.
        /// </summary>
        public static string FileFormatEXCEL
        {
            get { return ResourceManager.GetString("FileFormatEXCEL", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Database table.
        /// </summary>
        public static string FileFormatDatabase
        {
            get { return ResourceManager.GetString("FileFormatDatabase", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to No SQL script found: neither {0} nor {1}.
        /// </summary>
        public static string ToolTipNoSP
        {
            get { return ResourceManager.GetString("ToolTipNoSP", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Stored procedure {0} from the standard script {1}.
        /// </summary>
        public static string ToolTipStdSP
        {
            get { return ResourceManager.GetString("ToolTipStdSP", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Stored procedure {0} from the configuration script {1}.
        /// </summary>
        public static string ToolTipCfgSP
        {
            get { return ResourceManager.GetString("ToolTipCfgSP", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Panelcode.
        /// </summary>
        public static string Panelcode
        {
            get { return ResourceManager.GetString("Panelcode", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Length.
        /// </summary>
        public static string Length
        {
            get { return ResourceManager.GetString("Length", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Width.
        /// </summary>
        public static string Width
        {
            get { return ResourceManager.GetString("Width", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Thickness.
        /// </summary>
        public static string Thickness
        {
            get { return ResourceManager.GetString("Thickness", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Materialcode.
        /// </summary>
        public static string Materialcode
        {
            get { return ResourceManager.GetString("Materialcode", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Count infeed.
        /// </summary>
        public static string CountInfeed
        {
            get { return ResourceManager.GetString("CountInfeed", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Count outfeed.
        /// </summary>
        public static string CountOutfeed
        {
            get { return ResourceManager.GetString("CountOutfeed", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Count.
        /// </summary>
        public static string Count
        {
            get { return ResourceManager.GetString("Count", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to In progress.
        /// </summary>
        public static string InProgress
        {
            get { return ResourceManager.GetString("InProgress", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Panel info.
        /// </summary>
        public static string PanelInfo
        {
            get { return ResourceManager.GetString("PanelInfo", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Group.
        /// </summary>
        public static string Group
        {
            get { return ResourceManager.GetString("Group", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Manual group.
        /// </summary>
        public static string ManuelGroup
        {
            get { return ResourceManager.GetString("ManuelGroup", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Decor.
        /// </summary>
        public static string Decor
        {
            get { return ResourceManager.GetString("Decor", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Minimum stock.
        /// </summary>
        public static string MinStock
        {
            get { return ResourceManager.GetString("MinStock", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Maximum stock.
        /// </summary>
        public static string MaxStock
        {
            get { return ResourceManager.GetString("MaxStock", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Restocking.
        /// </summary>
        public static string Restocking
        {
            get { return ResourceManager.GetString("Restocking", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Rating.
        /// </summary>
        public static string Rating
        {
            get { return ResourceManager.GetString("Rating", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Vacuum parameters.
        /// </summary>
        public static string VacuumParameters
        {
            get { return ResourceManager.GetString("VacuumParameters", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Surface parameters.
        /// </summary>
        public static string SurfaceParameters
        {
            get { return ResourceManager.GetString("SurfaceParameters", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Grain rotated.
        /// </summary>
        public static string GrainRotated
        {
            get { return ResourceManager.GetString("GrainRotated", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Stocking type.
        /// </summary>
        public static string StockingType
        {
            get { return ResourceManager.GetString("StockingType", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Cost.
        /// </summary>
        public static string Cost
        {
            get { return ResourceManager.GetString("Cost", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Real cost.
        /// </summary>
        public static string CostReal
        {
            get { return ResourceManager.GetString("CostReal", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Type.
        /// </summary>
        public static string Typ
        {
            get { return ResourceManager.GetString("Typ", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Grain.
        /// </summary>
        public static string Grain
        {
            get { return ResourceManager.GetString("Grain", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Weight.
        /// </summary>
        public static string Weight
        {
            get { return ResourceManager.GetString("Weight", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Opti material parameter.
        /// </summary>
        public static string OptiMatParam
        {
            get { return ResourceManager.GetString("OptiMatParam", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Opti board parameter.
        /// </summary>
        public static string OptiBoardParam
        {
            get { return ResourceManager.GetString("OptiBoardParam", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Opti function code.
        /// </summary>
        public static string OptiFunctionCode
        {
            get { return ResourceManager.GetString("OptiFunctionCode", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Restacking count.
        /// </summary>
        public static string RestackingCount
        {
            get { return ResourceManager.GetString("RestackingCount", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Panelcode count.
        /// </summary>
        public static string PanelcodeCount
        {
            get { return ResourceManager.GetString("PanelcodeCount", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Lifting table movements.
        /// </summary>
        public static string LiftingtableMovements
        {
            get { return ResourceManager.GetString("LiftingtableMovements", resourceCulture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Empty column.
        /// </summary>
        public static string EmptyColumn
        {
            get { return ResourceManager.GetString("EmptyColumn", resourceCulture); }
        }
    }
}
