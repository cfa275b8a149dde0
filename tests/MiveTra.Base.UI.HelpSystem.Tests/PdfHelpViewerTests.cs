/*
 * Each test gets a temporary root holding a "de" folder and a mapping file, with the UI culture
 * set to de-DE so that lookups resolve under "de". Dispose restores the culture, removes the three
 * environment variables and deletes the root. The private DetermineFullFileName is reached by
 * reflection, while the key and root tests build real PdfHelpViewer instances.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using MiveTra.Base.UI.HelpSystem.KeyMapping;

using Xunit;

namespace MiveTra.Base.UI.HelpSystem.Tests
{
    /// <summary>
    /// Help key lookup, the file-name and folder rules, and the launch fallback. The tests
    /// set environment variables, so they share one class (xunit runs a class sequentially).
    /// </summary>
    public sealed class PdfHelpViewerTests : IDisposable
    {
        /// <summary>
        /// Per-test folder, deleted recursively in Dispose.
        /// </summary>
        private readonly string _Root;
        /// <summary>
        /// The caller's UI culture, saved here and restored in Dispose.
        /// </summary>
        private readonly CultureInfo _UICulture;

        public PdfHelpViewerTests()
        {
            _Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "HelpTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(System.IO.Path.Combine(_Root, "de"));
            // The lines cover a comment, a blank line, spaces around '=', an anchor after '#', and
            // a duplicate Cutting key; the tests expect the first Cutting entry to win and
            // "drilling" to match case-insensitively.
            File.WriteAllLines(System.IO.Path.Combine(_Root, KeyCache.MappingFileName), new[]
            {
                "; help mapping of the tests",
                "",
                "Cutting=ABCDEFGHI",
                "Drilling = DRILLINGPARAMETERS#Depth",
                "Start=index",
                "Cutting=OTHER"
            });
            _UICulture = Thread.CurrentThread.CurrentUICulture;
            // With de-DE, the expected paths use the "de" folder and "de" inside the file names.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            // Clears any values the host environment may have, so the root tests start from
            // exe/Help.
            SetEnvironment(null, null, null);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = _UICulture;
            SetEnvironment(null, null, null);
            Directory.Delete(_Root, true);
        }

        /// <summary>
        /// Passing null removes a variable for this process.
        /// </summary>
        private static void SetEnvironment(string machinePath, string machineNumber, string shadowPath)
        {
            Environment.SetEnvironmentVariable("HGMACHINEPATH", machinePath);
            Environment.SetEnvironmentVariable("HGMACHINENUMBER", machineNumber);
            Environment.SetEnvironmentVariable("HGMACHINESPATH", shadowPath);
        }

        private void Touch(string name)
        {
            // Creates a file in the language folder for the name rules to find.
            File.WriteAllText(System.IO.Path.Combine(_Root, "de", name), "%PDF");
        }

        private static string DetermineFullFileName(string name, string root)
        {
            // If the private method is renamed or its signature changes, GetMethod returns null
            // and Invoke throws.
            var method = typeof(PdfHelpViewer).GetMethod("DetermineFullFileName", BindingFlags.NonPublic | BindingFlags.Static);
            return (string)method.Invoke(null, new object[] { name, root });
        }

        [Fact]
        public void Mapping_ReadsKeysDocumentsAndAnchors()
        {
            var drilling = KeyCache.GetMappingData(_Root, "drilling");
            var cutting = KeyCache.GetMappingData(_Root, "Cutting");

            Assert.Equal("DRILLINGPARAMETERS", drilling.HelpDocument);
            Assert.Equal("Depth", drilling.DocumentAnchor);
            Assert.Equal("ABCDEFGHI", cutting.HelpDocument);
            Assert.Equal(string.Empty, cutting.DocumentAnchor);
            // Comment lines are not keys.
            Assert.Null(KeyCache.GetMappingData(_Root, "; help mapping of the tests"));
            // Mappings are read only from the given folder, and "de" has no mapping file.
            Assert.Null(KeyCache.GetMappingData(System.IO.Path.Combine(_Root, "de"), "Cutting"));
        }

        [Fact]
        public void FileNames_FollowTheIndexCodeAndLanguageRules()
        {
            Touch("ABCDEFGHI3deBA.pdf");
            Touch("ABCDEFGHI7deBA.pdf");

            // Of the two indexed files, the one with the higher digit (7, not 3) is chosen.
            Assert.Equal(System.IO.Path.Combine(_Root, "de", "ABCDEFGHI7deBA.pdf"), DetermineFullFileName("ABCDEFGHI", _Root));
            // With no matching file, the name still comes back with digit 0.
            Assert.Equal(System.IO.Path.Combine(_Root, "de", "ABCDEFGHJ0deBA.pdf"), DetermineFullFileName("ABCDEFGHJ", _Root));
            // "index" gets neither a digit nor a language code.
            Assert.Equal(System.IO.Path.Combine(_Root, "de", "index.pdf"), DetermineFullFileName("index", _Root));
            // This name gets the language code and suffix but no digit.
            Assert.Equal(System.IO.Path.Combine(_Root, "de", "DRILLINGPARAMETERSdeBA.pdf"), DetermineFullFileName("DRILLINGPARAMETERS", _Root));
        }

        [Fact]
        public void HelpRoot_FollowsTheMachineEnvironment()
        {
            string exeHelp = System.IO.Path.Combine(new DirectoryInfo(MiveTra.Base.Path.Exe).FullName, "Help");
            // With no variables set, both the help root and the mapping folder are exe/Help.
            using (var viewer = new PdfHelpViewer(null))
            {
                Assert.Equal(exeHelp, viewer.HelpFolderRootPath);
                Assert.Equal(exeHelp, viewer.HelpMappingPath);
            }

            // With only HGMACHINESPATH set, the root lies below it with MA_0000000000.
            SetEnvironment(null, null, "/shadow");
            using (var viewer = new PdfHelpViewer(null))
            {
                Assert.Equal(System.IO.Path.Combine("/shadow", "docu", "machinedocu", "MA_0000000000"), viewer.HelpFolderRootPath);
            }

            // The machine path and number take precedence over the shadow path, while the mapping
            // folder stays at exe/Help.
            SetEnvironment("/machine", "4711", "/shadow");
            using (var viewer = new PdfHelpViewer(null))
            {
                Assert.Equal(System.IO.Path.Combine("/machine", "docu", "machinedocu", "MA_4711"), viewer.HelpFolderRootPath);
                Assert.Equal(exeHelp, viewer.HelpMappingPath);
            }
        }

        [Fact]
        public void KeyQueries_AnswerFromTheMappingAndTheFilesBesideTheProgram()
        {
            string exeHelp = System.IO.Path.Combine(new DirectoryInfo(MiveTra.Base.Path.Exe).FullName, "Help");
            // The viewer reads the mapping beside the program, so the test writes there and
            // removes it in finally.
            Directory.CreateDirectory(System.IO.Path.Combine(exeHelp, "de"));
            try
            {
                File.WriteAllLines(System.IO.Path.Combine(exeHelp, KeyCache.MappingFileName), new[] { "Drilling=DRILLINGPARAMETERS#Depth", "Cutting=ABCDEFGHI" });
                File.WriteAllText(System.IO.Path.Combine(exeHelp, "de", "DRILLINGPARAMETERSdeBA.pdf"), "%PDF");
                using (var viewer = new PdfHelpViewer(null))
                {
                    Assert.True(viewer.IsHelpKeyMapped("Drilling"));
                    Assert.True(viewer.IsHelpKeyMappedAndFileExists("Drilling"));
                    Assert.True(viewer.IsHelpKeyMapped("Cutting"));
                    // Cutting is mapped, but no ABCDEFGHI file exists in the "de" folder.
                    Assert.False(viewer.IsHelpKeyMappedAndFileExists("Cutting"));
                    Assert.False(viewer.IsHelpKeyMapped("Sawing"));
                    Assert.False(viewer.IsHelpKeyMappedAndFileExists("Sawing"));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no Help folder is left for other tests.
                Directory.Delete(exeHelp, true);
            }
        }

        [Fact]
        public void LaunchViewer_ReturnsFalseWhenNeitherViewerStarts()
        {
            Touch("DRILLINGPARAMETERSdeBA.pdf");
            // Neither executable exists, so both launch attempts must fail even though the PDF is
            // present.
            using (var viewer = new PdfHelpViewer(null, "no-such-pdf-viewer.exe", "no-such-generic-viewer.exe"))
            {
                Assert.False(viewer.LaunchViewer(_Root, "Drilling", _Root));
                // A second call after a failed launch still returns false.
                Assert.False(viewer.LaunchViewer(_Root, "Drilling", _Root));
            }
        }
    }
}
