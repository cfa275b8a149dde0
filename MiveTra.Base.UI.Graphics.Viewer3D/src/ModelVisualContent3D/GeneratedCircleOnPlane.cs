/*
 * Builds a ring-shaped tube model from circle parameters copied out of a CircleOnPlane definition.
 * LoadContent picks white or the image material named in Material.DefaultMaterial. GetDonut then
 * traces Resolution points of a unit circle scaled by Radius, all at height Center.Z, and sweeps a
 * tube of diameter LineWidth along them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;


namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedCircleOnPlane : Object3D
    {
				#region Properties, Indexers

				public Point3D Center { get; set; }
				public Double Radius { get; set; }
				public Double LineWidth { get; set; }
				public Vector3D Normal { get; set; }
				public Int32 Resolution { get; set; }

				#endregion

				#region Constructor

				public GeneratedCircleOnPlane(Transform3D transform3D, CircleOnPlane circleOnPlane)
					: base(transform3D, circleOnPlane)
				{
						// With a null definition every parameter keeps its default, so Resolution
						// is 0 and the loop in GetDonut adds no points.
						if (circleOnPlane != null)
						{
								Center = new Point3D(circleOnPlane.Center.X, circleOnPlane.Center.Y, circleOnPlane.Center.Z);
								Radius = circleOnPlane.Radius;
								LineWidth = circleOnPlane.LineWidth;
								Normal = new Vector3D(circleOnPlane.Normal.X, circleOnPlane.Normal.Y, circleOnPlane.Normal.Z);
								Resolution = circleOnPlane.Resolution;
						}
				}

				#endregion

				#region Functions

				public override void LoadContent()
				{
						Material material = MaterialHelper.CreateMaterial(Colors.White);
						if(Material != null && !String.IsNullOrEmpty(Material.DefaultMaterial))
						{
								// The material name is passed twice to GetImageMaterial, just as
								// CreateMaterial does in the base class.
								material = ComponentMaterialHelper.GetImageMaterial(Material.DefaultMaterial, Material.DefaultMaterial);
						}
						GeometryModel3D donut = GetDonut(material);
						donut.Material = material;
						
						Content = donut;
				}
#region Methods

        private GeometryModel3D GetDonut(Material material)
        {
            Point3DCollection pointsDonut = new Point3DCollection();
            Double circleRadius = Radius*2;
            IList<Point> points = MeshBuilder.GetCircle(Resolution);

            for (Int32 i = 0;i < Resolution;i++)
            {
                // circleRadius / 2 equals Radius, so with Radius 5 the unit-circle point (1, 0)
                // becomes (5, 0, Center.Z).
                pointsDonut.Add(new Point3D(points[i].X * circleRadius / 2, points[i].Y * circleRadius / 2, Center.Z));
            }
            
            // ThetaDiv reuses Resolution as the number of divisions around the tube cross-section.
            TubeVisual3D tubeVisual = new TubeVisual3D
                                          {
                                              Path = pointsDonut,
                                              Diameter = LineWidth,
                                              ThetaDiv = Resolution,
                                              Material = material
                                          };

            // Only the generated Model is kept as Content; the TubeVisual3D itself is not added to
            // any scene here.
            return tubeVisual.Model;
        }

#endregion
				#endregion
		}
}
