using System;
using System.IO;
using System.Reflection;
using log4net.Util;

namespace log4net.Resources {
    /// <summary>
    /// Keeps the script files on disk equal to the texts embedded in the assembly.
    /// </summary>
    internal static class Scripting {
        /// <summary>
        /// Writes <paramref name="text"/> to <paramref name="file"/> when the file is missing or holds
        /// another text; a different old file is first copied into <paramref name="backupDirectory"/>
        /// (name plus time stamp).
        /// </summary>
        internal static void CheckScriptActuality(Assembly assembly, FileInfo file, string text, DirectoryInfo backupDirectory) {
            file.Refresh();
            if (file.Exists) {
                if (File.ReadAllText(file.FullName) == text) {
                    return;
                }
                if (backupDirectory != null) {
                    backupDirectory.Create();
                    string backupName = Path.GetFileNameWithoutExtension(file.Name) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + file.Extension;
                    File.Copy(file.FullName, Path.Combine(backupDirectory.FullName, backupName), true);
                }
                LogLog.Debug("Scripting: Replacing [" + file.FullName + "] by the version of [" + assembly.GetName().Name + "]");
            } else {
                file.Directory.Create();
            }
            File.WriteAllText(file.FullName, text);
            file.Refresh();
        }
    }
}
