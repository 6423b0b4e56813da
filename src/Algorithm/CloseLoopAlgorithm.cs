/*
 * Turns Revit curves or point lists into flat 2D segments, runs the CRAlgorithms closed-region
 * analysis on them, and rebuilds each region's boundary as a Revit CurveLoop on the Z = 0 plane.
 * Data goes out through ReivtCurves2Entitys or ReivtPointLList2Entitys, which drop Z and turn arcs
 * into chords. It comes back through Entitys2ReivtCurves, which yields lines and three-point arcs.
 * A boundary holding an unbound curve makes the whole call return null, while a boundary whose
 * curves cannot be appended only drops that region. AdjustCloseProfilesPrecision and
 * ModelCurves2Curves stand apart from this pipeline: one snaps each curve's end onto a nearby next
 * start, the other reads the geometry of model curves.
 */
using HWGeomToolKit.Geom;
using HWGeomToolKit.GeomAlgorithms;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and can run in any order.
    /// </summary>
    public class CloseLoopAlgorithm
    {

        //以最大面积为标准，生成相关曲线闭合环
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CurveLoop> GetClosedRegions_Max(List<Curve> curves, bool bAdjustClose = false)
        {
            // Any curve that is neither Line nor Arc makes this list null.
            List<entity2> entitys = ReivtCurves2Entitys(curves);
            CRAlgorithms crAlgorithms = new CRAlgorithms();
            // bAdjustClose is passed on unchanged; the region search itself happens inside
            // CRAlgorithms.
            List<ClosedRegion> closedRegions = crAlgorithms.ClosedRegionsAnalysis(entitys, bAdjustClose);
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            foreach (ClosedRegion region in closedRegions)
            {
                // Boundaries come back at Z = 0 whatever elevation the input curves had, since
                // both conversions carry only X and Y.
                List<Curve> curveLoop = Entitys2ReivtCurves(region.ClosedRegionBoundaries());
                CurveLoop loop1 = new CurveLoop();
                // Starts false so that a region with no boundary curves is not added.
                bool bValidateCureLoop = false;
                foreach (Curve curve in curveLoop)
                {
                    // One unbound curve ends the whole method with null, discarding loops already
                    // gathered for earlier regions.
                    if (!curve.IsBound)
                    {
                        return null;
                    }
                    try
                    {
                        // Append throws when the curve does not start where the loop's last curve
                        // ends; the region is then dropped instead of failing the call.
                        loop1.Append(curve);
                        bValidateCureLoop = true;
                    }
                    catch
                    {
                        bValidateCureLoop = false;
                        break;
                    }
                }
                if(bValidateCureLoop)
                    curveLoops.Add(loop1);
            }

            // Can be empty when no region yields a valid loop; this overload does not turn that
            // into null.
            return curveLoops;
        }

        //对封闭区域的边线进行调整
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> AdjustCloseProfilesPrecision(List<Curve> closeProfile)
        {
            List<Curve> result = new List<Curve>();
            // Each input curve yields exactly one output curve, rebuilt or unchanged, so the
            // result has the same count and order as closeProfile, and an empty list gives an
            // empty result.
            for (int i = 0; i < closeProfile.Count; i++)
            {
                Curve curCur = closeProfile[i];
                // Tolerance in model units: a later curve counts as the neighbour only if its
                // start lies at most 1 away from this curve's end.
                double curDist = 1;
                bool bCurOk = false;
                int nextIndex = i + 1;
                // Scans forward from the next curve, with j == Count wrapping to index 0; the
                // first curve within tolerance is taken, not the nearest one.
                for (int j = nextIndex; j <= closeProfile.Count; j++)
                {
                    Curve nextCur = closeProfile[j % closeProfile.Count];

                    XYZ endPoint = curCur.GetEndPoint(1);
                    XYZ startPoint = nextCur.GetEndPoint(0);
                    double dis = endPoint.DistanceTo(startPoint);

                    // For example, a line ending at (5, 0, 0) followed by a curve starting at
                    // (5.2, 0, 0) gives a distance of 0.2, which passes, so the line is rebuilt to
                    // end at (5.2, 0, 0).
                    if (dis > curDist)
                        continue;

                    // Curves other than Line or Arc never set bCurOk, so the scan runs out and
                    // they are kept as they are.
                    if (bCurOk == false)
                    {
                        if (curCur is Line)
                        {
                            // Keeps the line's own start and moves only its end onto the
                            // neighbour's start.
                            result.Add(Line.CreateBound(curCur.GetEndPoint(0), startPoint));
                            bCurOk = true;
                        }
                        else if (curCur is Arc)
                        {
                            // The current arc is rebuilt through its own middle to end exactly at
                            // the next curve's start.
                            Arc arc = curCur as Arc;
                            XYZ arcStart = curCur.GetEndPoint(0);
                            XYZ arcMiddle = arc.Evaluate(0.5, true);
                            // If Arc.Create throws, bCurOk stays false and the scan moves on to
                            // the next candidate curve.
                            try
                            {
                                result.Add(Arc.Create(arcStart, startPoint, arcMiddle));
                                bCurOk = true;
                            }
                            catch
                            { }
                        }
                    }

                    if (bCurOk)
                    {
                        break;
                    }
                }

                // Nothing matched within tolerance, so the original curve is kept; the last curve
                // is matched against the first, which closes the profile.
                if (bCurOk == false)
                {
                    result.Add(curCur);
                }
            }
            return result;
        }

        //以所有对应的顶点序列生成相关闭合区域
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CurveLoop> GetClosedRegions_Max( List<List<XYZ>> pointGroups)
        {
            // Each point list is read as a closed polygon, so only straight segments reach the
            // analysis.
            List<entity2> entitys = ReivtPointLList2Entitys(pointGroups);
            CRAlgorithms crAlgorithms = new CRAlgorithms();
            // Called without the adjust flag, unlike the curve overload.
            List<ClosedRegion> closedRegions = crAlgorithms.ClosedRegionsAnalysis(entitys);
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            foreach (ClosedRegion region in closedRegions)
            {
                List<Curve> curveLoop = Entitys2ReivtCurves(region.ClosedRegionBoundaries());
                CurveLoop loop1 = new CurveLoop();
                foreach (Curve curve in curveLoop)
                {
                    if (!curve.IsBound)
                    {
                        return null;
                    }
                    try
                    {
                        loop1.Append(curve);
                    }
                    catch
                    {
                        // A region whose curves do not join is left out.
                        loop1 = null;
                        break;
                    }
                }
                if (loop1 != null)
                    curveLoops.Add(loop1);
            }
            // Unlike the curve overloads, finding no loop at all is reported as null rather than
            // as an empty list.
            if (curveLoops.Count == 0)
            {
                return null;
            }

            return curveLoops;
        }

        //以平面方向生成相关闭合区域
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CurveLoop> GetClosedRegions_Min(List<Curve> curves)
        {
            List<entity2> entitys = ReivtCurves2Entitys(curves);
            CRAlgorithms crAlgorithms = new CRAlgorithms();
            // Same pipeline as the curve overload of GetClosedRegions_Max, but called without the
            // adjust flag.
            List<ClosedRegion> closedRegions = crAlgorithms.ClosedRegionsAnalysis(entitys);
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            foreach (ClosedRegion region in closedRegions)
            {
                List<Curve> curveLoop = Entitys2ReivtCurves(region.ClosedRegionBoundaries());
                CurveLoop loop1 = new CurveLoop();
                foreach(Curve curve in curveLoop)
                {
                    if(!curve.IsBound)
                    {
                        return null;
                    }
                    try
                    {
                        loop1.Append(curve);
                    }
                    catch
                    {
                        // A region whose curves do not join is left out.
                        loop1 = null;
                        break;
                    }
                }
                if (loop1 != null)
                    curveLoops.Add(loop1);
            }
            
            // Returns an empty list, not null, when no region gives a loop; null still comes back
            // if any boundary curve is unbound.
            return curveLoops;
        }

        //将ModelCurve类转变为Curve类
        [MethodImpl(MethodImplOptions.NoInlining)]
         public static List<Curve> ModelCurves2Curves(List<ModelCurve> curves)
        {
            List<Curve> result = new List<Curve>();
            foreach (ModelCurve curve in curves)
            {
                // GeometryCurve gives each model curve's geometry; the output keeps the input
                // order.
                result.Add(curve.GeometryCurve);
            }
            return result;
        }

        //将切线list列表转变为实体list列表，例如：line，arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<entity2> ReivtCurves2Entitys(List<Curve> curves)
        {
            List<entity2> entitys = new List<entity2>();
            foreach (Curve curve in curves)
            {
                // A line adds one segment and an arc several chords, so the entity count can
                // exceed the curve count.
                List<entity2> entity = ReivtCurve2Entity(curve);
                if (entity == null )
                {
                    // One unsupported curve type voids the whole conversion, not just that curve.
                    return null;
                }

                entitys.AddRange(entity);
            }
            return entitys;
        }

        //将PointLList列表转变为实体list列表，例如：line，arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<entity2> ReivtPointLList2Entitys(List<List<XYZ>> pointGroups)
        {
            List<entity2> entitys = new List<entity2>();
            foreach (var ptLList in pointGroups)
            {
                // Segment i runs from point i to point i + 1, wrapping to point 0, so n points
                // give n segments: points 0, 1, 2 give 0-1, 1-2 and 2-0. A group of one point
                // gives a single segment from the point to itself.
                for (int i = 0; i < ptLList.Count; i++)
                {
                    // Only X and Y of each point are kept.
                    entitys.Add(new lineseg2(new point2(ptLList[i].X, ptLList[i].Y), new point2(ptLList[(i + 1) % ptLList.Count].X, ptLList[(i + 1) % ptLList.Count].Y)));
                }
            }
            return entitys;
        }

        //将实体List列表转变为切线的List列表，例如：line，arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Curve> Entitys2ReivtCurves(List<entity2> entitys)
        {
            List<Curve> curves = new List<Curve>();
            foreach(entity2 entity in entitys)
            {
                // An entity that is neither line nor arc makes the whole list null.
                Curve curve = Entity2ReivtCurve(entity);
                if(curve == null)
                {
                    return null;
                }
                curves.Add(curve);
            }
            return curves;
        }

        //将1个切线curve转变为实体Entity，例如：line，arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<entity2> ReivtCurve2Entity(Curve curve)
        {
            if (curve is Line)
            {
                var line = curve as Line;
                XYZ startPoint = line.GetEndPoint(0);
                XYZ endPoint = line.GetEndPoint(1);
                return new List<entity2>() { new lineseg2(new point2(startPoint.X, startPoint.Y), new point2(endPoint.X, endPoint.Y)) };
            }
            else if (curve is Arc)
            {
                Arc arc = curve as Arc;
                List<entity2> entitys = new List<entity2>();

                // Tessellate gives ordered points along the arc, so n points give n - 1 chord
                // segments; a full circle (unbound) also gets the chord back to its start.
                IList<XYZ> point = arc.Tessellate();
                for(int i = 0; i < point.Count - (arc.IsBound ? 1 : 0); i++)
                {
                    var xyz1 = point[i];
                    var xyz2 = point[(i + 1) % point.Count];
                    point2 p1 = new point2(xyz1.X, xyz1.Y);
                    point2 p2 = new point2(xyz2.X, xyz2.Y);
                    entitys.Add(new lineseg2(p1, p2));
                }
                return entitys;
            }
            return null;
        }

        //将1个实体Entity转变为切线curve，例如：line，arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Curve Entity2ReivtCurve(entity2 entity)
        {
            if (entity.isLine())
            {
                var line = entity as lineseg2;
                point2 start = line.mP1;
                point2 end = line.mP2;
                // Both ends are placed at Z = 0 by point2XYZ.
                return Line.CreateBound(point2XYZ(start), point2XYZ(end));
            }
            else if(entity.isARC())
            {
                arc2 arc = entity as arc2;
                point2 start = arc.StartPoint();
                point2 end = arc.EndPoint();
                point2 middle = arc.MiddlePoint();
                // Arc.Create takes start, end and a point on the arc, so the middle point fixes
                // which side the arc bulges to.
                return Arc.Create(point2XYZ(start), point2XYZ(end), point2XYZ(middle));
            }
            return null;
        }

        /// <summary>
        /// point2转换XYZ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ point2XYZ(point2 pt)
        {
            // Z is always 0, which puts every rebuilt boundary on the Z = 0 plane.
            return new XYZ(pt.x, pt.y, 0);
        }

        /// <summary>
        /// XYZ转换point2
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static point2 XYZ2point2(XYZ pt)
        {
            // Z is discarded, and the reverse conversion cannot restore it.
            return new point2(pt.X, pt.Y);
        }
    }
}
