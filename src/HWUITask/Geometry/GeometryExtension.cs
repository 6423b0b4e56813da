using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace HWUITask.Geometry
{
    public static class GeometryExtension
    {
        /// <summary>
        /// Removes every curve from the loop so that it can be filled again with Append. The host's
        /// CurveLoop offers no call for this, so the curve list behind the loop is emptied.
        /// </summary>
        public static void CurveLoopClear(this CurveLoop curveLoop)
        {
            FieldInfo curvesField = typeof(CurveLoop).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(a => typeof(IList<Curve>).IsAssignableFrom(a.FieldType));
            ((IList<Curve>)curvesField.GetValue(curveLoop)).Clear();
        }

        /// <summary>
        /// Equal within 1e-6.
        /// </summary>
        public static bool IsEqual_double(this double a, double b)
        {
            return System.Math.Abs(a - b) < 1e-6;
        }
    }
}
