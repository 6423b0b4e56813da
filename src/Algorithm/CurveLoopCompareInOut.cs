/*
 * Decides how two curve loops relate in plan (apart, one inside the other, or neither) and groups
 * a list of loops into trees of outer loops and holes. ComapreCurveLoopInOrOut settles one pair by
 * testing points with CurveLoopTool.PointIsInLoop. GroupCurveLoopHasHole runs that test over every
 * index pair, links IntNode entries as parent and child, and turns them into CurveLoopHasHole
 * trees. GetCurveLoopHasHoleConstainsPoint picks an outer loop, builds those trees and returns the
 * innermost grouped loop under a point. The rest are distance, area, trace and message helpers.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// curveloop的比较
    /// </summary>
    public class CurveLoopCompareInOut
    {
        /// <summary>
        /// Returns true when the X/Y boxes around the two loops' tessellated points do not overlap,
        /// so the loops cannot meet in plan; Z is ignored. Boxes that only touch, such as A
        /// spanning X 0..5 and B spanning X 5..9, give false. A loop with no curves makes Max
        /// throw.
        /// </summary>
        public static bool IsNoneSence(CurveLoop loopA, CurveLoop loopB)
        {
            var pointList = loopA.SelectMany(a => a.Tessellate().ToList()).ToList();
            var xmax = pointList.Max(a => a.X); var xmin = pointList.Min(a => a.X);
            var Ymax = pointList.Max(a => a.Y); var Ymin = pointList.Min(a => a.Y);

            var pointList1 = loopB.SelectMany(a => a.Tessellate().ToList()).ToList();
            var xmax1 = pointList1.Max(a => a.X); var xmin1 = pointList1.Min(a => a.X);
            var Ymax1 = pointList1.Max(a => a.Y); var Ymin1 = pointList1.Min(a => a.Y);

            //范围的比较
            if (xmax < xmin1) return true;
            if (xmin > xmax1) return true;
            if (Ymax < Ymin1) return true;
            if (Ymin > Ymax1) return true;

            return false;
        }

        /// <summary>
        /// 数值越大，面积越大
        /// </summary>
        /// <param name="loopA"></param>
        /// <param name="loopB"></param>
        /// <returns></returns>
        public static int ComapreCurveLoopInOrOut(CurveLoopHasConvexLoops loopA, CurveLoopHasConvexLoops loopB)
        {
            // For two convex loops the centre of one is enough to test containment (a vertex may
            // lie on the other's edge). The result sign then comes from area.
            if (loopA.IsConvex && loopB.IsConvex == true)
            {
                //1,如果包含了
                if (CurveLoopTool.PointIsInLoop(loopA.ConvexLoopTupleCenterPointList[0].Item2, loopB.CurveLoop, false))
                {
                    // A at least as large as B gives 100, which GroupCurveLoopHasHole reads as A
                    // being the parent, so equal areas make A the parent too.
                    if (loopA.CurveLoopArea >= loopB.CurveLoopArea)
                    {
                        return 100;
                    }
                    else
                        return -100;
                }

                // Reached only when A's first centre point lies outside B; the same area rule then
                // picks the sign.
                if (CurveLoopTool.PointIsInLoop(loopB.ConvexLoopTupleCenterPointList[0].Item2, loopA.CurveLoop, false))
                {
                    if (loopA.CurveLoopArea >= loopB.CurveLoopArea)
                    {
                        return 100;
                    }
                    else
                        return -100;
                }
            }
            else
            {
                //如果一个点包含了一组不在同一个面上的点
                // Both ways are tested: B's points in A, then A's points in B. Points on the
                // other loop's outline (a shared edge or corner) decide nothing and are left out.
                {
                    var outPointPair =
                        from a in loopB.CurveLoop
                        from b in a.Tessellate()
                        select new { M = a, N = b };
                    var outInPointPair = outPointPair.Where(a => PointDistanceToCurveLoop(a.N, loopA.CurveLoop) > 1e-6).ToList();
                    // More than half of the remaining points must lie inside A, with integer
                    // division: 10 points need 6 and 9 points need 5. With no points left, a count
                    // of 0 is not above 0 and the branch is skipped.
                    var count = outInPointPair.Count(a =>
                        CurveLoopTool.PointIsInLoop(a.N, loopA.CurveLoop, false));
                    //单一个怕不精确
                    if (count > outInPointPair.Count() / 2)
                    {
                        // B lies mostly inside A, so A is the parent; unlike the convex branch,
                        // area plays no part here.
                        return 100;
                    }
                }
                {
                    var outPointPair =
                        from a in loopA.CurveLoop
                        from b in a.Tessellate()
                        select new { M = a, N = b };
                    var outInPointPair = outPointPair.Where(a => PointDistanceToCurveLoop(a.N, loopB.CurveLoop) > 1e-6).ToList();

                    var count = outInPointPair.Count(a =>
                        CurveLoopTool.PointIsInLoop(a.N, loopB.CurveLoop, false));
                    //单一个怕不精确
                    if (count > outInPointPair.Count() / 2)
                    {
                        return -100;
                    }
                }

            }

            // No containment found: neither convex loop holds the other's first centre point, or
            // the vote failed both ways. GroupCurveLoopHasHole links nothing for 0.
            return 0;
        }

        /// <summary>
        /// 里面最后一个点列表
        /// </summary>
        /// <param name="curveLoopHasHoles"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static CurveLoopHasHole GetLastCurveLoopHasHoleConstainsPoint(List<CurveLoopHasHole> curveLoopHasHoles, XYZ point)
        {
            // The result is overwritten on every match, so this returns the last loop in list
            // order whose outer outline holds the point, or null when none does. HoleList is not
            // consulted.
            CurveLoopHasHole curveLoopHasHole = null;
            foreach (var tmpCurveLoopHasHole in curveLoopHasHoles)
            {
                if (CurveLoopTool.PointIsInLoop(point, tmpCurveLoopHasHole.OutLoop.CurveLoop, false))
                {
                    curveLoopHasHole = tmpCurveLoopHasHole;
                }
            }
            return curveLoopHasHole;
        }

        /// <summary>
        /// 获取一个有洞的CurveLoop
        /// </summary>
        /// <param name="curveLoops"></param>
        /// <param name="point"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static CurveLoopHasHole GetCurveLoopHasHoleConstainsPoint(List<CurveLoop> curveLoops, XYZ point, XYZ normal)
        {
            //找到最近的点
            var resultCurveLoopTupleList = curveLoops.Select(a => new Tuple<CurveLoop, double>(a, CurveLoopCompareInOut.PointDistanceToCurveLoop(point, a))).ToList();
            // For each loop, the greatest distance from the point to any curve's start point; the
            // loop with the largest value is taken as the outer one.
            var resultCurvelLoopFarthurPointTuple = curveLoops.Select(a => new Tuple<CurveLoop, double>(a, a.Max(b => b.GetEndPoint(0).DistanceTo(point)))).ToList();

            var maxDistance = resultCurveLoopTupleList.Min(a => Math.Abs(a.Item2));
            resultCurveLoopTupleList = resultCurveLoopTupleList.Where(a => Math.Abs(a.Item2) <= maxDistance).ToList();

            var resultMaxAreaLoop = resultCurvelLoopFarthurPointTuple.OrderByDescending(a => a.Item2).FirstOrDefault().Item1;

            if (resultMaxAreaLoop == null)
            {
                return null;
            }

            var outCurveloop = new CurveLoopHasConvexLoops(resultMaxAreaLoop, normal);
            //除去最开始的那一个
            curveLoops = curveLoops.Where(a => a != resultMaxAreaLoop).ToList();
            // With only one loop given, it comes back as a single node with no holes, and no point
            // test is made.
            if (curveLoops.Count() == 0)
            {
                return new CurveLoopHasHole(outCurveloop);
            }

            //分配每一个，看看谁属于谁的子节点
            var withOutHoleList = CurveLoopCompareInOut.GroupCurveLoopHasHole(new List<CurveLoopHasConvexLoops> { outCurveloop }.Concat(curveLoops.Select(a => new CurveLoopHasConvexLoops(a, normal))).ToList());

            //把点最近的点条件加进去，要添加的
            // The point is pushed 1000 units up, off the edges, before the containment test, which
            // is made in plan (so a pitched loop keeps the point over it). Larger loops come first,
            // so the last one holding the point is the innermost.
            var tesSelectedPoint = point + XYZ.BasisZ * 1000;
            // withOutHoleList holds one entry per loop, nested ones included. Returns null when no
            // outline holds the raised point.
            return CurveLoopCompareInOut.GetLastCurveLoopHasHoleConstainsPoint(withOutHoleList.OrderByDescending(a => a.OutLoop.CurveLoopArea).ToList(), tesSelectedPoint);
        }

        /// <summary>
        /// 把curveloops 转化为一个树的结构
        /// </summary>
        /// <param name="inputLoops"></param>
        /// <returns></returns>
        public static List<CurveLoopHasHole> GroupCurveLoopHasHole(List<CurveLoopHasConvexLoops> inputLoops)
        {
            //计算出全部的组合，要剔除同样的组合
            var combineTuples = new List<Tuple<int, int>>();
            // Every unordered index pair once, i before j: 3 loops give (0,1), (0,2) and (1,2).
            // Fewer than 2 loops give no pairs.
            for (int i = 0; i < inputLoops.Count - 1; i++)
            {
                for (int j = i + 1; j < inputLoops.Count; j++)
                {
                    combineTuples.Add(new Tuple<int, int>(i, j));
                }
            }

            //把数字进行包装 - Id = Number Number of position
            var nodeList = Enumerable.Range(0, inputLoops.Count).Select(a => new IntNode(a)).ToList();

            // A result of 100 makes i the parent of j, -100 makes j the parent of i, and 0 links
            // nothing.
            foreach (var tryToFindParent in combineTuples)
            {
                //如果area0大于area1,说明是, 0 是父节点
                var result = CurveLoopCompareInOut.ComapreCurveLoopInOrOut(inputLoops[tryToFindParent.Item1], inputLoops[tryToFindParent.Item2]);
                switch (result)
                {
                    case 100:
                        nodeList[tryToFindParent.Item1].AddChildren(nodeList[tryToFindParent.Item2]);
                        break;
                    case -100:
                        nodeList[tryToFindParent.Item2].AddChildren(nodeList[tryToFindParent.Item1]);
                        break;
                }
            }

            // Roots are nodes still without a Parent once every pair is linked; DFS_RemoveOverlap
            // runs on them before any HoleList is filled.
            var tmpLoop = nodeList.Where(a => a.Parent == null).ToList();
            IntNode.DFS_RemoveOverlap(tmpLoop);
            // One entry per input loop in input order, so an IntNode's Index is also its position
            // here.
            var hasHoleList = inputLoops.Select(a => new CurveLoopHasHole(a)).ToList();
            foreach (var item in tmpLoop)
            {
                CurveLoopHasHole.DFS_ProcessParentAndChildren(hasHoleList, item);
            }

            // Every entry is returned, not only the roots, so a nested loop appears both as an
            // entry and in its parent's HoleList.
            return hasHoleList;

        }

        /// <summary>
        /// 点到一个Curveloops的距离
        /// </summary>
        /// <returns></returns>
        public static double PointDistanceToCurveLoop(XYZ point, CurveLoop curveloop)
        {
            //点到线的距离，但是前提是这个点必须是线上的垂足，这个点不是Curveloop的垂足
            var distanceList = curveloop.Select(a => a.Distance(point)).ToList();
            // Curve.Distance measures to the nearest point of each curve, so the result is the gap
            // to the closest curve; a loop with no curves gives double.MaxValue.
            if (distanceList.Count() >= 1)
            {
                return distanceList.Min();
            }

            return double.MaxValue;
        }

        /// <summary>
        /// 计算面积
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        private static double CalCulateArea(CurveLoop loop)
        {
            // Shoelace sum over each curve's end points in X and Y only, so arcs count as chords.
            // Each term is x_end*y_start - x_start*y_end, so the counterclockwise unit square
            // (0,0),(1,0),(1,1),(0,1) gives terms 0, -1, -1, 0, a sum of -2, halved to -1.
            var xyzSum = 0.0;
            foreach (var tmpCurve in loop)
            {
                var tmpResult = tmpCurve.GetEndPoint(1).X * tmpCurve.GetEndPoint(0).Y - tmpCurve.GetEndPoint(0).X * tmpCurve.GetEndPoint(1).Y;
                xyzSum += tmpResult;
            }
            xyzSum /= 2;
            return xyzSum;
        }


        /// <summary>
        /// Joins the parts with commas, so ("done", "Main", "Run") becomes "Main,Run,done", and
        /// writes it to the Trace listeners.
        /// </summary>
        public static void Log(string message, string className = "", string functionName = "")
        {
            var allMessage = className + "," + functionName + "," + message;
            System.Diagnostics.Trace.WriteLine(allMessage);
        }

        /// <summary>
        ///显示信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="window"></param>
        public static void MessageBoxShow(string message, Form window = null)
        {
            // A null window shows the box with no owner form.
            if (window == null)
            {
                MessageBox.Show(message);
            }
            else
            {
                MessageBox.Show(window, message);
            }
        }

    }   //end of class
}   //end of namespace
