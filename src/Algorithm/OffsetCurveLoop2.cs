/*
 * Offsets a closed, planar chain of lines and arcs by a distance per curve and rejoins the moved
 * pieces. CurveUnit2 builds each moved curve. OffsetWithLength and Run walk the units in order and
 * use CalculateExtendIntersectPoint to find where each moved curve meets the next when both are
 * extended. They end the curve there and rebuild it with StartAt to begin at the previous corner,
 * the last curve wrapping to the first. OffsetWithLength returns those curves as they are, while
 * Run also drops tiny curves and gaps, builds one CurveLoop and reports failures through errorMsg.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// 曲线偏移算法类
/// </summary>
namespace SybeZa.Algorithm
{
    public class OffsetCurveLoop2
    {
        //曲线偏移后首尾相接，特殊情况需要AppendTO一下
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CalculateExtendIntersectPoint(Plane plane, XYZ faceNomal, CurveUnit2 curUnit, CurveUnit2 nexUnit, ref XYZ curEndPoint)
        {
            // Returns whether a corner was found; curEndPoint is changed only when one was, so on
            // false the caller's point stays as passed in.
            bool isIntersected;
            if (curUnit.m_OffsetedCurve is Line && nexUnit.m_OffsetedCurve is Line)
            {
                XYZ curDir, nexDir;
                // Without a plane the directions come straight from the offset lines; with one,
                // the far ends are projected onto it first, so each direction runs from an
                // unprojected end to a projected one.
                if (plane == null || faceNomal == null)
                {
                    curDir = (curUnit.m_OffsetedCurve.GetEndPoint(1)) - (curUnit.m_OffsetedCurve.GetEndPoint(0));
                    // nexDir points backward along the next line, from its end to its start; the
                    // unbound line through its end still covers that whole line.
                    nexDir = (nexUnit.m_OffsetedCurve.GetEndPoint(0)) - (nexUnit.m_OffsetedCurve.GetEndPoint(1));
                }
                else
                {
                    XYZ curEndPt = curUnit.m_OffsetedCurve.GetEndPoint(1);
                    XYZ nexStartPt = nexUnit.m_OffsetedCurve.GetEndPoint(0);
                    curEndPt = plane.ProjectOnto(curEndPt);
                    nexStartPt = plane.ProjectOnto(nexStartPt);

                    curDir = curEndPt - (curUnit.m_OffsetedCurve.GetEndPoint(0));
                    nexDir = nexStartPt - (nexUnit.m_OffsetedCurve.GetEndPoint(1));
                }

                // Each line is extended without bounds from the end that stays fixed, so lines
                // that stop short of each other still meet. For example, a current line from
                // (0,0,0) to (10,0,0) and a next line from (12,1,0) to (12,10,0) meet at (12,0,0),
                // which becomes the corner.
                Line curLine = Line.CreateUnbound(curUnit.m_OffsetedCurve.GetEndPoint(0), curDir);
                Line nexLine = Line.CreateUnbound(nexUnit.m_OffsetedCurve.GetEndPoint(1), nexDir);
                IntersectionResultArray results;
                var result = curLine.Intersect(nexLine, out results);
                // Only Overlap counts as a crossing; any other result, such as for parallel lines,
                // leaves curEndPoint unchanged.
                if (result == SetComparisonResult.Overlap)
                {
                    curEndPoint = results.get_Item(0).XYZPoint;
                    isIntersected = true;
                }
                else
                {
                    isIntersected = false;
                }
            }
            else if (curUnit.m_OffsetedCurve == null || nexUnit.m_OffsetedCurve == null)
            {
                // A curve that is neither line nor arc has no offset curve (see CurveUnit2) and meets nothing.
                isIntersected = false;
            }
            else
            {
                // A corner with an arc: the extended curves (a line unbound, an arc on its full
                // circle) meet at the crossing nearest the current curve's end.
                Curve curExt = curUnit.m_OffsetedCurve.Clone(), nexExt = nexUnit.m_OffsetedCurve.Clone();
                curExt.MakeUnbound();
                nexExt.MakeUnbound();
                isIntersected = curExt.Intersect(nexExt, out IntersectionResultArray results) == SetComparisonResult.Overlap;
                // The ref parameter is copied to a local because a lambda cannot capture a ref
                // parameter.
                XYZ end = curEndPoint;
                if (isIntersected)
                    curEndPoint = results.Cast<IntersectionResult>().Select(r => r.XYZPoint).OrderBy(p => p.DistanceTo(end)).First();
            }
            return isIntersected;
        }

        // The curve rebuilt to start at the given corner: a line, or an arc through its own middle.
        private static Curve StartAt(Curve curve, XYZ start) => curve is Arc
            ? Arc.Create(start, curve.GetEndPoint(1), curve.Evaluate(0.5, true)) : (Curve)Line.CreateBound(start, curve.GetEndPoint(1));

        //从外到内
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> OffsetWithLength(Plane plane, XYZ faceNomal, List<Curve> curves, List<double> offsets, bool isExpend, Document doc = null)
        {
            List<CurveUnit2> curveUnits = new List<CurveUnit2>();
            for (int i = 0; i < curves.Count; i++)
            {
                // offsets must hold at least one value per curve, matched by index; faceNomal sets
                // which side a positive offset goes, as described on CurveUnit2.
                curveUnits.Add(new CurveUnit2(curves[i], offsets[i], faceNomal));
            }

            List<Curve> newCurves = new List<Curve>();
            for (int i = 0; i < curveUnits.Count; i++)
            {
                var curUnit = curveUnits[i];
                var nexUnit = curveUnits[(i + 1) % curveUnits.Count]; //因为单一平面环，最后一个肯定和第一个相接

                // Null for a curve that is neither line nor arc; such a unit adds nothing below.
                XYZ curEndPt = curUnit.m_OffsetedCurve?.GetEndPoint(1);
                // Where the next curve is not met (a collinear neighbour), curEndPt stays this curve's
                // own end; the curve still starts at the previous curve's end below.
                CalculateExtendIntersectPoint(plane, faceNomal, curUnit, nexUnit, ref curEndPt);

                {
                    //和下一个的startpoint相等
                    if (curUnit.m_OffsetedCurve is Line)
                    {
                        // The offset line keeps its own start for now; that start is replaced by
                        // the corner with the previous curve further down.
                        newCurves.Add(
                            Line.CreateBound(
                                curUnit.m_OffsetedCurve.GetEndPoint(0),
                                curEndPt
                            )
                        );
                    }
                    else if (curUnit.m_OffsetedCurve is Arc)
                    {
                        var arc = curUnit.m_OffsetedCurve as Arc;

                        try
                        {
                            // The three-point arc keeps the offset arc's middle, so only its end
                            // moves to the corner.
                            newCurves.Add(
                        Arc.Create(
                            curUnit.m_OffsetedCurve.GetEndPoint(0),
                            curEndPt,
                            arc.Evaluate(0.5, true)
                        )
                    );
                        }
                        catch
                        {
                            // If the arc cannot be rebuilt to the corner, the chord between the
                            // offset arc's own ends is used and the joining step is skipped, so
                            // this piece is not tied to the previous corner.
                            newCurves.Add(
                                Line.CreateBound(
                                    curUnit.m_OffsetedCurve.GetEndPoint(0),
                                    curUnit.m_OffsetedCurve.GetEndPoint(1)
                                )
                            );
                            continue;
                        }
                    }
                    else
                    {
                        // Adds nothing for other curve types, so newCurves can end up shorter than
                        // curves.
                        continue; //增加一个新的切线
                    }

                    // The curve just added starts where the previous curve ends (their corner), so
                    // the chain stays closed; the first curve starts at its corner with the last curve.
                    //上一个的endpoint相接
                    if (newCurves.Count - 2 >= 0)
                    {
                        var lastCurve = newCurves[newCurves.Count - 2];
                        var lastEndPoint = lastCurve.GetEndPoint(1);
                        // StartAt keeps the end that was just set, so after both steps the curve
                        // runs from corner to corner.
                        newCurves[newCurves.Count - 1] = StartAt(newCurves[newCurves.Count - 1], lastEndPoint);
                    }
                    else
                    {
                        //曲线分割点，需要新建curve
                        //标准要求，首位相接
                        var lastUnit = curveUnits[curveUnits.Count - 1];
                        // (a last curve that is neither line nor arc leaves the first curve's start as it is)
                        XYZ lastEndPoint = lastUnit.m_OffsetedCurve?.GetEndPoint(1) ?? newCurves[0].GetEndPoint(0);
                        // The first curve's start is the corner of the last and first units,
                        // computed here since there is no earlier entry in newCurves to take it
                        // from.
                        CalculateExtendIntersectPoint(plane, faceNomal, lastUnit, curUnit, ref lastEndPoint);
                        newCurves[0] = StartAt(newCurves[0], lastEndPoint);
                    }
                }
            }

            // Curves are returned in input order; no loop is built and nothing is checked for
            // closure.
            return newCurves;
        }

        //增加CurveLoop偏移方法 (注意arc的正负)，偏移不符规则的情况下，返回false
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Run(Plane plane, XYZ faceNomal, List<Curve> curves, List<double> offsets, bool isExpend, ref String errorMsg, ref CurveLoop newCurveLoop, Document doc = null)
        {
            // Same per-curve build and corner joining as OffsetWithLength, except that a curve
            // which is neither line nor arc fails the whole call.
            List<CurveUnit2> curveUnits = new List<CurveUnit2>();
            for (int i = 0; i < curves.Count; i++)
            {
                curveUnits.Add(new CurveUnit2(curves[i], offsets[i], faceNomal));
            }

            List<Curve> newCurves = new List<Curve>();
            List<CurveLoop> newCurveLoops = new List<CurveLoop>();
            //判断路径是否形成，如光滑路径包括顺、逆时针
            for (int i = 0; i < curveUnits.Count; i++)
            {
                var curUnit = curveUnits[i];
                var nexUnit = curveUnits[(i + 1) % curveUnits.Count]; //因为单一平面环，最后一个肯定和第一个相接

                XYZ curEndPt = curUnit.m_OffsetedCurve?.GetEndPoint(1);
                // Where the next curve is not met (a collinear neighbour), curEndPt stays this curve's
                // own end; the curve still starts at the previous curve's end below.
                CalculateExtendIntersectPoint(plane, faceNomal, curUnit, nexUnit, ref curEndPt);

                {
                    //和下一个的startpoint相等
                    if (curUnit.m_OffsetedCurve is Line)
                    {
                        newCurves.Add(Line.CreateBound(
                                curUnit.m_OffsetedCurve.GetEndPoint(0),
                                curEndPt
                            ));
                    }
                    else if (curUnit.m_OffsetedCurve is Arc)
                    {
                        var arc = curUnit.m_OffsetedCurve as Arc;

                        try
                        {
                            newCurves.Add(
                            Arc.Create(
                                curUnit.m_OffsetedCurve.GetEndPoint(0),
                                curEndPt,
                                arc.Evaluate(0.5, true)
                            )
                        );
                        }
                        catch
                        {
                            newCurves.Add(
                                    Line.CreateBound(
                                        curUnit.m_OffsetedCurve.GetEndPoint(0),
                                        curUnit.m_OffsetedCurve.GetEndPoint(1)
                                    )
                                );
                            continue;
                        }

                    }
                    else
                    {
                        errorMsg = "偏移后曲线非Line或Arc类型";
                        // newCurveLoop is left untouched on this early return; only errorMsg is
                        // set.
                        return false; //增加一个新的切线
                    }

                    //上一个的endpoint相接
                    if (newCurves.Count - 2 >= 0)
                    {
                        var lastCurve = newCurves[newCurves.Count - 2];
                        var lastEndPoint = lastCurve.GetEndPoint(1);
                        newCurves[newCurves.Count - 1] = StartAt(newCurves[newCurves.Count - 1], lastEndPoint);
                    }
                    else
                    {
                        //曲线分割点，需要新建curve
                        //标准要求，首位相接
                        var lastUnit = curveUnits[curveUnits.Count - 1];
                        // (a last curve that is neither line nor arc leaves the first curve's start as it is)
                        XYZ lastEndPoint = lastUnit.m_OffsetedCurve?.GetEndPoint(1) ?? newCurves[0].GetEndPoint(0);
                        CalculateExtendIntersectPoint(plane, faceNomal, lastUnit, curUnit, ref lastEndPoint);
                        newCurves[0] = StartAt(newCurves[0], lastEndPoint);
                    }
                }
            }

            //过滤newCureLoops
            {
                for (int i = 0; i < newCurves.Count;)
                {
                    // Drops curves whose two ends lie within 0.0001 of each other, such as a curve
                    // whose two corners have merged.
                    if (newCurves[i].GetEndPoint(0).DistanceTo(newCurves[i].GetEndPoint(1)) < 0.0001)
                    {
                        newCurves.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                const double min_tol = 0.0001; //revit开闭合曲线组的自然下限 v2022
                // A gap that is not almost equal yet under min_tol is closed by replacing the
                // curve with a line to the next start and removing the next curve; the replacement
                // is a line even when the curve was an arc. i is not advanced, so the new pair is
                // checked again.
                for (int i = 0; i < newCurves.Count;) // 排除闭合时产生的轻微交叉
                {
                    var nexi = (i + 1) % newCurves.Count;
                    if (!newCurves[i].GetEndPoint(1).IsAlmostEqualTo(newCurves[nexi].GetEndPoint(0)) &&
                         newCurves[i].GetEndPoint(1).DistanceTo(newCurves[nexi].GetEndPoint(0)) < min_tol)
                    {
                        newCurves[i] = Line.CreateBound(newCurves[i].GetEndPoint(0), newCurves[nexi].GetEndPoint(0));
                        newCurves.RemoveAt(nexi);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            // CurveLoop.Create throws when consecutive curves do not meet end to start; the list
            // then stays empty and the failure is reported below.
            try
            {
                newCurveLoops.Add(CurveLoop.Create(newCurves));
            }
            catch
            {
            }

            if (newCurveLoops.Count == 0)
            {
                errorMsg = "偏移曲线组闭合失败";
                return false;
            }

            //空了或者偏移超过2个，就失败
            if (newCurveLoops.Count == 0 || newCurveLoops.Count > 1)
            {
                errorMsg = "偏移曲线组超过2个";
                return false;
            }

            // Orders loops by CalCulateArea, largest first.
            newCurveLoops.Sort((a, b) => CalCulateArea(b).CompareTo(CalCulateArea(a)));

            foreach (var loop in newCurveLoops)
            {
                foreach(var curve in loop)
                {
                    // Curves are copied one by one into the caller's newCurveLoop, which must
                    // already exist; an unbound curve fails the call.
                    if (!curve.IsBound)
                    {
                        errorMsg = "偏移曲线组闭合不完整";
                        return false;
                    }

                    try
                    {
                        newCurveLoop.Append(curve);
                    }
                    catch
                    {
                        // An Append failure is tolerated only once newCurveLoop has already
                        // closed; the rest is then skipped and the call still succeeds.
                        if(!newCurveLoop.IsOpen())
                            break;
                        errorMsg = "偏移曲线组不闭合";
                        return false;
                    }
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double CalCulateArea(CurveLoop loop)
        {
            // Signed exact length: positive when the loop runs counterclockwise seen along +Z,
            // negative otherwise. A counterclockwise square of side 2 gives 8, the same square
            // clockwise gives -8.
            bool isCounterclockwise = loop != null && loop.IsCounterclockwise(XYZ.BasisZ);
            return isCounterclockwise ? loop.GetExactLength() : -loop.GetExactLength();
        }
        #region 计算偏移距离
        /// <summary>
        /// 计算偏移距离，考虑竖直方向的放坡
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double CalOffsetDistance(double height, double slope)
        {
            double result;
            if (slope != 0.0)
            {
                // slope is read as a percentage, so the result is height divided by slope/100:
                // height 3 with slope 50 gives 3 / 0.5 = 6. A slope of 0 gives 0 instead of
                // dividing by zero.
                result = height / (1.0 / 100.0 * slope);
            }
            else
            {
                result = 0.0;
            }
            return result;
        }
        #endregion

        #region 浮点数比大小
        /// <summary>
        /// Returns 0 when |d| &lt; 0.001, else 1 or -1 by the sign of d.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int doubleCmp(double d)
        {
            int result;
            // Both band limits are open, so 0.0009 gives 0 while 0.001 gives 1 and -0.001 gives
            // -1.
            if (d > -0.001 && d < 0.001)
            {
                result = 0;
            }
            else
            {
                result = d > 0 ? 1 : -1;
            }
            return result;
        }
        #endregion
    }

    //曲线单元，用于偏移使用
    public class CurveUnit2
    {
        public Curve m_OriginCurve { get; set; }
        /// <summary>
        /// Null when the input was neither Line nor Arc; OffsetWithLength skips such units and Run
        /// fails on them.
        /// </summary>
        public Curve m_OffsetedCurve { get; set; }


        /// <summary>
        /// A line moves sideways along Direction × normal. With direction +X and normal +Z that is
        /// -Y, so a positive offset moves the line toward -Y. An arc moves the same way, along its
        /// tangent × normal, to a concentric arc. For any other curve type both properties stay null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CurveUnit2(Curve curve, double offset, XYZ nomal)
        {
            if (curve is Line)
            {
                XYZ dir = ((Line)curve).Direction;
                // Normalize keeps the move equal to offset even when the cross product is shorter
                // than 1, as when the normal is not perpendicular to the line.
                XYZ offsetdir = dir.CrossProduct(nomal).Normalize();
                Line line;
                if (offset > 0.0)
                {
                    // Each end moves by offsetdir * offset, so a negative offset moves the line
                    // the other way.
                    line = Line.CreateBound(curve.GetEndPoint(0) + offsetdir * offset, curve.GetEndPoint(1) + offsetdir * offset);
                }
                else
                {
                    line = Line.CreateBound(curve.GetEndPoint(0) + offsetdir * offset, curve.GetEndPoint(1) + offsetdir * offset);
                }

                this.m_OriginCurve = curve;
                this.m_OffsetedCurve = line;
            }
            else
            {
                if (curve is Arc)
                {
                    Arc arc = (Arc)curve;
                    // Each point moves along tangent × normal, as a line's ends do.
                    Func<double, XYZ> offsetPoint = t => arc.Evaluate(t, true) + arc.ComputeDerivatives(t, true).BasisX.CrossProduct(nomal).Normalize() * offset;
                    // When nomal is the arc's plane normal, tangent × normal points along the
                    // radius, so the three moved points lie on a concentric arc.
                    Arc offsetedArc = Arc.Create(offsetPoint(0), offsetPoint(1), offsetPoint(0.5));
                    if (offsetedArc == null)
                    {
                        throw new Exception(string.Format("偏移后的弧线为空"));
                    }
                    this.m_OriginCurve = curve;
                    this.m_OffsetedCurve = offsetedArc;
                }
            }
        }
    }
}
