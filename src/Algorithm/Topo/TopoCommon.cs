/*
 * Static plan-geometry helpers for TopoEdge loops: box tests, angles, a point hash, angle
 * wrapping, reversal, signed area and point-in-loop containment. The box, angle, hash and area
 * helpers read only X and Y. PtInLoop casts a ray, and OutLoopContainsInnerLoop applies it to
 * every inner start point.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm.Topo
{
    internal static class TopoCommon
    {
        public const int HashMapCount = 200;

        /// <summary>
        /// Tests the axis-aligned box with corners pt1 and pt2, edges included, rather than the
        /// segment itself, so a point off the segment but inside its box passes. The XY overload
        /// below works the same way.
        /// </summary>
        public static bool IsPointOnPt1AndPt2(XYZ point, XYZ pt1, XYZ pt2)
        {
            double nMinX = Math.Min(pt1.X, pt2.X);
            double nMaxX = Math.Max(pt1.X, pt2.X);
            double nMinY = Math.Min(pt1.Y, pt2.Y);
            double nMaxY = Math.Max(pt1.Y, pt2.Y);
            return (point.X >= nMinX && point.X <= nMaxX && point.Y >= nMinY && point.Y <= nMaxY);
        }

        public static bool IsPointOnPt1AndPt2(XY point, XY pt1, XY pt2)
        {
            double nMinX = Math.Min(pt1.X, pt2.X), nMaxX = Math.Max(pt1.X, pt2.X);
            double nMinY = Math.Min(pt1.Y, pt2.Y), nMaxY = Math.Max(pt1.Y, pt2.Y);
            return (point.X >= nMinX && point.X <= nMaxX && point.Y >= nMinY && point.Y <= nMaxY);
        }

        /// <summary>
        /// Gives the unsigned plan angle between 0 and π, for example π/2 for (1,0) and (0,1). A
        /// zero-length vector gives NaN.
        /// </summary>
        public static double CalAngle(XYZ dir1, XYZ dir2)
        {
            //向量的内积
            double v1v2 = dir1.X * dir2.X + dir1.Y * dir2.Y;
            //向量模相乘
            double mod_v1v2 = Math.Sqrt(dir1.X * dir1.X + dir1.Y * dir1.Y) * Math.Sqrt(dir2.X * dir2.X + dir2.Y * dir2.Y);
            //向量夹角
            return Math.Acos(v1v2 / mod_v1v2);
        }

        /// <summary>
        /// Scales the absolute X and Y by 1000, truncates them, and applies the Cantor pairing
        /// before taking the remainder by HashMapCount. For example, (0.0015, 0.0025) gives 1 and
        /// 2, then 3·4/2 + 2 = 8. Mirrored points such as (x, y) and (-x, y) share a key.
        /// </summary>
        public static int HashKey(XYZ point)
        {
            int nX = (int)(Math.Abs(point.X * 1000));//防止大量转换引起的误差
            int nY = (int)(Math.Abs(point.Y * 1000));
            return (int)((((long)nX + nY) * ((long)nX + nY + 1) / 2 + nY) % HashMapCount);
        }

        /// <summary>
        /// Shifts by one turn at most once, so inputs from -2π up to 4π land in 0 to 2π. For
        /// example, -π/2 becomes 3π/2, and exactly 2π is kept.
        /// </summary>
        public static double CutRadRange(double rad)
        {
            if (rad < 0)
                return rad + 2 * Math.PI;
            else if (rad > 2 * Math.PI)
                return rad - 2 * Math.PI;
            return rad;
        }

        /// <summary>
        /// 拓扑边翻转
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static List<TopoEdge> ReverseTopoEdges(List<TopoEdge> loop)
        {

            List<TopoEdge> reverseLoop = new List<TopoEdge>();
            for (int i = loop.Count - 1; i >= 0; i--)
            {
                reverseLoop.Add(loop[i].Reversal());
            }

            return reverseLoop;
        }

        /// <summary>
        /// 计算回路面积大小
        /// 1:逆时针
        /// -1:顺时针
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static double CalcuLoopArea(List<TopoEdge> loop)
        {
            double nArea = 0;
            foreach (TopoEdge edge in loop)
            {
                /*已经是逆时针方向，*/
                XYZ start = edge.EdgeKey.start;
                XYZ end = edge.EdgeKey.end;
                nArea += start.X * end.Y - end.X * start.Y;
            }

            return nArea * 0.5;
        }

        /// <summary>
        /// 外边界包含内边界
        /// </summary>
        /// <param name="outerEdge"></param>
        /// <param name="innerEdge"></param>
        /// <returns></returns>
        public static bool OutLoopContainsInnerLoop(List<TopoEdge> outerEdge, List<TopoEdge> innerEdge)
        {
            bool bIn = true;
            foreach (TopoEdge edge in innerEdge)
            {
                XYZ pt = edge.EdgeKey.start;
                if (!PtInLoop(outerEdge, pt))
                {
                    bIn = false;
                    break;
                }
            }

            return bIn;
        }

        /// <summary>
        /// 点是否在边界内
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool PtInLoop(List<TopoEdge> loop, XYZ pt)
        {
            XYZ rightPt = pt.Add(new XYZ(1000, 0, 0)); //向右发射一条射线
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(pt, rightPt);
            List<XYZ> normalPtList = new List<XYZ>();
            foreach (TopoEdge edge in loop)
            {
                // An edge counts only when its ends lie on either side of the ray (an end level with
                // it counts as above), so a ray through a vertex or along an edge counts once.
                if ((edge.EdgeKey.start.Y >= pt.Y) == (edge.EdgeKey.end.Y >= pt.Y))
                    continue;
                Autodesk.Revit.DB.Line curLine = Autodesk.Revit.DB.Line.CreateBound(edge.EdgeKey.start, edge.EdgeKey.end);
                IntersectionResultArray intersectionArray;
                line.Intersect(curLine, out intersectionArray);
                if (intersectionArray != null && intersectionArray.Size > 0)
                {
                    XYZ ptCross = intersectionArray.get_Item(0).XYZPoint;
                    if (!pt.IsAlmostEqualTo(ptCross))
                        normalPtList.Add(ptCross);
                }

            }

            bool bInLoop = false;

            // Every crossing lies on the ray, so an X below rightPt.X toggles the state once per
            // crossing. In a square from 0 to 10, (5,5) meets one edge and is inside, while (-5,5)
            // meets two and is outside.
            foreach (XYZ normalPt in normalPtList)
            {
                if (rightPt.X > normalPt.X)
                {
                    bInLoop = !bInLoop;
                }
                else
                    break;
            }
            return bInLoop;
        }
    }
}
