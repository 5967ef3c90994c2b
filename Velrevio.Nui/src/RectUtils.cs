/*
 * Linear interpolation helpers for rects, numbers, sizes, vectors and points, used by the animated
 * panels, plus a point-in-rect test.
 */
using System.Windows;

namespace Velrevio.Nui
{
    public static class RectUtils
    {
        /// <summary>
        /// Each overload returns the first value when amount is at or below 0 and the second when
        /// it is at or above 1, so out-of-range phases clamp. In between, each component is blended
        /// as a*(1-t)+b*t. Example: X going from 0 to 100 at t 0.3 gives 30.
        /// </summary>
        public static Rect Lerp(Rect rect1, Rect rect2, double amount)
        {
            if (amount <= 0) return rect1;
            if (amount >= 1) return rect2;
            return new Rect(rect1.X * (1 - amount) + rect2.X * amount,
                rect1.Y * (1 - amount) + rect2.Y * amount,
                rect1.Width * (1 - amount) + rect2.Width * amount,
                rect1.Height * (1 - amount) + rect2.Height * amount);
        }


        public static double Lerp(double value1, double value2, double amount)
        {
            if (amount <= 0) return value1;
            if (amount >= 1) return value2;
            return value1 * (1 - amount) + value2 * amount;
        }

        public static Size Lerp(Size rect1, Size rect2, double amount)
        {
            if (amount <= 0) return rect1;
            if (amount >= 1) return rect2;
            return new Size(rect1.Width * (1 - amount) + rect2.Width * amount,
                rect1.Height * (1 - amount) + rect2.Height * amount);
        }
        public static Vector Lerp(Vector rect1, Vector rect2, double amount)
        {
            if (amount <= 0) return rect1;
            if (amount >= 1) return rect2;
            return new Vector(rect1.X * (1 - amount) + rect2.X * amount,
                rect1.Y * (1 - amount) + rect2.Y * amount);
        }
        public static Point Lerp(Point rect1, Point rect2, double amount)
        {
            if (amount <= 0) return rect1;
            if (amount >= 1) return rect2;
            return new Point(rect1.X * (1 - amount) + rect2.X * amount,
                rect1.Y * (1 - amount) + rect2.Y * amount);
        }

        /// <summary>
        /// Left and top edges count as inside, while right and bottom edges do not. Two rects that
        /// share an edge therefore never both claim a point on it.
        /// </summary>
        public static bool IsPointInside(this Rect rect, Point point)
        {
            return point.X >= rect.Left && point.Y >= rect.Top && point.X < rect.Right && point.Y < rect.Bottom;
        }
    }
}
