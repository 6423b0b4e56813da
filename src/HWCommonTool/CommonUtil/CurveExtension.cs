using Autodesk.Revit.DB;

namespace HWCommonTool.CommonUtil
{
    public static class CurveExtension
    {
        /// <summary>
        /// Unit direction from the curve's start point to its end point.
        /// </summary>
        public static XYZ RawDirection(this Curve curve)
        {
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }
    }
}
