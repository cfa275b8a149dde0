/*
 * Loads a skeleton description from an XML file, works out extra values for each axis system, and
 * keeps the last skeleton that loaded in static state for the lookup methods. GetSkeletonContent
 * deserializes the file, runs CompleteAxisSystems on it and stores the result. HasSkeleton,
 * GetAxisReferencedOnAxisName and GetComponentPositionsFromSkeleton read that stored skeleton and
 * return false or an empty collection until a load has succeeded. GetBaseAxis works only on the
 * skeleton passed to it. Each lookup builds a new collection on every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.IOWorker;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.SkeletonInfo
{
    /// <summary>
    /// Contains utils to read or write skeleton information.
    /// </summary>
    public static class SkeletonReader
    {
        /// <summary>
        /// Shared by every caller and replaced only when a load succeeds, so a failed load leaves
        /// the previous skeleton in place.
        /// </summary>
        private static Skeleton _Skeleton;

        /// <summary>
        /// Complete all axis systems which are used in the Skeleton.
        /// </summary>
        /// <param name="skeleton"></param>
        /// <returns></returns>
        private static Skeleton CompleteAxisSystems(Skeleton skeleton)
        {
            // Changes the axis systems of the given skeleton in place and returns that same
            // instance.
            foreach (AxisSystem axis in skeleton.AxisSystems)
            {
                if (axis.Origin != null)
                {
                    axis.OriginPoint3D = StringHelper.GetPoint3DFromCommaDelimitedString(axis.Origin);
                    axis.OriginPoint3D = new System.Windows.Media.Media3D.Point3D(
                        axis.OriginPoint3D.X,
                        axis.OriginPoint3D.Y,
                        axis.OriginPoint3D.Z);
                }

                // Basis is parsed as a matrix of rows. Only the first row (for the angle) and the
                // third row (for the normal) are used. With fewer than three rows, Angle and
                // Normal keep their existing values.
                if (!string.IsNullOrEmpty(axis.Basis))
                {
                    ReadOnlyCollection<Coordinate3D> coordinates = StringHelper.GetCoordinatesFromCommaDelimitedMatrixString(axis.Basis);
                    if (coordinates.Count > 2)
                    {
                        // The angle comes from the first basis row. When X is exactly zero, Acos
                        // would give 90 degrees whatever the sign of Y, so Asin of Y is used and
                        // negated: a row of (0, 1, 0) gives Asin(1) = 90 and an angle of -90.
                        // Otherwise Acos of X is used: X = 0.5 gives 60.
                        if (coordinates[0].X.Equals(0))
                        {
                            axis.Angle = -1 * CalculationHelper.RadianToDegree(Math.Asin(coordinates[0].Y));
                        }
                        else 
                        {
                            axis.Angle = CalculationHelper.RadianToDegree(Math.Acos(coordinates[0].X));
                        }

                        // The third basis row becomes the axis normal.
                        axis.Normal = coordinates[2];
                    }
                }
            }

            return skeleton;
        }

        /// <summary>
        /// Gets a value indicating whether skeleton is loaded.
        /// </summary>
        /// <returns></returns>
        public static bool HasSkeleton()
        {
            if (_Skeleton != null)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Gets the axis referenced on the axis name.
        /// </summary>
        /// <param name="axisName">The name of the axis.</param>
        /// <returns></returns>
        public static IEnumerable<AxisSystem> GetAxisReferencedOnAxisName(string axisName)
        {
            if (axisName == null)
            {
                throw new ArgumentNullException("axisName");
            }

            Collection<AxisSystem> modelPositions = new Collection<AxisSystem>();
            if (_Skeleton != null && _Skeleton.AxisSystems.Count > 0)
            {
                foreach (AxisSystem axis in _Skeleton.AxisSystems)
                {
                    // An axis is collected when its reference axis or its reference point equals
                    // axisName exactly, using case-sensitive ordinal comparison.
                    if (!string.IsNullOrEmpty(axis.ReferenceAxis) || !string.IsNullOrEmpty(axis.ReferencePoint))
                    {
                        if (string.Equals(axis.ReferenceAxis, axisName) || string.Equals(axis.ReferencePoint, axisName))
                        {
                            modelPositions.Add(axis);
                        }
                    }
                }
            }

            return modelPositions;
        }
        
        /// <summary>
        /// Gets the base axis systems.
        /// </summary>
        /// <param name="skeleton"></param>
        /// <returns></returns>
        public static IEnumerable<AxisSystem> GetBaseAxis(Skeleton skeleton)
        {
            if (skeleton == null)
            {
                throw new ArgumentNullException("skeleton");
            }

            Collection<AxisSystem> modelPositions = new Collection<AxisSystem>();
            foreach (AxisSystem axis in skeleton.AxisSystems)
            {
                // Base axes are those with neither a reference axis nor a reference point set.
                if (string.IsNullOrEmpty(axis.ReferenceAxis) && string.IsNullOrEmpty(axis.ReferencePoint))
                {
                    modelPositions.Add(axis);
                }
            }

            return modelPositions;
        }
        
        /// <summary>
        /// Gets the model positions from skeleton.
        /// </summary>
        /// <param name="axisName">Name of the axis.</param>
        /// <returns></returns>
        public static IEnumerable<AxisSystem> GetComponentPositionsFromSkeleton(string axisName)
        {
            if (axisName == null)
            {
                throw new ArgumentNullException("axisName");
            }
            
            Collection<AxisSystem> modelPositions = new Collection<AxisSystem>();
            if (_Skeleton == null)
            {
                return modelPositions;
            }

            foreach (AxisSystem axis in _Skeleton.AxisSystems)
            {
                // Uses a case-sensitive substring match, so "Axis" matches both "Axis1" and
                // "MainAxis", and an empty axisName matches every axis.
                if (axis.Name.Contains(axisName))
                {
                    modelPositions.Add(axis);
                }
            }

            return modelPositions;
        }

        /// <summary>
        /// Get content of skeleton.
        /// </summary>
        /// <param name="fileName">file name of skeleton</param>
        /// <returns></returns>
        public static Skeleton GetSkeletonContent(string fileName)
        {
            // An empty name, a missing file or a null deserialization result all return null and
            // leave the stored skeleton unchanged.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                XmlWorker xmlWorker = new XmlWorker();
                Skeleton skeleton = xmlWorker.DeserializeXml<Skeleton>(new FileInfo(fileName));
                if (skeleton != null)
                {
                    // Storing the completed skeleton here is what lets the static lookup methods
                    // see it.
                    _Skeleton = CompleteAxisSystems(skeleton);
                    return _Skeleton;
                }
            }

            return null;
        }
    }
}
