/*
 * Serves the embedded script texts. Each property reads its resource afresh from this assembly's
 * manifest, so every access does a full read and returns a new string, with nothing cached.
 */
using System.IO;
using System.Reflection;

namespace log4net.Properties {
    /// <summary>
    /// The SQL and PowerShell script texts embedded in this assembly (folder <c>src/Resources</c>).
    /// </summary>
    internal class Resources {
        private static string Read(string name) {
            // The manifest name is the prefix plus the file name, so Read("Common_Functions.ps1")
            // opens "log4net.Resources.Common_Functions.ps1". A name that is not in the manifest
            // gives a null stream, and the StreamReader constructor then throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("log4net.Resources." + name)) {
                using (StreamReader reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }

        internal static string Sql_Create_OS { get { return Read("Sql_Create_OS.sql"); } }

        internal static string Sql_Create_HSPH { get { return Read("Sql_Create_HSPH.sql"); } }

        internal static string Sql_Create_HSPH_Patch { get { return Read("Sql_Create_HSPH_Patch.sql"); } }

        internal static string Create_OSTable { get { return Read("Create_OSTable.ps1"); } }

        internal static string Common_Functions { get { return Read("Common_Functions.ps1"); } }

        internal static string Version_Functions { get { return Read("Version_Functions.ps1"); } }
    }
}
