using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace SybeZa.Code.TransAlgorithm
{
    /// <summary>
    /// Preparation of curves before they are divided at their intersections.
    /// </summary>
    public static class PreProcessDivideAlgorithm
    {
        /// <summary>
        /// The points at which a curve is cut into straight pieces, from its start to its end: the
        /// two end points of a line, the tessellation points of other curves.
        /// </summary>
        public static IEnumerable<XYZ> TruncationGeomertory(Curve curve)
        {
            return curve.Tessellate();
        }
    }
}
