using System;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Comparisons of lengths and stations that treat values closer than a small tolerance as equal.
    /// </summary>
    internal static class MathComparisonUtils
    {
        /// <summary>
        /// Values closer than this are equal.
        /// </summary>
        private const double Tolerance = 1.0e-6;

        /// <summary>
        /// True when a and b are equal within the tolerance.
        /// </summary>
        internal static bool IsAlmostEqual(double a, double b)
        {
            return Math.Abs(a - b) <= Tolerance;
        }

        /// <summary>
        /// True when a is greater than b by more than the tolerance.
        /// </summary>
        internal static bool IsGreaterThan(double a, double b)
        {
            return a - b > Tolerance;
        }

        /// <summary>
        /// True when a is less than b by more than the tolerance.
        /// </summary>
        internal static bool IsLessThan(double a, double b)
        {
            return b - a > Tolerance;
        }

        /// <summary>
        /// True when a is greater than b or equal to it within the tolerance.
        /// </summary>
        internal static bool IsGreaterThanOrAlmostEqual(double a, double b)
        {
            return !IsLessThan(a, b);
        }

        /// <summary>
        /// True when a is less than b or equal to it within the tolerance.
        /// </summary>
        internal static bool IsLessThanOrAlmostEqual(double a, double b)
        {
            return !IsGreaterThan(a, b);
        }
    }
}
