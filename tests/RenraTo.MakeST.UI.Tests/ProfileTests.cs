/*
 * Tests how a MainModel built by TestEnvironment loads numbered profiles from a Config, shows them
 * on its screens, switches between them and saves them. Each test builds the model from a Config
 * and an instance number. The constructor picks the profile with that number and fills the Start,
 * File, Database and Report screens from it. Changing SelectedConfiguration on the Start screen
 * writes the screen values back into the matching ConfigItem before the next profile is loaded.
 * SaveConfigFile serialises the whole Config to XML. MainModel.ConfigNumber and ConfigName are
 * static, so these tests rely on the assembly-wide switch that turns off parallel test runs.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using RenraTo.MakeST.UI.Configuration;
using RenraTo.MakeST.UI.ViewModels;
using Xunit;

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// The profile file and profile switching through the four screens.
    /// </summary>
    public class ProfileTests
    {
        [Fact]
        public void SaveConfigFile_RoundTripsThroughTheFileAppReads()
        {
            var model = TestEnvironment.CreateMainModel(TestEnvironment.TwoProfiles(), 1);
            model.ConfigView.Start.StrStockFile = @"C:\export\stock.csv";
            // Called before saving so that the stock path set on the Start screen is in
            // model._Config, which is what SaveConfigFile writes; the StrStockFile assertion below
            // depends on it.
            model.GetActiveConfig(MainModel.ConfigNumber, true);

            MainModel.SaveConfigFile(model._Config);

            // The file is read back with a plain XmlSerializer rather than through MainModel, so
            // the test checks what is actually on disk.
            string file = System.IO.Path.Combine(MiveTra.Base.Path.Config, "MakeSTUserConfig.xml");
            Config read;
            using (var stream = File.OpenRead(file))
            {
                read = (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
            }
            // Single throws if the save duplicated or dropped profile number 1, so this line also
            // checks that each number appears once.
            ConfigItem first = read.Items.Single(i => i.ConfigNumber == 1);
            Assert.Equal(@"C:\export\stock.csv", first.StrStockFile);
            // Both target entries must survive the round trip in their original order.
            Assert.Equal(new[] { "IDENTNUMMER", "LEERESPALTE" }, first.TargetList.ToArray());
            // Profile 2 was never shown on screen, so this shows that untouched items are written
            // too.
            Assert.Equal("|", read.Items.Single(i => i.ConfigNumber == 2).StrFieldSeparator);
        }

        [Fact]
        public void Constructor_ShowsTheInstanceProfile()
        {
            // Instance number 2 selects the second item of TwoProfiles.
            var model = TestEnvironment.CreateMainModel(TestEnvironment.TwoProfiles(), 2);

            Assert.Equal(2, MainModel.ConfigNumber);
            Assert.Equal("second", MainModel.ConfigName);
            Assert.Same(model.ConfigView.Start, model.CurrentView);
            // The label joins the number and the description as "2 - second"; File.Description
            // shows the same text.
            Assert.Equal("2 - second", model.ConfigView.Start.SelectedConfiguration.Label);
            Assert.False(model.ConfigView.Start.GenerateStockFile);
            // The type index (2) comes from the profile, while the list of stock file types holds
            // four entries either way.
            Assert.Equal(2, model.ConfigView.File.SelectedStockFileTypIndex);
            Assert.Equal(4, model.ConfigView.File.TypeStockFileList.Count);
            // The stored target "DICKE" appears as one row whose RowName is "Thickness".
            Assert.Equal("Thickness", model.ConfigView.File.TargetList.Single().RowName);
            Assert.Equal("2 - second", model.ConfigView.File.Description);
            // not stored: NoTlfDatabase forces it on after a reload
            Assert.True(model.ConfigView.Database.NoTlfDatabase);
            Assert.True(model.ConfigView.Database.AnalyseViaStockdata);
            Assert.Equal(7, model.ConfigView.Report.StrReportTimeRange);
            Assert.Equal(MiveTra.Base.UI.UserRight.Low, model.ConfigView.Database.UserRightShowPassword);
        }

        [Fact]
        public void SwitchingProfiles_StoresTheEditsAndLoadsTheOther()
        {
            // The edits below land on profile 1's screens and reach its ConfigItem only when the
            // selection changes.
            var model = TestEnvironment.CreateMainModel(TestEnvironment.TwoProfiles(), 1);
            StartModel start = model.ConfigView.Start;
            start.StockZero = true;
            start.SelectedConfiguration.Description = "edited";
            model.ConfigView.File.StrFieldLimiter = "\"";

            // Selecting list index 1, which is profile 2, stores the current screens and then
            // loads the new profile.
            start.SelectedConfiguration = start.ConfigurationList[1];

            // Profile 1's item now holds all three edits: StockZero, the description (stored as
            // StrDescribtion) and the field limiter.
            ConfigItem first = model._Config.Items.Single(i => i.ConfigNumber == 1);
            Assert.True(first.StockZero);
            Assert.Equal("edited", first.StrDescribtion);
            Assert.Equal("\"", first.StrFieldLimiter);
            Assert.Equal(2, MainModel.ConfigNumber);
            // The screens now show profile 2's values, so StockZero is back to false and the
            // separator is "|".
            Assert.False(start.StockZero);
            Assert.Equal("|", model.ConfigView.File.StrFieldSeparator);

            // a profile that is not stored yet is added on leaving it, with default values shown
            start.SelectedConfiguration = start.ConfigurationList[4];
            // Index 4 is profile number 5, which TwoProfiles does not contain; the screens show
            // default values, such as an empty target list.
            Assert.Equal(5, MainModel.ConfigNumber);
            Assert.Empty(model.ConfigView.File.TargetList);
            start.SelectedConfiguration = start.ConfigurationList[0];
            Assert.Contains(model._Config.Items, i => i.ConfigNumber == 5);
            // Back on profile 1, the limiter edited at the start is shown again, which proves the
            // first switch stored it.
            Assert.Equal("\"", model.ConfigView.File.StrFieldLimiter);
        }

        [Fact]
        public void NullConfigAndBadInstance_GiveProfileOne()
        {
            // A null Config and instance 11, which is outside the ten listed profiles, both fall
            // back to profile 1 in a new one-item Config.
            var model = TestEnvironment.CreateMainModel(null, 11);

            Assert.Equal(1, MainModel.ConfigNumber);
            Assert.Single(model._Config.Items);
            Assert.Equal(1, model._Config.Items[0].ConfigNumber);
            // The selection list offers ten profiles even though no Config was given.
            Assert.Equal(10, model.ConfigView.Start.ConfigurationList.Count);
        }
    }
}
