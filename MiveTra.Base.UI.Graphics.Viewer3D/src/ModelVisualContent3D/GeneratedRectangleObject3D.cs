/*
 * Turns a RectangularComponent into a flat rectangle built by HelixToolkit's RectangleVisual3D.
 * The constructor copies origin, length and width from the model. LoadContent resolves a material,
 * keeps only the visual's Content, and then calls AssignMaterialToModel.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using Material = System.Windows.Media.Media3D.Material;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedRectangleObject3D : Object3D
    {
        #region Constructors

        /// <summary>
        /// A null component leaves Length and Width at 0, so LoadContent then builds nothing.
        /// </summary>
        public GeneratedRectangleObject3D(Transform3D transform3D, RectangularComponent rectangularComponent):
            base(transform3D, rectangularComponent)
        {
            if (rectangularComponent != null)
            {
                Origin = new Point3D(rectangularComponent.Origin.X, rectangularComponent.Origin.Y, rectangularComponent.Origin.Z);                
                Length = rectangularComponent.Length;
                Width = rectangularComponent.Width;                
            }
        }

        #endregion Constructors

        #region Properties

        public Point3D Origin { get; set; }
        public double Length { get; set; }        
        public double Width { get; set; }

        #endregion Properties

        #region Methods

        public override sealed void LoadContent()
        {
            // White is the fallback twice: when no material name is set, and when the image lookup
            // returns null.
            Material defaultMaterial = MaterialHelper.CreateMaterial(Colors.White);
            if (Material != null && !string.IsNullOrEmpty(Material.DefaultMaterial))
            {
                defaultMaterial = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
            }


            if (defaultMaterial == null)
            {
                defaultMaterial = MaterialHelper.CreateMaterial(Colors.White);
            }

            // If either dimension is zero or negative, the method returns and leaves any earlier
            // Content in place.
            if (Length > 0 && Width > 0)
            {
                // Normal and LengthDirection are not set, so the rectangle's orientation comes
                // from RectangleVisual3D's own defaults.
                var rectangle = new RectangleVisual3D()
                                    {
                                        Origin = Origin,                                        
                                        Length = Length,
                                        Width = Width,
                                        DivLength = 2, 
                                        DivWidth = 2, 
                                        Material = defaultMaterial
                                    };

                // Only the generated model is kept, not the visual. AssignMaterialToModel runs
                // only after a rectangle has been built and assigned.
                Content = rectangle.Content;
                AssignMaterialToModel();
            }
        }

        #endregion Methods
    }
}
