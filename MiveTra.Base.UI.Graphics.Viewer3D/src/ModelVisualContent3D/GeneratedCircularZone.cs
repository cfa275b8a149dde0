/*
 * Builds a thin disc with a ring around its edge for a circular zone, and works out where two
 * labels sit on opposite sides of it. The constructor copies the zone's values. It takes ThetaDiv
 * from the viewer config and orients the center and first label direction through
 * TransformationHelper. LoadContent first derives FrameDiameter and Height from Diameter, then
 * builds the disc and ring meshes from them, calls CalculateLabelPositions and finally sets
 * Content. The meshes and the label origins are built around the local origin, not Center, and
 * only the meshes get Transform.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedCircularZone : Object3D
    {
        public GeneratedCircularZone(Transform3D transform3D, CircularZone circularZone)
            : base(transform3D, circularZone)
        {
            // With a null zone the base constructor still runs and the geometry properties keep
            // their defaults. Only the two label surface names below are set.
            if (circularZone != null)
            {
                // ThetaDiv is the segment count used both for the ring's circle points and for the
                // tube cross-section in LoadContent.
                ThetaDiv = ConfigHelper.GetViewer3DConfig().ModelPrecision;
                // The disc is always built with its axis along Z, whatever the source zone holds.
                Normal = new Vector3D(0, 0, 1);
                OffsetToDetail = new Vector3D(circularZone.OffsetToDetail.X, circularZone.OffsetToDetail.Y,
                    circularZone.OffsetToDetail.Z);

                // Center goes through OrientateCoordinate3D before conversion, so it holds
                // viewer-oriented values rather than the zone's raw coordinates.
                Center = TransformationHelper.GetPoint3DFromCoordinate3D(
                    TransformationHelper.OrientateCoordinate3D(circularZone.Center));

                Diameter = circularZone.Diameter;
                FirstLabel = circularZone.FirstLabel;
                SecondLabel = circularZone.SecondLabel;
                LabelOffset = circularZone.LabelOffset;

                // Converted with OrientateDirection, the same helper used for Center.
                // CalculateLabelPositions reads the result in degrees.
                FirstLabelDirection = TransformationHelper.OrientateDirection(circularZone.FirstLabelDirection);

                // Ids are taken from names only when both ids on the zone are zero. The part of
                // ParentName returned by NamingHelper.GetLastPartOfText becomes AdditionalId1, and
                // the part of Name becomes AdditionalId2.
                if (circularZone.AdditionalId1.Equals(0))
                {
                    if (circularZone.AdditionalId2.Equals(0))
                    {
                        var IdFromParentName = NamingHelper.GetLastPartOfText(circularZone.ParentName);
                        int id1;
                        // If the part does not parse as an int, AdditionalId1 keeps its value and
                        // no exception is raised. The same holds for AdditionalId2 below.
                        if (int.TryParse(IdFromParentName, out id1))
                        {
                            AdditionalId1 = id1;
                        }

                        var IdFromName = NamingHelper.GetLastPartOfText(circularZone.Name);
                        int id2;
                        if (int.TryParse(IdFromName, out id2))
                        {
                            AdditionalId2 = id2;
                        }
                    }
                }

                AssignedItemName = circularZone.AssignedItemName;
            }

            // Surface names start empty on every path, including a null zone.
            AssignedFirstLabelSurface = string.Empty;
            AssignedSecondLabelSurface = string.Empty;
        }

        /// <summary>
        ///     Gets or sets the center.
        /// </summary>
        public Point3D Center { get; set; }

        /// <summary>
        ///     Gets or sets the diameter.
        /// </summary>
        public double Diameter { get; set; }

        /// <summary>
        ///     Gets or sets the diameter of the frame.
        /// </summary>
        public double FrameDiameter { get; set; }

        /// <summary>
        ///     Gets or sets the height.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        ///     Gets or sets the normal.
        /// </summary>
        public Vector3D Normal { get; set; }

        /// <summary>
        ///     Gets or sets the first label.
        /// </summary>
        public string FirstLabel { get; set; }

        /// <summary>
        ///     Gets or sets the second label.
        /// </summary>
        public string SecondLabel { get; set; }

        /// <summary>
        ///     Gets or sets the label offset.
        /// </summary>
        public double LabelOffset { get; set; }

        /// <summary>
        ///     Gets or sets the first label direction.
        /// </summary>
        public double FirstLabelDirection { get; set; }

        /// <summary>
        ///     Gets or sets the calculated first label origin.
        /// </summary>
        public Point3D CalculatedFirstLabelOrigin { get; private set; }

        /// <summary>
        ///     Gets or sets the calculated second label origin.
        /// </summary>
        public Point3D CalculatedSecondLabelOrigin { get; private set; }

        /// <summary>
        ///     Gets or sets the theta div.
        /// </summary>
        public int ThetaDiv { get; set; }

        /// <summary>
        /// Gets or sets the name of the assigned item.
        /// </summary>
        /// <value>
        /// The name of the assigned item.
        /// </value>
        public string AssignedItemName { get; set; }

        /// <summary>
        /// Gets or sets the assigned first label surface.
        /// </summary>
        /// <value>
        /// The assigned first label surface.
        /// </value>
        public string AssignedFirstLabelSurface { get; set; }

        /// <summary>
        /// Gets or sets the assigned second label surface.
        /// </summary>
        /// <value>
        /// The assigned second label surface.
        /// </value>
        public string AssignedSecondLabelSurface { get; set; }

        /// <summary>
        ///     Sets the frame diameter and height from diameter.
        /// </summary>
        /// <param name="diameter">The diameter.</param>
        private void SetFrameDiameterAndHeightFromDiameter(double diameter)
        {
            // Above 1 the frame and height scale with the diameter. A diameter of 10 gives a frame
            // of 10 / SelectionZoneFrameDivider / 2, evaluated left to right, and a height of 0.1.
            if (diameter > 1)
            {
                FrameDiameter = diameter / ConfigHelper.GetViewer3DConfig().SelectionZoneFrameDivider/2;
                Height = diameter / 100;
            }
            else
            {
                // At or below 1, fixed sizes are used. The checks run in rising order and each
                // match overwrites the one before, so 0.08 ends at 0.005 / 0.0001 and 0.5 at 0.01
                // / 0.001. A diameter of 0.05 or less keeps 0.001 / 0.0001.
                FrameDiameter = 0.001;
                Height = 0.0001;

                if (diameter > 0.05)
                {
                    FrameDiameter = 0.005;
                    Height = 0.0001;
                }

                if (diameter > 0.1)
                {
                    FrameDiameter = 0.01;
                    Height = 0.001;
                }
            }
        }

        /// <summary>
        ///     Loads the content.
        /// </summary>
        public sealed override void LoadContent()
        {
            // Must come first, because the disc and tube below read Height and FrameDiameter.
            SetFrameDiameterAndHeightFromDiameter(Diameter);

            // White is used when no default material name is set, or when the image lookup yields
            // null.
            var material = (Material)MaterialHelper.CreateMaterial(Colors.White);

            if (Material != null && !string.IsNullOrEmpty(Material.DefaultMaterial))
            {
                material = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
            }

            if (material == null)
            {
                material = MaterialHelper.CreateMaterial(Colors.White);
            }

            var group = new Model3DGroup();

            // Equal base and top radii with both caps make the cone a closed cylinder Height
            // thick, which forms the disc face.
            var cylinderVisual3D = new TruncatedConeVisual3D();
            cylinderVisual3D.Transform = Transform;
            // The disc sits at the local origin, and only Transform places it; Center is not used
            // here.
            cylinderVisual3D.Origin = new Point3D();
            cylinderVisual3D.BaseRadius = Diameter/2;
            cylinderVisual3D.TopRadius = Diameter/2;
            cylinderVisual3D.Height = Height;
            cylinderVisual3D.Normal = Normal;
            cylinderVisual3D.Material = material;
            cylinderVisual3D.BaseCap = true;
            cylinderVisual3D.TopCap = true;

            // circle

            group.Children.Add(cylinderVisual3D.Model);

            // The ring path is the unit circle from MeshBuilder.GetCircle with ThetaDiv points,
            // scaled to the disc radius in the Z = 0 plane. For example, Diameter 4 puts every
            // point at radius 2.
            var circlePoints = new Point3DCollection();
            var points = MeshBuilder.GetCircle(ThetaDiv);
            for (var i = 0; i < ThetaDiv; i++)
            {
                circlePoints.Add(new Point3D(points[i].X*Diameter/2, points[i].Y*Diameter/2, 0));
            }


            // The tube traces the disc's edge, using FrameDiameter as its thickness and the same
            // material as the disc.
            var cylinderFrame = new TubeVisual3D();
            cylinderFrame.Transform = Transform;
            cylinderFrame.Path = circlePoints;

            cylinderFrame.Diameter = FrameDiameter;
            cylinderFrame.ThetaDiv = ThetaDiv;
            cylinderFrame.Material = material;

            group.Children.Add(cylinderFrame.Model);

            // Label origins are recomputed on each load, so they follow the current LabelOffset
            // and FirstLabelDirection.
            CalculateLabelPositions();

            Content = group;

            AssignMaterialToModel();

        }

        /// <summary>
        /// Places both label origins on opposite sides of the local origin, LabelOffset away from
        /// it. With LabelOffset zero or negative nothing changes and the earlier origins remain.
        /// </summary>
        public void CalculateLabelPositions()
        {
            if (LabelOffset > 0)
            {
                CalculatedFirstLabelOrigin = new Point3D(0,0,0);
                CalculatedSecondLabelOrigin = new Point3D(0, 0, 0);
                if (!LabelOffset.Equals(0))
                {
                    // Axis-aligned directions put the first label on the X or Y axis and the
                    // second at the mirrored point. For example, 180 with offset 3 gives (-3, 0,
                    // 0) and (3, 0, 0).
                    if (FirstLabelDirection.Equals(0))
                    {
                        CalculatedFirstLabelOrigin = new Point3D(LabelOffset, 0, 0);
                        CalculatedSecondLabelOrigin = new Point3D(LabelOffset * -1, 0, 0);
                    }
                    if (FirstLabelDirection.Equals(90) || FirstLabelDirection.Equals(-270))
                    {
                        CalculatedFirstLabelOrigin = new Point3D(0, LabelOffset, 0);
                        CalculatedSecondLabelOrigin = new Point3D(0, LabelOffset * -1, 0);
                    }
                    if (FirstLabelDirection.Equals(180) || FirstLabelDirection.Equals(-180))
                    {
                        CalculatedFirstLabelOrigin = new Point3D(LabelOffset * -1, 0, 0);
                        CalculatedSecondLabelOrigin = new Point3D(LabelOffset, 0, 0);
                    }
                    if (FirstLabelDirection.Equals(270) || FirstLabelDirection.Equals(-90))
                    {
                        CalculatedFirstLabelOrigin = new Point3D(0, LabelOffset * -1, 0);
                        CalculatedSecondLabelOrigin = new Point3D(0, LabelOffset, 0);
                    }
                    if (!FirstLabelDirection.Equals(0) || !FirstLabelDirection.Equals(90) || !FirstLabelDirection.Equals(-90) || !FirstLabelDirection.Equals(180) || !FirstLabelDirection.Equals(270) || !FirstLabelDirection.Equals(-180) || !FirstLabelDirection.Equals(-270))
                    {
                        // Places the first label at angle FirstLabelDirection in the XY plane and
                        // the second 180 degrees further round. Offset 2 at 45 degrees gives about
                        // (1.414, 1.414, 0) and (-1.414, -1.414, 0).
                        CalculatedFirstLabelOrigin = new Point3D(LabelOffset*Math.Cos(MathHelper.DegreeToRadian(FirstLabelDirection)), LabelOffset*Math.Sin(MathHelper.DegreeToRadian(FirstLabelDirection)), 0);
                        CalculatedSecondLabelOrigin = new Point3D(LabelOffset * Math.Cos(MathHelper.DegreeToRadian(FirstLabelDirection + 180)), LabelOffset * Math.Sin(MathHelper.DegreeToRadian(FirstLabelDirection + 180)), 0);
                    }
                }
            }
        }
    }
}
