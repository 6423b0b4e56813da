/*
 * Flattens lines and arcs lying on a plane in model space onto the XOY plane (Z = 0) for 2D work.
 * GetTransformByPlane builds the model-to-plane transform. GetCurveDataByTransform applies it to
 * one curve: it rebuilds an arc from three flattened points, drops lines shorter than 1 mm once
 * flattened, and can then shift the results by a projection rule. GetCurveListDataInPlane maps it
 * over a list, and GetCurveListData2XOYPlane flattens in a similar way with a transform the caller
 * supplies. Curves other than Line and Arc add nothing, and failures are logged.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using SybeZa.CommonFunction.Log;
using System;
using System.Collections.Generic;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 自定义 变化工具
    /// </summary>
    public class TransformTool
    {

        /// <summary>
        /// 获取一个平面在Xoy平面的投影变换矩阵.
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Transform GetTransformByPlane(Plane plane)
        {
            // Identity is kept only when the dot product of the normal with BasisZ is exactly 1.
            // Its inverse is then identity too, and points keep their Z, which
            // GetCurveDataByTransform drops afterwards.
            Transform transform = Transform.Identity;

            // A plane whose normal is not BasisZ gets its own axes as the frame.
            if (plane.Normal.DotProduct(XYZ.BasisZ) != 1)
            {
                transform.Origin = plane.Origin;
                transform.BasisX = plane.XVec;
                transform.BasisY = plane.YVec;
                transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY);
            }

            // The frame maps plane-local coordinates to model coordinates, so its inverse takes
            // model points into the plane's frame, where points on the plane get Z = 0. Example:
            // origin (0,0,0), XVec = X and YVec = Z give BasisZ = -Y, and the model point (3,0,2)
            // maps to (3,2,0).
            return transform.Inverse;
        }

        /// <summary>
        /// 将某个平面上的线 通过 transform 变换到 XOY 平面, 支持圆弧转换
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="transform"></param>
        public static List<Curve> GetCurveDataByTransform(Curve curve, Transform transform
            , List<Tuple<XYZ,XYZ>> projectRules = null)
        {
            try
            {
                var retCurves = new List<Curve>();
                if (projectRules != null)
                {
                    // Only the shortest rule is used; the shift is the rule's vector from its first
                    // point to its second. An empty list throws and the method returns null.
                    var nearRule = projectRules.OrderBy(o => (o.Item1.DistanceTo(o.Item2))).First();
                    var dir = nearRule.Item2 - nearRule.Item1;
                    // The recursive call without rules does the flattening and the shift is
                    // applied afterwards, so a rule vector with a Z part lifts the result off Z =
                    // 0. A null from the recursive call makes Select throw, and the outer catch
                    // then returns null.
                    retCurves = GetCurveDataByTransform(curve, transform, null)
                                .Select(o => o.CreateTransformed(Transform.CreateTranslation(dir))).ToList();
                }
                else
                {
                    switch (curve)
                    {

                        case Arc arc:
                        {
                            // A drawn circle (unbound) has no ends to rebuild from: move it whole onto Z = 0.
                            if (!arc.IsBound) { retCurves.Add(GeometricTool.CurveExtend.Get2DCurveAtXOY(arc.CreateTransformed(transform))); break; }
                            // 获取弧线的 起点， 终点 ， 中点
                            var two_endPts = new List<XYZ>{ arc.GetEndPoint(0), arc.GetEndPoint(1) };
                            // Project gives each end point's parameter on the arc. These normally
                            // rise from start to end, e.g. 0 and π/2, whose average π/4 evaluates
                            // to the middle of the arc.
                            var curveProject_pts = two_endPts.Select(o => curve.Project(o).Parameter).ToList();
                            var start = two_endPts.First();
                            var end = two_endPts.Last();

                            XYZ mid = null;
                            if (curveProject_pts.First() < curveProject_pts.Last())
                            {
                                var midPara = (curveProject_pts.First() + curveProject_pts.Last()) / 2;
                                mid = curve.Evaluate(midPara, false);
                            }
                            else
                            {
                                // When the first parameter is not below the last, two candidates
                                // are taken instead. Example: parameters 2 and 1 on a curve
                                // running from 0 to 3 give leftPara 2.5 and rightPara 0.5.
                                var leftPara = (curveProject_pts.First() + curve.GetEndParameter(1)) / 2 ;
                                var rigthPara = (curveProject_pts.Last() + curve.GetEndParameter(0)) / 2 ;

                                var leftMid = curve.Evaluate(leftPara, false);
                                var rightMid = curve.Evaluate(rigthPara, false);
                                var leftStartDistance = leftMid.DistanceTo(start);
                                var leftEndDistance = leftMid.DistanceTo(end);
                                var rightStartDistance = rightMid.DistanceTo(start);
                                var rightEndDistance = rightMid.DistanceTo(end);
                                // mid1 is whichever candidate lies nearer the start and mid2
                                // whichever lies nearer the end. If both pick the same point, that
                                // point is used; otherwise rightMid is used.
                                var mid1 = rightStartDistance < leftStartDistance ? rightMid : leftMid;
                                var mid2 = rightEndDistance < leftEndDistance ? rightMid : leftMid;
                                mid = mid1.IsAlmostEqualTo(mid2) ? mid1 : rightMid;

                            }

                            // The three points are chosen on the untransformed arc and only then
                            // mapped and flattened, so the new arc passes through the images of
                            // the original start, end and middle.
                            var startP2 = transform.OfPoint(start);
                            var endP2 = transform.OfPoint(end);
                            var midP2 = transform.OfPoint(mid);

                            var newStart = new XYZ(startP2.X,startP2.Y,0);
                            var newEnd = new XYZ( endP2.X , endP2.Y , 0);
                            var newMid = new XYZ( midP2.X , midP2.Y , 0);
                            try
                            {
                                // If the flattened points are collinear or coincide, as for an arc
                                // whose plane stands perpendicular to XOY, Arc.Create throws; the
                                // error is logged and that arc adds nothing.
                                retCurves.Add(Arc.Create(newStart, newEnd, newMid));
                            }
                            catch (Exception e)
                            {
                                log4netTool.Error("弧线变换到xoy平面异常：" , e);
                            }
                            break;
                        }
                        case Line _:
                        {
                            var line = curve.CreateTransformed(transform);
                            // GetEndPoint(1) goes into startPt and GetEndPoint(0) into endPt, and
                            // CreateBound(zeroEnd, zeroStart) swaps them back, so the flat line
                            // keeps the original direction.
                            var startPt = line.GetEndPoint(1);
                            var endPt = line.GetEndPoint(0);
                            var zeroStart = new XYZ(startPt.X, startPt.Y, 0);
                            var zeroEnd = new XYZ(endPt.X, endPt.Y, 0);
                            // 过滤竖线获取指定的横线.
                            if (zeroStart.DistanceTo(zeroEnd) >= MathTool.mmToRevit(1))
                            {
                                // A line running along the plane's normal flattens to nearly one
                                // point; lines under 1 mm are dropped so CreateBound never
                                // receives near-coincident points.
                                retCurves.Add(Line.CreateBound(zeroEnd, zeroStart));
                            }

                            break;
                        }
                    }
                }

                return retCurves;
            }
            catch (Exception ex)
            {
                // The error is logged and null is returned instead of a list, so callers must
                // expect null as well as an empty list.
                log4netTool.Error("获取线图形在xoy平面上的真实数据异常：", ex);
                return null;
            }
        }


        /// <summary>
        ///  将 平面上的线 通过 transform 变换到 XOY 平面, 支持圆弧转换
        ///  关键逻辑在 GetCurveDataByTransform
        /// </summary>
        /// <param name="curveList"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static List<Curve> GetCurveListDataInPlane(IEnumerable<Curve> curveList, Plane plane
            ,List<Tuple<XYZ,XYZ>> projectRules = null)
        {
            // Already the model-to-plane transform.
            Transform transform = TransformTool.GetTransformByPlane(plane);
            // Results keep the input order, and a curve of any other type contributes nothing.
            return curveList.SelectMany(o => GetCurveDataByTransform(o, transform, projectRules)).ToList();
        }

        /// <summary>
        ///  将 平面上的线 通过 transform 变换到 XOY 平面, 支持圆弧转换
        /// </summary>
        /// <param name="curveList"></param>
        /// <param name="planeTransform"></param>
        /// <returns></returns>
        public static List<Curve> GetCurveListData2XOYPlane(List<Curve> curveList,Transform planeTransform)
        {
            // The local function AddCurveInXOYPlane captures returnList and appends to it, so the
            // calls in the loop are what fill the returned list.
            var returnList = new List<Curve>();
            foreach (var curve in curveList)
            {
                AddCurveInXOYPlane(curve, planeTransform);
            }
            return returnList;

            void AddCurveInXOYPlane(Curve sourceCurve, Transform transform)
            {
                if (sourceCurve is Line)
                {
                    var newCurve = sourceCurve.CreateTransformed(transform);
                    var startPt = newCurve.GetEndPoint(1);
                    var endPt = newCurve.GetEndPoint(0);
                    var newStart = new XYZ(startPt.X, startPt.Y, 0);
                    var newEnd = new XYZ(endPt.X, endPt.Y, 0);
                    // 过滤竖线获取指定的横线.
                    if (newStart.DistanceTo(newEnd) >= MathTool.mmToRevit(1))
                        returnList.Add(Line.CreateBound(newEnd, newStart));
                }
                // Here the arc is transformed first, and its middle is taken at the average of the
                // transformed arc's two end parameters. Only Arc.Create is wrapped in try, so any
                // other exception reaches the caller.
                if (sourceCurve is Arc)
                {
                    var arc = sourceCurve as Arc;
                    // 获取弧线的 起点， 终点 ， 中点
                    var newCurve = arc.CreateTransformed(transform);
                    // Whether the arc is bound is checked on the source curve, but the flat curve
                    // comes from the transformed one; the method returns early because an unbound
                    // arc has no ends.
                    if (!arc.IsBound) { returnList.Add(GeometricTool.CurveExtend.Get2DCurveAtXOY(newCurve)); return; }
                    var start = newCurve.GetEndPoint(0);
                    var end = newCurve.GetEndPoint(1);
                    var parameter = (newCurve.Project(start).Parameter + newCurve.Project(end).Parameter) / 2;
                    var mid = newCurve.Evaluate(parameter, false);
                    var newStart = new XYZ(start.X, start.Y, 0);
                    var newEnd = new XYZ(end.X, end.Y, 0);
                    var newMid = new XYZ(mid.X, mid.Y, 0);
                    try
                    {
                        returnList.Add(Arc.Create(newStart, newEnd, newMid));
                    }
                    catch (Exception e)
                    {
                        log4netTool.Error("弧线变换到xoy平面异常：" , e);
                    }
                }
            }
        }
    }
}
