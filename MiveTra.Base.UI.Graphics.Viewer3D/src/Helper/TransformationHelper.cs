namespace MiveTra.Base.UI.Graphics.Viewer3D.Helper
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

    using System.Windows.Media.Media3D;

    #endregion

    /// <summary>
    /// The transformation helper.
    /// </summary>
    public static class TransformationHelper
    {
        #region Fields

        /// <summary>
        /// The _ orientation.
        /// </summary>
        private static Vector3D _Orientation = new Vector3D(0.0, 0.0, 0.0);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        public static Coordinate3D Orientation
        {
            // The getter returns a new Coordinate3D each time, so changing the returned object
            // does not change the stored orientation.
            get
            {
                return TransformationHelper.GetCoordinate3DFromVector3D(TransformationHelper._Orientation);
            }

            // Only the sign of each component is ever read. A negative X, Y or Z mirrors that axis
            // in every Orientate* method and in the conversions built on them.
            set
            {
                TransformationHelper._Orientation = TransformationHelper.GetVector3DFromCoordinate3D(value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The convert model transformations to transform 3 d group.
        /// </summary>
        /// <param name="transformations">
        /// The transformations.
        /// </param>
        /// <returns>
        /// The <see cref="Transform3DGroup"/>.
        /// </returns>
        public static Transform3DGroup ConvertModelTransformationsToTransform3DGroup(
            this IEnumerable<Transformation> transformations)
        {
            var transform3D = new Transform3DGroup();
            if (transformations != null)
            {
                // The sequence is materialized once so it is enumerated a single time and Count
                // can be read for the scale rule below.
                var _transformations = transformations as IList<Transformation> ?? transformations.ToList();
                foreach (var transformation in _transformations)
                {
                    var translate = transformation as TranslationTransform;
                    if (translate != null)
                    {
                        var offset = OrientateVector(GetVector3DFromCoordinate3D(translate.VectorOffset));
                        transform3D.Children.Add(new TranslateTransform3D(offset));
                    }

                    var rotate = transformation as RotationTransform;
                    if (rotate != null)
                    {
                        var axisAngle = new AxisAngleRotation3D(
                            OrientateVector(GetVector3DFromCoordinate3D(rotate.Axis)), OrientateDirection(rotate.Angle));

                        // An exactly zero center uses the constructor without a center. Any other
                        // center is mirrored like a point before it is used.
                        if (rotate.Center.X.Equals(0.0) && rotate.Center.Y.Equals(0.0) && rotate.Center.Z.Equals(0.0))
                        {
                            transform3D.Children.Add(new RotateTransform3D(axisAngle));
                        }
                        else
                        {
                            var center = OrientatePoint(GetPoint3DFromCoordinate3D(rotate.Center));
                            transform3D.Children.Add(new RotateTransform3D(axisAngle, center));
                        }
                    }

                    var scale = transformation as ScaleTransform;
                    if (scale != null)
                    {
                        var scale1 = CheckScaling(scale.Scale);
                        // This writes the corrected scale back into the caller's ScaleTransform,
                        // so zero components in the model object become 1 as a side effect of the
                        // conversion.
                        scale.Scale = scale1;
                        // Orientation is applied to a scale only when it is the sole entry in the
                        // list. Inside a longer list the scale vector and center are passed
                        // through unmirrored.
                        if (_transformations.Count.Equals(1))
                        {
                            transform3D.Children.Add(
                                new ScaleTransform3D(
                                    OrientateVector(new Vector3D(scale.Scale.X, scale.Scale.Y, scale.Scale.Z)),
                                    OrientatePoint(new Point3D(scale.Center.X, scale.Center.Y, scale.Center.Z))));
                        }
                        else
                        {
                            transform3D.Children.Add(
                                new ScaleTransform3D(
                                    new Vector3D(scale.Scale.X, scale.Scale.Y, scale.Scale.Z),
                                    new Point3D(scale.Center.X, scale.Center.Y, scale.Center.Z)));
                        }
                    }
                }
            }

            return transform3D;
        }

        /// <summary>
        /// The orientate direction back.
        /// </summary>
        /// <param name="angle">
        /// The angle.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double OrientateDirectionBack(double angle)
        {
            // Inverse shift for angles read back from the viewer. With C# %, 90 gives (90 - 180) %
            // 360 = -90, which is the same direction as 270.
            if (TransformationHelper._Orientation.X < 0 && TransformationHelper._Orientation.Y < 0)
            {
                return (angle - 180.0) % 360;
            }

            return angle;
        }

        /// <summary>
        /// The orientate direction.
        /// </summary>
        /// <param name="angle">
        /// The angle.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double OrientateDirection(double angle)
        {
            // Mirroring X and Y together is equivalent to a half-turn about Z, so the angle is
            // shifted by 180 degrees. A single mirrored axis leaves the angle unchanged. C# %
            // keeps the sign of the dividend: 270 gives (270 + 180) % 360 = 90.
            if (TransformationHelper._Orientation.X < 0 && TransformationHelper._Orientation.Y < 0)
            {
                return (angle + 180.0) % 360;
            }

            return angle;
        }

        /// <summary>
        /// The get angle between two coordinates.
        /// </summary>
        /// <param name="angleFrom">
        /// The angle from.
        /// </param>
        /// <param name="angleTo">
        /// The angle to.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double GetAngleBetweenTwoCoordinates(Coordinate3D angleFrom, Coordinate3D angleTo)
        {
            if (angleFrom != null && angleTo != null)
            {
                // A zero vector has no direction, so it is replaced by the unit X vector before
                // measuring. For example, (0,0,0) against (0,1,0) gives 90.
                if (angleFrom.X.Equals(0.0) && angleFrom.Y.Equals(0.0) && angleFrom.Z.Equals(0.0))
                {
                    angleFrom = new Coordinate3D(1.0, 0.0, 0.0);
                }

                if (angleTo.X.Equals(0.0) && angleTo.Y.Equals(0.0) && angleTo.Z.Equals(0.0))
                {
                    angleTo = new Coordinate3D(1.0, 0.0, 0.0);
                }

                return Vector3D.AngleBetween(
                    new Vector3D(angleFrom.X, angleFrom.Y, angleFrom.Z), 
                    new Vector3D(angleTo.X, angleTo.Y, angleTo.Z)) % 360;
            }

            // If either input is null, the angle is reported as 0.
            return 0;
        }

        /// <summary>
        /// The orientate coordinate 3 d.
        /// </summary>
        /// <param name="coordinate">
        /// The coordinate.
        /// </param>
        /// <returns>
        /// The <see cref="Coordinate3D"/>.
        /// </returns>
        public static Coordinate3D OrientateCoordinate3D(Coordinate3D coordinate)
        {
            // A null coordinate stays null. Otherwise a new Coordinate3D is returned, and the
            // input is not modified.
            if (coordinate != null)
            {
                if (TransformationHelper._Orientation.X < 0)
                {
                    coordinate = new Coordinate3D(coordinate.X * -1, coordinate.Y, coordinate.Z);
                }

                if (TransformationHelper._Orientation.Y < 0)
                {
                    coordinate = new Coordinate3D(coordinate.X, coordinate.Y * -1, coordinate.Z);
                }

                if (TransformationHelper._Orientation.Z < 0)
                {
                    coordinate = new Coordinate3D(coordinate.X, coordinate.Y, coordinate.Z * -1);
                }

                return coordinate;
            }

            return null;
        }

        /// <summary>
        /// The orientate vector.
        /// </summary>
        /// <param name="vector">
        /// The vector.
        /// </param>
        /// <returns>
        /// The <see cref="Vector3D"/>.
        /// </returns>
        public static Vector3D OrientateVector(Vector3D vector)
        {
            if (TransformationHelper._Orientation.X < 0)
            {
                vector = new Vector3D(vector.X * -1, vector.Y, vector.Z);
            }

            if (TransformationHelper._Orientation.Y < 0)
            {
                vector = new Vector3D(vector.X, vector.Y * -1, vector.Z);
            }

            if (TransformationHelper._Orientation.Z < 0)
            {
                vector = new Vector3D(vector.X, vector.Y, vector.Z * -1);
            }

            return vector;
        }

        /// <summary>
        /// The orientate point.
        /// </summary>
        /// <param name="point">
        /// The point.
        /// </param>
        /// <returns>
        /// The <see cref="Point3D"/>.
        /// </returns>
        public static Point3D OrientatePoint(Point3D point)
        {
            if (TransformationHelper._Orientation.X < 0)
            {
                point = new Point3D(point.X * -1, point.Y, point.Z);
            }

            if (TransformationHelper._Orientation.Y < 0)
            {
                point = new Point3D(point.X, point.Y * -1, point.Z);
            }

            if (TransformationHelper._Orientation.Z < 0)
            {
                point = new Point3D(point.X, point.Y, point.Z * -1);
            }

            return point;
        }

        /// <summary>
        /// The check scaling.
        /// </summary>
        /// <param name="scale">
        /// The scale.
        /// </param>
        /// <returns>
        /// The <see cref="Coordinate3D"/>.
        /// </returns>
        public static Coordinate3D CheckScaling(Coordinate3D scale)
        {
            if (scale != null)
            {
                // A zero scale would collapse that axis, so each zero component is replaced by 1.
                // The passed object is changed in place and returned.
                if (scale.X.Equals(0.0))
                {
                    scale.X = 1;
                }

                if (scale.Y.Equals(0.0))
                {
                    scale.Y = 1;
                }

                if (scale.Z.Equals(0.0))
                {
                    scale.Z = 1;
                }

                return scale;
            }

            return new Coordinate3D();
        }

        /// <summary>
        /// The convert transform 3 d to model transformations.
        /// </summary>
        /// <param name="transform3D">
        /// The transform 3 d.
        /// </param>
        /// <returns>
        /// The <see cref="TransformationCollection"/>.
        /// </returns>
        public static TransformationCollection ConvertTransform3DToModelTransformations(Transform3D transform3D)
        {
            var transformationCollection = new TransformationCollection();
            var transform3DGroup = transform3D as Transform3DGroup;
            if (transform3DGroup != null)
            {
                // Only direct children are converted. Children that return null are left out, so
                // the collection can be shorter than the group.
                transformationCollection.AddRange(
                    transform3DGroup.Children.Select(GetTransformationFromTransform3D).Where(transform => transform != null));
            }
            else
            {
                // This handles a single transform that is not a group. A null or unsupported
                // transform gives an empty collection.
                var transformation = GetTransformationFromTransform3D(transform3D);
                if (transformation != null)
                {
                    transformationCollection.Add(transformation);
                }
            }

            return transformationCollection;
        }

        /// <summary>
        /// The get transformation from transform 3 d.
        /// </summary>
        /// <param name="transformation">
        /// The transformation.
        /// </param>
        /// <returns>
        /// The <see cref="Transformation"/>.
        /// </returns>
        public static Transformation GetTransformationFromTransform3D(Transform3D transformation)
        {
            // Scales are read back exactly as stored in the viewer. No orientation is undone here.
            var scaleTransform = transformation as ScaleTransform3D;
            if (scaleTransform != null)
            {
                return
                    new ScaleTransform(
                        new Coordinate3D(scaleTransform.CenterX, scaleTransform.CenterY, scaleTransform.CenterZ),
                        new Coordinate3D(scaleTransform.ScaleX, scaleTransform.ScaleY, scaleTransform.ScaleZ));
            }

            var translateTransform = transformation as TranslateTransform3D;
            if (translateTransform != null)
            {
                // Offsets are flipped with the same per-axis sign rule used on the way in, which
                // restores the model's coordinates.
                return
                    new TranslationTransform(
                        TransformationHelper.OrientateCoordinate3D(
                            new Coordinate3D(
                            translateTransform.OffsetX, translateTransform.OffsetY, translateTransform.OffsetZ)));
            }

            var rotateTransform = transformation as RotateTransform3D;
            if (rotateTransform != null)
            {
                // Only axis-angle rotations are converted. Any other Rotation3D yields null, and
                // that entry is then dropped by the callers.
                var axisAngleRotation = rotateTransform.Rotation as AxisAngleRotation3D;
                if (axisAngleRotation != null)
                {
                    // A zero center maps back to a RotationTransform without a center, matching
                    // the two forms produced in the forward conversion.
                    if (rotateTransform.CenterX.Equals(0.0) && rotateTransform.CenterY.Equals(0.0)
                        && rotateTransform.CenterZ.Equals(0.0))
                    {
                        // The axis goes through OrientateVector again. Flipping the sign of an
                        // axis is its own inverse, so the same call undoes the forward mirroring.
                        return
                            new RotationTransform(
                                GetCoordinate3DFromVector3D(OrientateVector(axisAngleRotation.Axis)),
                                OrientateDirectionBack(axisAngleRotation.Angle));
                    }

                    return
                        new RotationTransform(
                            GetCoordinate3DFromVector3D(OrientateVector(axisAngleRotation.Axis)), 
                            OrientateDirectionBack(axisAngleRotation.Angle),
                            TransformationHelper.OrientateCoordinate3D(
                                new Coordinate3D(rotateTransform.CenterX, rotateTransform.CenterY, rotateTransform.CenterZ)));
                }
            }

            return null;
        }

        /// <summary>
        /// The calculate move increment from linear joint.
        /// </summary>
        /// <param name="linearJoint">
        /// The linear joint.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double CalculateMoveIncrementFromLinearJoint(LinearJoint linearJoint)
        {
            double jointLength = GetLinearJointLength(linearJoint);
            double moveIncrement = 1;
            // The first test that passes decides, so longer joints get larger steps: over 1000
            // gives 100, over 100 gives 10, and every shorter joint gives 1.
            if (Math.Abs(jointLength / 1000) > 1)
            {
                moveIncrement = 100;
            }
            else if (Math.Abs(jointLength / 100) > 1)
            {
                moveIncrement = 10;
            }
            else if (Math.Abs(jointLength / 10) > 1)
            {
                moveIncrement = 1;
            }
            else if (Math.Abs(jointLength * 0.1) > 10)
            {
                moveIncrement = 0.01;
            }

            return moveIncrement;
        }

        /// <summary>
        /// The get linear joint length.
        /// </summary>
        /// <param name="linearJoint">
        /// The linear joint.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double GetLinearJointLength(LinearJoint linearJoint)
        {
            if (linearJoint != null)
            {
                // Direction and Origin are treated as two points, and the length is the distance
                // between them. A null joint gives 0.
                return
                    Vector3D.Subtract(
                        GetVector3DFromCoordinate3D(linearJoint.Connector.Direction),
                        GetVector3DFromCoordinate3D(linearJoint.Connector.Origin)).Length;
            }

            return 0;
        }

        /// <summary>
        /// The get min value from linear joint.
        /// </summary>
        /// <param name="linearJoint">
        /// The linear joint.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double GetMinValueFromLinearJoint(LinearJoint linearJoint)
        {
            if (linearJoint != null)
            {
                var originLength = GetVector3DFromCoordinate3D(linearJoint.Connector.Origin).Length;
                var directionLength = GetVector3DFromCoordinate3D(linearJoint.Connector.Direction).Length;
                // The lower limit is the negated length of the shorter of the two position
                // vectors, each measured from the world origin. With origin length 3 and direction
                // length 5 the range is -3 to 5.
                return originLength < directionLength ? originLength * -1 : directionLength * -1;
            }

            return 0;
        }

        /// <summary>
        /// The get max value from linear joint.
        /// </summary>
        /// <param name="linearJoint">
        /// The linear joint.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double GetMaxValueFromLinearJoint(LinearJoint linearJoint)
        {
            if (linearJoint != null)
            {
                var originLength = GetVector3DFromCoordinate3D(linearJoint.Connector.Origin).Length;
                var directionLength = GetVector3DFromCoordinate3D(linearJoint.Connector.Direction).Length;
                // The upper limit is the larger of the two position-vector lengths, paired with
                // the lower limit above.
                return originLength > directionLength ? originLength : directionLength;
            }

            return 0;
        }

        /// <summary>
        /// The are joints equal.
        /// </summary>
        /// <param name="firstJoint">
        /// The first joint.
        /// </param>
        /// <param name="secondJoint">
        /// The second joint.
        /// </param>
        /// <returns>
        /// Return are the joints equal.
        /// </returns>
        public static bool AreJointsEqual(Joint firstJoint, Joint secondJoint)
        {
            var lFirstJoint = firstJoint as LinearJoint;
            var lSecondJoint = secondJoint as LinearJoint;
            // Joints count as equal only when both are linear or both are angular and every
            // component matches exactly. Mixed kinds or a null argument give false.
            if (lFirstJoint != null && lSecondJoint != null)
            {
                if (lFirstJoint.Connector.Direction.X.Equals(lSecondJoint.Connector.Direction.X)
                    && lFirstJoint.Connector.Direction.Y.Equals(lSecondJoint.Connector.Direction.Y)
                    && lFirstJoint.Connector.Direction.Z.Equals(lSecondJoint.Connector.Direction.Z)
                    && lFirstJoint.Connector.Origin.X.Equals(lSecondJoint.Connector.Origin.X)
                    && lFirstJoint.Connector.Origin.Y.Equals(lSecondJoint.Connector.Origin.Y)
                    && lFirstJoint.Connector.Origin.Z.Equals(lSecondJoint.Connector.Origin.Z))
                {
                    return true;
                }
            }

            var aFirstJoint = firstJoint as AngularJoint;
            var aSecondJoint = secondJoint as AngularJoint;
            if (aFirstJoint != null && aSecondJoint != null)
            {
                // Angular joints must also agree on rotation angle and start angle, not just on
                // the axis.
                if (aFirstJoint.Axis.Direction.X.Equals(aSecondJoint.Axis.Direction.X)
                    && aFirstJoint.Axis.Direction.Y.Equals(aSecondJoint.Axis.Direction.Y)
                    && aFirstJoint.Axis.Direction.Z.Equals(aSecondJoint.Axis.Direction.Z)
                    && aFirstJoint.Axis.Origin.X.Equals(aSecondJoint.Axis.Origin.X)
                    && aFirstJoint.Axis.Origin.Y.Equals(aSecondJoint.Axis.Origin.Y)
                    && aFirstJoint.Axis.Origin.Z.Equals(aSecondJoint.Axis.Origin.Z)
                    && aFirstJoint.RotationAngle.Equals(aSecondJoint.RotationAngle)
                    && aFirstJoint.StartAngle.Equals(aSecondJoint.StartAngle))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The get point 3 d from coordinate 3 d.
        /// </summary>
        /// <param name="coordinate3D">
        /// The coordinate 3 d.
        /// </param>
        /// <returns>
        /// The <see cref="Point3D"/>.
        /// </returns>
        public static Point3D GetPoint3DFromCoordinate3D(Coordinate3D coordinate3D)
        {
            // A null coordinate gives a default Point3D rather than throwing.
            if (coordinate3D != null)
            {
                return new Point3D(coordinate3D.X, coordinate3D.Y, coordinate3D.Z);
            }

            return new Point3D();
        }

        /// <summary>
        /// The get vector 3 d from coordinate 3 d.
        /// </summary>
        /// <param name="coordinate3D">
        /// The coordinate 3 d.
        /// </param>
        /// <returns>
        /// The <see cref="Vector3D"/>.
        /// </returns>
        public static Vector3D GetVector3DFromCoordinate3D(Coordinate3D coordinate3D)
        {
            // A null coordinate gives a default Vector3D rather than throwing.
            if (coordinate3D != null)
            {
                return new Vector3D(coordinate3D.X, coordinate3D.Y, coordinate3D.Z);
            }

            return new Vector3D();
        }

        /// <summary>
        /// The get coordinate 3 d from vector 3 d.
        /// </summary>
        /// <param name="vector">
        /// The vector.
        /// </param>
        /// <returns>
        /// The <see cref="Coordinate3D"/>.
        /// </returns>
        public static Coordinate3D GetCoordinate3DFromVector3D(Vector3D vector)
        {
            return new Coordinate3D(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// The get coordinate 3 d from point 3 d.
        /// </summary>
        /// <param name="point">
        /// The point.
        /// </param>
        /// <returns>
        /// The <see cref="Coordinate3D"/>.
        /// </returns>
        public static Coordinate3D GetCoordinate3DFromPoint3D(Point3D point)
        {
            return new Coordinate3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The get scaled vector 3 d from coordinate 3 d.
        /// </summary>
        /// <param name="coordinate3D">
        /// The coordinate 3 d.
        /// </param>
        /// <param name="scaleFactor">
        /// The scale factor.
        /// </param>
        /// <returns>
        /// The <see cref="Vector3D"/>.
        /// </returns>
        public static Vector3D GetScaledVector3DFromCoordinate3D(Coordinate3D coordinate3D, Point3D scaleFactor)
        {
            if (coordinate3D != null)
            {
                // If any scale component is zero, the coordinate is returned unscaled rather than
                // divided. With scale (2,4,1), the coordinate (10,8,3) becomes (5,2,3).
                if (!scaleFactor.X.Equals(0) && !scaleFactor.Y.Equals(0) && !scaleFactor.Z.Equals(0))
                {
                    return new Vector3D(
                        coordinate3D.X / scaleFactor.X, coordinate3D.Y / scaleFactor.Y, coordinate3D.Z / scaleFactor.Z);
                }

                return new Vector3D(coordinate3D.X, coordinate3D.Y, coordinate3D.Z);
            }

            // A null coordinate gives a default Vector3D.
            return new Vector3D();
        }

        /// <summary>
        /// The get scale factor from transform.
        /// </summary>
        /// <param name="transform">
        /// The transform.
        /// </param>
        /// <returns>
        /// The <see cref="Point3D"/>.
        /// </returns>
        public static Point3D GetScaleFactorFromTransform(Transform3D transform)
        {
            // The result starts at (1,1,1), so a transform with no scale leaves values unchanged.
            var scaleFactor = new Point3D(1, 1, 1);
            var transformGroup = transform as Transform3DGroup;
            if (transformGroup != null)
            {
                foreach (var child in transformGroup.Children)
                {
                    var scaleTransform = child as ScaleTransform3D;
                    if (scaleTransform != null)
                    {
                        // Scale children are multiplied together. Scales of 2 and 3 on X give 6.
                        // Nested groups are not searched.
                        scaleFactor = new Point3D(
                            scaleTransform.ScaleX * scaleFactor.X, 
                            scaleTransform.ScaleY * scaleFactor.Y,
                            scaleTransform.ScaleZ * scaleFactor.Z);
                    }
                }
            }
            else
            {
                var scaleTransform = transform as ScaleTransform3D;
                if (scaleTransform != null)
                {
                    scaleFactor = new Point3D(scaleTransform.ScaleX, scaleTransform.ScaleY, scaleTransform.ScaleZ);
                }
            }

            return scaleFactor;
        }

        #endregion
    }
}
