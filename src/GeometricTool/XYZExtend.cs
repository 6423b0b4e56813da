/*
 * Small vector helpers: indexed coordinate access, parallel and perpendicular tests on
 * cross-product length or angle, elevation text for a point's Z in a configured unit or in
 * millimetres, and a fixed plan-view direction.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;

namespace SybeZa.GeometricTool
{
    public static class XYZExtend
    {
        public static double get_Item(this XYZ pt, int n)
        {
            switch (n)
            {
                case 0:
                    return pt.X;
                case 1:
                    return pt.Y;
                case 2:
                    return pt.Z;
                default:
                    // Any index outside 0 to 2 returns 0 instead of throwing.
                    return 0;
            }
        }
        public static bool IsParallel(this XYZ dir, XYZ dir1, double dTol = 0.01)
        {
            XYZ dirCrossed = dir.CrossProduct(dir1);
            // The cross length is |a||b|sin θ, so for unit vectors the default 0.01 allows about
            // 0.57° off parallel, in either sense.
            return dirCrossed.GetLength() < dTol;
        }
        public static bool IsParallel_AngleTol(this XYZ dir, XYZ dir1, double minAngle)
        {
            var angl = dir.AngleTo(dir1);
            // AngleTo gives 0 to π, so opposite vectors (π) are not parallel here, unlike in
            // IsParallel.
            return angl < minAngle;
        }
        public static bool IsVertical(this XYZ dir, XYZ dir1, double dTol = 0.01)
        {
            XYZ dirCrossed = dir.CrossProduct(dir1);
            // The vectors count as perpendicular when that length is within dTol of 1, which works
            // only for unit vectors.
            return Math.Abs(dirCrossed.GetLength() - 1.0) < dTol;
        }

        public static string toStrTip_R(this XYZ pt, string strPreFix = "")
        {
            // Only Z is shown, to one decimal, in the unit set by ExtGolbalCfg.
            double d = UnitUtils.ConvertFromInternalUnits(pt.Z, ExtGolbalCfg.DefaultLengthUnitTypeId);
            return strPreFix + string.Format("({0:F1})", d);
        }

        public static string toStrTip_mm(this XYZ pt, string strPreFix = "")
        {
            double d = UnitUtils.ConvertFromInternalUnits(pt.Z, UnitTypeId.Millimeters);
            // A Z of 3000 mm with prefix "H" gives "H(3000.0)".
            return strPreFix + string.Format("({0:F1})", d);
        }

        /// <summary>
        /// Direction a plan view looks along.
        /// </summary>
        public static XYZ ViewDirection()
        {
            return XYZ.BasisZ;
        }
    }
}
