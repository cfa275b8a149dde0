/*
 * Builds a framed rectangular zone from a RectangularZone model: a rectangle of Length × Width
 * facing Normal, with four capped cylinders along its edges. Cylinder thickness is the shorter
 * side divided by a divider read from the viewer configuration. The constructor copies the
 * geometry and fills AdditionalId1, parsing the trailing part of ParentName when the model's id is
 * 0. LoadContent places every part through the shared Transform, with Center applied as a
 * translation. Edge placement comes from GetNormalAndCenterForTube, which handles only the exact
 * normals +X, +Y and +Z.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using Material = System.Windows.Media.Media3D.Material;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedRectangularZone : Object3D
    {
        /// <summary>
        /// Written by SetDiameterFromLength inside LoadContent before the tubes are built, and read
        /// only there.
        /// </summary>
        private double _Diameter;

        #region Constructors

        public GeneratedRectangularZone
            (Transform3D transform3D, RectangularZone rectangularZone)
            : base(transform3D, rectangularZone)
        {
            if (rectangularZone != null)
            {
                Center = new Point3D(rectangularZone.Center.X, rectangularZone.Center.Y, rectangularZone.Center.Z);
                OffsetToDetail = new Vector3D(rectangularZone.OffsetToDetail.X, rectangularZone.OffsetToDetail.Y, rectangularZone.OffsetToDetail.Z);

                Length = rectangularZone.Length;
                Width = rectangularZone.Width;

                Normal = new Vector3D(rectangularZone.Normal.X, rectangularZone.Normal.Y, rectangularZone.Normal.Z);

                // When the model's id is 0, the id is taken from the last part of ParentName if
                // that part parses as an integer. Otherwise AdditionalId1 keeps whatever value the
                // base constructor gave it.
                if (rectangularZone.AdditionalId1.Equals(0))
                {
                    string index = NamingHelper.GetLastPartOfText(rectangularZone.ParentName);
                    int indexResult;
                    if (int.TryParse(index, out indexResult))
                    {
                        AdditionalId1 = indexResult;
                    }
                }
                else
                {
                    AdditionalId1 = rectangularZone.AdditionalId1;
                }
            }
        }

        #endregion Constructors        

        #region Properties

        public Point3D Center { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public Vector3D Normal { get; set; }
        public string FirstLabel { get; set; }
        public string SecondLabel { get; set; }
        public double LabelOffset { get; set; }
        public double FirstLabelDirection { get; set; }
        public int ThetaDiv { get; set; }
        public string AssignedItemName { get; set; }
        public string AssignedFirstLabelSurface { get; set; }
        public string AssignedSecondLabelSurface { get; set; }
         

        #endregion Properties

        #region Methods

        public override sealed void LoadContent()
        {
            Material defaultMaterial = MaterialHelper.CreateMaterial(Colors.White);
            if (Material!=null && !string.IsNullOrEmpty(Material.DefaultMaterial))
            {
                defaultMaterial = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
            }              

            var compositeVisual = new Model3DGroup();            

            // Center becomes a translation appended to the existing transform group, so it applies
            // after the transforms already in that group. If Transform is not a Transform3DGroup,
            // Center is not applied at all.
            TranslateTransform3D translateTransform3D = new TranslateTransform3D(Center.X, Center.Y, Center.Z);
            var transformGroup = Transform as Transform3DGroup;
            if (transformGroup != null)
            {
                transformGroup.Children.Add(translateTransform3D);
                Transform = transformGroup;
            }

            // LengthDirection must not be parallel to Normal, so it switches from X to Y only when
            // Normal is exactly (1,0,0). The comparison is exact, so (2,0,0) or any tilted normal
            // keeps X.
            var rectangle = new RectangleVisual3D()                              
                                      {                                          
                                          Length = Length, 
                                          Width = Width, 
                                          DivLength = 10, 
                                          DivWidth = 10,                                          
                                          Material = defaultMaterial,
                                          Transform = Transform,
                                          LengthDirection = Normal.Equals(new Vector3D(1, 0, 0)) ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0),
                                          Normal = Normal
                                      };

            compositeVisual.Children.Add(rectangle.Content);

            // The shorter side sets the tube thickness. Example: Length 10, Width 4 and a
            // configured divider of 20 give a diameter of 0.2 and a radius of 0.1.
            if (Length > Width)
            {
                SetDiameterFromLength(Width);
            }
            else
            {
                SetDiameterFromLength(Length);
            }

            // One tube per edge, with index i selecting which edge.
            for (int i = 0; i < 4; i++)
            {
                var normalCenterLength = GetNormalAndCenterForTube(i);

                // Equal base and top radii make the truncated cone a capped cylinder that starts
                // at Origin and extends Height along Normal, in the same local frame and Transform
                // as the rectangle.
                var tube = new TruncatedConeVisual3D
                               {
                                   Transform = Transform,
                                   Origin = normalCenterLength.Item3,
                                   BaseRadius = _Diameter/2,
                                   TopRadius = _Diameter/2,
                                   Height = normalCenterLength.Item1,                                   
                                   Normal = normalCenterLength.Item2,
                                   Material = defaultMaterial,
                                   BaseCap = true,
                                   TopCap = true
                               };

                compositeVisual.Children.Add(tube.Model);
            }

            Content = compositeVisual;
            AssignMaterialToModel();
        }

        /// <summary>
        /// Returns (length, direction, start point) for edge i in zone-local coordinates. Example
        /// for Normal +Z, Length 10, Width 4: tube 0 runs from (-5,-2,0) along +Y for 4, tube 1
        /// from (5,2,0) along -Y for 4, tube 2 from (-5,-2,0) along +X for 10, and tube 3 from
        /// (5,2,0) along -X for 10. A normal other than exactly +X, +Y or +Z leaves zero length, a
        /// zero direction and the origin.
        /// </summary>
        private Tuple<double,Vector3D,Point3D> GetNormalAndCenterForTube(int i)
        {
            var normal = new Vector3D();
            var center = new Point3D();
            var length = 0.0;

            switch (i)
            {
                case 0:
                    // For +Z the start point lies in the zone plane, with X and Y relative to
                    // the zone centre.
                    if (Normal.Equals(new Vector3D(0,0,1)))
                    {
                        length = Width;
                        normal = new Vector3D(0, 1, 0);
                        center  = new Point3D(Length/-2, Width / -2, 0);
                    }
                    if (Normal.Equals(new Vector3D(0,1,0)))
                    {
                        length = Length;
                        normal = new Vector3D(1, 0, 0);
                        center  = new Point3D(Length / -2, 0, Width / -2);
                    }
                    if (Normal.Equals(new Vector3D(1, 0, 0)))
                    {
                        length = Length;
                        normal = new Vector3D(0, 1, 0);
                        center  = new Point3D(0, Length / -2, Width / -2);
                    }

                    return new Tuple<double, Vector3D, Point3D>(length, normal, center);
                case 1:
                    if (Normal.Equals(new Vector3D(0,0,1)))
                    {
                        length = Width;
                        normal = new Vector3D(0, -1, 0);
                        center = new Point3D(Length / 2, Width / 2, 0);
                    }
                    if (Normal.Equals(new Vector3D(0,1,0)))
                    {
                        length = Length;
                        normal = new Vector3D(-1, 0, 0);
                        center = new Point3D(Length / 2, 0, Width / 2);
                    }
                    if (Normal.Equals(new Vector3D(1, 0, 0)))
                    {
                        length = Length;
                        normal = new Vector3D(0, -1, 0);
                        center = new Point3D(0, Length / 2, Width / 2);
                    }
                    return new Tuple<double, Vector3D, Point3D>(length, normal, center);
                case 2:
                    if (Normal.Equals(new Vector3D(0,0,1)))
                    {
                        length = Length;
                        normal = new Vector3D(1, 0, 0);
                        center = new Point3D(Length / -2, Width / -2, 0);
                    }
                    if (Normal.Equals(new Vector3D(0,1,0)))
                    {
                        length = Width;
                        normal = new Vector3D(0, 0, 1);
                        center = new Point3D(Length / -2, 0, Width / -2);
                    }
                    if (Normal.Equals(new Vector3D(1, 0, 0)))
                    {
                        length = Width;
                        normal = new Vector3D(0, 1, 0);
                        center = new Point3D(0, Width / -2, Length / -2);
                    }
                    return new Tuple<double, Vector3D, Point3D>(length,normal,center);
                case 3:
                    if (Normal.Equals(new Vector3D(0,0,1)))
                    {
                        length = Length;
                        normal = new Vector3D(-1, 0, 0);
                        center = new Point3D(Length / 2, Width / 2, 0);
                    }
                    if (Normal.Equals(new Vector3D(0,1,0)))
                    {
                        length = Width;
                        normal = new Vector3D(0, 0, -1);
                        center = new Point3D(Length / 2, 0, Width / 2);
                    }
                    if (Normal.Equals(new Vector3D(1, 0, 0)))
                    {
                        length = Width;
                        normal = new Vector3D(0, -1, 0);
                        center = new Point3D(0, Width / 2, Length / 2);
                    }
                    return new Tuple<double, Vector3D, Point3D>(length,normal,center);
                default:
                    // Unreachable from LoadContent, whose loop passes only 0 to 3.
                    return new Tuple<double, Vector3D, Point3D>(0.0, new Vector3D(), new Point3D());
            }
        }

        /// <summary>
        /// The divider is read from the configuration on every call, so a changed setting takes
        /// effect on the next LoadContent.
        /// </summary>
        private void SetDiameterFromLength(double length)
        {
            _Diameter = length/ConfigHelper.GetViewer3DConfig().SelectionZoneFrameDivider;            
        }

        #endregion Methods      
    }
}
