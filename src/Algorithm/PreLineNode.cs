/*
 * Caches a line's end points and unit direction alongside the base node's curve and box; the curve
 * passed in must be a Line.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    internal partial class PreLineNode : PreCurveNode
    {
        public XYZ EndPoint { get; set; }
        public XYZ StaPoint { get; set; }
        public XYZ Direction { get; set; }

        public PreLineNode(Curve curve) : base(curve)
        {
            StaPoint = curve.GetEndPoint(0);
            EndPoint = curve.GetEndPoint(1);
            Direction = (curve as Line).Direction;
        }
    }
}
