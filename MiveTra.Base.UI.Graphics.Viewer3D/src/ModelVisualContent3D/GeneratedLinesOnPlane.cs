/*
 * Turns a LinesOnPlane model into a flat two-bar cross mesh lying in the horizontal plane z =
 * Center.Z around Center. The constructor copies size, symbol type, material and visibility from
 * the model. LoadContent then picks front and back materials and stores the mesh from
 * CreateLineObjects as Content. Horizontal and Both produce the same diagonal X. Vertical produces
 * an axis-aligned plus.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using Material = System.Windows.Media.Media3D.Material;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedLinesOnPlane : Object3D
    {
        #region Constructors

        /// <summary>
        /// With a null model the properties keep their defaults: Center at the origin, zero length
        /// and weight, and the enum's default symbol type.
        /// </summary>
        public GeneratedLinesOnPlane(Transform3D transform3D, LinesOnPlane linesOnPlane)
            : base(transform3D, linesOnPlane)
        {
            if (linesOnPlane != null)
            {
                LinesSymbolType = linesOnPlane.LinesSymbolType;                
                Center = new Point3D(linesOnPlane.Center.X, linesOnPlane.Center.Y, linesOnPlane.Center.Z);
                LineWeight = linesOnPlane.LineWeight;
                LineLength = linesOnPlane.LineLength;                
                Material = linesOnPlane.Material;
                IsVisible = linesOnPlane.IsVisible;
            }
        }

        #endregion Constructors        

        #region Methods

        public override void LoadContent()
        {
            // Front faces default to black and back faces to light blue. A default is replaced
            // only when the model's material name is non-empty, and that name is passed as both
            // arguments of the image-material lookup.
            Material defaultMaterial = MaterialHelper.CreateMaterial(Colors.Black);
            if (Material!=null && !string.IsNullOrEmpty(Material.DefaultMaterial))
            {
                defaultMaterial = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
            }

            Material insideMaterial = MaterialHelper.CreateMaterial(Colors.LightBlue);
            if (Material != null && !string.IsNullOrEmpty(Material.InsideMaterial))
            {
                insideMaterial = ComponentMaterialHelper.GetImageMaterial(Material.InsideMaterial, Material.InsideMaterial);
            }

            // Content is replaced wholesale on every call, so reloading after changing a property
            // rebuilds the cross.
            GeometryModel3D lines = CreateLineObjects(defaultMaterial, insideMaterial);
            Content = lines;
        }

        public LinesSymbolType LinesSymbolType { get; set; }        

        public Point3D Center { get; set; }               
        public double LineWeight { get; set; }       
        public double LineLength { get; set; }
        public Vector3D Normal { get; set; }

        /// <summary>
        /// Builds both bars into a single MeshBuilder, so the cross becomes one mesh with one front
        /// and one back material.
        /// </summary>
        private GeometryModel3D CreateLineObjects(Material defaultMaterial, Material insideMaterial)
        {
            var meshBuilder = new MeshBuilder();
            
            // Half-length and half-weight, used as offsets from Center for each bar's corners.
            var side1 = LineLength / 2;
            var side2 = LineWeight / 2;

            var points = new List<Point3D>();

            switch (LinesSymbolType)
            {
                case LinesSymbolType.Horizontal:
                case LinesSymbolType.Both: 
                    // First diagonal bar, running along (-1,1). Example with Center (0,0,0),
                    // LineLength 4 and LineWeight 2: the corners are (1,-3), (-3,1), (3,-1) and
                    // (-1,3). The bar is √32 ≈ 5.66 long and √8 ≈ 2.83 wide, so diagonal bars come
                    // out √2 times the nominal length and weight.
                    points = new List<Point3D>
                                 {
                                     new Point3D(Center.X + side1 - side2, Center.Y - side1 - side2, Center.Z),
                                     new Point3D(Center.X - side1 - side2, Center.Y + side1 - side2, Center.Z),
                                     new Point3D(Center.X + side1 + side2, Center.Y - side1 + side2, Center.Z),
                                     new Point3D(Center.X - side1 + side2, Center.Y + side1 + side2, Center.Z)
                                 };

                    // With 2 columns, the four points form two rows of two, which makes one quad:
                    // the first two points are one long edge and the last two are the other.
                    meshBuilder.AddRectangularMesh(points, 2); 
                  
                    // Second diagonal bar, the mirror of the first, running along (1,1) and
                    // crossing it at Center.
                    points = new List<Point3D>
                                 {
                                     new Point3D(Center.X - side1 - side2, Center.Y - side1 + side2, Center.Z),
                                     new Point3D(Center.X + side1 - side2, Center.Y + side1 + side2, Center.Z),
                                     new Point3D(Center.X - side1 + side2, Center.Y - side1 - side2, Center.Z),
                                     new Point3D(Center.X + side1 + side2, Center.Y + side1 - side2, Center.Z)
                                 };

                    meshBuilder.AddRectangularMesh(points, 2);
                    break;
                // Axis-aligned plus: a LineLength × LineWeight bar along X, then the same bar
                // turned along Y. Any symbol type not listed in this switch adds nothing, which
                // leaves the mesh empty.
                case LinesSymbolType.Vertical:
                    points = new List<Point3D>
                                 {
                                     new Point3D(Center.X - side1, Center.Y + side2, Center.Z),
                                     new Point3D(Center.X + side1, Center.Y + side2, Center.Z),
                                     new Point3D(Center.X - side1, Center.Y - side2, Center.Z),
                                     new Point3D(Center.X + side1, Center.Y - side2, Center.Z)
                                 };

                    meshBuilder.AddRectangularMesh(points, 2);                  
                  
                    points = new List<Point3D>
                                 {
                                     new Point3D(Center.X - side2, Center.Y + side1, Center.Z),
                                     new Point3D(Center.X + side2, Center.Y + side1, Center.Z),
                                     new Point3D(Center.X - side2, Center.Y - side1, Center.Z),
                                     new Point3D(Center.X + side2, Center.Y - side1, Center.Z)
                                 };

                    meshBuilder.AddRectangularMesh(points, 2);
                    break;                
            }            

            // The mesh is frozen when built (the true argument).
            var mesh = meshBuilder.ToMesh(true);

            // A back material is set as well, so the flat cross is drawn whichever side of the
            // plane faces the camera.
            var geometryModel3D = new GeometryModel3D
                                      {
                                          Geometry = mesh,
                                          Material = defaultMaterial,
                                          BackMaterial= insideMaterial
                                      };
            return geometryModel3D;
        }

        #endregion
    }
}
