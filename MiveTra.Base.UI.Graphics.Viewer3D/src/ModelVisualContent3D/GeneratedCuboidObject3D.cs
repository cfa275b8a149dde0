/*
 * Builds a box-shaped model from six separately textured rectangles, sized and placed from the
 * component's Center and Size. The constructor copies both values. LoadContent creates one
 * RectangleVisual3D per face, each with the shared Transform and a material chosen by GetMaterial,
 * and gathers their models into a Model3DGroup that becomes Content. Per-face images come only
 * from a CuboidMaterial; any other material makes all six faces plain white.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    internal class GeneratedCuboidObject3D : Object3D
    {

        public GeneratedCuboidObject3D(Transform3D transform3D, CuboidComponent cuboidComponent)
            : base(transform3D, cuboidComponent)
        {
            // Center and Size are read without a null check, so cuboidComponent must not be null.
            Center = new Point3D(cuboidComponent.Center.X, cuboidComponent.Center.Y, cuboidComponent.Center.Z);
            Size = new Size3D(cuboidComponent.Size.X, cuboidComponent.Size.Y, cuboidComponent.Size.Z);
        }

        public Point3D Center { get; set; }
        public Size3D Size { get; set; }

        /// <summary>
        /// Each face passes its own image name, with DefaultMaterial as the second argument and
        /// Rotation.Rotate90, to ComponentMaterialHelper.GetImageMaterial.
        /// </summary>
        private Material GetMaterial(FaceTypes faceType)
        {
            var materialCuboid = Material as CuboidMaterial;
            if (materialCuboid != null)
            {
                switch (faceType)
                {
                    case FaceTypes.Front:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.FrontMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);
                    case FaceTypes.Back:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.BackMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);
                    case FaceTypes.Left:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.LeftMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);
                    case FaceTypes.Right:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.RightMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);
                    case FaceTypes.Top:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.TopMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);
                    case FaceTypes.Bottom:
                        return ComponentMaterialHelper.GetImageMaterial(materialCuboid.BottomMaterial, materialCuboid.DefaultMaterial, Rotation.Rotate90);

                    // None and any other value give plain white. LoadContent never requests None.
                    case FaceTypes.None:
                        return MaterialHelper.CreateMaterial(Colors.White);


                    default:
                        return MaterialHelper.CreateMaterial(Colors.White);
                }
            }
            return MaterialHelper.CreateMaterial(Colors.White);
        }

        public sealed override void LoadContent()
        {
            var group = new Model3DGroup();


            // es gibt noch einige merkwlrdige Verformungen in der Cube-Modelldarstellung bei Rotationen
            // daher verwenden wir hier RectangleVisual3D

            // front
            var rectangleFront = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X - Size.Z/2, Center.Y, Center.Z),
                Length = Size.X,
                Width = Size.Y,
                Transform = Transform,
                Normal = new Vector3D(-1, 1E-09, 0),
                Material = GetMaterial(FaceTypes.Front)
            };
            // Front and back lie at X = Center.X minus and plus Size.Z/2, each Size.X by Size.Y.
            // For Size (2, 3, 4) at the origin, that puts front at X = -2 and back at X = 2.
            group.Children.Add(rectangleFront.Model);

            // back
            var rectangleback = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X + (Size.Z/2), Center.Y, Center.Z),
                Length = Size.X,
                Width = Size.Y,
                Transform = Transform,
                Normal = new Vector3D(1, 1E-09, 0),
                Material = GetMaterial(FaceTypes.Back)
            };
            group.Children.Add(rectangleback.Model);

            // left
            var rectangleLeft = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X, Center.Y + (Size.X/2), Center.Z),
                Length = Size.Z,
                Width = Size.Y,
                Transform = Transform,
                Normal = new Vector3D(0, 1, 0),
                Material = GetMaterial(FaceTypes.Left)
            };
            // Left and right lie at Y = Center.Y plus and minus Size.X/2, each Size.Z by Size.Y.
            // For Size (2, 3, 4) that is Y = 1 and Y = -1, with 4 by 3 faces.
            group.Children.Add(rectangleLeft.Model);

            // right
            var rectangleRight = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X, Center.Y - (Size.X/2), Center.Z),
                Length = Size.Z,
                Width = Size.Y,
                Transform = Transform,
                Normal = new Vector3D(0, -1, 0),
                Material = GetMaterial(FaceTypes.Right)
            };
            group.Children.Add(rectangleRight.Model);

            // top
            var rectangleTop = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X, Center.Y, Center.Z + (Size.Y/2)),
                Length = Size.Z,
                Width = Size.X,
                Transform = Transform,
                Normal = new Vector3D(0, 0, 1),
                Material = GetMaterial(FaceTypes.Top)
            };
            // Top and bottom lie at Z = Center.Z plus and minus Size.Y/2, each Size.Z by Size.X.
            // For Size (2, 3, 4) that is Z = 1.5 and Z = -1.5, with 4 by 2 faces.
            group.Children.Add(rectangleTop.Model);

            // bottom
            var rectangleBottom = new RectangleVisual3D()
            {
                Origin = new Point3D(Center.X, Center.Y, Center.Z - (Size.Y/2)),
                Length = Size.Z,
                Width = Size.X,
                Transform = Transform,
                Normal = new Vector3D(0, 0, -1),
                Material = GetMaterial(FaceTypes.Bottom)
            };
            group.Children.Add(rectangleBottom.Model);

            // The new group replaces any earlier Content, so each call rebuilds all six faces.
            Content = group;
        }

        /// <summary>
        /// Face selector for GetMaterial. None has no image of its own and maps to white.
        /// </summary>
        private enum FaceTypes
        {
            None,
            Front,
            Back,
            Left,
            Right,
            Top,
            Bottom
        }
    }
}
