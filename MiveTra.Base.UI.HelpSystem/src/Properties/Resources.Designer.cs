namespace MiveTra.Base.UI.HelpSystem.Properties
{
    using System;


    /// <summary>
    /// Texts of the help system.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MiveTra.Base.UI.HelpSystem.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Help document {0} not found.
        /// </summary>
        internal static string HelpNotFound
        {
            get
            {
                return ResourceManager.GetString("HelpNotFound", resourceCulture);
            }
        }

        /// <summary>
        /// No help document is assigned to {0}.
        /// </summary>
        internal static string HelpKeyNotMapped
        {
            get
            {
                return ResourceManager.GetString("HelpKeyNotMapped", resourceCulture);
            }
        }
    }
}
