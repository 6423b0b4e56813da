/*
 * Wraps a curve with a flat bounding box for quick overlap tests. CalculateMinMaxPoint must run
 * before IsRangeRelative or PreArcNode.IsOnSameCircle, since Min and Max stay null until then.
 * NewPreCurveNode picks the line or arc subclass by exact type.
 */
using Autodesk.Revit.DB;
using SybeZa.Code.TransAlgorithm;
using System.Collections.Generic;

namespace SybeZa.Algorithm
{
    internal class PreCurveNode
    {
        public static double CurveBoxExtendValue = 0.05;
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Curve OriginCurve { get; set; }
        public Curve ReCalculatedCurve { get; set; }

        public PreCurveNode(Curve originCurve)
        {
            OriginCurve = originCurve;
        }

        public void CalculateMinMaxPoint(Line xLine, Line yLine, XYZ origin)
        {
            List<XYZ> pLst = new List<XYZ>();
            foreach (XYZ pnt in PreProcessDivideAlgorithm.TruncationGeomertory(this.OriginCurve))
            {
                bool isIntersect = false;
                // Only sample points within 0.001 of xLine are kept, so the box spans the curve's
                // points lying on that line; origin is not used.
                if (xLine.Distance(pnt) < 0.001)
                {
                    isIntersect = true;
                }

                if (isIntersect)
                    pLst.Add(pnt);
            }

            if (pLst.Count > 0)
            {
                // MinMaxPoint on yLine gives the Y range and on xLine the X range; Z is always 0.
                var y = yLine.MinMaxPoint(pLst);
                var x = xLine.MinMaxPoint(pLst);
                Min = new XYZ(x.Item1, y.Item1, 0);
                Max = new XYZ(x.Item2, y.Item2, 0);
            }
            else
            {
                Min = new XYZ(0, 0, 0);
                Max = new XYZ(0, 0, 0);
            }

            if (OriginCurve.GetType() == typeof(Line))
            {
                // Only exact Line instances get the 0.05 widening in X and Y; arcs keep their
                // tight box.
                Min = Min - new XYZ(PreCurveNode.CurveBoxExtendValue, PreCurveNode.CurveBoxExtendValue, 0);
                Max = Max + new XYZ(PreCurveNode.CurveBoxExtendValue, PreCurveNode.CurveBoxExtendValue, 0);
            }
        }

        public bool IsRangeRelative(PreCurveNode otherNode)
        {
            // Overlap on both axes: e.g. this X range 0..2 against other 1..3 gives xBigger (2>1)
            // and xSmaller (0<3), so true; boxes that only touch, with Max.X equal to other.Min.X,
            // fail.
            var xBigger = Max.X > otherNode.Min.X || Min.X > otherNode.Min.X;
            var xSmaller = Max.X < otherNode.Max.X || Min.X < otherNode.Max.X;
            var yBigger = Max.Y > otherNode.Min.Y || Min.Y > otherNode.Min.Y;
            var ySmaller = Max.Y < otherNode.Max.Y || Min.Y < otherNode.Max.Y;
            return (xBigger && xSmaller) && yBigger && ySmaller;
        }

        public static PreCurveNode NewPreCurveNode(Curve curve)
        {
            if (curve.GetType() == typeof(Line))
            {
                return new PreLineNode(curve);
            }
            else if (curve.GetType() == typeof(Arc))
            {
                return new PreArcNode(curve);
            }
            else
            {
                // Any other curve type gives null.
                return null;
            }
        }
    }
}
