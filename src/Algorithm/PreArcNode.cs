/*
 * Caches an arc's end points, its point at normalized parameter 0.5, its centre and its radius for
 * comparison against other arcs.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    internal partial class PreArcNode : PreCurveNode
    {
        public XYZ EndPoint { get; set; }
        public XYZ StaPoint { get; set; }
        public XYZ MidPoint { get; set; }
        public XYZ CenterPoint { get; set; }
        public double Radius { get; set; }

        public PreArcNode(Curve curve) : base(curve)
        {
            StaPoint = curve.GetEndPoint(0);
            EndPoint = curve.GetEndPoint(1);
            MidPoint = curve.Evaluate(0.5, true);
            CenterPoint = (curve as Arc).Center;
            Radius = (curve as Arc).Radius;
        }

        public bool IsOnSameCircle(PreArcNode otherArcNode, double range)
        {
            // Compares only the Min and Max box corners from CalculateMinMaxPoint, not centre or
            // radius, so those corners must be set first.
            return (otherArcNode.Max + new XYZ(range, range, 0)).IsAlmostEqualTo((Max + new XYZ(range, range, 0))) && (otherArcNode.Min + new XYZ(range, range, 0)).IsAlmostEqualTo((Min + new XYZ(range, range, 0)));
        }
    }
}
