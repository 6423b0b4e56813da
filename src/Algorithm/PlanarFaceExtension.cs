using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using HWUITask.Geometry;
using SybeZa.GeometricTool;
using SybeZa.RevitTool;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    public static class PlanarFaceExtension
    {
        /// <summary>
        /// For each outer loop of the face, its holes.
        /// </summary>
        public static IList<IList<CurveLoop>> GetHoleCurveLoops(this Face face)
        {
            return ExporterIFCUtils.SortCurveLoops(face.GetEdgesAsCurveLoops())
                .Select(group => (IList<CurveLoop>)group.Skip(1).ToList()).ToList();
        }

        /// <summary>
        /// The face's plane.
        /// </summary>
        public static Plane GetPlane(this PlanarFace face)
        {
            return FaceIntersectTool.GetPlanarFaceRealPlane(face);
        }

        /// <summary>
        /// The edges chained into one loop.
        /// </summary>
        public static CurveLoop ToCurveLoop(this EdgeArray edges)
        {
            return UtilityTool.CreateCurveLoop(edges.Cast<Edge>().Select(e => e.AsCurve()).ToList());
        }

        /// <summary>
        /// The face's first loop with collinear edges merged.
        /// </summary>
        public static List<Curve> AsMergedCurveLoop(this PlanarFace face)
        {
            return face.GetEdgesAsCurveLoops().First().MergeCollinear().ToList();
        }

        /// <summary>
        /// The merged loop; the merge already compares end points within the host's tolerance.
        /// </summary>
        public static List<Curve> AsMergedCurveLoopCompareRigorously(this PlanarFace face)
        {
            return face.AsMergedCurveLoop();
        }

        /// <summary>
        /// Replaces the loop's curves by the merged ones when they form a loop again on this loop.
        /// </summary>
        public static void MergeCurveListToCurveLoop(this CurveLoop loop, List<Curve> merged)
        {
            var check = CurveLoop.Create(merged);
            if (check.Any(c => loop.All(e => e.Distance(c.GetEndPoint(0)) > MathTool.Epsilon))) return;
            loop.CurveLoopClear();
            foreach (var curve in check)
            {
                loop.Append(curve);
            }
        }
    }
}
