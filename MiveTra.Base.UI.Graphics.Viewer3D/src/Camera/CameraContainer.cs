/*
 * Holds process-wide camera settings as static properties that any caller can read or replace: the
 * camera currently in use, a flag for 2D-only viewing, an animation duration in milliseconds, and
 * one default look and up direction pair for the 3D view and for each of six axis views. Nothing
 * here computes with these values. Each pair is a starting default that stays in effect until a
 * caller assigns a new vector. Because Vector3D is a struct, every getter returns a copy, so
 * changing the components of a returned vector leaves the stored default unchanged.
 */
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Camera
{
    public static class CameraContainer
    {
        #region Properties

        /// <summary>
        /// Null until some caller assigns it, and shared by every user of this static class in the
        /// process.
        /// </summary>
        public static ProjectionCamera WorkingCamera { get; set; }

        /// <summary>
        /// Both start at their type defaults (false and 0) until assigned.
        /// </summary>
        public static bool IsView2DOnly { get; set; }
        public static double AnimationTimeInMilliseconds { get; set; }

        #region Properties for each view

        /// <summary>
        /// Not unit length (about 1.086 long): it points mostly along +Y and tilts down toward -Z
        /// and toward -X, which gives an oblique view.
        /// </summary>
        private static Vector3D _DefaultLookDirection3D = new Vector3D(-0.3, 1.0, -0.3);
        public static Vector3D DefaultLookDirection3D { get { return _DefaultLookDirection3D; } set { _DefaultLookDirection3D = value; } }
        /// <summary>
        /// The 3D view treats +Z as up, matching the up vectors of the four side views below.
        /// </summary>
        private static Vector3D _DefaultUpDirection3D = new Vector3D(0.0, 0.0, 1.0);
        public static Vector3D DefaultUpDirection3D { get { return _DefaultUpDirection3D; } set { _DefaultUpDirection3D = value; } }

        /// <summary>
        /// Top view looks straight down -Z with +Y up on screen; the screen-right axis, look × up =
        /// (0,0,-1) × (0,1,0), works out to +X.
        /// </summary>
        private static Vector3D _DefaultLookDirection2DTop = new Vector3D(0.0, 0.0, -1);
        public static Vector3D DefaultLookDirection2DTop { get { return _DefaultLookDirection2DTop; } set { _DefaultLookDirection2DTop = value; } }
        private static Vector3D _DefaultUpDirection2DTop = new Vector3D(0.0, 1, 0.0);
        public static Vector3D DefaultUpDirection2DTop { get { return _DefaultUpDirection2DTop; } set { _DefaultUpDirection2DTop = value; } }

        /// <summary>
        /// Bottom view looks up +Z and flips up to -Y, so look × up = (0,0,1) × (0,-1,0) is still
        /// +X and X keeps its screen direction between top and bottom.
        /// </summary>
        private static Vector3D _DefaultLookDirection2DBottom = new Vector3D(0.0, 0.0, 1);
        public static Vector3D DefaultLookDirection2DBottom { get { return _DefaultLookDirection2DBottom; } set { _DefaultLookDirection2DBottom = value; } }
        private static Vector3D _DefaultUpDirection2DBottom = new Vector3D(0.0, -1, 0.0);
        public static Vector3D DefaultUpDirection2DBottom { get { return _DefaultUpDirection2DBottom; } set { _DefaultUpDirection2DBottom = value; } }

        /// <summary>
        /// The four side views look along ±X or ±Y and all keep +Z up, so each up vector stays
        /// perpendicular to its look direction.
        /// </summary>
        private static Vector3D _DefaultLookDirection2DLeft = new Vector3D(1, 0.0, 0.0);
        public static Vector3D DefaultLookDirection2DLeft { get { return _DefaultLookDirection2DLeft; } set { _DefaultLookDirection2DLeft = value; } }
        private static Vector3D _DefaultUpDirection2DLeft = new Vector3D(0.0, 0.0, 1.0);
        public static Vector3D DefaultUpDirection2DLeft { get { return _DefaultUpDirection2DLeft; } set { _DefaultUpDirection2DLeft = value; } }

        private static Vector3D _DefaultLookDirection2DRight = new Vector3D(-1, 0.0, 0.0);
        public static Vector3D DefaultLookDirection2DRight { get { return _DefaultLookDirection2DRight; } set { _DefaultLookDirection2DRight = value; } }
        private static Vector3D _DefaultUpDirection2DRight = new Vector3D(0.0, 0.0, 1.0);
        public static Vector3D DefaultUpDirection2DRight { get { return _DefaultUpDirection2DRight; } set { _DefaultUpDirection2DRight = value; } }

        private static Vector3D _DefaultLookDirection2DFront = new Vector3D(0.0, 1, 0.0);
        public static Vector3D DefaultLookDirection2DFront { get { return _DefaultLookDirection2DFront; } set { _DefaultLookDirection2DFront = value; } }
        private static Vector3D _DefaultUpDirection2DFront = new Vector3D(0.0, 0.0, 1.0);
        public static Vector3D DefaultUpDirection2DFront { get { return _DefaultUpDirection2DFront; } set { _DefaultUpDirection2DFront = value; } }

        private static Vector3D _DefaultLookDirection2DBack = new Vector3D(0.0, -1, 0.0);
        public static Vector3D DefaultLookDirection2DBack { get { return _DefaultLookDirection2DBack; } set { _DefaultLookDirection2DBack = value; } }
        private static Vector3D _DefaultUpDirection2DBack = new Vector3D(0.0, 0.0, 1.0);
        public static Vector3D DefaultUpDirection2DBack { get { return _DefaultUpDirection2DBack; } set { _DefaultUpDirection2DBack = value; } }

        #endregion Properties for each view

        #endregion Properties
    }
}
