/*
 * Static helpers for Revit Line and Arc curves. They merge pieces that continue one another, find
 * the stretch two curves share, split a curve at points or where other curves cross it, extend
 * ends, move curves onto Z = 0 or another height, and cut full circles into halves. GetMargeLine
 * and GetMargeArc key endpoints by distance or angle from the first curve's start and sort them.
 * They build the span from first to last, then require every piece to lie within it
 * (IsOverlopCurve) and to leave no gap (HasGap). The SplitCurveByListCurves overloads collect
 * crossing points and pass them to SplitCurveByListPts, which snaps, sorts and hands each
 * consecutive pair to GetSubCurve. Many methods catch exceptions and return null or false, some
 * logging first, so callers must check results; millimetre tolerances are converted with
 * MathTool.mmToRevit.
 */
using SybeZa.Exceptions;
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SybeZa.GeometricTool
{
    /// <summary>
    /// Holds no fields, so each method works only on its arguments and the shared tolerance
    /// constants it reads.
    /// </summary>
    public static class CurveExtend
    {
        /// <summary>
        /// Returns null instead of a line when the two points are almost equal or when
        /// Line.CreateBound throws, so BeProjectedByCurve can treat a degenerate result as an empty
        /// projection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line SafeCreate(XYZ spt, XYZ ept)
        {
            try
            {
                if (spt.IsAlmostEqualTo(ept))
                    return null;
                return Line.CreateBound(spt, ept);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 拼曲线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetMargeLine(List<Line> lines)
        {
            if (lines == null || lines.Count <= 1)
                return null;
            var line = lines.FirstOrDefault();
            if (line == null || !line.IsBound)
                return null;

            //先获得所有点
            var spt = line.GetEndPoint(0);
            var ept = line.GetEndPoint(1);
            // Each entry pairs a point with its distance from the first line's start; the first
            // line supplies keys 0 and Length, and the sort after the loop uses these keys to find
            // the extreme points.
            var pts = new List<Tuple<XYZ, double>>() { new Tuple<XYZ, double>(spt, 0), new Tuple<XYZ, double>(ept, line.Length) };

            bool bFind = false;
            foreach (var curve in lines)
            {
                if (!curve.IsBound)
                    return null;
                var spti = curve.GetEndPoint(0);
                var epti = curve.GetEndPoint(1);
                // An endpoint is added only when it is not already in the list and lies off the
                // first line. Its distance from the start is the sort key, like the first line's
                // 0 and Length.
                if (!pts.Exists(p => p.Item1.DistanceTo(spti) < LineEx.SameLine) && !OperatePositionInLine(spti, line, out XYZ sptSpt))
                {
                    pts.Add(new Tuple<XYZ, double>(spti, spti.DistanceTo(spt)));
                    bFind = true;
                    // OperatePositionInLine clamps the foot to the segment, so a point past the
                    // end reports ept and passes. Example: first line (0,0,0)-(10,0,0) and next
                    // piece (10,0,0)-(15,0,0). The start is skipped as already listed; the end
                    // (15,0,0) clamps to (10,0,0), equals ept, and is kept with key 15. A point at
                    // (-3,0,0) would clamp to the start and return null.
                    if (!ept.IsAlmostEqualTo(sptSpt))
                        return null;
                }
                if (!pts.Exists(p => p.Item1.DistanceTo(epti) < LineEx.SameLine) && !OperatePositionInLine(epti, line, out XYZ eptSpt))
                {
                    pts.Add(new Tuple<XYZ, double>(epti, epti.DistanceTo(spt)));
                    bFind = true;
                    if (!ept.IsAlmostEqualTo(eptSpt))
                        return null;
                }
            }

            // False here means every endpoint already lay on the first line, so there is nothing
            // to merge.
            if (!bFind)
                return null;

            //根据pt点的X排序
            pts.Sort((a, b) => a.Item2.CompareTo(b.Item2));

            // Sorting by key puts the first line's start (key 0) first and the farthest added
            // point last; in the example keys 0, 10, 15 give the line (0,0,0)-(15,0,0).
            var margeSpt = pts.FirstOrDefault().Item1;
            var margeEpt = pts.LastOrDefault().Item1;

            var margeLine = Line.CreateBound(margeSpt, margeEpt);

            // Each piece, the first included, must be a subset of or equal to the merged line by
            // Revit's Intersect test; a piece that crosses it or lies apart gives null.
            foreach (var curve in lines)
            {
                if (!IsOverlopCurve(curve, margeLine))
                    return null;
            }
            // Containment alone would accept pieces 0-4 and 6-10 under a merged 0-10, so HasGap
            // also checks that the pieces together cover the whole merged line.
            if (HasGap(margeLine, lines))
                return null;
            return margeLine;
        }

        /// <summary>
        /// 拼曲线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Arc GetMargeArc(List<Arc> arcs)
        {
            try
            {
                if (arcs == null || arcs.Count <= 1)
                    return null;
                var arc = arcs.FirstOrDefault();
                if (arc == null)
                    return null;
                //先获得所有点
                var spt = arc.GetEndPoint(0);
                var ept = arc.GetEndPoint(1);
                var degree = 0.0;
                // Points are keyed by their angle from the first arc's start.
                var pts = new List<Tuple<XYZ, double>>() { new Tuple<XYZ, double>(spt, degree), new Tuple<XYZ, double>(ept, arc.Length / arc.Radius) };




                bool bFind = false;
                foreach (var curve in arcs)
                {
                    var spti = curve.GetEndPoint(0);
                    var epti = curve.GetEndPoint(1);
                    // Points within 0.001 of a listed point count as already listed; this is a
                    // fixed distance, not the LineEx.SameLine used for lines.
                    if (!pts.Exists(p => p.Item1.DistanceTo(spti) < 0.001))
                    {
                        // OperatePositionInArc returns false for a point off the first arc, and
                        // its angle output, in [0, 2π) about the normal, becomes the sort key.
                        // Project's nearest arc point must then be the arc's end, so only points
                        // whose nearest arc point is the end are accepted.
                        if (!OperatePositionInArc(spti, ref arc, out XYZ sptSpt, out double sptdegree))
                        {
                            pts.Add(new Tuple<XYZ, double>(spti, sptdegree));
                            bFind = true;
                            if (!ept.IsAlmostEqualTo(sptSpt))
                                return null;

                        }
                    }

                    if (!pts.Exists(p => p.Item1.DistanceTo(epti) < 0.001))
                    {
                        if (!OperatePositionInArc(epti, ref arc, out XYZ eptSpt, out double eptdegree))
                        {
                            pts.Add(new Tuple<XYZ, double>(epti, eptdegree));
                            bFind = true;
                            if (!ept.IsAlmostEqualTo(eptSpt))
                                return null;
                        }
                    }

                }
                // No endpoint off the first arc means there is nothing to merge.
                if (!bFind)
                    return null;


                //根据pt点排序
                pts.Sort((a, b) => a.Item2.CompareTo(b.Item2));

                var margeSpt = pts.FirstOrDefault().Item1;
                var margeEpt = pts.LastOrDefault().Item1;

                // GetSubArc gives null when it cannot build the arc, and that ends the merge with
                // null.
                var margeArc = GetSubArc(margeSpt, margeEpt, arc);
                if (margeArc == null)
                    return null;

                foreach (var curve in arcs)
                {
                    // As for lines, each arc must lie within the merged arc, and HasGap then
                    // requires the pieces to cover it.
                    if (!IsOverlopCurve(curve, margeArc))
                        return null;
                }
                if (HasGap(margeArc, arcs))
                    return null;
                return margeArc;
            }
            catch (Exception ex)
            {
                LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                return null;
            }
        }

        /// <summary>
        /// True when the pieces, laid along the merged curve, leave a stretch of it uncovered.
        /// </summary>
        static bool HasGap<T>(Curve merged, List<T> pieces) where T : Curve
        {
            // Sweeps the pieces in order of their lower projected parameter on the merged curve,
            // carrying in reach the farthest parameter covered so far; a piece starting beyond
            // reach marks a gap.
            double reach = merged.GetEndParameter(0);
            foreach (var range in pieces.Select(c => new[] { merged.Project(c.GetEndPoint(0)).Parameter, merged.Project(c.GetEndPoint(1)).Parameter }).OrderBy(r => r.Min()))
            {
                // The radius factor turns arc parameter differences into lengths before comparing
                // with 0.001; line parameters are used as they are. Example: pieces spanning 0-4
                // and 5-9 on a line leave reach at 4 after the first; the second starts 1 beyond
                // it, so true is returned.
                if ((range.Min() - reach) * (merged is Arc ? merged.Radius() : 1) > 0.001)
                    return true;
                // Overlapping pieces only push reach forward, so the order among pieces with equal
                // starts does not change the result.
                reach = Math.Max(reach, range.Max());
            }
            return false;
        }

        /// <summary>
        /// Dispatches to the line or arc merge only when every curve has the first curve's type;
        /// mixed lists, other curve types, an unbound first curve and lists shorter than two give
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetMarge(List<Curve> curves)
        {
            if (curves == null || curves.Count <= 1)
                return null;
            var curve = curves.FirstOrDefault();
            if (curve == null || !curve.IsBound)
                return null;
            if ((curve is Line) && curves.TrueForAll(p => p is Line))
                return GetMargeLine(curves.ConvertAll(p => p as Line));
            if ((curve is Arc) && curves.TrueForAll(p => p is Arc))
                return GetMargeArc(curves.ConvertAll(p => p as Arc));
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetOverlopLine(Line line1, Line line2)
        {
            var spt1 = line1.GetEndPoint(0);
            var ept1 = line1.GetEndPoint(1);
            var spt2 = line2.GetEndPoint(0);
            var ept2 = line2.GetEndPoint(1);
            var pts = new List<XYZ> { spt1, ept1, spt2, ept2 };
            // Orders the four endpoints by their signed distance along line1's direction from
            // spt1, so pts[1] and pts[2] are the inner pair. Example: line1 from 0 to 10 and line2
            // from 6 to 15 on the X axis sort as 0, 6, 10, 15, and the result is the line from 6
            // to 10.
            pts.Sort((a, b) => (a - spt1).DotProduct(line1.Direction).CompareTo((b - spt1).DotProduct(line1.Direction)));

            //中间两个点不重合，算有重叠线
            if (pts[1].DistanceTo(pts[2]) <= LineEx.SameLine)
                return null;
            if (!IsProjectPtOnLine(pts[1], line1) || !IsProjectPtOnLine(pts[2], line1))
                return null;
            if (!IsProjectPtOnLine(pts[1], line2) || !IsProjectPtOnLine(pts[2], line2))
                return null;


            //靠头的不重合，或靠尾的不重合
            if (pts[0].DistanceTo(pts[1]) >= LineEx.SameLine || pts[3].DistanceTo(pts[2]) >= LineEx.SameLine)
            {
                return Line.CreateBound(pts[1], pts[2]);
            }

            //是重叠线
            return null;
        }
        /// <summary>
        /// Compares two arcs of equal radius and returns arcs taken from arc1 for the stretch they
        /// share. Returns null when the radii differ, when neither arc's ends rest on the other, or
        /// when an exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Arc> GetOverlopArc(Arc arc1, Arc arc2)
        {
            try
            {
                // Radii are compared within MathTool.Epsilon, so arcs whose radii differ only by
                // rounding still overlap.
                if (!MathTool.isEqualWithPrecision(arc1.Radius, arc2.Radius))
                    return null;
                // An arc running the other way round the circle is turned to arc1's sense first.
                if (arc1.Normal.DotProduct(arc2.Normal) < 0)
                    arc2 = (Arc)arc2.CreateReversed();
                // A drawn circle (unbound, its ends one point) holds any arc of its own circle whole.
                if (!arc2.IsBound && arc1.Center.IsAlmostEqualTo(arc2.Center) && arc1.Normal.IsAlmostEqualTo(arc2.Normal))
                    return new List<Arc> { arc1 };
                var pts = new List<Tuple<XYZ, double>>();
                // This 5 mm tolerance decides both whether an end lies on the other arc and when
                // nearby points are snapped onto arc2.
                var _5mm = MathTool.mmToRevit(5.0);

                // arc2's start is kept when it projects onto arc1 within 5 mm. Otherwise arc1's
                // start must lie on arc2, or null is returned. The out point _p1 is written even
                // when the test fails, which the endpoint choice below relies on.
                if (arc1.IsProjectPtOnArc(arc2.GetEndPoint(0), out XYZ _p1, out double _rate, _5mm))
                    pts.Add(new Tuple<XYZ, double>(_p1, _rate));
                else if (!arc2.IsProjectPtOnArc(arc1.GetEndPoint(0), out XYZ _p2, out _rate, _5mm))
                    return null;

                // The same test for the end points, filling _p3.
                if (arc1.IsProjectPtOnArc(arc2.GetEndPoint(1), out XYZ _p3, out _rate, _5mm))
                    pts.Add(new Tuple<XYZ, double>(_p3, _rate));
                else if (!arc2.IsProjectPtOnArc(arc1.GetEndPoint(1), out XYZ _p4, out _rate, _5mm))
                    return null;


                // The new endpoints are arc2's ends where they lie on arc1, else arc1's own. Any
                // that fall within 5 mm of a projected point are snapped onto arc2.
                var spt = _p1.DistanceTo(arc2.GetEndPoint(0)) < _5mm ? _p1 : arc1.GetEndPoint(0);
                var ept = _p3.DistanceTo(arc2.GetEndPoint(1)) < _5mm ? _p3 : arc1.GetEndPoint(1);

                if (pts.Exists(p => p.Item1.DistanceTo(spt) < _5mm))
                    OperatePositionInArc(ref arc2, spt, out spt);
                if (pts.Exists(p => p.Item1.DistanceTo(ept) < _5mm))
                    OperatePositionInArc(ref arc2, ept, out ept);

                // Both new ends are measured as normalized parameters on arc1, from 0 at its start
                // to 1 at its end.
                var sptRate = arc1.GetRateOnArc(spt);
                var eptRate = arc1.GetRateOnArc(ept);

                // A start before the end gives a single sub-arc of arc1 between them.
                if (sptRate < eptRate)
                    return new List<Arc> { GetSubArc(spt, ept, arc1) };

                // Otherwise the start lies past the end on arc1, and the stretch of arc1 from ept
                // forward to spt is built; null from GetSubArc ends the method with null.
                var subArc = GetSubArc(ept, spt, arc1);
                if (subArc == null)
                    return null;

//如果空洞小于5mm,就不要了
if (subArc.Length < _5mm)
                    return new List<Arc> { arc1 };

// A stretch of 5 mm or more comes back as the second item after arc1.
return new List<Arc> { arc1, subArc };
            }
            catch (Exception ex)
            {
                LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                return null;
            }
        }

        /// <summary>
        /// 将两个重复线分组成两个独立线(line1,line2)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeIndependent(ref Line line1, ref Line line2)
        {
            // Rebuilds two lines as spt1→ept2 and spt2→ept1 after the shared-endpoint checks
            // below; all four ends must have the same Z.
            var spt1 = line1.GetEndPoint(0);
            var ept1 = line1.GetEndPoint(1);
            var spt2 = line2.GetEndPoint(0);
            var ept2 = line2.GetEndPoint(1);


            // Z values are compared with exact equality, so a difference of any size throws.
            if (spt1.Z != ept1.Z || ept1.Z != spt2.Z || spt2.Z != ept2.Z)
                throw new Exception("线不在同一个平面上");

            // When the starts already coincide, nothing changes. When spt1 meets ept2, line2's
            // endpoints are swapped so that ept2 lies next to spt1 before the two lines are
            // rebuilt. When the ends coincide, the rebuild gives both lines back as they are (a
            // swap there would leave line2 running from ept1 to ept1).
            if (spt1.DistanceTo(spt2) < LineEx.SameLine)
            {
                return;
            }
            else if (spt1.DistanceTo(ept2) < LineEx.SameLine)
            {
                var a = spt2;
                var b = ept2;
                ept2 = a;
                spt2 = b;
            }
            else if (ept1.DistanceTo(ept2) < LineEx.SameLine)
            {
                var a = ept2;
                var b = spt2;
                ept2 = a;
                spt2 = b;
            }

            // Example with no shared point: line1 from 0 to 10 and line2 from 4 to 14 on one axis
            // become line1 0→14 and line2 4→10. When spt1 meets ept2, say line2 from -5 to 0, the
            // swap makes line1 0→-5 and line2 0→10.
            line1 = Line.CreateBound(spt1, ept2);
            line2 = Line.CreateBound(spt2, ept1);
        }

        /// <summary>
        /// 将两个重复线分组成两个独立线(line1,line2)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeIndependent(ref Arc arc1, ref Arc arc2)
        {
            // Only arc1 is ever reassigned: it keeps its ends and is rebuilt through a new third
            // point, and arc2 comes back as passed. Any exception, including the plane check
            // below, is logged and leaves the arcs unchanged.
            try
            {
                // Radii are compared within MathTool.Epsilon. Arcs with differing radii, or with a
                // shared start or end, are returned unchanged.
                if (!MathTool.isEqualWithPrecision(arc1.Radius, arc2.Radius))
                    return;

                
                var spt1 = arc1.GetEndPoint(0);
                var spt2 = arc2.GetEndPoint(0);
                // Starts are compared with FM_PointSets.distancePh and ends with
                // FM_PointSets.distancedx; a match at either end leaves both arcs alone.
                if (spt1.DistanceTo(spt2) < FM_PointSets.distancePh)
                    return;

                var ept1 = arc1.GetEndPoint(1);
                var ept2 = arc2.GetEndPoint(1);
                if (ept1.DistanceTo(ept2) < FM_PointSets.distancedx)
                    return;


                // This throw is caught below, logged, and leaves both arcs as they were.
                if (spt1.Z != ept1.Z || ept1.Z != spt2.Z || spt2.Z != ept2.Z)
                    throw new Exception("线不在同一个平面上");

                var mide1 = arc1.Evaluate(0.5, true);

                // L1 runs from the centre to arc1's midpoint; the point where it meets arc2
                // becomes the new third point for arc1.
                var L1 = Line.CreateBound(arc1.Center, mide1);
                IntersectionResultArray r1;
                if (L1.Intersect(arc2, out r1) != SetComparisonResult.Overlap)
                    return;

                // A hit on arc2 rebuilds arc1 from its own ends through that point.
                if (r1.Size > 0)
                    arc1 = Arc.Create(spt1, ept1, r1.get_Item(0).XYZPoint);
                else
                {
                    // Without a hit, the chords joining the two starts and the two ends are used:
                    // the midpoint of one chord is projected onto the other.
                    var Line1 = Line.CreateBound(spt1, spt2);
                    var Line2 = Line.CreateBound(ept1, ept2);
                    IntersectionResult p1;
                    IntersectionResultArray r2;
                    if (Line1.Project(Line2.Evaluate(0.5, true)) is var project && project != null)
                        p1 = project;
                    else if (Line2.Project(Line1.Evaluate(0.5, true)) is var project2 && project2 != null)
                        p1 = project2;
                    else
                        return;
                    // A parameter below 1 retries the projection in the other direction; if that
                    // is also below 1 the arcs stay unchanged.
                    if (p1.Parameter < 1)
                        p1 = Line2.Project(Line1.Evaluate(0.5, true));

                    if (p1.Parameter < 1) return;

                    // T1 starts at the projected point and runs away from arc1's centre for the
                    // point's own distance from it; where it crosses arc1 becomes the third point.
                    var T1 = Line.CreateBound(p1.XYZPoint, p1.XYZPoint + p1.XYZPoint - arc1.Center);
                    if (arc1.Intersect(T1, out r2) != SetComparisonResult.Overlap)
                        return;


                    arc1 = Arc.Create(spt1, ept1, r2.get_Item(0).XYZPoint);

                


                }


            }
            catch (Exception ex)
            {
                LogTrace.LogError(ExceptionExtend.GetMessage(ex));
            }
        }




        /// <summary>
        /// 取曲线.终点的中点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetMidPt(this Curve curve)
        {
            // A null curve, an unbound curve or any exception gives null without logging.
            try
            {
                if (curve == null)
                    return null;
                if (!curve.IsBound)
                    return null;
                // This is the midpoint of the chord between the ends, not a point on the curve:
                // for a half circle of radius 2 it is the centre, 2 away from the arc.
                return (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2.0;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 取曲线.终点的中点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetMidPt(List<Curve> curves)
        {
            // Blends the chord midpoints of the curves, each weighted by its length. An empty
            // list, a null entry or a total length below 1e-7 gives null; a single curve gives its
            // own chord midpoint.
            if (curves == null || curves.Count <= 0)
                return null;
            if (curves.Count == 1)
                return curves.FirstOrDefault().GetMidPt();

            XYZ pt1 = null;
            var doneLength = 0.0;

            var length = 0.0;
            foreach (var curve in curves)
            {
                if (curve == null)
                    return null;
                length += curve.Length;
            }
            if (length < 1e-7)
                return null;
            // Example: two curves of length 2 and 6 with chord midpoints A and B. After the first,
            // pt1 is A; after the second, doneLength is 8 and pt1 is (2A + 6B) / 8 in X and Y.
            for (int i = 0; i < curves.Count; i++)
            {
                var curvei = curves[i];
                var lengthi = curvei.Length;
                doneLength += lengthi;
                if (pt1 == null)
                {
                    pt1 = curvei.GetMidPt();
                }
                else
                {
                    var pt2 = curvei.GetMidPt();
                    // When the rest of the list has almost no length, this curve's midpoint
                    // replaces the running point instead of being blended.
                    if ((length - lengthi) < 1e-7)
                    {
                        pt1 = pt2;
                    }
                    else
                    {
                        // The running point is the length-weighted mean of the chord midpoints so
                        // far. Z is forced to 0.
                        pt1 = new XYZ((pt1.X * (doneLength - lengthi) + pt2.X * lengthi) / doneLength,
                       (pt1.Y * (doneLength - lengthi) + pt2.Y * lengthi) / doneLength, 0);
                    }


                }
            }
            return pt1;
        }


        /// <summary>
        /// 如果spt-ept 不同方向,就取补
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Arc GetSubArc(XYZ spt, XYZ ept, Arc sourArc)
        {
            // Builds an arc on sourArc's circle from spt to ept, taking its third point from
            // sourArc's tessellation; failures are logged and give null.
            try
            {
                var _spt = sourArc.Evaluate(0, true);
                // a1 and a2 are the angles about the normal from the requested start and end radii
                // to the source start and end radii; a3 runs from the radius opposite the source
                // midpoint to the source start.
                var a1 = (spt - sourArc.Center).Normalize().AngleOnPlaneTo((_spt - sourArc.Center).Normalize(), sourArc.Normal);

                var _ept = sourArc.Evaluate(1, true);
                var a2 = (ept - sourArc.Center).Normalize().AngleOnPlaneTo((_ept - sourArc.Center).Normalize(), sourArc.Normal);

                var _mid = sourArc.Evaluate(0.5, true);
                var a3 = (sourArc.Center - _mid).Normalize().AngleOnPlaneTo((_spt - sourArc.Center).Normalize(), sourArc.Normal);

                // The angles from the requested points to the source start and source end having
                // different signs means spt→ept runs the other way round the source arc. In that
                // case the complementary arc is built from a tessellated point on the opposite
                // side. A start angle of 0 (spt is the source start) is not reversed order.
                bool bReversed = a1 != 0 && Math.Sign(a1) != Math.Sign(a2);
                if (bReversed)
                {
                    // An end angle below 5e-3 radians treats ept as the source end: the arc is not
                    // reversed, and with a3 nonnegative ept is reset to the exact source end
                    // point.
                    if (Math.Abs(a2) < 5e-3)
                    {
                        bReversed = false;
                        //看第三象限
                        if (a3 >= 0)
                        {
                            ept = sourArc.Evaluate(1, true);
                        }
                    }
                    if (bReversed)
                    {
                        // Sub-arcs whose ends lie closer to the source ends, along the arc, than
                        // the minimum arc length are rejected with null.
                        if (Math.Abs(a2) * sourArc.Radius < MathTool.mmToRevit(TransCommon.MINARCLENGTH))
                            return null;
                        if (Math.Abs(a1) * sourArc.Radius < MathTool.mmToRevit(TransCommon.MINARCLENGTH))
                            return null;
                        // In the reversed case the side test has the opposite sign, picking a
                        // tessellated point on the other side of the chord.
                        return Arc.Create(spt, ept, sourArc.Tessellate().Where(p => p.DistanceTo(spt) > MathTool.Epsilon && p.DistanceTo(ept) > MathTool.Epsilon && (p - spt).Normalize().CrossProduct((p - ept).Normalize()).DotProduct(sourArc.Normal) > 0).ToList()[0]);
                    }

                }


                // A negative side selects tessellated points on the arc strictly between spt and ept
                // in the normal's rotation sense.
                return Arc.Create(spt, ept, sourArc.Tessellate().Where(p => p.DistanceTo(spt) > MathTool.Epsilon && p.DistanceTo(ept) > MathTool.Epsilon && (p - spt).Normalize().CrossProduct((p - ept).Normalize()).DotProduct(sourArc.Normal) < 0).ToList()[0]);
            }
            catch (Exception ex)
            {
                LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                return null;
            }

        }

        /// <summary>
        ///把P点移到XOY面上作为NEW_P
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Get2DPtAtXOY(XYZ pt)
        {
            // A point within 1e-9 of Z = 0 is returned as the same instance; any other gets a new
            // point with Z set to 0.
            if (Math.Abs(pt.Z) < 1e-9)
                return pt;
            return new XYZ(pt.X, pt.Y, 0);
        }

        /// <summary>
        ///查找曲线.中点(ZVal,不一定是Z=0的中点) 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetMidPtY(Curve curve)
        {
            // Unlike GetMidPt, this evaluates the curve at normalized parameter 0.5, so the point
            // lies on the curve and keeps its Z; errors are logged and give null.
            if (curve == null)
                return null;
            try
            {
                if (!curve.IsBound)
                    return null;
                return curve.Evaluate(0.5, true);
            }
            catch (Exception ex)
            {
                LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                return null;
            }
        }

        /// <summary>
        /// 把曲线移到XOY面上作为平面图边界
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve Get2DCurveAtXOY(Curve curve)
        {
            if (curve == null)
                return null;
            // A curve with both ends within 1e-9 of Z = 0 is returned as is, whatever its type.
            if (Math.Abs(curve.GetEndPoint(0).Z) < 1e-9
                && Math.Abs(curve.GetEndPoint(1).Z) < 1e-9)
                return curve;
            if (curve is Line)
            {
                // Lines are rebuilt from their ends with Z set to 0.
                var line = curve.Clone() as Line;
                return Line.CreateBound(Get2DPtAtXOY(line.GetEndPoint(0)), Get2DPtAtXOY(line.GetEndPoint(1)));
            }
            if (curve is Arc)
            {
                // A drawn circle (unbound) has one point for both ends: it is moved down whole.
                if (!curve.IsBound)
                    return MoveCurve2Zval(curve, 0);
                try
                {

                    var p1 = curve.GetEndPoint(0);
                    var p2 = curve.GetEndPoint(1);
                    var p0 = curve.Origin();
                    // Each end is pushed along its radius to exactly the radius from the centre
                    // before flattening. The arc is then rebuilt through the flattened ends and
                    // the flattened midpoint; a failed Arc.Create is logged and gives null.
                    p1 = (p1 - p0).Normalize() * curve.Radius() + p0;
                    p2 = (p2 - p0).Normalize() * curve.Radius() + p0;
                    return Arc.Create(Get2DPtAtXOY(p1), Get2DPtAtXOY(p2), Get2DPtAtXOY(curve.Evaluate(0.5, true)));
                }
                catch (Exception ex)
                {
                    LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                    return null;
                }
            }

            // Curve types other than Line and Arc that are not already flat give null.
            return null;
        }

        /// <summary>
        /// 2D曲线 把曲线移到XOY面上作为平面图边界
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve MoveCurve2Zval(Curve curve, double Zval)
        {
            // Same rebuilding as Get2DCurveAtXOY, but onto the plane Z = Zval; a null curve or an
            // unsupported type gives null.
            if (curve == null)
                return null;
            var spt = curve.GetEndPoint(0);
            var ept = curve.GetEndPoint(1);
            // A curve already at Zval is returned unchanged.
            if (Math.Abs(spt.Z - Zval) < 1e-9 && Math.Abs(ept.Z - Zval) < 1e-9)
                return curve;
            if (curve is Line)
                return Line.CreateBound(new XYZ(spt.X, spt.Y, Zval), new XYZ(ept.X, ept.Y, Zval));
            if (curve is Arc)
            {
                if (!curve.IsBound)
                    return curve.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, Zval - curve.Origin().Z)));
                try
                {

                    var p1 = curve.GetEndPoint(0);
                    var p2 = curve.GetEndPoint(1);
                    var p0 = curve.Origin();
                    p1 = (p1 - p0).Normalize() * curve.Radius() + p0;
                    p2 = (p2 - p0).Normalize() * curve.Radius() + p0;
                    var midPt = curve.Evaluate(0.5, true);
                    return Arc.Create(new XYZ(p1.X, p1.Y, Zval), new XYZ(p2.X, p2.Y, Zval), new XYZ(midPt.X, midPt.Y, Zval));
                }
                catch (Exception ex)
                {
                    LogTrace.LogError(ExceptionExtend.GetMessage(ex));
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// 线两端延伸
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetExtensionCurve(this Curve curve, double dStart_Revit, double dEnd_Revit)
        {
            // Lengthens the curve by dStart_Revit before its start and by dEnd_Revit past its end,
            // in internal length units; negative values shorten it. Both zero returns the same
            // curve, and types other than Line and Arc give null.
            if (Math.Abs(dEnd_Revit) == 0 && Math.Abs(dStart_Revit) == 0)
                return curve;
            if (curve is Line)
                return GetExtensionLine(curve as Line, dStart_Revit, dEnd_Revit);
            if (curve is Arc)
                return GetExtensionArc(curve as Arc, dStart_Revit, dEnd_Revit);
            return null;
        }

        /// <summary>
        /// 线两端延伸
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Arc GetExtensionArc(this Arc arc, double dStart_Revit, double dEnd_Revit)
        {
            if (Math.Abs(dEnd_Revit) == 0 && Math.Abs(dStart_Revit) == 0)
                return arc;

            var pc = arc.Center;
            var spt = arc.GetEndPoint(0);
            var ept = arc.GetEndPoint(1);
            var normal = arc.Normal;

            // The ends are rotated about the centre by the extension over the radius, the start
            // backwards and the end forwards, so each distance is measured along the arc. Example:
            // radius 2 and dStart_Revit 1 turn the start back by 0.5 radians.
            var p1 = Transform.CreateRotationAtPoint(normal, -dStart_Revit / arc.Radius, pc).OfPoint(spt);
            var p2 = Transform.CreateRotationAtPoint(normal, dEnd_Revit / arc.Radius, pc).OfPoint(ept);
            // The middle point turns by half the difference, so it stays at the middle of the new
            // arc.
            var pm = Transform.CreateRotationAtPoint(normal, (dEnd_Revit - dStart_Revit) / 2.0 / arc.Radius, pc).OfPoint(arc.Evaluate(0.5, true));
            try
            {
                // If Arc.Create throws, for example because the new ends coincide, null is
                // returned.
                return Arc.Create(p1, p2, pm);
            }
            catch (Exception ex) { return null; }

        }
        /// <summary>
        /// 线两端延伸
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetExtensionLine(this Line line, double dStart_Revit, double dEnd_Revit)
        {
            if (Math.Abs(dEnd_Revit) == 0 && Math.Abs(dStart_Revit) == 0)
                return line;
            var spt = line.GetEndPoint(0);
            var ept = line.GetEndPoint(1);
            var oldLength = line.Length;
            // p1 is spt moved away from ept by dStart_Revit, that is spt + (spt −
            // ept)·dStart/Length. Example: a line from 0 to 10 with dStart_Revit 2 gives p1 =
            // 1.2·0 − 0.2·10 = −2; p2 moves ept the same way.
            var p1 = ((1 + dStart_Revit / oldLength) * spt
                + (-dStart_Revit / oldLength) * ept);
            var p2 = ((1 + dEnd_Revit / oldLength) * ept
                + (-dEnd_Revit / oldLength) * spt);
            return Line.CreateBound(p1, p2);
        }

        /// <summary>
        /// 拆分线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> SplitCurveByListCurves(Curve curve, Plane plane, List<Curve> listCurves)
        {
            Curve proj = null;
            List<XYZ> listPt;
            // A curve that does not project, such as an arc not parallel to the plane or a line
            // collapsing to a point, is returned whole.
            proj = curve.BeProjectedByCurve(plane).Cast<Curve>().ToList().FirstOrDefault();
            if (proj == null)
                return new List<Curve> { curve };
            // The projected ends join the candidate points; SplitCurveByListPts drops points
            // within 5 mm of the curve's ends and points not lying on the curve.
            listPt = new List<XYZ>() { proj.GetEndPoint(0), proj.GetEndPoint(1) };
            foreach (var item in listCurves)
            {
                var proji = item.BeProjectedByCurve(plane).Cast<Curve>().ToList().FirstOrDefault();
                if (proji == null)
                    continue;
                // Only an Overlap result is read for crossing points; any other result adds
                // nothing.
                if (proji.Intersect(proj, out IntersectionResultArray re) != SetComparisonResult.Overlap)
                    continue;
                var reArr = re.Cast<IntersectionResult>().ToList();
                if (reArr.Count == 0)
                {

                    continue;
                }
                foreach (var xyz in reArr)
                {
                    listPt.Add(xyz.XYZPoint);
                }

            }
            // The split runs on the original curve, not on its projection, so cut points are kept
            // only where they lie on the original curve within the split's tolerances.
            return SplitCurveByListPts(curve, listPt);
        }

        /// <summary>
        /// 拆分线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> SplitCurveByListCurves(Curve planeCurve, List<Curve> listCurves)
        {
            var result = new List<Curve>();
            // Projects onto the plane Z = 0 through the origin. BeProjectedByCurve gives at most
            // one curve, so the loop runs at most once, and an unprojectable curve yields an empty
            // list.
            var planecurves = planeCurve.BeProjectedByCurve(XYZ.Zero, XYZ.BasisZ).Cast<Curve>().ToList();
            List<XYZ> listPt = new List<XYZ>();
            foreach (var curve in planecurves)
            {
                listPt.Add(curve.GetEndPoint(0));
                listPt.Add(curve.GetEndPoint(1));
                foreach (var item in listCurves)
                {
                    var proji = item.BeProjectedByCurve(XYZ.Zero, XYZ.BasisZ).Cast<Curve>().ToList().FirstOrDefault();
                    if (proji == null)
                        continue;
                    if (proji.Intersect(curve, out IntersectionResultArray re) != SetComparisonResult.Overlap)
                        continue;
                    var reArr = re.Cast<IntersectionResult>().ToList();
                    if (reArr.Count == 0)
                    {
                        continue;
                    }
                    foreach (var xyz in reArr)
                    {
                        listPt.Add(xyz.XYZPoint);
                    }
                }
                // Here the projected curve itself is split, so the pieces lie on Z = 0.
                result.AddRange(SplitCurveByListPts(curve, listPt));
            }
            return result;
        }

        /// <summary>
        /// 拆分线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> SplitCurveByListPts(Curve curve, List<XYZ> listPts)
        {
            // Splits the curve at the given points and returns the pieces in order from the start;
            // a curve with no usable point comes back whole in a one-item list.
            var result = new List<Curve>();
            var pts = new List<XYZ>();
            var _5mm = MathTool.mmToRevit(5.0);
            var spt = curve.GetEndPoint(0);
            var ept = curve.GetEndPoint(1);

            foreach (var pt in listPts)
            {
                // Points within 5 mm of either end, or of a point already kept, are dropped, so
                // duplicates and end points do not produce near-zero pieces.
                if (pt.DistanceTo(spt) < _5mm || pt.DistanceTo(ept) < _5mm)
                    continue;

                if (pts.Exists(p => p.DistanceTo(pt) < _5mm))
                    continue;

                if (curve is Line line)
                {
                    // On a line, a point is kept when its clamped foot is within 5 mm of it, and
                    // the foot is stored in its place.
                    if (!OperatePositionInLine(pt, line, out XYZ _pt, MathTool.mmToRevit(5)))
                        continue;
                    pts.Add(_pt);
                    continue;
                }
                else if (curve is Arc arc)
                {
                    // On an arc, the point must lie on the circle and in its plane within
                    // MathTool.Epsilon and inside the sweep; the nearest arc point is stored.
                    if (!OperatePositionInArc(pt, ref arc, out XYZ _pt, out double rate))
                        continue;
                    pts.Add(_pt);
                    continue;
                }
                // Curve types other than Line and Arc throw.
                throw new Exception("线类型错误");
            }
            if (pts.Count == 0)
                return new List<Curve> { curve };
            if (curve is Line)
                pts.Sort((a, b) => a.DistanceTo(spt).CompareTo(b.DistanceTo(spt)));
            else
            {
                var center = curve.Origin();
                var sDir = (center - spt).Normalize();
                var nomal = (curve as Arc).Normal;

                // sDir and each point's vector both point towards the centre, so their angle about
                // the normal equals the angle from the start radius to the point's radius, and the
                // points sort in the arc's direction.
                pts.Sort((a, b) =>
                 {
                     var ar = (center - a).Normalize();
                     var br = (center - b).Normalize();
                     var aS = sDir.AngleOnPlaneTo(ar, nomal);
                     var bS = sDir.AngleOnPlaneTo(br, nomal);
                     return aS.CompareTo(bS);
                 });
            }
            pts.Insert(0, spt);
            pts.Add(ept);
            for (int i = 0; i < pts.Count - 1; i++)
            {
                var subCurve = GetSubCurve(pts[i], pts[i + 1], curve);
                // GetSubCurve gives null for arcs it cannot build; those stretches are left out of
                // the result.
                if (subCurve == null)
                    continue;
                result.Add(subCurve);
            }
            return result;
        }

        /// <summary>
        /// 两点之间线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetSubCurve(XYZ pt1, XYZ pt2, Curve curve)
        {
            // For a line, the result is the straight segment between the two points as given.
            if (curve is Line)
                return Line.CreateBound(pt1, pt2);
            if (curve is Arc)
            {
                var spt = curve.GetEndPoint(0);
                var dir = (spt - curve.Origin()).Normalize();
                var nomal = (curve as Arc).Normal;
                var dir1 = (pt1 - curve.Origin()).Normalize();
                var dir2 = (pt2 - curve.Origin()).Normalize();
                // The points are swapped so pt1 comes first in angle from the arc start (a circle's
                // end, its start again, comes last). The third point is pt1 turned by half the
                // angle from pt1 to pt2 about the centre.
                if (dir.AngleOnPlaneTo(dir1, nomal) > dir.AngleOnPlaneTo(dir2, nomal) && (curve.IsBound || !pt2.IsAlmostEqualTo(spt)))
                {
                    var pt = pt1;
                    pt1 = pt2;
                    pt2 = pt;
                }
                try
                {
                    // Example: with pt1 at angle 0 and pt2 at π/2 about the normal, the third
                    // point is pt1 turned by π/4. A failed Arc.Create gives null.
                    return
                        Arc.Create(pt1, pt2, Transform.CreateRotationAtPoint(nomal, (pt1 - curve.Origin()).AngleOnPlaneTo(pt2 - curve.Origin(), nomal) / 2, curve.Origin()).OfPoint(pt1));
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// 2D线向平面方向延伸至边界
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetExCurve(this Curve curve, XYZ pt, out bool bEx2Start)
        {
            // Moves the curve to Z = 0 and lengthens it at the end facing pt, by 1 mm for lines or
            // 0.1 mm along the arc for arcs; bEx2Start reports which end moved.
            curve = CurveExtend.Get2DCurveAtXOY(curve);
            // Null after this step, such as an unsupported type not already at Z = 0, throws.
            if (curve == null)
                throw new Exception(ExTransCommon.ERROR_LINE_NULL);
            var spt = curve.GetEndPoint(0);
            var ept = curve.GetEndPoint(1);

            if (curve is Line line)
            {

                var dir = ept - spt;
                if (dir.IsZeroLength()) throw new Exception(ExTransCommon.ERROR_CURVE_ZERO_LENGTH);
                try
                {
                    // The signed XY angle between the line's direction and the vector from its
                    // start to pt decides the end: within 90 degrees the end is lengthened,
                    // otherwise the start. Example: a line from (0,0) to (10,0) with pt at (-5,1)
                    // gives about 169 degrees, so the start is lengthened.
                    if (Math.Abs(dir.XYZClacArc(pt - spt)) <= 0.5 * Math.PI)
                    {
                        bEx2Start = false;
                        return line.GetExtensionLine(0, MathTool.mmToRevit(1));
                    }

                    bEx2Start = true;
                    return line.GetExtensionLine(MathTool.mmToRevit(1), 0);
                }
                catch
                {
                    // Any failure in the extension is rethrown with
                    // ExTransCommon.ERROR_CANNOT_CREATE_LINE, and the inner exception is not
                    // passed on.
                    throw new Exception(ExTransCommon.ERROR_CANNOT_CREATE_LINE);
                }

            }




            if (curve is Arc)
            {
                var p0 = curve.Origin();
                var dir1 = (spt - p0).Normalize();
                var dir2 = (ept - p0).Normalize();
                var dir = (pt - p0).Normalize();

                var radian1 = dir1.XYZClacArc(dir);
                var radian2 = dir2.XYZClacArc(dir);

                var spance_mm = MathTool.mmToRevit(0.1);

                // pt's radius within 90 degrees of the start radius but more than 90 degrees from
                // the end radius picks the start; the mirrored case picks the end.
                if (Math.Abs(radian1) < Math.PI / 2 && Math.Abs(radian2) > Math.PI / 2)
                {
                    bEx2Start = true;
                    return curve.GetExtensionCurve(spance_mm, 0);
                }

                if (Math.Abs(radian1) > Math.PI / 2 && Math.Abs(radian2) < Math.PI / 2)
                {
                    bEx2Start = false;
                    return curve.GetExtensionCurve(0, spance_mm);
                }

                //判断方向: the trial points are the start and the end, each extended along the arc.
                var sptEx = curve.GetExtensionCurve(spance_mm, 0).GetEndPoint(0);
                var eptEx = curve.GetExtensionCurve(0, spance_mm).GetEndPoint(1);

                // Otherwise, the end whose slightly extended point lies nearer to pt is
                // lengthened.
                bEx2Start = Math.Abs((sptEx - pt).GetLength()) < Math.Abs((eptEx - pt).GetLength());
                if (bEx2Start)
                    return curve.GetExtensionCurve(spance_mm, 0);
                else
                    return curve.GetExtensionCurve(0, spance_mm);
            }
            // Reached only by a curve already at Z = 0 that is neither a line nor an arc.
            throw new Exception("异常");
        }

        /// <summary>
        /// 计算点与线关系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsProjectPtOnLine(XYZ pt, Line line, double dol_mm = 5)
        {
            var spt = line.GetEndPoint(0);
            var dir0 = (line.GetEndPoint(1) - spt);
            var length0 = dir0.GetLength();
            var n = dir0 / length0;
            var pt_spt = (pt - spt);
            // Only the position of pt's projection along the line's direction is tested, against
            // the ends widened by dol_mm millimetres; the distance from the line is not checked. A
            // point 3 units to the side of the middle of a line returns true.
            var dis = pt_spt.DotProduct(n);

            var tol = MathTool.mmToRevit(dol_mm);
            if (dis < -tol)
                return false;

            return dis <= length0 + tol;
        }

        /// <summary>
        /// 判断是否共线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallel(List<Line> listLines)
        {
            // The reference direction runs from the first line's start to the last line's end, and
            // each line after the first must point the same way within IsAlmostEqualTo's
            // tolerance, so a line running backwards gives false. The first line's own direction
            // is not compared, and an empty list throws on index 0.
            var spt = listLines[0].GetEndPoint(0);
            var ept = listLines[listLines.Count - 1].GetEndPoint(1);

            var dir = (ept - spt).Normalize();

            for (int i = 1; i < listLines.Count; i++)
            {
                var line = listLines[i];
                if (!dir.IsAlmostEqualTo(line.Direction.Normalize()))
                    return false;
            }




            return true;
        }

        /// <summary>
        /// 两个线是否有重叠线段
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetCommonSubLine(List<Line> listLines)
        {
            // Starts from the first line's ends and replaces them with the midpoints of the inner
            // stretches found for the other lines, taken in order of stretch length.
            var _5mm = MathTool.mmToRevit(5);

            var line = listLines[0];

            var spt = line.GetEndPoint(0);
            var ept = line.GetEndPoint(1);

            var pt_projects = new List<Tuple<XYZ, XYZ, double>>();

            foreach (var item in listLines)
            {
                // Each line is identified by where the point at raw parameter 0.5 of the first
                // line projects onto it; a line whose projection falls within 5 mm of one already
                // seen is skipped.
                var proj = item.Project(line.Evaluate(0.5, false));
                if (pt_projects.Exists(p => p.Item1.DistanceTo(proj.XYZPoint) < _5mm) == true)
                    continue;
                // The line's two ends and their projections onto the first line are sorted by
                // distance from its start; the middle two give the stretch's midpoint (Item2) and
                // length (Item3).
                var pt_projs = new List<XYZ> { item.GetEndPoint(0), item.GetEndPoint(1), line.Project(item.GetEndPoint(0)).XYZPoint,
                    line.Project(item.GetEndPoint(1)).XYZPoint };
                pt_projs.Sort((p1, p2) => p1.DistanceTo(spt).CompareTo(p2.DistanceTo(spt)));
                pt_projects.Add(new Tuple<XYZ, XYZ, double>(proj.XYZPoint, (pt_projs[1] + pt_projs[2]) / 2.0, pt_projs[1].DistanceTo(pt_projs[2])));
            }

            // Shorter stretches are handled first.
            pt_projects.Sort((a, b) => a.Item3.CompareTo(b.Item3));

            foreach (var item in pt_projects)
            {
                // Each midpoint replaces the start when it is more than 5 mm from it, otherwise
                // the end when it is more than 5 mm from that; a midpoint near both changes
                // nothing.
                if (spt.DistanceTo(item.Item2) > _5mm)
                {
                    spt = item.Item2;
                    continue;
                }
                if (ept.DistanceTo(item.Item2) > _5mm)
                {
                    ept = item.Item2;
                    continue;
                }
            }

            return Line.CreateBound(spt, ept);
        }



        /// <summary>
        /// 圆曲线分为两个半圆圆弧,不是圆弧返回 false
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetCircle2Arc(this Arc circle, out Arc arc1, out Arc arc2)
        {
            arc1 = null;
            arc2 = null;
            try
            {
                // A full circle (a drawn circle is unbound) has Length/Radius of 2π (about 6.28), so
                // the threshold 6 accepts only curves sweeping more than about 344 degrees. Anything
                // shorter is treated as an ordinary arc and left alone.
                if (circle.Length / circle.Radius < 6)
                    return false;

                var spt = circle.GetEndPoint(0);
                var dir = (spt - circle.Origin()).Normalize();
                var r1 = circle.Origin() + (dir * -circle.Radius);
                var side = circle.Normal.CrossProduct(dir) * circle.Radius;

                // The two halves meet at spt and at the opposite point r1; arc1 passes through the
                // quarter point ahead of spt, arc2 through the one behind it.
                arc1 = Arc.Create(spt, r1, circle.Origin() + side);
                arc2 = Arc.Create(r1, spt, circle.Origin() - side);
                return true;
            }
            catch (Exception ex)
            {
                // If the second Arc.Create throws, arc1 stays set while false is returned.
                return false;
            }
        }

        /// <summary>
        ///判断曲线是否为超过一半的圆弧
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCircle(this Curve curve)
        {
            // Non-arcs give false. An arc passes only when its sweep, Length / Radius, reaches 6
            // radians, the same test GetCircle2Arc uses, so a half circle (π) gives false.
            if (!(curve is Arc))
                return false;
            var arc = curve as Arc;

            if (arc.Length / arc.Radius < 6)
                return false;
            return true;
        }

        /// <summary>
        /// 将整圆拆分为两段圆弧
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ProcessCircle(ref List<Curve> allCurves)
        {
            // Each circle found is removed and its two halves are appended after the remaining
            // curves, so the list order changes; lines are left in place.
            var subcurves = new List<Curve>();
            allCurves.RemoveAll(p =>
            {
                // Any curve that is not a Line is cast to Arc. A curve of another type gives null
                // here; the call on it fails inside its try and returns false, so the curve stays.
                if (p is Line)
                    return false;
                if ((p as Arc).GetCircle2Arc(out Arc arc1, out Arc arc2))
                {
                    subcurves.Add(arc1);
                    subcurves.Add(arc2);
                    return true;
                }
                return false;
            });
            if (subcurves.Count > 0)
                allCurves.AddRange(subcurves);
        }

        /// <summary>
        /// Measures dir's angle from xDirection about normal. Within 1e-4 of 0, arci is shortened
        /// by 1 mm at the chosen end (the start when bStart) and the moved point's angle is read;
        /// above π, 2π is returned. Example: an arc turning counter-clockwise about +Z and ending
        /// on +X has its moved end just short of 2π, so that end counts as 2π.
        /// </summary>
        static double GetRadians(XYZ dir, bool bStart, XYZ xDirection, XYZ normal, XYZ center, Arc arci)
        {
            var degree = xDirection.AngleOnPlaneTo(dir, normal);
            if (Math.Abs(degree) < 1e-4)
            {
                var span_A = -MathTool.mmToRevit(1);
                var arc1 = CurveExtend.GetExtensionArc(arci, bStart ? span_A : 0, bStart ? 0 : span_A);
                var pt1 = bStart ? arc1.GetEndPoint(0) : arc1.GetEndPoint(1);
                var dir2 = (pt1 - center).Normalize();
                var degree2 = xDirection.AngleOnPlaneTo(dir2, normal);
                if (degree2 > Math.PI)
                    return 2 * Math.PI;
            }
            return degree;
        }

        /// <summary>
        /// 点在线上的位置: the foot of pt on the unbound line, clamped to the segment; true when pt
        /// lies on the segment within tol.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OperatePositionInLine(XYZ pt, Line line, out XYZ ptOnLine, double tol = MathTool.Epsilon)
        {
            var spt = line.GetEndPoint(0);
            var dir = line.Direction;
            // t is the projection length clamped to [0, Length]. Example: line (0,0,0)-(10,0,0)
            // and pt (12,1,0) give t = 10 and ptOnLine (10,0,0), about 2.24 from pt, so the result
            // is false for small tol.
            var t = Math.Max(0, Math.Min(line.Length, (pt - spt).DotProduct(dir)));
            ptOnLine = spt + dir * t;
            return ptOnLine.DistanceTo(pt) <= tol;
        }

        /// <summary>
        /// 点在弧上的位置: the point of the arc nearest to pt and the angle from the arc start to
        /// pt's radius along the arc; true when pt lies on the arc.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OperatePositionInArc(XYZ pt, ref Arc arc, out XYZ ptOnArc, out double degree)
        {
            var center = arc.Center;
            var spt = arc.GetEndPoint(0);
            // degree lies in [0, 2π), as AngleOnPlaneTo returns it, so a point slightly before the
            // start reads as nearly a full turn and fails the sweep test.
            degree = (spt - center).AngleOnPlaneTo(pt - center, arc.Normal);
            var sweep = arc.Length / arc.Radius;
            // ptOnArc is the nearest point of the arc and is set even when the method returns
            // false.
            ptOnArc = arc.Project(pt).XYZPoint;
            return degree <= sweep + 1e-9 && Math.Abs(pt.DistanceTo(center) - arc.Radius) <= MathTool.Epsilon
                && Math.Abs((pt - center).DotProduct(arc.Normal)) <= MathTool.Epsilon;
        }

        /// <summary>
        /// 将点移到弧上
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OperatePositionInArc(ref Arc arc, XYZ pt, out XYZ ptOnArc)
        {
            // Wraps the other overload and discards the angle.
            return OperatePositionInArc(pt, ref arc, out ptOnArc, out double degree);
        }

        /// <summary>
        /// 两曲线是否重叠: one lies within the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOverlopCurve(Curve curve1, Curve curve2)
        {
            // Intersect without results reports Subset, Superset or Equal when one curve lies
            // within the other; meeting at points (Overlap) or no contact (Disjoint) gives false.
            var result = curve1.Intersect(curve2);
            return result == SetComparisonResult.Subset || result == SetComparisonResult.Superset || result == SetComparisonResult.Equal;
        }

        /// <summary>
        /// 圆心 of an arc, the origin of a line.
        /// </summary>
        public static XYZ Origin(this Curve curve)
        {
            // Curves other than arcs and lines give null.
            return curve is Arc arc ? arc.Center : (curve as Line)?.Origin;
        }

        public static double Radius(this Curve curve)
        {
            // Non-arcs give 0; HasGap applies the radius only to arcs.
            return curve is Arc arc ? arc.Radius : 0;
        }

        /// <summary>
        /// 点投影在弧上: the projection lies within tol of pt; rate is its normalized parameter.
        /// </summary>
        public static bool IsProjectPtOnArc(this Arc arc, XYZ pt, out XYZ ptOnArc, out double rate, double tol)
        {
            // Project gives the nearest point on the arc, so an end of the arc can be the result;
            // tol is a length in internal units, passed here from mmToRevit.
            var result = arc.Project(pt);
            ptOnArc = result.XYZPoint;
            rate = arc.ComputeNormalizedParameter(result.Parameter);
            return result.Distance <= tol;
        }

        public static double GetRateOnArc(this Arc arc, XYZ pt)
        {
            // The normalized parameter of the nearest arc point: 0 at the start, 1 at the end.
            return arc.ComputeNormalizedParameter(arc.Project(pt).Parameter);
        }

        /// <summary>
        /// 两向量夹角(弧度), signed about +Z, in (−π, π].
        /// </summary>
        public static double XYZClacArc(this XYZ dir1, XYZ dir2)
        {
            // AngleOnPlaneTo gives [0, 2π), and angles above π are shifted down by a full turn.
            // Example: 3π/2 becomes −π/2.
            var angle = dir1.AngleOnPlaneTo(dir2, XYZ.BasisZ);
            return angle > Math.PI ? angle - 2 * Math.PI : angle;
        }

        public static int SignInt(this double value)
        {
            // Math.Sign returns −1, 0 or 1 and throws ArithmeticException for NaN.
            return Math.Sign(value);
        }

        /// <summary>
        /// 曲线投影到平面
        /// </summary>
        public static IEnumerable BeProjectedByCurve(this Curve curve, Plane plane)
        {
            // Uses only the plane's origin and normal.
            return curve.BeProjectedByCurve(plane.Origin, plane.Normal);
        }

        public static IEnumerable BeProjectedByCurve(this Curve curve, XYZ origin, XYZ normal)
        {
            normal = normal.Normalize();
            // project drops a point onto the plane along the normal, which is normalized first so
            // the offset is a true distance.
            Func<XYZ, XYZ> project = p => p - normal * (p - origin).DotProduct(normal);
            if (curve is Line)
            {
                // A line along the normal collapses to a point, and SafeCreate's null becomes an
                // empty list.
                var line = SafeCreate(project(curve.GetEndPoint(0)), project(curve.GetEndPoint(1)));
                return line == null ? new List<Curve>() : new List<Curve> { line };
            }
            // An arc is handled only when its plane is parallel to the target plane, and it is
            // then moved along the normal by its centre's offset. Tilted arcs and other curve
            // types give an empty list.
            if (curve is Arc arc && arc.Normal.CrossProduct(normal).IsZeroLength())
                return new List<Curve> { curve.CreateTransformed(Transform.CreateTranslation(project(arc.Center) - arc.Center)) };
            return new List<Curve>();
        }
    }
}
