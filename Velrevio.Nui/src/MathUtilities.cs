using System;
using System.Windows;
using System.Windows.Media;

namespace Velrevio.Nui
{
    /// <summary>Number, point and transform helpers for the scatter and drag code. Angles are in degrees.</summary>
    public static class MathUtilities
    {
        private const double Epsilon = 2.2204460492503131e-016 * 10.0;

        /// <summary>Negative values become 0; other values, NaN included, pass unchanged.</summary>
        public static double EnsureNonNegative(double value)
        {
            return value < 0 ? 0 : value;
        }

        public static bool IsFiniteAndReal(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public static bool IsPointValid(Point point)
        {
            return IsFiniteAndReal(point.X) && IsFiniteAndReal(point.Y);
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < Epsilon;
        }

        /// <summary>A random number from min (inclusive) to max (exclusive).</summary>
        public static double NextDoubleWithinRange(Random random, double max, double min)
        {
            return min + random.NextDouble() * (max - min);
        }

        /// <summary>Turns the vector by the angle, the way a RotateTransform turns it.</summary>
        public static Vector Rotate(Vector vector, double angle)
        {
            Matrix m = Matrix.Identity;
            m.Rotate(angle);
            return m.Transform(vector);
        }

        /// <summary>Turns the point by the angle around the center, the way a RotateTransform with that center turns it.</summary>
        public static Point RotateAt(Point point, double angle, Point center)
        {
            Matrix m = Matrix.Identity;
            m.RotateAt(angle, center.X, center.Y);
            return m.Transform(point);
        }

        /// <summary>
        /// Splits a transform into rotation, scale and translation by mapping the origin and the two
        /// unit vectors; throws when the transform cannot map a point.
        /// </summary>
        public static void GetRotateScaleTranslateForTransform(GeneralTransform transform, out double angle, out double scaleX, out double scaleY, out Vector translate)
        {
            Point origin = transform.Transform(new Point(0, 0));
            Vector unitX = transform.Transform(new Point(1, 0)) - origin;
            Vector unitY = transform.Transform(new Point(0, 1)) - origin;
            angle = Math.Atan2(unitX.Y, unitX.X) * 180.0 / Math.PI;
            scaleX = unitX.Length;
            scaleY = unitY.Length;
            translate = origin - new Point(0, 0);
        }
    }
}
