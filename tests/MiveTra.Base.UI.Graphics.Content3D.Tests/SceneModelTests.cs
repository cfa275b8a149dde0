/*
 * Checks the Content3D scene model. A machine tree of groups, arrays, zones and loaded parts is
 * written with XmlSerializer and read back through XmlWorker, and the helpers for names, matrix
 * strings, angles and parent names are checked on small inputs. The round trip shows which values
 * survive serialization and which, like ParentName, must be rebuilt afterwards with
 * Content3DBuildingHelper.AddParentNamesToComponent3D. The builder and the Collection AddRange
 * extension are checked for keeping the instances and order they are given.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MiveTra.Base.UI.Graphics.Content3D.Content3DBuilder;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.IOWorker;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Extensions.Lib3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using Xunit;

namespace MiveTra.Base.UI.Graphics.Content3D.Tests
{
    /// <summary>Scene model and machine XML, naming/parsing/building.</summary>
    public class SceneModelTests
    {
        [Fact]
        public void MachineTreeWrittenAndReadBackKeepsTypesAndValues()
        {
            // Each level uses a different transform, joint and material type, so the casts after
            // reading prove that the concrete types were kept, not just the values.
            var lZone = new CircularZone("Place", new TransformationCollection(), "Magazine") { Diameter = 40, FirstLabel = "1", LabelOffset = 25 };
            lZone.Joint = new LinearJoint { Connector = new JointAxis { Direction = new Coordinate3D(0, 0, 100) } };
            lZone.Material = new CuboidMaterial { DefaultMaterial = "Gray", TopMaterial = "top.png" };
            // A negative ColumnCount is set to show that it is stored exactly as given.
            var lArray = new Component3DLinearArray("Places", new TransformationCollection(), "Magazine") { Component3DForArray = lZone, ColumnCount = -3, DistanceBetweenColumns = 50 };
            var lSub = new Component3DGroup("Magazine_2", new TransformationCollection { new RotationTransform(new Coordinate3D(0, 0, 1), 90) }, "Magazine");
            lSub.Subcomponents.Add(lArray);
            lSub.Subcomponents.Add(new LoadedComponent("Spindle", new TransformationCollection { new ScaleTransform(new Coordinate3D(2, 2, 2)) }, "Head"));
            var lRoot = new Component3DGroup("Machine", new TransformationCollection { new TranslationTransform(new Coordinate3D(1, 2, 3)) }, "Base") { SelectionZoneHeight = 12.5, StartDirectionView2D = View2DDirectionType.Front };
            lRoot.Subcomponents.Add(lSub);
            // ParentName is set by hand here yet reads back null, so it is not part of the
            // serialized form.
            lSub.ParentName = "Machine";

            string lFile = Path.GetTempFileName();
            try
            {
                using (var lStream = File.Create(lFile))
                {
                    new XmlSerializer(typeof(Component3DGroup)).Serialize(lStream, lRoot);
                }

                Component3DGroup lRead = new XmlWorker().DeserializeXml<Component3DGroup>(new FileInfo(lFile));

                Assert.Equal(12.5, lRead.SelectionZoneHeight);
                Assert.Equal(View2DDirectionType.Front, lRead.StartDirectionView2D);
                Assert.Equal(2, ((TranslationTransform)lRead.TransformationGroup.Single()).VectorOffset.Y);
                var lReadSub = (Component3DGroup)lRead.Subcomponents.Single();
                Assert.Null(lReadSub.ParentName);
                Assert.Equal(90, ((RotationTransform)lReadSub.TransformationGroup[0]).Angle);
                var lReadArray = (Component3DLinearArray)lReadSub.Subcomponents[0];
                Assert.Equal(-3, lReadArray.ColumnCount);
                var lReadZone = (CircularZone)lReadArray.Component3DForArray;
                Assert.Equal(40, lReadZone.Diameter);
                // IsVisible was never set, so true is its default after reading. OffsetToDetail
                // likewise reads back as the zero coordinate.
                Assert.True(lReadZone.IsVisible);
                Assert.Equal(100, ((LinearJoint)lReadZone.Joint).Connector.Direction.Z);
                Assert.Equal("top.png", ((CuboidMaterial)lReadZone.Material).TopMaterial);
                Assert.True(lReadZone.OffsetToDetail.Equals(new Coordinate3D()));
                Assert.Equal(2, ((ScaleTransform)((LoadedComponent)lReadSub.Subcomponents[1]).TransformationGroup[0]).Scale.X);
            }
            finally
            {
                File.Delete(lFile);
            }
        }

        [Fact]
        public void NamesAndMatricesAreParsed()
        {
            // GetLastPartOfText returns the text after the last underscore, for example "2" from
            // "Magazine_1_2". It returns an empty string when there is no underscore or the input
            // is null.
            Assert.Equal("3", NamingHelper.GetLastPartOfText("SelectionZone_3"));
            Assert.Equal("2", NamingHelper.GetLastPartOfText("Magazine_1_2"));
            Assert.Equal(string.Empty, NamingHelper.GetLastPartOfText("Magazine"));
            Assert.Equal(string.Empty, NamingHelper.GetLastPartOfText(null));

            // Nine comma-separated values form three rows of three, and spaces around the values
            // are tolerated. The trailing tenth value, 7, does not add a fourth row.
            ReadOnlyCollection<Coordinate3D> lRows = StringHelper.GetCoordinatesFromCommaDelimitedMatrixString("0.5, 0.866,0, -0.866,0.5,0, 0,0,1, 7");
            Assert.Equal(3, lRows.Count);
            Assert.Equal(new Coordinate3D(-0.866, 0.5, 0), lRows[1]);
            Assert.Equal(new Coordinate3D(0, 0, 1), lRows[2]);
            // Semicolon-separated input raises FormatException instead of yielding rows.
            Assert.Throws<FormatException>(() => StringHelper.GetCoordinatesFromCommaDelimitedMatrixString("1;0;0"));

            Assert.Equal(180, CalculationHelper.RadianToDegree(Math.PI), 10);
        }

        [Fact]
        public void ParentNamesAndBuiltComponents()
        {
            var lInner = new Component3DGroup("Magazine_2", new TransformationCollection(), "M");
            var lZone = new CircularZone("Place_5", new TransformationCollection(), "M");
            lInner.Subcomponents.Add(lZone);
            var lRoot = new Component3DGroup("Machine", new TransformationCollection(), "M");
            lRoot.Subcomponents.Add(lInner);

            // The helper fills ParentName top-down with the name of each enclosing group and
            // returns the same root instance it was given.
            Assert.Same(lRoot, Content3DBuildingHelper.AddParentNamesToComponent3D(lRoot));
            Assert.Equal("Machine", lInner.ParentName);
            Assert.Equal("Magazine_2", lZone.ParentName);
            // The origin symbol group is expected to contain exactly three cylinders.
            Assert.Equal(3, Content3DBuildingHelper.GenerateCoordinateOriginSymbol().Subcomponents.OfType<CylinderComponent>().Count());

            var lTransformations = new TransformationCollection { new TranslationTransform(new Coordinate3D(0, 0, 5)) };
            var lLoaded = (LoadedComponent)new LoadedComponentBuilder("Drill12", lTransformations).Build();
            Assert.Equal("Drill12", lLoaded.Name);
            // The builder keeps the caller's TransformationCollection instance rather than a copy,
            // so later changes to that collection show on the built component.
            Assert.Same(lTransformations, lLoaded.TransformationGroup);

            var lNames = new Collection<string> { "a" };
            // AddRange appends the items in order after the existing ones.
            lNames.AddRange(new[] { "b", "c" });
            Assert.Equal(new[] { "a", "b", "c" }, lNames);
        }
    }
}
