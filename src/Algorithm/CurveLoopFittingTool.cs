using Autodesk.Revit.DB;
using HWGeomToolKit;
using HWUITask.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 平面图形拟合
    /// </summary>
    public class CurveLoopFittingTool
    {
        /// <summary>
        /// 把能够连接上的Curve来连接到一起
        /// </summary>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static List<Curve> ConnectCurveList(List<Curve> curveList)
        {
            //是否已经连接的
            var resultCurveList = new List<Curve>();

            //基本状态数值
            var isConnectedFinish = false;
            // curveID indexes the remaining curveList and is used only to seed the chain when the
            // result is empty.
            var curveID = 0;

            //First, we need to revise the connect point for current point
            while (isConnectedFinish == false)
            {
                bool isConnected = false;   //if is connected, init this value to find this current curveID
                if (resultCurveList.Count == 0)      //this is from tmpCurve
                {
                    var tmpCurve = curveList[curveID];
                    resultCurveList.Add(tmpCurve.Clone());
                    curveList.RemoveAt(curveID);

                    isConnected = true;
                    continue;
                }

                //current not connected, find one curved
                var currentCurve = resultCurveList.Last().Clone();
                var resultEndPoint = currentCurve.GetEndPoint(1);
                for (int i = 0; i < curveList.Count; i++)
                {
                    var tmpCurve = curveList[i];
                    var curveStart = tmpCurve.GetEndPoint(0);
                    var curveEnd = tmpCurve.GetEndPoint(1);
                    if (curveEnd.IsAlmostEqualTo(resultEndPoint))
                    {
                        var tmpCurveList = RepairCurveEndPoint(tmpCurve, resultEndPoint);
                        resultCurveList.AddRange(tmpCurveList);
                        curveList.RemoveAt(i);
                        isConnected = true;
                        break;
                    }
                    //Fill End Of Curve, better than start of curve in this situition
                    if (curveStart.IsAlmostEqualTo(resultEndPoint))
                    {
                        var tmpCurveList = RepairCurveEndPoint(tmpCurve, resultEndPoint);
                        resultCurveList.AddRange(tmpCurveList);
                        curveList.RemoveAt(i);
                        isConnected = true;
                        break;
                    }

                }

                //if current not connected, the chain ends here; the curves left stay in curveList
                if (isConnected == false)
                {
                    isConnectedFinish = true;
                }
                //检索完了
                if (curveList.Count == 0)
                {
                    isConnectedFinish = true;
                    break;
                }
            }

            return resultCurveList;

        }

        /// <summary>
        /// 把Curve的Curveloop重新整合到一起，发现不整合的地方，就补上一根线
        /// </summary>
        /// <param name="inputCurveList"></param>
        /// <returns></returns>
        public static CurveLoop ConnectCurveListToCurveLoop(List<Curve> inputCurveList)
        {
            //Repair the input curveList
            var outCurveList = ConnectCurveList(inputCurveList);
            var outCurveLoop = new CurveLoop();
            outCurveList.ForEach(a => outCurveLoop.Append(a));
            return outCurveLoop;
        }

        /// <summary>
        /// 把一个Curve的两个点进行修正
        /// Fill End Of Curve, better than start of curve in this situition
        /// </summary>
        /// <param name="inputCurve"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private static List<Curve> RepairCurveEndPoint(Curve inputCurve, XYZ endPoint)
        {
            {
                var tmpCurve = inputCurve.Clone();
                try
                {
                    // A curve that touches endPoint with its end is reversed so that it starts there.
                    // If that fails, the catch branch rebuilds the curve from tessellated points
                    // with the end snapped to endPoint.
                    var resultDistance = tmpCurve.GetEndPoint(0).DistanceTo(endPoint);
                    if (resultDistance < tmpCurve.GetEndPoint(1).DistanceTo(endPoint))
                    {
                        {
                            return new List<Curve> { inputCurve.Clone() };
                        }
                    }
                    else
                    {
                        {
                            return new List<Curve> { inputCurve.CreateReversed() };
                        }
                    }
                }
                catch (Exception)
                {
                    var pointList = tmpCurve.Tessellate().ToList();
                    var resultDistance = pointList[0].DistanceTo(endPoint);
                    if (resultDistance < inputCurve.Length)
                    {
                        // Whichever end of the point list is nearer, judged against the curve
                        // length, is moved onto endPoint so it joins the chain.
                        pointList[0] = endPoint;
                    }
                    else
                    {
                        pointList[pointList.Count - 1] = endPoint;
                    }

                    return new List<Curve> { TransFunctions.PointListToCurve(pointList) };
                }
            }
        }

        public static CurveLoop ConvertPointsToCurveLoop(List<XYZ> points, bool isOpen = false)
        {
            var curveList = new List<Curve>();
            if (isOpen == true)
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var line = GeometricTool.CurveExtend.SafeCreate(points[i], points[i + 1]);
                    curveList.Add(line);
                }
            }
            else
            {
                // In closed mode one extra edge joins the last point back to the first. Edges not
                // longer than the configured point gap are dropped.
                for (int i = 0; i < points.Count; i++)
                {
                    XYZ startPoint = points[0];
                    XYZ endPoint = points[0];

                    if (i == points.Count - 1)
                    {
                        startPoint = points[i];
                        endPoint = points[0];
                    }
                    else
                    {
                        startPoint = points[i];
                        endPoint = points[i + 1];
                    }

                    var distance = startPoint.DistanceTo(endPoint);
                    if (distance > MathTool.GetTol2())
                    {
                        var line = GeometricTool.CurveExtend.SafeCreate(startPoint, endPoint);
                        curveList.Add(line);
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("The Small Line Is Ignored" + distance);
                    }

                }
            }

            try
            {
                // If CurveLoop.Create rejects the list, curves are appended one by one and any
                // that fail to append are skipped. The result can therefore be open or partial.
                CurveLoop curveLoop = CurveLoop.Create(curveList);
                if (curveLoop == null)
                {
                    throw new Exception();
                }
                return curveLoop;
            }
            catch (Exception)
            {
                CurveLoop curveLoop = new CurveLoop();
                foreach (var tmpCurve in curveList)
                {
                    try
                    {
                        curveLoop.Append(tmpCurve);
                    }
                    catch (Exception)
                    {
                    }
                }
                return curveLoop;
            }
        }

        public static bool CheckCurveLoopIsValid(CurveLoop inputCurveLoop, double minDistance, double minArea, bool isOpenValid = false)
        {
            // Curves at or below minDistance are left out of the checks that follow; the loop
            // itself keeps them. A loop with none left is not valid.
            var curveList = inputCurveLoop.ToList().Where(a => a.Length > minDistance).ToList();

            //Two : Check Is Open
            if (isOpenValid == false)
            {
                try
                {
                    var closeCurveLoop = CurveLoop.CreateViaCopy(inputCurveLoop);
                    var clonedCurveList = closeCurveLoop.Select(a => a.Clone()).ToList();
                    TransFunctions.CloseCurves(ref clonedCurveList);
                    // The input loop is changed in place: it is cleared and refilled with the
                    // closed copies. If closing fails, the loop is left as it was.
                    inputCurveLoop.CurveLoopClear();
                    foreach (var curve in clonedCurveList)
                    {
                        inputCurveLoop.Append(curve);
                    }
                }
                catch (Exception)
                {

                }
            }

            //Three : Check Each Segment
            {
                var endPointList = curveList.Select(a => a.GetEndPoint(0)).ToList();

                //3.1 : Check Area
                var planeLine = CurveLoopTool.CalculatePlaneDirection(inputCurveLoop);
                if (planeLine == null || endPointList.Count == 0)
                {
                    return false;
                }

                var xyzSum = 0.0;
                // Fan triangulation from the first vertex, projected on the plane normal, gives a
                // signed area. Orientation opposite to planeLine makes it negative, so the loop
                // fails minArea.
                var firstPoint = endPointList[0];
                for (int i = 0; i < endPointList.Count - 2; i++)
                {
                    var tmpVector0 = endPointList[i + 1] - firstPoint;
                    var tmpVector1 = endPointList[i + 2] - firstPoint;
                    var tmpResult = tmpVector0.CrossProduct(tmpVector1);
                    xyzSum += planeLine.DotProduct(tmpResult);
                }
                xyzSum /= 2;
                if (xyzSum < minArea)
                {
                    return false;
                }

                var headToTailFlag = false;
                {
                    // Non-adjacent segments whose gap lies between minDistance and 10 times
                    // minDistance count as a near self-touch. For example, with minDistance 0.01,
                    // a gap of 0.05 rejects the loop. Each start point is tested against every
                    // segment two or more places away around the loop, so the start curve does not matter.
                    for (int i = 0; i < endPointList.Count; i++)
                    {
                        var tmpPoint = curveList[i].GetEndPoint(0);
                        for (int j = 0; j < curveList.Count; j++)
                        {
                            if (Math.Min(Math.Abs(i - j), curveList.Count - Math.Abs(i - j)) < 2) continue;
                            var clost = curveList[j].Distance(tmpPoint);
                            if (clost > minDistance && clost < minDistance * 10)
                            {
                                headToTailFlag = true;
                                System.Diagnostics.Trace.WriteLine(string.Format("headToTailFlag = {0} + {1}", i, j + "+" + clost));
                                break;
                            }
                        }
                    }
                }

                if (headToTailFlag == true)
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// 拟合一个Ponits列表
        /// </summary>
        /// <param name="points"></param>
        /// <param name="isOpend"></param>
        /// <param name="gapLength"></param>
        /// <param name="minAngle"></param>
        public static void FitPointList(ref List<XYZ> points, bool isOpend, double gapLength, double minAngle)
        {
            //Remove the nearly points
            RemoveSamePoints(ref points, gapLength, isOpend);
            //Remove two lines are continues
            RemoveOnSameLineContinuePoints(ref points, minAngle, isOpend);
            //Append the nearest point to the linelike to make the continuely,if 2 point has distance , we add a line for it
            var resultAddtoList = SolvePolygonWithLineGap(ref points, -Math.PI / 6, isOpend);
            points.AddRange(resultAddtoList);
            //Remove two lines are continues
            RemoveOnSameLineContinuePoints(ref points, minAngle, isOpend);
        }

        /// <summary>
        /// 每次移除2个点，最后以最后一个点的数值为准
        /// </summary>
        /// <param name="points"></param>
        /// <param name="gapLength"></param>
        /// <param name="isOpend"></param>
        public static void RemoveSamePoints(ref List<XYZ> points, double gapLength, bool isOpend)
        {
            //Remove The nearest
            var k = 0;
            // After a merge k stays at i, so the same point is compared again with the shorter
            // list. The later point of the pair replaces the earlier one.
            for (int i = 0; i < points.Count; i = k)
            {
                var currentStartPoint = points[i];
                k = i + 1;
                for (int j = i + 1; j < points.Count; j++)
                {
                    var currentEndPoint = points[j];
                    var distance = currentStartPoint.DistanceTo(currentEndPoint);
                    if (distance < gapLength)
                    {
                        points.RemoveAt(j);
                        points.RemoveAt(i);
                        points.Insert(i, currentEndPoint);
                        k = i;
                        break;
                    }
                    else if (j == points.Count - 1)
                    {
                        k = i + 1;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// 移除2个点的曲线
        /// </summary>
        /// <param name="points"></param>
        /// <param name="minAngle"></param>
        /// <param name="isOpend"></param>
        /// <returns></returns>
        public static void RemoveOnSameLineContinuePoints(ref List<XYZ> points, double minAngle, bool isOpend)
        {
            //The Same Vector
            var k = 1;
            // The first and last points are never removed, even for closed lists, because the
            // wrap-around corner is not checked.
            for (int i = 1; i < points.Count - 1; i = k)
            {
                var priviousPoint = points[i - 1];
                var currentPoint = points[i];
                var nextPoint = points[i + 1];
                var priviousDirecton = currentPoint - priviousPoint;
                var nextDirection = nextPoint - currentPoint;

                //i is point index
                {
                    var direction0 = priviousDirecton.Normalize();
                    var direction1 = nextDirection.Normalize();
                    var result = direction0.DotProduct(direction1);

                    var cutResult = Math.Cos(minAngle);
                    // A middle point is removed when the turn angle is below minAngle. For
                    // example, minAngle 5 degrees gives a cosine threshold of about 0.996.
                    var b1 = (result > cutResult);
                    {
                        if (b1)
                        {
                            points.RemoveAt(i);
                            k = i;
                            continue;
                        }
                        else
                        {
                            k = i + 1;
                            continue;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 如果2个点没有线连接，添加一个点进来让它们连接
        /// </summary>
        /// <param name="points"></param>
        /// <param name="minAngle"></param>
        /// <param name="isOpend"></param>
        /// <returns></returns>
        public static List<XYZ> SolvePolygonWithLineGap(ref List<XYZ> points, double minAngle, bool isOpend)
        {
            var resultListXYZ = new List<XYZ>();
            //The Same Vector
            var k = 1;
            for (int i = 1; i < points.Count - 1; i = k)
            {
                var priviousPoint = points[i - 1];
                var currentPoint = points[i];
                var nextPoint = points[i + 1];
                var priviousDirecton = currentPoint - priviousPoint;
                var nextDirection = nextPoint - currentPoint;

                //i is point index
                {
                    var direction0 = priviousDirecton.Normalize();
                    var direction1 = nextDirection.Normalize();
                    var result = direction0.DotProduct(direction1);

                    var b1 = (result > Math.Cos(minAngle));
                    {
                        var distance0 = priviousPoint.DistanceTo(currentPoint);
                        var distance1 = currentPoint.DistanceTo(nextPoint);
                        // A point is removed when both neighbours lie within 0.5 units and the
                        // turn is sharp. The returned list is always empty.
                        if (b1 == false && distance0 < 0.5 && distance1 < 0.5)
                        {
                            points.RemoveAt(i);
                            k = i;
                            continue;
                        }
                        k = i + 1;
                    }
                }
            }
            return resultListXYZ;
        }

        /// <summary>
        /// 查看两个方向是否一致的
        /// </summary>
        /// <param name="dir0"></param>
        /// <param name="dir1"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static bool IsSameDirection(XYZ dir0, XYZ dir1, double? angle = null)
        {
            var angleRadian = angle == null ? MathTool.ToRadian(1) : angle.Value;

            //仅仅是方向的查看
            var checkAngle = dir0.AngleTo(dir1);
            // The angle is folded into the range 0 to pi/2, so opposite directions count as the
            // same. The default tolerance is 1 degree.
            if (checkAngle > Math.PI / 2)
            {
                checkAngle = Math.PI - checkAngle;
            }
            if (angleRadian > checkAngle)
            {
                return true;
            }
            return false;
        }

    } //end of class
}   //end of namespace
