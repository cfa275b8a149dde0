// Stand-in for the HelixToolkit.Wpf 3D toolkit (not served by any registry here): the types and
// members the 3D viewer calls, with plain bodies. The viewport hosts a Viewport3D showing its
// items, the camera helpers move the camera without animation, the importer reads STL files;
// the mesh visuals hold their settings and material but build no geometry.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

namespace HelixToolkit.Wpf
{
    /// <summary>A viewport showing its items (Visual3D) through a camera.</summary>
    public class HelixViewport3D : ItemsControl
    {
        private readonly Viewport3D _Viewport = new Viewport3D();

        public HelixViewport3D()
        {
            AddVisualChild(_Viewport);
            Camera = new PerspectiveCamera(new Point3D(0, 0, 10), new Vector3D(0, 0, -10), new Vector3D(0, 1, 0), 45);
        }

        public ProjectionCamera Camera
        {
            get { return (ProjectionCamera)_Viewport.Camera; }
            set { _Viewport.Camera = value; }
        }

        /// <summary>
        /// IsRotationEnabled and the three gestures are only stored, because this viewport handles
        /// no mouse or keyboard input. Helix's viewport, by contrast, rotates, pans and zooms the
        /// camera according to these settings.
        /// </summary>
        public bool IsRotationEnabled { get; set; } = true;
        public InputGesture RotateGesture { get; set; }
        public InputGesture PanGesture { get; set; }
        public InputGesture ZoomGesture { get; set; }

        /// <summary>Moves the camera so that all items are in view (no animation).</summary>
        public void ZoomExtents(double animationTime = 0)
        {
            Rect3D bounds = Rect3D.Empty;
            foreach (Visual3D visual in _Viewport.Children)
            {
                bounds.Union(VisualTreeHelper.GetDescendantBounds(visual));
            }

            var camera = Camera as PerspectiveCamera;
            if (bounds.IsEmpty || camera == null)
            {
                return;
            }

            var center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            double radius = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2;
            Vector3D look = camera.LookDirection;
            look.Normalize();
            look *= radius / Math.Sin(camera.FieldOfView * Math.PI / 360);
            camera.LookAt(center, look, camera.UpDirection, animationTime);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            _Viewport.Children.Clear();
            foreach (object item in Items)
            {
                var visual = item as Visual3D;
                if (visual != null && !_Viewport.Children.Contains(visual))
                {
                    _Viewport.Children.Add(visual);
                }
            }
        }

        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index) { return _Viewport; }

        protected override Size MeasureOverride(Size constraint)
        {
            _Viewport.Measure(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _Viewport.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    /// <summary>Camera moves (applied at once; the animation time is not used).</summary>
    public static class CameraHelper
    {
        /// <summary>Turns the camera to a new direction around its current target.</summary>
        public static void ChangeDirection(this ProjectionCamera camera, Vector3D newLookDirection, Vector3D newUpDirection, double animationTime)
        {
            Point3D target = camera.Position + camera.LookDirection;
            double length = camera.LookDirection.Length;
            newLookDirection.Normalize();
            LookAt(camera, target, newLookDirection * length, newUpDirection, animationTime);
        }

        /// <summary>Places the camera looking at a target.</summary>
        public static void LookAt(this ProjectionCamera camera, Point3D target, Vector3D newLookDirection, Vector3D newUpDirection, double animationTime)
        {
            camera.Position = target - newLookDirection;
            camera.LookDirection = newLookDirection;
            camera.UpDirection = newUpDirection;
        }
    }

    /// <summary>Loads 3D model files; this stand-in reads STL (ASCII and binary).</summary>
    public class ModelImporter
    {
        public Model3DGroup Load(string path, Dispatcher dispatcher, bool freeze, bool defaultMaterial, double scale)
        {
            // Any other extension throws NotSupportedException in this stub. Helix's ModelImporter
            // also reads formats such as OBJ and 3DS.
            if (!string.Equals(Path.GetExtension(path), ".stl", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only STL files can be read: " + path);
            }

            var mesh = new MeshGeometry3D();
            byte[] data = File.ReadAllBytes(path);
            if (data.Length >= 84 && 84 + (50 * BitConverter.ToUInt32(data, 80)) == data.Length)
            {
                for (int offset = 84 + 12; offset < data.Length; offset += 50)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        int p = offset + (i * 12);
                        mesh.Positions.Add(new Point3D(BitConverter.ToSingle(data, p), BitConverter.ToSingle(data, p + 4), BitConverter.ToSingle(data, p + 8)));
                    }
                }
            }
            else
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 4 && parts[0] == "vertex")
                    {
                        mesh.Positions.Add(new Point3D(double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture), double.Parse(parts[3], CultureInfo.InvariantCulture)));
                    }
                }
            }

            for (int i = 0; i < mesh.Positions.Count; i++)
            {
                mesh.TriangleIndices.Add(i);
            }

            var group = new Model3DGroup();
            group.Children.Add(new GeometryModel3D(mesh, defaultMaterial ? MaterialHelper.CreateMaterial(Colors.Blue) : null));
            if (freeze)
            {
                group.Freeze();
            }

            return group;
        }
    }

    /// <summary>Builds triangle meshes.</summary>
    public class MeshBuilder
    {
        private readonly MeshGeometry3D _Mesh = new MeshGeometry3D();

        /// <summary>Gets the points of a unit circle.</summary>
        public static IList<Point> GetCircle(int thetaDiv)
        {
            var points = new List<Point>();
            for (int i = 0; i < thetaDiv; i++)
            {
                double theta = 2 * Math.PI * i / (thetaDiv - 1);
                points.Add(new Point(Math.Cos(theta), -Math.Sin(theta)));
            }

            return points;
        }

        /// <summary>Adds a grid of points (row by row, <paramref name="columns"/> per row) as quads.</summary>
        public void AddRectangularMesh(IList<Point3D> points, int columns)
        {
            int index0 = _Mesh.Positions.Count;
            foreach (Point3D point in points)
            {
                _Mesh.Positions.Add(point);
            }

            int rows = points.Count / columns;
            for (int i = 0; i < rows - 1; i++)
            {
                for (int j = 0; j < columns - 1; j++)
                {
                    int ij = index0 + (i * columns) + j;
                    foreach (int index in new[] { ij, ij + 1, ij + 1 + columns, ij + 1 + columns, ij + columns, ij })
                    {
                        _Mesh.TriangleIndices.Add(index);
                    }
                }
            }
        }

        public MeshGeometry3D ToMesh(bool freeze)
        {
            if (freeze)
            {
                _Mesh.Freeze();
            }

            return _Mesh;
        }
    }

    /// <summary>Base of the mesh visuals: a model whose material follows <see cref="Material"/>.</summary>
    public abstract class MeshElement3D : ModelVisual3D
    {
        protected MeshElement3D()
        {
            Model = new GeometryModel3D();
            Content = Model;
        }

        public GeometryModel3D Model { get; private set; }

        public Material Material
        {
            get { return Model.Material; }
            set { Model.Material = value; }
        }
    }

    /// <summary>
    /// The settings of this visual, the cone and the rectangle are plain CLR properties, so setting
    /// them changes nothing on screen and XAML cannot bind them. In Helix they are dependency
    /// properties, and a change to one rebuilds the mesh.
    /// </summary>
    public class TubeVisual3D : MeshElement3D
    {
        public Point3DCollection Path { get; set; }
        public double Diameter { get; set; }
        public int ThetaDiv { get; set; }
    }

    public class TruncatedConeVisual3D : MeshElement3D
    {
        public Point3D Origin { get; set; }
        public double BaseRadius { get; set; }
        public double TopRadius { get; set; }
        public double Height { get; set; }
        public Vector3D Normal { get; set; }
        public bool BaseCap { get; set; }
        public bool TopCap { get; set; }
    }

    public class RectangleVisual3D : MeshElement3D
    {
        public Point3D Origin { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public Vector3D Normal { get; set; }
        public Vector3D LengthDirection { get; set; }
        public int DivLength { get; set; }
        public int DivWidth { get; set; }
    }

    /// <summary>A visual holding one light.</summary>
    public class LightVisual3D : ModelVisual3D
    {
        public Light Light
        {
            get { return Content as Light; }
            set { Content = value; }
        }
    }

    /// <summary>Three directional lights and an ambient light.</summary>
    public class DefaultLights : ModelVisual3D
    {
        public DefaultLights()
        {
            var lights = new Model3DGroup();
            lights.Children.Add(new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(-1, -1, -1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(120, 120, 120), new Vector3D(1, -1, -0.1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(60, 60, 60), new Vector3D(0.1, 1, -1)));
            lights.Children.Add(new AmbientLight(Color.FromRgb(30, 30, 30)));
            Content = lights;
        }
    }

    /// <summary>One directional light from above.</summary>
    public class SunLight : ModelVisual3D
    {
        public SunLight()
        {
            Content = new DirectionalLight(Colors.White, new Vector3D(-0.3, -0.3, -1));
        }
    }

    /// <summary>Key, fill and back light.</summary>
    public class ThreePointLights : ModelVisual3D
    {
        public ThreePointLights()
        {
            var lights = new Model3DGroup();
            lights.Children.Add(new DirectionalLight(Color.FromRgb(200, 200, 200), new Vector3D(-1, 1, -1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(100, 100, 100), new Vector3D(1, 1, -0.5)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(80, 80, 80), new Vector3D(0, -1, 1)));
            Content = lights;
        }
    }

    /// <summary>Creates materials.</summary>
    public static class MaterialHelper
    {
        public static Material CreateMaterial(Color color)
        {
            return CreateMaterial(new SolidColorBrush(color));
        }

        public static Material CreateMaterial(Color color, double opacity)
        {
            return CreateMaterial(new SolidColorBrush(color) { Opacity = opacity });
        }

        /// <summary>A diffuse material with a specular highlight.</summary>
        public static Material CreateMaterial(Brush brush, double specularPower = 100, byte ambient = 255, bool freeze = true)
        {
            var group = new MaterialGroup();
            group.Children.Add(new DiffuseMaterial(brush) { AmbientColor = Color.FromRgb(ambient, ambient, ambient) });
            if (specularPower > 0)
            {
                group.Children.Add(new SpecularMaterial(Brushes.White, specularPower));
            }

            if (freeze)
            {
                group.Freeze();
            }

            return group;
        }
    }

    /// <summary>Colour conversions.</summary>
    public static class ColorHelper
    {
        /// <summary>Parses "#rrggbb" or "#aarrggbb".</summary>
        public static Color HexToColor(string value)
        {
            return (Color)ColorConverter.ConvertFromString(value);
        }
    }
}
