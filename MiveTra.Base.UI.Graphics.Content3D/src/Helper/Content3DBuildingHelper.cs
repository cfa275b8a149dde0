using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Helper
{
    /// <summary>
    /// Completes and builds parts of the 3D content.
    /// </summary>
    public static class Content3DBuildingHelper
    {
        /// <summary>
        /// The name of the coordinate origin symbol.
        /// </summary>
        public const string CoordinateOriginSymbolName = "CoordinateOriginSymbol";

        /// <summary>
        /// Sets the parent name of every component below a group, through the whole tree (parent
        /// names are not stored in the file).
        /// </summary>
        /// <param name="component3D">The root component.</param>
        /// <returns>The same component.</returns>
        public static Component3DBase AddParentNamesToComponent3D(Component3DBase component3D)
        {
            var group = component3D as Component3DGroup;
            if (group != null)
            {
                foreach (Component3DBase subcomponent in group.Subcomponents)
                {
                    subcomponent.ParentName = GenerateComponentParentName(group);
                    AddParentNamesToComponent3D(subcomponent);
                }
            }

            return component3D;
        }

        /// <summary>
        /// Gets the parent name the components of a group take: the group's name.
        /// </summary>
        /// <param name="component3DGroup">The group.</param>
        /// <returns>The parent name.</returns>
        public static string GenerateComponentParentName(Component3DGroup component3DGroup)
        {
            return component3DGroup == null ? null : component3DGroup.Name;
        }

        /// <summary>
        /// Builds the symbol of the coordinate origin: three thin cylinders along X (red), Y
        /// (green) and Z (blue).
        /// </summary>
        /// <returns>The symbol group.</returns>
        public static Component3DGroup GenerateCoordinateOriginSymbol()
        {
            var symbol = new Component3DGroup(CoordinateOriginSymbolName, new TransformationCollection(), CoordinateOriginSymbolName);
            symbol.Subcomponents.Add(GenerateAxis("X", new Coordinate3D(1, 0, 0), "Red"));
            symbol.Subcomponents.Add(GenerateAxis("Y", new Coordinate3D(0, 1, 0), "Green"));
            symbol.Subcomponents.Add(GenerateAxis("Z", new Coordinate3D(0, 0, 1), "Blue"));
            return symbol;
        }

        /// <summary>
        /// Builds one axis of the origin symbol.
        /// </summary>
        private static CylinderComponent GenerateAxis(string axisName, Coordinate3D normal, string color)
        {
            return new CylinderComponent
            {
                Name = CoordinateOriginSymbolName + NamingHelper.Divider + axisName,
                Layer = CoordinateOriginSymbolName,
                ParentName = CoordinateOriginSymbolName,
                Normal = normal,
                Radius = 2,
                Height = 100,
                IsFreezable = true,
                Material = new CompositeMaterial { DefaultMaterial = color }
            };
        }
    }
}
