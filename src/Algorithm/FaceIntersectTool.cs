/*
 * Clips the line where two planes meet to the parts that lie inside both planar Revit faces (holes
 * excluded) or inside both planar curve loops, and returns those parts as bound lines.
 * PlaneIntersect gives the unbound common line. ExporterIFCUtils.SortCurveLoops gives each face's
 * outer loops with their holes. Each loop becomes parameter ranges along the common line in two
 * ways: edges lying on the line, and spans between crossing points whose middle falls inside the
 * loop. CombineRanges then joins range sets by a keep rule, first outer ranges less hole ranges,
 * then face A with face B, using MinDistance, set from MathTool.mmToRevit(1), to drop and join
 * short pieces and to merge near crossing points.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using SybeZa.WriteLog;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 面求交工具
    /// 求交算法，施工中会经常用到，放到公共类里面，相当于一个算法库，避免重复造轮子
    /// </summary>
    public class FaceIntersectTool
    {
        /// <summary>
        /// 判断重复交点的最小距离
        /// </summary>
        public static double MinDistance = MathTool.mmToRevit(1);

        /// <summary>
        /// 两个平面求交，计算平面的交线
        /// </summary>
        /// <param name="planarFaceA"></param>
        /// <param name="planarFaceB"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> PlanarFaceIntersectPlanarFace(PlanarFace planarFaceA,
            PlanarFace planarFaceB)
        {
            var returnValue = new List<Curve>();

            // Both planes come from the faces' own origin and FaceNormal with no transform, so
            // they match the untransformed loops read below.
            Plane planeA = GetPlanarFaceRealPlane(planarFaceA);
            Plane planeB = GetPlanarFaceRealPlane(planarFaceB);
            // Unbound line shared by both planes, or null when the normals are parallel or its
            // construction throws; every range below is a parameter along this line.
            Line boundLine = PlaneIntersect(planeA, planeB);
            // A zero cross product means the normals are parallel. PlaneIntersect returns null in
            // that case, so this branch returns an empty list and the face loops are never read.
            bool isParallel = (planeA.Normal.CrossProduct(planeB.Normal)).IsZeroLength();
            if (isParallel)
            {
                if (boundLine != null)
                {
                    returnValue.Add(boundLine);
                }
                return returnValue;
            }

            // 开启口的信息
            var tupleLoopsA = GetPlanarFaceRealTupleCurveLoops(planarFaceA);
            // Each entry pairs one outer loop with its holes; the faces are read only after the
            // planes are known to cross.
            var tupleLoopsB = GetPlanarFaceRealTupleCurveLoops(planarFaceB);

            // 有平面相交交线 才进入求算
            if (boundLine != null)
            {
                // 求A的有效参数化范围
                var rangesA = ClaclulateRangeInPlanarFace(tupleLoopsA, boundLine, planarFaceA.FaceNormal);
                // 求B的有效参数化范围
                var rangesB = ClaclulateRangeInPlanarFace(tupleLoopsB, boundLine, planarFaceB.FaceNormal);

                // 求A与B共同的参数化范围
                List<Tuple<double, double>> rangesAB = CombineRanges(rangesA, rangesB, (inA, inB) => inA && inB);

                // Only pieces inside both faces survive. For example, face A covering 0–10 and
                // face B covering 5–20 cut the line at 0, 5, 10 and 20, and only 5–10 lies in
                // both. A face that only touches the line at a point gives a zero-length piece,
                // which is dropped as shorter than MinDistance.
                if (rangesAB.Any())
                {
                    foreach (Tuple<double, double> item in rangesAB)
                    {
                        // Evaluate with normalized false reads unnormalized parameters, the same
                        // kind the ranges were built from, so each range maps back to its two end
                        // points.
                        XYZ pt1 = boundLine.Evaluate(item.Item1, false);
                        XYZ pt2 = boundLine.Evaluate(item.Item2, false);
                        Line cutLine = Line.CreateBound(pt1, pt2);
                        returnValue.Add(cutLine);
                    }
                }
            }

            // Empty when the faces share no stretch of the common line.
            return returnValue;
        }

        /// <summary>
        /// 两个平面轮廓相交
        /// </summary>
        /// <param name="curveLoopA"></param>
        /// <param name="curveLoopB"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> PlanarCurveLoopIntersectPlanarCurveLoop(CurveLoop curveLoopA, CurveLoop curveLoopB)
        {
            var returnValue = new List<Curve>();

            // These loops carry no holes, so below each loop's ranges are used directly, with no
            // outer-less-hole step.
            Plane planeA = curveLoopA.GetPlane();
            Plane planeB = curveLoopB.GetPlane();
            Line boundLine = PlaneIntersect(planeA, planeB);
            // As in the face version, parallel planes have already made PlaneIntersect return
            // null, so this branch returns an empty list.
            bool isParallel = (planeA.Normal.CrossProduct(planeB.Normal)).IsZeroLength();
            if (isParallel)
            {
                if (boundLine != null)
                {
                    returnValue.Add(boundLine);
                }
                return returnValue;
            }

            // 有平面相交交线 才进入求算
            if (boundLine != null)
            {
                var rangesA = GetCurveLoopOverLapAndIntersectCurveRanges(curveLoopA, boundLine, planeA.Normal);
                var rangesB = GetCurveLoopOverLapAndIntersectCurveRanges(curveLoopB, boundLine, planeB.Normal);
                // Keeps the stretches inside both loops, under the same short-piece and merge
                // rules as for faces.
                var rangesAB = CombineRanges(rangesA, rangesB, (inA, inB) => inA && inB);

                if (rangesAB.Any())
                {
                    foreach (Tuple<double, double> item in rangesAB)
                    {
                        XYZ pt1 = boundLine.Evaluate(item.Item1, false);
                        XYZ pt2 = boundLine.Evaluate(item.Item2, false);
                        Line cutLine = Line.CreateBound(pt1, pt2);
                        returnValue.Add(cutLine);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 计算在平面内 被边界包裹的 内 区域范围
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Tuple<double, double>> ClaclulateRangeInPlanarFace(List<Loop_LoopsData> tupleLoops,
            Line boundLine, XYZ normal)
        {
            // Each outer loop's ranges less the ranges inside its holes.
            List<Tuple<double, double>> returnValue = new List<Tuple<double, double>>();

            foreach (Loop_LoopsData outLoopData in tupleLoops)
            {
                // Ranges of the outer loop alone; the face normal lets the inside test work in the
                // face's plane.
                var ranges = GetCurveLoopOverLapAndIntersectCurveRanges(outLoopData.outLoop, boundLine, normal);
                var ins = outLoopData.inLoops;
                if (ins != null)
                {
                    foreach (CurveLoop loop_Item in ins)
                    {
                        var holeRanges = GetCurveLoopOverLapAndIntersectCurveRanges(loop_Item, boundLine, normal);
                        // Holes are subtracted one at a time: an outer range 0–10 and a hole 3–5
                        // leave 0–3 and 5–10. Even with no hole ranges this step still drops
                        // pieces shorter than MinDistance and joins near ones.
                        ranges = CombineRanges(ranges, holeRanges, (inOut, inHole) => inOut && !inHole);
                    }
                }
                // Ranges of separate outer loops are appended without merging; the later
                // CombineRanges tests each piece's middle against any of them, so overlaps between
                // them do no harm.
                returnValue.AddRange(ranges);
            }

            return returnValue;
        }

        /// <summary>
        /// 组合两组参数范围：保留 keep(在A内, 在B内) 为真的分段，短于MinDistance的分段舍去
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Tuple<double, double>> CombineRanges(List<Tuple<double, double>> rangesA,
            List<Tuple<double, double>> rangesB, Func<bool, bool, bool> keep)
        {
            List<Tuple<double, double>> returnValue = new List<Tuple<double, double>>();
            // All end points of both sets, sorted. Consecutive values bound elementary pieces, and
            // no end point falls inside a piece, so each piece is wholly in or out of every range.
            List<double> cuts = rangesA.Concat(rangesB).SelectMany(a => new[] { a.Item1, a.Item2 }).OrderBy(a => a).ToList();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                double middle = (cuts[i] + cuts[i + 1]) / 2;
                // A piece is judged by its middle with inclusive bounds. Pieces shorter than
                // MinDistance are skipped, which removes zero-length ranges and repeated cut
                // values.
                if (cuts[i + 1] - cuts[i] < MinDistance ||
                    !keep(rangesA.Any(a => a.Item1 <= middle && middle <= a.Item2), rangesB.Any(a => a.Item1 <= middle && middle <= a.Item2)))
                {
                    continue;
                }
                // A kept piece starting within MinDistance of the last kept one extends it. For
                // example, kept pieces 0–5 and 5–8 share the cut 5 and become one range 0–8.
                if (returnValue.Any() && cuts[i] - returnValue.Last().Item2 < MinDistance)
                {
                    returnValue[returnValue.Count - 1] = new Tuple<double, double>(returnValue.Last().Item1, cuts[i + 1]);
                }
                else
                {
                    returnValue.Add(new Tuple<double, double>(cuts[i], cuts[i + 1]));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 获取CurveLoop 和 曲线的 重叠范围
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="inputCurve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Tuple<double, double>> GetCurveLoopOverLapAndIntersectCurveRanges(CurveLoop loop,
            Curve inputCurve, XYZ normal)
        {
            var rangLoop = GetCurveLoopOverLapCurveRanges(loop, inputCurve, normal);
            var rangeLine = GetCurveLoopIntersectCurveRanges(loop, inputCurve, normal);

            // The edge overlaps and the crossing spans are only concatenated here; any overlap
            // between them is sorted out later by CombineRanges.
            return rangLoop.Concat(rangeLine).ToList();
        }

        /// <summary>
        /// 获取CurveLoop 和 曲线的 重叠范围
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="inputCurve"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Tuple<double, double>> GetCurveLoopOverLapCurveRanges(CurveLoop loop,
            Curve inputCurve, XYZ normal)
        {
            var returnValue = new List<Tuple<double, double>>();
            CurveLoopOverlapData tupleData = null;
            try
            {
                // Sum, over the edges, of each edge's tessellated point count less one. It is used
                // only in the error branch below, to let a type 3 code on a small loop pass as
                // empty.
                var ptCount = loop.Sum(m => m.Tessellate().Take(m.Tessellate().Count - 1).Count());

                // CurveLoopOverlapData supplies the parameter ranges where loop edges lie along
                // the curve, and an OverlapType code that chooses how those ranges are read.
                tupleData = new CurveLoopOverlapData(loop, inputCurve, normal);
                var ranges = tupleData.SingleLineOverlapRanges;
                var overlapType = tupleData.OverlapType;

                // A single range with equal ends is a point of contact. It is kept as a
                // zero-length range, which CombineRanges later drops as too short, though its
                // value still acts as a cut.
                if (ranges.Count() == 1 &&
                    ranges.First().Item1 == ranges.First().Item2)
                {
                    // Item1 and Item2 are equal here, so each passing check adds the same
                    // zero-length range.
                    if (ranges.First().Item1 >= 0)
                    {
                        returnValue.Add(new Tuple<double, double>(ranges.First().Item1,
                            ranges.First().Item1));
                    }
                    if (ranges.First().Item2 >= 0)
                    {
                        returnValue.Add(new Tuple<double, double>(ranges.First().Item2,
                            ranges.First().Item2));
                    }

                    return returnValue;
                }
                if (overlapType == 1)
                {
                    // The range is kept when at least one of its ends is 0 or more; a range with
                    // both ends negative is dropped.
                    if (ranges.First().Item1 >= 0 || ranges.First().Item2 >= 0)
                    {
                        returnValue.Add(new Tuple<double, double>(ranges.First().Item1,
                            ranges.First().Item2));
                    }
                }
                else if (overlapType == 2)
                {
                    // Type 2 yields two ranges: from the range start to the curve's raw parameter
                    // at normalized 1, and from the raw parameter at normalized 0 to the range
                    // end.
                    var temp1 = new Tuple<double, double>(ranges.First().Item1, inputCurve.ComputeRawParameter(1));
                    var temp2 = new Tuple<double, double>(inputCurve.ComputeRawParameter(0), ranges.First().Item2);
                    if (temp1.Item1 >= 0 || temp1.Item2 >= 0)
                    {
                        returnValue.Add(temp1);
                    }
                    if (temp2.Item1 >= 0 || temp2.Item2 >= 0)
                    {
                        returnValue.Add(temp2);
                    }
                }
                else if (overlapType == 12)
                {
                    if (ranges.First().Item1 >= 0 || ranges.First().Item2 >= 0)
                    {
                        returnValue.Add(new Tuple<double, double>(ranges.First().Item1,
                            ranges.First().Item2));
                    }
                    // Type 12 keeps the given range and adds the curve's whole span, from
                    // normalized 0 to normalized 1.
                    returnValue.Add(new Tuple<double, double>(inputCurve.ComputeRawParameter(0), inputCurve.ComputeRawParameter(1)));
                }
                else if (overlapType == 0)
                {
                    // Types 0 and 13 yield no overlap range.
                    return returnValue;
                }
                else if (overlapType == 13)
                {
                    return returnValue;
                }
                else
                {
                    string error = $"异常：{overlapType}，非法值，OverlapType不可能等于3.";
                    Debug.Assert(false, error);
                    LogMessageRecord.WriteLog(error);
                    LogMessageRecord.WriteLog($"输入曲线：{inputCurve.ToStr()}");
                    if (tupleData != null)
                    {
                        LogMessageRecord.WriteLog($"输出曲线：{tupleData.ProinputAs.ToStr()}");
                    }
                    // A type 3 code on a loop with at most four tessellated points is logged and
                    // returned as empty; any other code throws.
                    if (overlapType == 3 && ptCount <= 4)
                    {
                        return returnValue;
                    }
                    else
                    {
                        // The catch below handles this exception, so the method still returns an
                        // empty list after one more log entry.
                        throw new ApplicationException(error);
                    }
                    
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // Any failure, including the one thrown above, is logged together with the
                // extracted curves and ends in an empty result. Debug.Assert only fires in debug
                // builds.
                LogMessageRecord.WriteLog($"{ex.Message}\n提取的线：\n{tupleData?.ProinputAs.ToStr()}");
                Debug.Assert(false, ex.ToString());
            }

            return returnValue;
        }

        /// <summary>
        /// 获取CurveLoop 和 曲线的 重叠范围
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="inputCurve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Tuple<double, double>> GetCurveLoopIntersectCurveRanges(CurveLoop loop, Curve inputCurve, XYZ normal)
        {
            // Crossing points of the loop edges with the curve, with near duplicates already
            // merged.
            List<XYZ> intersectXYZs = CurveLoopIntersectCurve(loop, inputCurve);

            // canshu and point
            List<Tuple<XYZ, double>> tempList = new List<Tuple<XYZ, double>>();
            foreach (XYZ item in intersectXYZs)
            {
                // Project gives each point's parameter on the curve, so the points can be ordered
                // along it.
                tempList.Add(new Tuple<XYZ, double>(item, inputCurve.Project(item).Parameter));
            }
            // Sorted by parameter along the curve, consecutive points bound the spans; a span is inside
            // when its middle lies in the loop (a point where the curve only touches a vertex, or
            // runs along an edge, does not switch between inside and outside).
            tempList.Sort((a, b) => a.Item2.CompareTo(b.Item2));
            // Builds a plane with the given normal through the loop's first point. The loop and
            // each tested midpoint go through the same transform, so PointIsInLoop compares them
            // in one frame.
            Plane plane = Plane.CreateByNormalAndOrigin(normal, loop.First().GetEndPoint(0));
            Transform toPlane = SybeZa.CommonFunction.TransformTool.GetTransformByPlane(plane);
            CurveLoop planeLoop = CurveLoop.CreateViaTransform(loop, toPlane);

            // create line by two point
            List<Tuple<double, double>> returnValue = new List<Tuple<double, double>>();
            // Each pair of neighbouring crossings bounds one span. A concave loop crossed at
            // parameters 1, 3, 5 and 7 has midpoints 2 and 6 inside and 4 outside, giving the
            // spans 1–3 and 5–7. Fewer than two points give no span.
            for (int i = 0; i <= tempList.Count - 2; i++)
            {
                // Evaluate with the unnormalized mean parameter, the same kind as the projected
                // parameters.
                XYZ middle = inputCurve.Evaluate((tempList[i].Item2 + tempList[i + 1].Item2) / 2, false);
                if (CurveLoopTool.PointIsInLoop(toPlane.OfPoint(middle), planeLoop))
                {
                    returnValue.Add(new Tuple<double, double>(tempList[i].Item2, tempList[i + 1].Item2));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 截取曲线在两点投影之间的子曲线
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Curve GetSubCurve(XYZ pt1, XYZ pt2, Curve curve)
        {
            var result = curve.Project(pt1);
            var result2 = curve.Project(pt2);

            if (result == null || result2 == null)
            {
                return null;
            }
            else if (result.Distance == 0 && result2.Distance == 0)
            {
                var raw1 = curve.ComputeRawParameter(result.Parameter);
                var raw2 = curve.ComputeRawParameter(result2.Parameter);

                Curve newCurve = curve.Clone();

                try
                {
                    newCurve.MakeBound(raw1, raw2);
                }
                catch (Exception)
                {
                    return null;
                }

                return newCurve;
            }

            return null;
        }

        /// <summary>
        /// 获取CurveLoop 和 线 的交点求交
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="inputCurve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<XYZ> CurveLoopIntersectCurve(CurveLoop loop, Curve inputCurve)
        {
            try
            {
                // get first loop intersect point, 多段线的开始位置 
                List<XYZ> intersectXYZs = new List<XYZ>();
                // Edges are visited in loop order; an edge that does not meet the curve adds
                // nothing.
                foreach (Curve item in loop)
                {
                    IntersectionResultArray result = null;
                    SetComparisonResult overlap = item.Intersect(inputCurve, out result);

                    // Edges that cross the curve count at each crossing (an arc, edge or curve, may
                    // cross twice). Collinear line overlaps, with no single result, are left to the
                    // overlap-range code.
                    if (overlap == SetComparisonResult.Overlap
                        && (result.Size == 1 || item is Arc || inputCurve is Arc))
                    {
                        foreach (IntersectionResult item2 in result)
                        {
                            // 添加唯一比较算法，简单说来，用距离判断是否重复点
                            if (intersectXYZs.Any(a => a.DistanceTo(item2.XYZPoint) < MinDistance))
                            {
                                continue;
                            }
                            // A crossing at a shared vertex is reported by both edges meeting
                            // there. The distance test keeps only the first, so a line through one
                            // corner of a square adds one point, not two.
                            intersectXYZs.Add(item2.XYZPoint);
                        }
                    }
                }

                return intersectXYZs;
            }
            catch (Exception)
            {
            }
            // Null is returned only when an Intersect call throws.
            return null;

        }

        /// <summary>
        /// 平面求交，获取两个面求交产生的交线
        /// </summary>
        /// <param name="planeA"></param>
        /// <param name="planeB"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line PlaneIntersect(Plane planeA, Plane planeB)
        {
            // T035_ Geo 计算平面两两交线的交点
            // https://help.autodesk.com/view/RVT/2016/CHS/?guid=Revit_API_Revit_API_Developers_Guide_Introduction_Additional_Resources_Practical_Geometry_Recipes_html
            try
            {
                // The cross product of the normals gives the direction of the common line, which
                // lies in both planes.
                XYZ commonDireciton = planeA.Normal.CrossProduct(planeB.Normal);
                if (commonDireciton.IsZeroLength())
                {
                    return null;
                }

                // 过A平面原点、垂直于交线方向的辅助平面
                Plane assistPlane = Plane.CreateByNormalAndOrigin(commonDireciton.Normalize(), planeA.Origin);
                // 两个平面在辅助平面内的方向
                XYZ directionA = planeA.Normal.CrossProduct(commonDireciton);
                // Each direction lies in its own plane and is perpendicular to the common
                // direction, so both lie in the auxiliary plane, where the two lines can meet.
                XYZ directionB = planeB.Normal.CrossProduct(commonDireciton);
                // B平面原点沿交线方向移到辅助平面上，仍位于B平面内
                XYZ assistNormal = assistPlane.Normal;
                XYZ originB = planeB.Origin - assistNormal * assistNormal.DotProduct(planeB.Origin - assistPlane.Origin);
                Line lineA = Line.CreateUnbound(assistPlane.Origin, directionA);
                Line lineB = Line.CreateUnbound(originB, directionB);

                // 两平面的唯一交点
                XYZ uniquePoint = LineIntersectLine(lineA, lineB);
                if (uniquePoint == null)
                {
                    return null;
                }

                // Example: plane A is z = 0 with origin 0, and plane B is x = 5 with origin (5, 3,
                // 2). The direction is (0, 1, 0), directionA is (-1, 0, 0), directionB is (0, 0,
                // 1), and originB moves to (5, 0, 2). The lines meet at (5, 0, 0), so the result
                // runs through that point along Y.
                return Line.CreateUnbound(uniquePoint, commonDireciton);
            }
            catch (Exception)
            {
                // Any exception during the construction also yields null, the same result as for
                // parallel planes.
                return null;
            }
        }

        /// <summary>
        /// ME018_ 计算两条射线的交点，延长至点的线路相交
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ LineIntersectLine(Line line1, Line line2)
        {
            IntersectionResultArray intersectResults = null;
            // Unbound coplanar lines that are not parallel meet once and report Overlap; that
            // single point is returned, and any other outcome gives null.
            SetComparisonResult result = line1.Intersect(line2, out intersectResults);
            if (result == SetComparisonResult.Overlap)
            {
                return intersectResults.get_Item(0).XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// 获得平面的实际Plane
        /// </summary>
        /// <param name="planarFace"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane GetPlanarFaceRealPlane(PlanarFace planarFace, Transform transform = null)
        {
            // With a transform, the origin is mapped as a point and the normal as a vector, so a
            // translation moves only the origin.
            XYZ origin = transform == null ? planarFace.Origin : transform.OfPoint(planarFace.Origin);
            XYZ normal = transform == null ? planarFace.FaceNormal : transform.OfVector(planarFace.FaceNormal);
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// 获取Transform后的曲面被CurveLoop包裹的内 和 外CurveLoop信息 
        /// </summary>
        /// <param name="planarFace"></param>
        /// <param name="transform"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Loop_LoopsData> GetPlanarFaceRealTupleCurveLoops(PlanarFace planarFace,
            Transform transform = null)
        {
            var curveLoops = GetPlanarFaceOriginTupleCurveLoops(planarFace);

            // Without a transform, the face's own loops are returned in the face's coordinates.
            return transform == null ? curveLoops : TransformTupleCurveLoops(curveLoops, transform);
        }

        /// <summary>
        /// 获取曲面被CurveLoop包裹的内 和 外CurveLoop信息 
        /// </summary>
        /// <param name="planarFace"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Loop_LoopsData> GetPlanarFaceOriginTupleCurveLoops(PlanarFace planarFace)
        {
            List<Loop_LoopsData> returnValue = new List<Loop_LoopsData>();
            // SortCurveLoops groups the face's edge loops, with each group starting with its outer
            // loop.
            IList<IList<CurveLoop>> sortedLoops = ExporterIFCUtils.SortCurveLoops(planarFace.GetEdgesAsCurveLoops());
            foreach (IList<CurveLoop> item in sortedLoops)
            {
                if (item == null ||
                    item.Count == 0)
                {
                    // A null or empty group has no outer loop and is skipped.
                    continue;
                }

                // 第一个为外轮廓，其余为内部开洞
                CurveLoop outLoop = item[0];
                // Null holes are dropped, so inLoops is never null here, though it may be empty.
                List<CurveLoop> tempIns = item.Skip(1).Where(a => a != null).ToList();

                Loop_LoopsData tempLoop = new Loop_LoopsData(outLoop, tempIns);
                returnValue.Add(tempLoop);
            }

            return returnValue;
        }

        /// <summary>
        /// 坐标变化Curveloop
        /// </summary>
        /// <param name="tupleLoops"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Loop_LoopsData> TransformTupleCurveLoops(List<Loop_LoopsData> tupleLoops,
            Transform transfrom)
        {
            List<Loop_LoopsData> returnValue = new List<Loop_LoopsData>();

            foreach (var item in tupleLoops)
            {
                CurveLoop newOutLoop = TransformCurveLoop(item.outLoop, transfrom);
                List<CurveLoop> newInLoops = new List<CurveLoop>();

                // A null hole list becomes an empty list in the result.
                if (item.inLoops != null)
                {
                    foreach (var cl in item.inLoops)
                    {
                        CurveLoop tmp = TransformCurveLoop(cl, transfrom);
                        newInLoops.Add(tmp);
                    }
                }
                returnValue.Add(new Loop_LoopsData(newOutLoop, newInLoops));
            }
            return returnValue;
        }

        /// <summary>
        /// CurveLoops坐标 transform
        /// </summary>
        /// <param name="cl"></param>
        /// <param name="transfrom"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop TransformCurveLoop(CurveLoop cl, Transform transfrom)
        {
            // A null loop passes through as null, so a missing outer loop stays null after the
            // transform.
            if (cl == null)
            {
                return null;
            }
            return CurveLoop.CreateViaTransform(cl, transfrom);
        }
    }
}
