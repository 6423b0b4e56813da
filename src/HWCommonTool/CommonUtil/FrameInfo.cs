using Autodesk.Revit.DB;

namespace HWCommonTool.CommonUtil
{
    /// <summary>
    /// The moving frame of a curve at a point: the unit tangent there and the normal of the plane the
    /// curve is drawn in.
    /// </summary>
    public class FrameInfo
    {
        public XYZ Tangent { get; private set; }
        public XYZ Normal { get; private set; }

        /// <param name="upDirection">normal to use; null takes the arc's normal, or +Z for other curves</param>
        /// <param name="curve">the curve</param>
        /// <param name="pointOnCurve">the point, projected onto the curve</param>
        /// <param name="isReversed">true when the frame runs against the curve's direction</param>
        public FrameInfo(XYZ upDirection, Curve curve, XYZ pointOnCurve, bool isReversed)
        {
            XYZ tangent = curve.ComputeDerivatives(curve.Project(pointOnCurve).Parameter, false).BasisX.Normalize();
            Tangent = isReversed ? tangent.Negate() : tangent;
            Normal = upDirection ?? (curve is Arc ? (curve as Arc).Normal : XYZ.BasisZ);
        }
    }
}
