/*
 * Holds one directed stretch of a curve between two intersection points, with its source curve and
 * an optional reversed twin. GetRealCurve and GetRealSubCurve pick the curve for the running
 * direction, preferring the twin's stored curve over reversing a fresh copy. The sub curve is then
 * cut between the two points by projecting them onto that curve.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    internal class CurveData
    {
        private static double MinLength = 0.001;
        public int Index { get; set; }
        public IntersectPoint StaPoint { get; set; }
        public IntersectPoint EndPoint { get; set; }
        public bool IsReverse { get; set; }
        public Curve OriginCurve { get; set; }
        public CurveData ReverseLineData { get; set; }

        public CurveData(IntersectPoint pointSta, IntersectPoint pointEnd, Curve curve, bool isReverse = false)
        {
            // Index packs both point indexes, e.g. points 3 and 17 give 3017; it stays unique only
            // while end point indexes are below 1000.
            Index = pointSta.Index * 1000 + pointEnd.Index;
            StaPoint = pointSta;
            EndPoint = pointEnd;
            OriginCurve = curve;
            IsReverse = isReverse;
        }

        public Curve GetRealCurve()
        {
            if (IsReverse)
            {
                if (ReverseLineData == null)
                {
                    return OriginCurve.CreateReversed();
                }
                else
                {
                    return ReverseLineData.OriginCurve;
                }
            }
            else
            {
                return OriginCurve;
            }
        }

        public bool IsOverLap(CurveData other, double minDistance)
        {
            // Only this data's own curve is tested against the other's running-direction curve,
            // and a shared stretch shorter than MinLength (0.001) does not count as overlap.
            Curve result = CurveIntersectTool.GetOverlopLine(OriginCurve.ToLine(), other.GetRealCurve().ToLine(), minDistance);
            if (result != null)
            {
                if (result.ApproximateLength >= MinLength)
                {
                    return true;
                }
            }
            return false;
        }

        public Curve GetRealSubCurve()
        {
            try
            {
                Curve curve = OriginCurve;
                if (IsReverse)
                {
                    if (ReverseLineData == null)
                    {
                        curve = OriginCurve.CreateReversed();
                    }
                    else
                    {
                        curve = ReverseLineData.OriginCurve;
                    }
                }
                return GetSubCurve(StaPoint.Point, EndPoint.Point, curve);
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        private static Curve GetSubCurve(XYZ pt1, XYZ pt2, Curve curve)
        {
            IntersectionResult insert1 = curve.Project(pt1);
            IntersectionResult insert2 = curve.Project(pt2);
            bool sign = false;
            Curve subCurve = null;
            // Projection parameters order the ends, so the line always runs from the lower
            // parameter to the higher, whatever order the points came in.
            sign = insert1.Parameter > insert2.Parameter;
            if (curve.GetType() == typeof(Line))
            {
                if (sign)
                {
                    subCurve = Line.CreateBound(insert2.XYZPoint, insert1.XYZPoint);
                }
                else
                {
                    subCurve = Line.CreateBound(insert1.XYZPoint, insert2.XYZPoint);
                }
            }
            else if (curve.GetType() == typeof(Arc))
            {
                // For arcs, the point at the mean parameter keeps the sub arc on the part of the
                // curve between the two points; any other curve type gives null.
                XYZ pt3 = curve.Evaluate((insert1.Parameter + insert2.Parameter) / 2, false);
                subCurve = Arc.Create(insert1.XYZPoint, insert2.XYZPoint, pt3);
            }
            return subCurve;
        }
    }
}
