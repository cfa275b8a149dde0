/*
 * Builds a solid capped cylinder from a cylinder component's center, radius, height and axis. The
 * constructor copies these values, and LoadContent turns them into a TruncatedConeVisual3D with
 * equal radii whose model content becomes Content.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    internal class GeneratedCylinderObject3D : Object3D
    {

        public GeneratedCylinderObject3D(Transform3D transform3D, CylinderComponent cylinderComponent)
            : base(transform3D, cylinderComponent)
        {
            Center = new Point3D(cylinderComponent.Center.X, cylinderComponent.Center.Y, cylinderComponent.Center.Z);
            Radius = cylinderComponent.Radius;
            Height = cylinderComponent.Height;
            Normal = new Vector3D(cylinderComponent.Normal.X, cylinderComponent.Normal.Y, cylinderComponent.Normal.Z);
        }

        public Point3D Center { get; set; }

        public double Height { get; set; }

        public Vector3D Normal { get; set; }

        public double Radius { get; set; }


        public sealed override void LoadContent()
        {
            // Starts white and switches to the image named by DefaultMaterial when one is given.
            // Unlike the circular zone, this cylinder is placed at Center along Normal.
            var material = (Material)MaterialHelper.CreateMaterial(Colors.White);

            if (Material != null && !string.IsNullOrEmpty(Material.DefaultMaterial))
            {
                material = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
            }

            var cylinderVisual3D = new TruncatedConeVisual3D();

            cylinderVisual3D.Transform = Transform;
            cylinderVisual3D.Origin = Center;
            cylinderVisual3D.BaseRadius = Radius;
            cylinderVisual3D.TopRadius = Radius;
            cylinderVisual3D.Height = Height;
            cylinderVisual3D.Normal = Normal;
            cylinderVisual3D.Material = material;
            cylinderVisual3D.BaseCap = true;
            cylinderVisual3D.TopCap = true;

            // Only the visual's Content model is kept; the helper visual itself is not added as a
            // child here.
            var model = (ModelVisual3D)cylinderVisual3D;

            Content = model.Content;
        }
    }
}
