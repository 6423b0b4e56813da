/*
 * Geometry helpers for Revit curve loops. Complex curves are broken into lines, while lines, arcs
 * and unbound curves are kept. A concave polygon given as points is cut along interior chords,
 * recursively, into convex pieces. PointIsInLoop moves a loop into a frame centred on the point
 * with TransformCurveLoop and runs an even-odd ray test. Other methods read a loop's plane normal,
 * transform single loops or groups of outer and inner loops, flip loops to clockwise order about a
 * normal, and compute areas with holes subtracted from the outer loop's area.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using HWCommonTool.CommonUtil;
using SybeZa.ExtensionsSet;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 曲线环的几何操作等算法
    /// </summary>
    public class CurveLoopTool
    {
        /// <summary>
        /// 分解复杂曲线类型列表转为简单曲线类型列表
        /// 复杂曲线：椭圆，椭圆弧，样条曲线，NURBS
        /// 简单曲线：线，圆弧
        /// </summary>
        /// <param name="complexCurveList"></param>
        /// <returns></returns>
        public static List<Curve> ConvertComplexCurveListToSimple(IEnumerable<Curve> complexCurveList)
        {
            var simpleCurveList = new List<Curve>();

            // Output keeps input order, and each converted curve's lines stand where the curve
            // stood.
            foreach (var item in complexCurveList)
            {
                // 直线及无界曲线直接返回
                if (item is Line || item.IsBound == false)
                {
                    // Lines and unbound curves, such as a full circle, pass through unchanged.
                    simpleCurveList.Add(item);
                    continue;
                }

                // 为圆弧直接返回
                if (item is Arc && Math.PI * 2 - (item.GetEndParameter(1) - item.GetEndParameter(0)) > 1e-6)
                {
                    // A bound arc is kept when its parameter span falls short of a full turn by
                    // more than 1e-6; a span of π is kept, while an arc within 1e-6 of a full turn
                    // goes on to be cut into lines.
                    simpleCurveList.Add(item);
                    continue;
                }

                // 复杂曲线转简单曲线
                List<Line> lines = ConvertComplexCurveToLines(item);

                // 如果还是空的
                if (lines.Count == 0)
                {
                    // ConvertComplexCurveToLines gives no lines for a curve shorter than 0.01, so
                    // such a curve is kept as it is.
                    simpleCurveList.Add(item);
                    continue;
                }

                foreach (Line _Line in lines)
                {
                    simpleCurveList.Add(_Line);
                }
            }

            return simpleCurveList;
        }

        /// <summary>
        /// 分解曲线环到简单的线或者弧
        /// 复杂曲线：椭圆，椭圆弧，样条曲线，NURBS
        /// 简单曲线：线，圆弧
        /// </summary>
        /// <param name="complexCurveLoop"></param>
        /// <returns></returns>
        public static CurveLoop ConvertComplexCurveLoopToSimple(CurveLoop complexCurveLoop)
        {
            // The pieces are joined again with CurveLoop.Create, so they must still meet end to
            // end in order.
            return CurveLoop.Create(ConvertComplexCurveListToSimple(complexCurveLoop.ToList()));
        }

        /// <summary>
        /// 转换复杂的曲线 --》转换为线
        /// </summary>
        /// <param name="complexCurve"></param>
        /// <returns></returns>
        public static List<Line> ConvertComplexCurveToLines(Curve complexCurve)
        {
            // Null or shorter than 0.01 gives an empty list, which ConvertComplexCurveListToSimple
            // treats as nothing to replace.
            if(complexCurve is null || complexCurve.Length < 0.01)
            {
                return new List<Line>();
            }

            // A closed curve drops its last point where it repeats the first (a circle's does not)
            // and the lambda below closes back to the first point; an open curve keeps its points
            // and is not closed.
            var isClosed = complexCurve.GetEndPoint(0).IsAlmostEqualTo(complexCurve.GetEndPoint(1));
            // Tessellation points run along the curve; consecutive points that are almost equal
            // are kept once.
            var points = complexCurve.Tessellate();
            var result = points
                .Take(points.Count - (isClosed && points.Last().IsAlmostEqualTo(points[0]) ? 1 : 0))
                .Where((a, i) => i == 0 || !a.IsAlmostEqualTo(points[i - 1])).ToList();

            // 相邻的点
            return result.Take(isClosed ? result.Count : result.Count - 1).Select((a, i) =>
            {
                // j wraps to 0 only at the last point of a closed curve. A closed curve
                // tessellated to P0, P1, P2, P0 keeps P0, P1, P2 and gives P0-P1, P1-P2, P2-P0,
                // while an open curve P0, P1, P2 gives only P0-P1 and P1-P2.
                int j = i == result.Count - 1 ? 0 : i + 1;
                return Line.CreateBound(result[i], result[j]);
            }).ToList();
        }

        /// <summary>
        /// 将一个凹多边形转换为一系列凸多边形
        /// </summary>
        /// <param name="points">凹多边形的顶点数组</param>
        /// <param name="planeNormal">这个多边形所在平面的法向方向</param>
        /// <returns>一系列凸多边形</returns>
        public static List<List<XYZ>> SplitConcavePolygonToConvexList(List<XYZ> points, XYZ planeNormal)
        {
            // 创建一个以第一个点开始的凹多边形
            List<XYZ> concavePolygon = new List<XYZ>();
            concavePolygon.AddRange(points);
            // concavePolygon repeats the first point at its end, so concavePolygon[i + 1] and [j -
            // 1] below stay in range for every i and j tried.
            concavePolygon.Add(points[0]);

            // 多边形绕turnNormal逆时针；凹点处的转角与之相反
            int count = points.Count;
            // Twice the polygon's signed area along planeNormal; a negative sum means the points
            // run clockwise about planeNormal.
            double area = Enumerable.Range(0, count).Sum(k => points[k].CrossProduct(points[(k + 1) % count]).DotProduct(planeNormal));
            XYZ turnNormal = area < 0 ? planeNormal.Negate() : planeNormal;
            // A vertex is reflex when the turn from its incoming edge to its outgoing edge points
            // against turnNormal. For the counterclockwise square (0,0), (2,0), (2,2), (0,2) about
            // +Z, at (2,0) the edges (2,0,0) and (0,2,0) cross to (0,0,4), dot +4, so it is not
            // reflex.
            Func<int, bool> isReflex = k => (points[k] - points[(k + count - 1) % count])
                .CrossProduct(points[(k + 1) % count] - points[k]).DotProduct(turnNormal) < -1e-9;

            // 枚举查找分割点开始工作的起点
            for (int i = 0; i < points.Count; i++)
            {
                // 遍历可能的点
                //
                //   *------------*
                //   |        *   |
                //   |      /     |
                //   |    v       |
                //   |            |
                //   |            |
                //   *------------*
                //

                // 这里i的值为1，意味着j从points[2]开始，表示尝试连接[0] -> [2];
                // 如果这两个点不成功，那么j增加到下一个点points[3]，继续尝试连接[0]->[3];
                // 直到最后一个点尝试成功，那么直线[0]->[i]就是一个有效的分割线
                //
                XYZ p0 = concavePolygon[i];

                // Every later vertex is tried; the repeated start point at the end is not.
                for (int j = i + 2; j < concavePolygon.Count - 1; j++)
                {
                    // j stays below points.Count, so p1 is always points[j]. With no reflex vertex
                    // no pair passes, and the polygon is returned whole.
                    XYZ p1 = concavePolygon[j];
                    // A chord splits only at a reflex vertex; a vertex repeated at p0's place gives
                    // no chord.
                    if (false == (isReflex(i) || isReflex(j)) || true == p1.IsAlmostEqualTo(p0))
                    {
                        //
                        //   *-------------------->*
                        //   |               ^    |
                        //   |               |    |
                        //   |               |    |
                        //   |               |    |
                        //   |               |    |
                        //   *-------------------->*
                        //
                        // (点p1在已有的线上，所以我们需要想办法通过其他点将这根线分开)
                        continue;
                    }

                    // A p1 on either edge that meets p0 is skipped. This also catches the vertex
                    // just before p0 (for i = 0, the last vertex), which the j loop otherwise
                    // reaches.
                    if (true == Line.CreateBound(p0, points[(i + 1) % points.Count]).IsOn(p1, FuzzyJudgement.Tolerance) ||
                        true == Line.CreateBound(p0, points[(i + points.Count - 1) % points.Count]).IsOn(p1, FuzzyJudgement.Tolerance))
                    {

                        //
                        //   *-------------------->*
                        //   |                     |
                        //   X                     |
                        //   ^                     |
                        //   |                     |
                        //   |                     |
                        //   *-------------------->*
                        //
                        // (两个点p0和p1在已有的线附件，所以我们需要将线的两端剪短)
                        continue;
                    }

                    if(1 == j - i)
                    {
                        continue;
                    }

                    {
                        //
                        // 尝试画一条线p0->p1
                        //

                        Line myLine = Line.CreateBound(p0, p1);
                        bool tryCreateLineFailed = false;
                        // Any vertex between i and j lying on the chord p0-p1 rejects the chord.
                        for (int k = i + 1; k < j; ++k)
                        {
                            if (true == myLine.IsOn(points[k], FuzzyJudgement.Tolerance))
                            {
                                //
                                // 画线尝试失败(因为我们之前创建了一个以p[0]或者p[last]结束的闭合星星，所以这个管线如果是和p[0]或者p[last]相连是符合拆分条件的)
                                //
                                //    *-------------------->*
                                //    |                     |
                                //    |                     |
                                //    |                     |
                                //    |            ---------|-->*
                                //    |                     |
                                //    *-------------------->*
                                //
                                tryCreateLineFailed = true;
                                break;
                            }
                        }
                        if(true == tryCreateLineFailed)
                        {
                            continue;
                        }

                        // 检测一下，我连接线经过的点的质心是否在这个多边形内部
                        // 否则这个两点之间的线环绕的线不存在交叉路径的情况下将不是一个有效的拆分线
                        // 
                        // 由于均不存在立体的情况，所以将法向方向摆正以后，内部分析可以等效到2D情况下进行分析
                        //
                        //     pj中点 -- * -- pi中点
                        //      
                        //                   p2
                        //                   |
                        //                   |      /-> pi中线垂直方向
                        //                   |     /
                        //                   |    /
                        //                   |   /
                        //                   |  /
                        //      * ___________| /
                        //     p1
                        //     ^\
                        //     |     \
                        //     |        \
                        //     |          \-> p1p2的垂直方向
                        //     |
                        //    pi
                        //     <== pi中点的中线方向

                        // 检测向方向是否叉乘内质心方向，内质心方向是否在现有面的内部
                        XYZ normalCheckNegtive = ((
                            // p1p2的垂直方向
                            planeNormal.CrossProduct((p1 - p0).Normalize())) -
                            // * pi中线垂直方向
                            (((p0 + p1) / 2.0) - (concavePolygon[i + 1] + concavePolygon[j - 1]) / 2.0).Normalize()
                            ).Normalize();

                        // Tangent pruning: the chord is skipped when, at p0 and again at p1, the
                        // angles from the neighbouring vertex and from the chord to the check
                        // direction (negated at p1) add up to π within FuzzyJudgement.Tolerance.
                        if (true == FuzzyJudgement.DoubleEqual(Math.PI,
                            (concavePolygon[i + 1] - p0).AngleTo(normalCheckNegtive) +
                            (p1 - p0).AngleTo(normalCheckNegtive), FuzzyJudgement.Tolerance) &&
                            true == FuzzyJudgement.DoubleEqual(Math.PI,
                            (concavePolygon[j - 1] - p1).AngleTo(-1 * normalCheckNegtive) +
                            (p0 - p1).AngleTo(-1 * normalCheckNegtive), FuzzyJudgement.Tolerance))
                        {
                            // 相切剪枝
                            continue;
                        }
                    }

                    {
                        //
                        // 分割线从p0进入多边形内部，且不与其它边相交
                        // (the chord must leave p0 into the polygon and cross no edge that does not
                        // end at p0 or p1)
                        //
                        XYZ nextDir = points[(i + 1) % count] - p0;
                        // AngleOnPlaneTo measures counterclockwise about turnNormal, and the
                        // polygon runs counterclockwise about it, so the interior at p0 lies
                        // between the next-edge and previous-edge directions. For the square above
                        // at (0,0), next is +X and previous is +Y, a quarter turn apart, so a
                        // chord at 45 degrees is below that and enters. Any non-disjoint result
                        // against an edge not ending at i or j, touching included, also rejects
                        // the chord.
                        if (nextDir.AngleOnPlaneTo(p1 - p0, turnNormal) >= nextDir.AngleOnPlaneTo(points[(i + count - 1) % count] - p0, turnNormal) ||
                            Enumerable.Range(0, count).Any(k => k != i && k != j && (k + 1) % count != i && (k + 1) % count != j &&
                            Line.CreateBound(p0, p1).Intersect(Line.CreateBound(points[k], points[(k + 1) % count])) != SetComparisonResult.Disjoint))
                        {
                            continue;
                        }
                    }

                    // 沿分割线拆成两个多边形，再分别拆分
                    List<XYZ> NewPolygon1 = points.Skip(i).Take(j - i + 1).ToList();
                    // Both halves keep the chord's ends: with 6 points, i = 1 and j = 4, the
                    // halves are points 1, 2, 3, 4 and points 4, 5, 0, 1.
                    List<XYZ> NewPolygon2 = points.Skip(j).Concat(points.Take(i + 1)).ToList();

                    List<List<XYZ>> _ReturnPolygon = new List<List<XYZ>>();
                    _ReturnPolygon.AddRange(SplitConcavePolygonToConvexList(NewPolygon1, planeNormal));
                    _ReturnPolygon.AddRange(SplitConcavePolygonToConvexList(NewPolygon2, planeNormal));

                    // Only the first chord that passes every test is used; its halves are split on
                    // their own, and the pieces of the first half come first.
                    return _ReturnPolygon;
                }
            }

            // No chord passed, as for a triangle or a polygon without reflex vertices, so the
            // points come back as one piece, the same list object.
            return new List<List<XYZ>> { points };
        }

        /// <summary>
        /// 判断点是否在曲线环内部
        /// </summary>
        /// <param name="point"></param>
        /// <param name="curveLoop"></param>
        /// <returns></returns>
        public static bool PointIsInLoop(XYZ point, CurveLoop curveLoop, bool bContainPtOnCurveloopSide = false)
        {
            // Any exception gives false, for example when every edge runs parallel to Z and First
            // finds no curve.
            try
            {
                // A point on any edge (within the bounds of an arc) counts as inside.
                if (true == curveLoop.Any(a => FuzzyJudgement.DoubleEqual(a.Distance(point), 0.0)))
                {
                    // 点落在曲线环上
                    return true;
                }

                // The frame's axis comes from the first edge not parallel to world Z: that curve's
                // first derivative at raw parameter 0, normalized.
                XYZ xaxis = curveLoop.First((a) => 
                ((a.GetEndPoint(0) - a.GetEndPoint(1)).CrossProduct(XYZ.BasisZ)).GetLength() != 0)
                    .ComputeDerivatives(0, false).BasisX.Normalize();

                XYZ upDir = XYZ.BasisZ;
                XYZ rightDir = upDir.CrossProduct(xaxis);

                // The point becomes the origin; local X is rightDir (world Z crossed with the edge
                // axis), local Y is world up, and local Z is the edge axis.
                Transform mytrans = Transform.CreateTranslation(point);
                mytrans.BasisX = rightDir;
                mytrans.BasisY = upDir;
                mytrans.BasisZ = xaxis;

                // The inverse maps the loop into that frame, so the point sits at the origin and
                // the test below needs only signs and crossings of local coordinates.
                curveLoop = TransformCurveLoop(curveLoop, mytrans.Inverse);

                // Even-odd rule on the outline in the frame's plane (local X and Z; the height Y
                // is left out, so a point above or below the loop is tested as if on it). The ray
                // runs from the point along local +X, across the first edge's direction: an edge
                // crosses it when its ends lie on either side of the line Z = 0 (an end on the
                // line counts as above it), so a ray through a vertex counts once.
                List<XYZ> outlinePoints = curveLoop.SelectMany(a => a.Tessellate().Skip(1)).ToList();
                bool isInside = false;
                // Each curve's first tessellation point repeats the previous curve's last one and
                // is skipped. j trails i by one and starts at the last point, so the pairs also
                // cover the closing segment.
                for (int i = 0, j = outlinePoints.Count - 1; i < outlinePoints.Count; j = i++)
                {
                    XYZ a = outlinePoints[j], b = outlinePoints[i];
                    // For a = (1, y, -1) and b = (3, y, 1), the ends straddle Z = 0 and the
                    // crossing sits at X = 1 + 2 * 1 / 2 = 2 > 0, so the flag flips; an odd number
                    // of flips means inside.
                    if ((a.Z >= 0) != (b.Z >= 0) && a.X + (b.X - a.X) * (0 - a.Z) / (b.Z - a.Z) > 0)
                    {
                        isInside = !isInside;
                    }
                }
                return isInside;
            }
            catch(Exception)
            {
                // 求交失败
                return false;
            }
        }

        /// <summary>
        /// 曲线环所在平面的法向，不成平面时返回null
        /// </summary>
        /// <param name="curveLoop"></param>
        /// <returns></returns>
        public static XYZ CalculatePlaneDirection(CurveLoop curveLoop)
        {
            try
            {
                // CurveLoop.GetPlane throws when the loop is not planar; every exception becomes
                // null.
                return curveLoop.GetPlane().Normal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 将曲线环list转换为坐标系变换后的list
        /// </summary>
        /// <param name="_TupleCurveLoopList"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static List<Loop_LoopsData> TransformTupleCurveLoopList(List<Loop_LoopsData> _TupleCurveLoopList, Transform transform)
        {
            List<Loop_LoopsData> _CurveLoopTuple_InverByWorkPlane = new List<Loop_LoopsData>();

            foreach (Loop_LoopsData _CurveLoopTuple in _TupleCurveLoopList)
            {
                // Each entry gets a new Loop_LoopsData holding newly transformed loops, and the
                // input list and its loops are only read. Inner loops keep their order.
                Loop_LoopsData _CurveLoopTuple_InverByOrigPlane = new Loop_LoopsData(null, new List<CurveLoop>());

                CurveLoop _Curveloop_InverByOrigPlane = TransformCurveLoop(_CurveLoopTuple.outLoop, transform);
                _CurveLoopTuple_InverByOrigPlane.outLoop = _Curveloop_InverByOrigPlane;

                IList<CurveLoop> _CurveLoopList_inner = _CurveLoopTuple.inLoops.Select(
                    _CurveLoop => TransformCurveLoop(_CurveLoop, transform)).ToList();

                _CurveLoopTuple_InverByOrigPlane.inLoops.AddRange(_CurveLoopList_inner);

                _CurveLoopTuple_InverByWorkPlane.Add(_CurveLoopTuple_InverByOrigPlane);
            }
            return _CurveLoopTuple_InverByWorkPlane;
        }

        /// <summary>
        /// 计算变换后得到的交点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private static XYZ GetProjectResultToBoundCurve_Vectical(XYZ point, Curve line)
        {
            // 本来应该用光线法，但是没有法向量的时候用不了
            // 所以用strict = true的ProejctToThisLine
            var resultProjectStrict = line.Project(point);

            if (resultProjectStrict.XYZPoint.IsZeroLength())
            {
                // 再用非strict的ProjectToThisLine
                var resultProjectNonStrict = line.Project(point);

                if (resultProjectNonStrict.XYZPoint.IsZeroLength() == false)
                {
                    return resultProjectNonStrict.XYZPoint;
                }
            }

            return resultProjectStrict.XYZPoint;        // 如果为空那么就出现问题，后续函数会处理这个问题
        }
        private static XYZ GetProjectResultToBoundCurve(XYZ point, Curve line)
        {
            // Curve.Project gives the point on the curve nearest to point; its XYZPoint is
            // returned, or null when it has none.
            IntersectionResult tempResult = line.Project(point);

            //Sets found these intersecting the curve. 
            //Both are null if no intersection or curve is co-planar.
            if (tempResult.XYZPoint != null)
            {
                return tempResult.XYZPoint;
            }

            return null;
        }

        /// <summary>
        /// 获取曲线在点的切线方向
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="pointOnCurve"></param>
        /// <returns></returns>
        private static XYZ GetCurveTangentDirection(Curve curve, XYZ pointOnCurve)
        {
            // 曲线溢出曲线环 则直接返回 说明曲线环错误
            double distanceFromCenter = pointOnCurve.DistanceTo(curve.Evaluate(0.5, true));

            // Half the approximate length serves as a radius around the curve's midpoint
            // (normalized parameter 0.5). A point farther than that by more than 1e-6 cannot lie
            // on the curve, and FrameInfo's Tangent is returned for it.
            double radius = curve.ApproximateLength / 2;

            if (radius < distanceFromCenter - 1e-6)
            {
                return new FrameInfo(null, curve, pointOnCurve, false).Tangent;
            }

            // 求相切线方向
            if (curve.IsBound == false)
            {
                // An unbound curve uses the difference between normalized parameters 0.5002 and
                // 0.5 as its tangent.
                return (curve.Evaluate(0.5002, true) - curve.Evaluate(0.5, true)).Normalize();
            }
            
            // 圆心在curve弯曲的一边，根据弯曲方向求得矢量方向
            XYZ center = curve.RawDirection().CrossProduct(
                    curve.Evaluate(0.5003, true) - curve.Evaluate(0.5, true)).Normalize();

            var frameInfo = new FrameInfo(null, curve, pointOnCurve, false);

            // 切线方向
            return frameInfo.Normal.CrossProduct(center).Normalize();
        }

        /// <summary>
        /// 对曲线环的合集顺时针排序
        /// </summary>
        /// <param name="tupleLoos"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static List<Loop_LoopsData> ConvertTupleCurveLoopListToTimeSequence(List<Loop_LoopsData> tupleLoos, XYZ normal)
        {
            List<Loop_LoopsData> _Return = new List<Loop_LoopsData>();

            foreach (Loop_LoopsData _loops in tupleLoos)
            {
                // The outer loop goes first, so after ordering item 0 is the outer loop again and
                // the rest are the inner loops in their order.
                List<CurveLoop> _loopList = new List<CurveLoop> { _loops.outLoop };
                _loopList.AddRange(_loops.inLoops);

                List<CurveLoop> _loopResult = ConvertLoopsToTimeSequence(_loopList, normal);

                _Return.Add(new Loop_LoopsData(_loopResult[0], _loopResult.Skip(1).ToList()));
            }

            return _Return;
        }

        /// <summary>
        /// 对曲线环们顺时针排序
        /// </summary>
        /// <param name="loops"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static List<CurveLoop> ConvertLoopsToTimeSequence(List<CurveLoop> loops, XYZ normal)
        {
            // Each loop is flipped in place, and the same objects are returned in order.
            return loops.Select(a => ConvertLoopToTimeSequence(a, normal)).ToList();
        }

        /// <summary>
        /// 对曲线环顺时针排序
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static CurveLoop ConvertLoopToTimeSequence(CurveLoop loop, XYZ normal)
        {
            try
            {
                // Flip changes the given loop in place, so the caller's loop changes too. Loops
                // already clockwise about normal come back untouched, and any exception returns
                // the loop without further change.
                if (loop.IsCounterclockwise(normal))
                {
                    loop.Flip();
                }

                return loop;
            }
            catch(Exception)
            {
                return loop;
            }
        }

        /// <summary>
        /// 变换曲线环
        /// </summary>
        /// <param name="cl"></param>
        /// <param name="transfrom"></param>
        /// <returns></returns>
        public static CurveLoop TransformCurveLoop(CurveLoop cl, Transform transfrom)
        {
            // Every branch makes the same CurveLoop.CreateViaTransform call, so the result is
            // always a new transformed loop and cl itself is not changed.
            if (transfrom.BasisX.IsAlmostEqualTo(transfrom.BasisY))
            {
                return CurveLoop.CreateViaTransform(cl, transfrom);
            }
            else if (transfrom.BasisX.IsAlmostEqualTo(transfrom.BasisZ))
            {
                return CurveLoop.CreateViaTransform(cl, transfrom);
            }
            else if (transfrom.BasisZ.IsAlmostEqualTo(transfrom.BasisY))
            {
                return CurveLoop.CreateViaTransform(cl, transfrom);
            }

            return CurveLoop.CreateViaTransform(cl, transfrom);
        }

        /// <summary>
        /// 变换曲线，只移动距离
        /// </summary>
        /// <param name="cl"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static CurveLoop TransformCurveLoop(CurveLoop cl, double height)
        {
            // The shift follows the loop's plane: a normal along ±Y moves it by height along Y, a
            // normal along ±X moves it along X, and any other normal moves it along Z. For a loop
            // facing +X and a height of 2, every point moves by (2, 0, 0). GetPlane throws for a
            // loop that is not planar, and that is not caught here.
            if (cl.GetPlane().Normal.IsAlmostEqualTo(XYZ.BasisY) ||
                cl.GetPlane().Normal.IsAlmostEqualTo(XYZ.BasisY.Negate()))
            {
                return CurveLoop.CreateViaTransform(cl,
                        Transform.CreateTranslation(XYZ.Zero.Add(XYZ.BasisY.Multiply(height))));
            }
            else if(cl.GetPlane().Normal.IsAlmostEqualTo(XYZ.BasisX) ||
                cl.GetPlane().Normal.IsAlmostEqualTo(XYZ.BasisX.Negate()))
            {
                return CurveLoop.CreateViaTransform(cl,
                        Transform.CreateTranslation(XYZ.Zero.Add(XYZ.BasisX.Multiply(height))));
            }

            return CurveLoop.CreateViaTransform(cl,
                       Transform.CreateTranslation(XYZ.Zero.Add(XYZ.BasisZ.Multiply(height))));
        }

        /// <summary>
        /// 复制曲线环，避免沙发板曲线环多个墙执行出错事件
        /// </summary>
        /// <param name="cl"></param>
        /// <returns></returns>
        public static CurveLoop CloneCurveLoop(CurveLoop cl)
        {
            // Each curve is copied into a new loop, so cl keeps its own curves; CurveLoop.Create
            // needs the copies to still join end to end.
            return CurveLoop.Create(cl.Select(a => a.Clone()).ToList());
        }

        /// <summary>
        /// 计算拿到的曲线环alist中所有的面积和
        /// </summary>
        /// <param name="tupleLoops"></param>
        /// <returns></returns>
        public static double CalculateTupleLoopsArea(List<Loop_LoopsData> tupleLoops)
        {
            // Sums each group's area after its holes are taken off.
            return tupleLoops.Select(CalcualteTupleLoopArea).Sum();
        }

        /// <summary>
        /// 计算Tuple曲线环的面积，包括带洞面积计算
        /// </summary>
        /// <param name="tupleLoop"></param>
        /// <returns></returns>
        public static double CalcualteTupleLoopArea(Loop_LoopsData tupleLoop)
        {
            if (tupleLoop.inLoops.Count == 0)
            {
                return CalCulateArea(tupleLoop.outLoop);
            }

            double area = 0.0;

            foreach (CurveLoop cl in tupleLoop.inLoops)
            {
                // Each inner loop's area is subtracted from the outer one: an outer area of 100
                // with holes of 10 and 5 gives 85. A hole whose area computation fails counts as
                // 0.
                area -= CalCulateArea(cl);
            }

            area += CalCulateArea(tupleLoop.outLoop);

            return area;
        }

        /// <summary>
        /// 计算曲线环的面积
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static double CalCulateArea(CurveLoop loop)
        {
            try
            {
                // ExporterIFCUtils.ComputeAreaOfCurveLoops gives the area enclosed by the loop;
                // any exception gives 0.
                return ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { loop });
            }
            catch(Exception)
            {
                return 0.0;
            }
        }
    }
}
