using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace HWUITask.Geometry
{
    /// <summary>
    /// Helpers that turn point lists and curve lists into curves.
    /// </summary>
    public static partial class TransFunctions
    {
        /// <summary>
        /// The curve through a list of points taken along a line or an arc (e.g. a tessellation):
        /// the arc through the first, middle and last point, or the line from the first to the last
        /// point when those three lie on one line.
        /// </summary>
        public static Curve PointListToCurve(List<XYZ> pointList)
        {
            XYZ start = pointList[0];
            XYZ end = pointList[pointList.Count - 1];
            if (pointList.Count > 2)
            {
                XYZ middle = pointList[pointList.Count / 2];
                double bend = (middle - start).CrossProduct(end - start).GetLength();
                if (bend > 1e-9 * (middle - start).GetLength() * (end - start).GetLength())
                {
                    return Arc.Create(start, end, middle);
                }
            }
            return Line.CreateBound(start, end);
        }

        /// <summary>
        /// Closes a chain of curves: when the last curve does not end where the first one starts,
        /// a line joining the two is appended.
        /// </summary>
        public static void CloseCurves(ref List<Curve> curveList)
        {
            XYZ chainEnd = curveList[curveList.Count - 1].GetEndPoint(1);
            XYZ chainStart = curveList[0].GetEndPoint(0);
            if (!chainEnd.IsAlmostEqualTo(chainStart, 1e-6))
            {
                curveList.Add(Line.CreateBound(chainEnd, chainStart));
            }
        }

        public static bool IsEqual_XYZ(XYZ a, XYZ b, double tolerance)
        {
            return a.DistanceTo(b) <= tolerance;
        }

        public static bool IsEqual_double(double a, double b)
        {
            return a.IsEqual_double(b);
        }
    }
}
