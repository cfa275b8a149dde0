/*
 * Builds a MainModel through TestEnvironment and drives its file screen, reached through
 * ConfigView.File. It covers the field-move commands between the source and target lists, and the
 * button tooltip that reports which procedure script applies for a given profile number.
 */
using System.Globalization;
using System.IO;
using System.Linq;

using RenraTo.MakeST.UI.Data;
using RenraTo.MakeST.UI.Properties;
using RenraTo.MakeST.UI.ViewModels;
using Xunit;

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// The field moves of the file screen and the lookup of the procedure script.
    /// </summary>
    public class FileScreenTests
    {
        [Fact]
        public void FieldMoves_ChangeTheTargetList()
        {
            var model = TestEnvironment.CreateMainModel(null, 1);
            ConfigurationFileModel file = model.ConfigView.File;
            var a = new FileTableItem { RowName = "A" };
            var b = new FileTableItem { RowName = "B" };
            file.SourceList.Add(a);
            file.SourceList.Add(b);

            file.SelectedSourceItem = a;
            // MoveToRight adds the selected source item to the end of the target list.
            file.MoveToRight.Execute(null);
            file.SelectedSourceItem = b;
            file.MoveToRight.Execute(null);
            Assert.Equal(new[] { "A", "B" }, file.TargetList.Select(i => i.RowName).ToArray());

            file.SelectedTargetItem = b;
            // MoveUp and MoveDown shift the selected target item one place and do nothing at the
            // top or bottom; the selection stays on b throughout.
            file.MoveUp.Execute(null);
            Assert.Equal(new[] { "B", "A" }, file.TargetList.Select(i => i.RowName).ToArray());
            file.MoveUp.Execute(null);
            Assert.Equal(new[] { "B", "A" }, file.TargetList.Select(i => i.RowName).ToArray());
            file.MoveDown.Execute(null);
            Assert.Equal(new[] { "A", "B" }, file.TargetList.Select(i => i.RowName).ToArray());
            file.MoveDown.Execute(null);
            Assert.Equal(new[] { "A", "B" }, file.TargetList.Select(i => i.RowName).ToArray());

            // MoveToLeft removes the still-selected b from the target list, and the source list
            // ends with two items.
            file.MoveToLeft.Execute(null);
            Assert.Equal(new[] { "A" }, file.TargetList.Select(i => i.RowName).ToArray());
            Assert.Equal(2, file.SourceList.Count);
        }

        [Fact]
        public void ScriptLookup_PrefersTheProfileScript()
        {
            string dir = System.IO.Path.Combine(TestEnvironment.Root, "scripts");
            Directory.CreateDirectory(dir);
            // The current directory is process-wide, so it is restored in finally to keep other
            // tests from running inside the scripts folder.
            string previous = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(dir);
                string cwd = Directory.GetCurrentDirectory();
                // Expected paths are built from the resolved current directory, because that is
                // where the model looks for the scripts.
                string standard = cwd + "\\create_maketemptable.sql";
                string profile = cwd + "\\create_maketemptable3.sql";

                var model = TestEnvironment.CreateMainModel(null, 3);
                // With neither script present, the tooltip names both candidate paths. A standard
                // script switches it to the standard text, and a script for profile 3 then takes
                // precedence.
                Assert.Equal(string.Format(CultureInfo.InvariantCulture, Resources.ToolTipNoSP, profile, standard), model.ConfigView.File.BtnToolTip);

                File.WriteAllText(System.IO.Path.Combine(dir, "create_maketemptable.sql"), "SELECT 1");
                model = TestEnvironment.CreateMainModel(null, 3);
                Assert.Equal(string.Format(CultureInfo.InvariantCulture, Resources.ToolTipStdSP, "MakeTempTable", standard), model.ConfigView.File.BtnToolTip);

                File.WriteAllText(System.IO.Path.Combine(dir, "create_maketemptable3.sql"), "SELECT 1");
                model = TestEnvironment.CreateMainModel(null, 3);
                Assert.Equal(string.Format(CultureInfo.InvariantCulture, Resources.ToolTipCfgSP, "MakeTempTable", profile), model.ConfigView.File.BtnToolTip);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
