/*
 * Helpers for the tilt of a three-point plane from the Z axis, and for tolerance tests on numbers
 * and on a point against a curve.
 */
using Autodesk.Revit.DB;
using System;

namespace SybeZa.GeometricTool
{
    public static class MathCalculation
    {
        /// <summary>
        /// 三点所在平面的法向与Z轴的夹角（弧度）
        /// </summary>
        public static double AngleBetweenZVector(XYZ point1, XYZ point2, XYZ point3)
        {
            // Point order sets the normal's sign: (0,0,0), (1,0,0), (0,1,0) gives 0, and swapping
            // the last two gives π.
            return (point2 - point1).CrossProduct(point3 - point1).AngleTo(XYZ.BasisZ);
        }

        public static bool IsAlmostEquals(this double value, double other, double tolerance = 1E-09)
        {
            return Math.Abs(value - other) <= tolerance;
        }

        /// <summary>
        /// 点不在曲线上
        /// </summary>
        public static bool IsOutside(this Curve curve, XYZ point)
        {
            return curve.Distance(point) > 1E-09;
        }
    }
}
