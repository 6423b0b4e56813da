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

        public CurveLoopHasConvexLoops(CurveLoop curveLoop, XYZ normal)
        {
            // 获取凸出部分
            List<XYZ> polygonPoints = curveLoop.Select(a => a.Tessellate()).SelectMany(a => a.Take(a.Count - 1)).ToList();
            List<List<XYZ>> convexLoops = polygonPoints.IsConvex(normal);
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
