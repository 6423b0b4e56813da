using System;

namespace HWCommonTool.CommonUtil
{
    /// <summary>
    /// Comparisons of doubles that treat values closer than a tolerance as equal.
    /// </summary>
    public static class FuzzyJudgement
    {
        /// <summary>
        /// Default tolerance of the comparisons.
        /// </summary>
        public const double Tolerance = 1e-6;

        public static bool DoubleEqual(double a, double b, double tol = Tolerance)
        {
            return Math.Abs(a - b) <= tol;
        }

        /// <summary>
        /// a greater than b by more than the tolerance.
        /// </summary>
        public static bool DoubleGreat(double a, double b)
        {
            return a - b > Tolerance;
        }

        public static bool DoubleGreatOrEqual(double a, double b)
        {
            return a - b >= -Tolerance;
        }

        /// <summary>
        /// a less than b by more than the tolerance.
        /// </summary>
        public static bool DoubleLess(double a, double b)
        {
            return b - a > Tolerance;
        }

        /// <summary>
        /// a greater than or equal to b within the tolerance.
        /// </summary>
        public static bool DoubleBigEqual(double a, double b)
        {
            return DoubleGreatOrEqual(a, b);
        }
    }
}
