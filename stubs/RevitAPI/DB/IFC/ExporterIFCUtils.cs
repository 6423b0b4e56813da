// Stand-in for the host's API (Revit): the IFC exporter's loop utilities, written from the library's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.IFC
{
    public static partial class ExporterIFCUtils
    {
        // Groups planar loops into an outer loop followed by its holes. Outer loops come back
        // counterclockwise and holes clockwise about the loops' normal taken to its positive side
        // (+Z for horizontal loops); a loop inside a hole starts a new group.
        public static IList<IList<CurveLoop>> SortCurveLoops(IList<CurveLoop> loops)
        {
            GeomTol.NotNull(loops, "loops");
            if (!loops.Any(l => l != null && l.Any())) return new List<IList<CurveLoop>>();
            XYZ n = CurveMath.CommonNormal(loops);
            return CurveMath.SortLoops(loops, n).Select(g => (IList<CurveLoop>)g).ToList();
        }

        // Area enclosed by the outer loops minus the area of their holes.
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
        {
            GeomTol.NotNull(curveLoops, "curveLoops");
            if (!curveLoops.Any(l => l != null && l.Any())) return 0;
            if (curveLoops.Any(l => l != null && l.Any() && l.IsOpen()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve loops are not closed.", "curveLoops");
            XYZ n = CurveMath.CommonNormal(curveLoops);
            return CurveMath.SortLoops(curveLoops, n).Sum(g => g.Sum(l => CurveMath.AreaVector(l).DotProduct(n)));
        }
    }
}
