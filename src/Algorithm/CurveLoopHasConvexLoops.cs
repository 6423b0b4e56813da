using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    public class CurveLoopHasConvexLoops
    {
        public XYZ Noraml { get; set; }
        public CurveLoop CurveLoop { get; set; }
        public List<System.Tuple<List<XYZ>, XYZ>> ConvexLoopTupleCenterPointList { get; set; }

        /// <summary>
        /// True when the loop did not have to be split into convex pieces.
        /// </summary>
        public bool IsConvex => ConvexLoopTupleCenterPointList.Count == 1;

        /// <summary>
        /// Vertices of the convex pieces, piece after piece.
        /// </summary>
        public List<XYZ> ConvexPointList => ConvexLoopTupleCenterPointList.SelectMany(a => a.Item1).ToList();

        public double CurveLoopArea => CurveLoopTool.CalCulateArea(CurveLoop);

        /// <summary>
        /// True when both loops lie in planes with the same (or the opposite) normal.
        /// </summary>
        public bool AreBelowSameDirection(CurveLoopHasConvexLoops other)
        {
            return CurveLoopFittingTool.IsSameDirection(Noraml, other.Noraml);
        }

        /// <summary>
        /// True when the other loop lies inside this one.
        /// </summary>
        public bool ContainsCurLoop(CurveLoopHasConvexLoops other)
        {
            return CurveLoopCompareInOut.ComapreCurveLoopInOrOut(this, other) == 100;
        }

        public CurveLoopHasConvexLoops(CurveLoop curveLoop, XYZ normal)
        {
            // 获取凸出部分
            List<XYZ> polygonPoints = curveLoop.Select(a => a.Tessellate()).SelectMany(a => a.Take(a.Count - 1)).ToList();
            List<List<XYZ>> convexLoops = CurveLoopTool.SplitConcavePolygonToConvexList(polygonPoints, normal);
            ConvexLoopTupleCenterPointList = new List<System.Tuple<List<XYZ>, XYZ>>();
            foreach (List<XYZ> convexLoop in convexLoops)
            {
                XYZ centerPoint = XYZ.Zero;
                convexLoop.ForEach(a => centerPoint += a);
                // Centre is the plain average of the vertices, not the area centroid.
                centerPoint = centerPoint / convexLoop.Count;
                ConvexLoopTupleCenterPointList.Add(new System.Tuple<List<XYZ>, XYZ>(convexLoop, centerPoint));
            }
            CurveLoop = curveLoop;
            Noraml = normal;
        }

        public CurveLoopHasConvexLoops(CurveLoop curveLoop, List<System.Tuple<List<XYZ>, XYZ>> convexLoopTupleCenterPointList, XYZ normal)
        {
            CurveLoop = curveLoop;
            ConvexLoopTupleCenterPointList = convexLoopTupleCenterPointList;
            Noraml = normal; ;
        }
    }
}
