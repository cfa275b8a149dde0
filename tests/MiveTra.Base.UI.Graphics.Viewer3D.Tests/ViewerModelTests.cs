/*
 * Checks the viewer-side expansion of component arrays and labels, the viewer configuration file,
 * and loading a machine by name, all on plain model objects. Component3DGenerator replaces each
 * array in a group with the numbered copies it describes and adds a LabelComponent beside every
 * zone that has a label offset. ExpandLabelsToComponent3DGroup walks nested groups to do the same
 * for zones placed directly. ConfigHelper reads the config file beside the test binaries and fills
 * unspecified values with defaults. Viewer3DContentWorker finds machine files through
 * FileNameHelper's search paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;
using MiveTra.Base.UI.Graphics.Viewer3D.ControlContent;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.Mapper;
using Xunit;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Tests
{
    /// <summary>Array and label expansion, viewer settings, machine loading (no WPF type is touched).</summary>
    public class ViewerModelTests
    {
        /// <summary>
        /// Shared zone template for the tests. Its LabelOffset of 25 and FirstLabel "1" are what
        /// make the generator add labels.
        /// </summary>
        private static CircularZone NewZone()
        {
            return new CircularZone("Place", new TransformationCollection(), "Magazine") { Diameter = 40, LabelOffset = 25, FirstLabel = "1", AdditionalId1 = 2 };
        }

        [Fact]
        public void LinearArrayExpandsToNumberedZonesWithLabels()
        {
            var lGroup = new Component3DGroup("Magazine_2", new TransformationCollection(), "Magazine");
            // With -3 and 50, the array yields three zones 50 apart. The negative count reverses
            // the numbering, so positions 0, 50 and 100 get the names Place_3, Place_2 and Place_1
            // and the same numbers in AdditionalId2.
            lGroup.Subcomponents.Add(Object3DGeneratorFunctions.CreateLinearArrayComponent(NewZone(), new TransformationCollection(), -3, 0, 50, 0));

            new Component3DGenerator().ExpandArrayToComponent3DGroup(lGroup);

            var lZones = lGroup.Subcomponents.OfType<CircularZone>().ToList();
            Assert.Equal(new[] { "Place_3", "Place_2", "Place_1" }, lZones.Select(lZone => lZone.Name));
            Assert.Equal(new[] { 3, 2, 1 }, lZones.Select(lZone => lZone.AdditionalId2));
            Assert.Equal(new[] { 0d, 50, 100 }, lZones.Select(lZone => ((TranslationTransform)lZone.TransformationGroup[0]).VectorOffset.X));
            // Each label is named after its zone plus "_PlaceLabel_" and the zone number. The
            // array object itself is removed from the group once it is expanded.
            Assert.Equal(new[] { "Place_3_PlaceLabel_3", "Place_2_PlaceLabel_2", "Place_1_PlaceLabel_1" }, lGroup.Subcomponents.OfType<LabelComponent>().Select(lLabel => lLabel.Name));
            Assert.Empty(lGroup.Subcomponents.OfType<Component3DArray>());
            // A null transformation collection makes the factory return null instead of an array.
            Assert.Null(Object3DGeneratorFunctions.CreateLinearArrayComponent(NewZone(), null, 1, 0, 1, 0));
        }

        [Fact]
        public void AngularArraySpreadsItemsOverTheRotationAngle()
        {
            var lGroup = new Component3DGroup("Changer_1", new TransformationCollection(), "Changer");
            // Four items over 360 degrees give a step of 90, starting at the 10-degree offset: 10,
            // 100, 190 and 280. The items are numbered upward from 1.
            lGroup.Subcomponents.Add(Object3DGeneratorFunctions.CreateAngularArrayComponent(NewZone(), new TransformationCollection(), new Coordinate3D(0, 0, 1), new Coordinate3D(), 4, 10, 360));

            new Component3DGenerator().ExpandArrayToComponent3DGroup(lGroup);

            var lZones = lGroup.Subcomponents.OfType<CircularZone>().ToList();
            Assert.Equal(new[] { "Place_1", "Place_2", "Place_3", "Place_4" }, lZones.Select(lZone => lZone.Name));
            Assert.Equal(new[] { 10d, 100, 190, 280 }, lZones.Select(lZone => ((RotationTransform)lZone.TransformationGroup[0]).Angle));
            Assert.Equal(4, lGroup.Subcomponents.OfType<LabelComponent>().Count());
        }

        [Fact]
        public void NestedGroupAfterAnEmptyArrayIsKept()
        {
            var lInner = new Component3DGroup("Inner", new TransformationCollection(), "M");
            var lGroup = new Component3DGroup("Outer", new TransformationCollection(), "M");
            // An array with zero items expands to nothing. The group that follows it must remain,
            // as the only child left after expansion.
            lGroup.Subcomponents.Add(Object3DGeneratorFunctions.CreateAngularArrayComponent(NewZone(), new TransformationCollection(), new Coordinate3D(0, 0, 1), new Coordinate3D(), 0, 0, 360));
            lGroup.Subcomponents.Add(lInner);

            new Component3DGenerator().ExpandArrayToComponent3DGroup(lGroup);

            Assert.Same(lInner, lGroup.Subcomponents.Single());
        }

        [Fact]
        public void ZonesWithLabelAndOffsetGetALabelInNestedGroups()
        {
            var lInner = new Component3DGroup("Inner", new TransformationCollection(), "M");
            lInner.Subcomponents.Add(NewZone());
            var lUnlabelled = NewZone();
            // A LabelOffset of 0 means this zone gets no label, so exactly one label appears for
            // the two zones.
            lUnlabelled.LabelOffset = 0;
            lInner.Subcomponents.Add(lUnlabelled);
            var lRoot = new Component3DGroup("Root", new TransformationCollection(), "M");
            lRoot.Subcomponents.Add(lInner);

            new Component3DGenerator().ExpandLabelsToComponent3DGroup(lRoot);

            LabelComponent lLabel = lInner.Subcomponents.OfType<LabelComponent>().Single();
            Assert.Equal("Place_PlaceLabel_1", lLabel.Name);
            Assert.Equal("1", lLabel.Label);
            // The label takes its text from FirstLabel and copies the zone's LabelOffset into
            // LabelOffsetIndirection.
            Assert.Equal(25, lLabel.LabelOffsetIndirection);
        }

        [Fact]
        public void ViewerSettingsComeFromTheConfigFileWithDefaultsForTheRest()
        {
            // The config file is written next to the test assembly, which is where
            // GetViewer3DConfig is expected to read ConfigFileName from.
            string lFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigHelper.ConfigFileName);
            File.WriteAllText(lFile, "<Viewer3DConfig><ModelPrecision>72</ModelPrecision><Camera><AnimationTimeInMilliseconds>250</AnimationTimeInMilliseconds></Camera><Materials><ErrorColor>#FF0000</ErrorColor></Materials></Viewer3DConfig>");
            try
            {
                Viewer3DConfig lConfig = ConfigHelper.GetViewer3DConfig();

                Assert.Equal(72, lConfig.ModelPrecision);
                Assert.Equal(250, lConfig.Camera.AnimationTimeInMilliseconds);
                Assert.Equal("#FF0000", lConfig.Materials.ErrorColor);
                // SelectableColor and DefaultUpDirection3D are absent from the file, so their
                // values come from defaults.
                Assert.Equal("Orange", lConfig.Materials.SelectableColor);
                Assert.Equal(new Coordinate3D(0, 0, 1), lConfig.Camera.DefaultUpDirection3D);
                Assert.NotEqual(0, lConfig.SelectionZoneFrameDivider);
                // A second call returns the same instance, so the configuration object is kept
                // after the first read.
                Assert.Same(lConfig, ConfigHelper.GetViewer3DConfig());
            }
            finally
            {
                File.Delete(lFile);
            }
        }

        [Fact]
        public void MachineIsLoadedByNameWithParentNamesRebuilt()
        {
            string lFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Viewer3DTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lFolder);
            var lMagazine = new Component3DGroup("Magazine_2", new TransformationCollection(), "M");
            lMagazine.Subcomponents.Add(NewZone());
            var lMachine = new Component3DGroup("Machine", new TransformationCollection(), "M");
            lMachine.Subcomponents.Add(lMagazine);
            using (var lStream = File.Create(System.IO.Path.Combine(lFolder, "TestMachine.xml")))
            {
                new XmlSerializer(typeof(Component3DGroup)).Serialize(lStream, lMachine);
            }

            try
            {
                // The folder is added to FileNameHelper's shared search paths so that
                // DeSerializeMachine can find TestMachine.xml by name alone.
                FileNameHelper.Component3DSearchPaths.Add(lFolder);
                var lWorker = new Viewer3DContentWorker();

                Component3DGroup lRead = lWorker.DeSerializeMachine("TestMachine");

                var lReadMagazine = (Component3DGroup)lRead.Subcomponents.Single();
                // The written file carries no ParentName values, so these checks prove that the
                // worker rebuilds them after reading.
                Assert.Equal("Machine", lReadMagazine.ParentName);
                Assert.Equal("Magazine_2", lReadMagazine.Subcomponents.Single().ParentName);
                // Unknown and empty machine names give null rather than throwing.
                Assert.Null(lWorker.DeSerializeMachine("NoSuchMachine"));
                Assert.Null(lWorker.DeSerializeMachine(string.Empty));
            }
            finally
            {
                Directory.Delete(lFolder, true);
            }
        }
    }
}
