using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using System.Collections.Generic;

namespace SybeZa
{
    public static class CurveListExtension
    {
        /// <summary>
        /// Whether each curve ends where the next starts and the last ends where the first starts;
        /// with ignoreDirection a curve may also run the other way.
        /// </summary>
        public static bool IsClosed(this List<Curve> curves, bool ignoreDirection)
        {
            if (curves.Count == 0)
                return false;
            XYZ first = curves[0].GetEndPoint(0);
            XYZ end = curves[0].GetEndPoint(1);
            if (ignoreDirection && curves.Count > 1 && !Meets(curves[1], end))
            {
                first = end;
                end = curves[0].GetEndPoint(0);
            }
            for (int i = 1; i < curves.Count; i++)
            {
                if (curves[i].GetEndPoint(0).IsAlmostEqualTo(end))
                    end = curves[i].GetEndPoint(1);
                else if (ignoreDirection && curves[i].GetEndPoint(1).IsAlmostEqualTo(end))
                    end = curves[i].GetEndPoint(0);
                else
                    return false;
            }
            return end.IsAlmostEqualTo(first);
        }

        private static bool Meets(Curve curve, XYZ point)
        {
            return curve.GetEndPoint(0).IsAlmostEqualTo(point) || curve.GetEndPoint(1).IsAlmostEqualTo(point);
        }

        /// <summary>
        /// The area the planar loop encloses.
        /// </summary>
        public static double GetExactArea(this CurveLoop loop)
        {
            return ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { loop });
        }
    }
}
