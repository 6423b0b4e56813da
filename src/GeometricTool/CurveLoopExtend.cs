/*
 * Extension and helper methods for Revit geometry: a length-weighted centroid of a curve loop,
 * merging of consecutive parallel lines and concentric arcs into single edges, bounding extents
 * over tessellated points (axis-aligned or along two reference lines), face collection and
 * normals, an inclusive rectangle overlap test, and a tolerance-based XYZ equality comparer. The
 * loop and curve overloads of the extent methods tessellate each curve into one point list and
 * pass it to the point-list overload, which does the work and throws on empty input. HWXYZCompare
 * keeps its tolerance in a static field, so SetTol changes it for every comparer instance at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace SybeZa.GeometricTool
{
    /// <summary>
    /// CurveLoop相关扩展方法
    /// </summary>
    public static class CurveLoopExtend
    {
        /// <summary>
        /// 获取curveloop的中点
        /// </summary>
        /// <param name="curveloop"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetMidPt(this Autodesk.Revit.DB.CurveLoop curveloop)
        {
            // Count() here is the LINQ count over the loop's curves; a null or empty loop yields
            // null rather than a point.
            if (curveloop != null && curveloop.Count() > 0)
            {
                CurveLoopIterator iterator = curveloop.GetCurveLoopIterator();
                double dXCount = 0; double dYCount = 0;
                while (iterator.MoveNext())
                {
                    var curvea_R = iterator.Current;
                    // Each term is the curve's sampled mean X times its length; a straight edge
                    // from (0,0) to (4,0) tessellates to its two end points, so it adds 2 × 4 = 8
                    // to dXCount.
                    dXCount += curvea_R.Tessellate().Average(p => p.X) * curvea_R.Length;
                    dYCount += curvea_R.Tessellate().Average(p => p.Y) * curvea_R.Length;
                }

                // The result is the mean of per-edge averages weighted by edge length, so splitting
                // an edge changes nothing; Z is always 0.
                return new XYZ(dXCount / curveloop.GetExactLength(), dYCount / curveloop.GetExactLength(), 0);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 移除共线的边
        /// </summary>
        /// <param name="curveloop"></param>
        /// <returns></returns>
        public static CurveLoop MergeCollinear(this Autodesk.Revit.DB.CurveLoop curveloop)
        {
            // Filled only from the grouped curves; if anything below throws, this partial loop is
            // discarded and the input loop is returned instead.
            CurveLoop resultLoop = new CurveLoop();

            try
            {
                List<Curve> curves = curveloop.ToList();
                // 标记曲线是否已经合并
                List<bool> listMerged = new List<bool>();
                // listMerged runs parallel to curves by index; a curve flagged true already
                // belongs to an earlier group and never starts a group of its own.
                curves.ForEach(p => listMerged.Add(false));
                List<List<Curve>> listCurveList = new List<List<Curve>>();

                // Each pass starts a new group at the first unclaimed curve and scans forward from
                // it, so only curves that follow one another in loop order are grouped.
                for (int iFirst = 0; iFirst < curves.Count; iFirst++)
                {
                    Curve firstCurve = curves[iFirst];

                    // 当前曲线已经被合并过，跳过
                    if (listMerged[iFirst])
                        continue;

                    listMerged[iFirst] = true;
                    List<Curve> listCurveTemp = new List<Curve>();
                    listCurveTemp.Add(firstCurve);

                    // 确定曲线是直线
                    if (firstCurve is Line firstLine)
                    {
                        // Only directions are compared, in either sense, so a line reversed
                        // relative to the first still joins; the lines' positions are not
                        // compared.
                        XYZ dirFirst = firstLine.Direction;
                        // 检查后续曲线合并
                        for (int iNextOne = iFirst + 1; iNextOne < curves.Count; iNextOne++)
                        {
                            // The scan stops at the first curve that does not match, whether a
                            // non-parallel line or a curve of another type.
                            Curve nextCurve = curves[iNextOne];

                            // 当前曲线已经被合并过，跳过
                            if (listMerged[iNextOne])
                            {
                                continue;
                            }

                            // 当前曲线是直线
                            if (nextCurve is Line nextLine)
                            {
                                XYZ dirNext = nextLine.Direction;

                                if (dirFirst.IsAlmostEqualTo(dirNext) || dirFirst.IsAlmostEqualTo(dirNext.Negate()))
                                {
                                    // 两条直线是共线的
                                    listCurveTemp.Add(nextLine);
                                    listMerged[iNextOne] = true;
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    // 曲线是圆弧
                    else if (firstCurve is Arc firstArc)
                    {
                        // 检查后续曲线合并
                        for (int iNextOne = iFirst + 1; iNextOne < curves.Count; iNextOne++)
                        {
                            Curve nextCurve = curves[iNextOne];

                            // 当前曲线已经被合并过，跳过
                            if (listMerged[iNextOne])
                            {
                                continue;
                            }

                            // 当前曲线是圆弧
                            if (nextCurve is Arc nextArc)
                            {
                                // Arcs join only when centre, normal and radius all agree within
                                // tolerance; their start and end angles are not compared.
                                if (firstArc.Center.IsAlmostEqualTo(nextArc.Center)
                                    && firstArc.Normal.IsAlmostEqualTo(nextArc.Normal)
                                    && Math.Abs(firstArc.Radius - nextArc.Radius) < MathTool.Epsilon)
                                {
                                    // 两段圆弧同心同半径
                                    listCurveTemp.Add(nextArc);
                                    listMerged[iNextOne] = true;
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }

                    // Every curve lands in exactly one group, in loop order; a curve that is
                    // neither a line nor an arc forms a group of its own.
                    listCurveList.Add(listCurveTemp);
                }

                // A run that the loop's start cuts in two: the last group joins the first.
                if (listCurveList.Count > 1 && (listCurveList[0][0] is Line lineFirst && listCurveList.Last()[0] is Line lineLast
                    && (lineFirst.Direction.IsAlmostEqualTo(lineLast.Direction) || lineFirst.Direction.IsAlmostEqualTo(lineLast.Direction.Negate()))
                    || listCurveList[0][0] is Arc arcFirst && listCurveList.Last()[0] is Arc arcLast && arcFirst.Center.IsAlmostEqualTo(arcLast.Center)
                    && arcFirst.Normal.IsAlmostEqualTo(arcLast.Normal) && Math.Abs(arcFirst.Radius - arcLast.Radius) < MathTool.Epsilon))
                {
                    // Trace: groups [L1,L2], [A], [L3] with L3 parallel to L1 become [L3,L1,L2],
                    // [A], so the merged line runs from L3's start to L2's end.
                    listCurveList[0].InsertRange(0, listCurveList.Last());
                    listCurveList.RemoveAt(listCurveList.Count - 1);
                }

                // 根据分组生成新的轮廓
                foreach (List<Curve> listCurve in listCurveList)
                {
                    // A single-curve group is appended as it is, keeping its original type and
                    // parameters.
                    if (listCurve.Count == 1)
                    {
                        resultLoop.Append(listCurve[0]);
                    }
                    else if (listCurve[0] is Line)
                    {
                        XYZ startPt = listCurve.First().GetEndPoint(0);
                        XYZ endPt = listCurve.Last().GetEndPoint(1);
                        // The merged line joins the first curve's start to the last curve's end;
                        // the intermediate end points are dropped.
                        resultLoop.Append(Line.CreateBound(startPt, endPt));
                    }
                    else
                    {
                        XYZ startPt = listCurve.First().GetEndPoint(0);
                        XYZ endPt = listCurve.Last().GetEndPoint(1);
                        XYZ midPt = listCurve.First().GetEndPoint(1);
                        // Arc.Create takes the two ends plus a point on the arc; the first arc's
                        // end point lies on the shared circle, so the rebuilt arc follows it from
                        // the group's start to its end.
                        resultLoop.Append(Arc.Create(startPt, endPt, midPt));
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, for instance from Line.CreateBound on points too close together
                // or from Append when the rebuilt curves do not join end to end, returns the input
                // loop object itself.
                return curveloop;
            }

            return resultLoop;
        }

        /// <summary>
        /// 获取curves的宽度和长度
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="dXLen_R"></param>
        /// <param name="dYWidth_R"></param>
        public static void GetXLenAndYWidth(this Autodesk.Revit.DB.CurveLoop curveloop, out double dXLen_R, out double dYWidth_R)
        {
            List<Autodesk.Revit.DB.XYZ> pts = new List<Autodesk.Revit.DB.XYZ>();
            // The extent is taken over tessellated points, so for arcs it reflects the sampled
            // points rather than an exact curve bound.
            curveloop.ToList().ForEach(p => pts.AddRange(p.Tessellate()));
            GetXLenAndYWidth(pts, out dXLen_R, out dYWidth_R);
        }

        /// <summary>
        /// 获取曲线组的宽度和长度
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="dXLen_R"></param>
        /// <param name="dYWidth_R"></param>
        public static void GetXLenAndYWidth(List<Autodesk.Revit.DB.Curve> curves, out double dXLen_R, out double dYWidth_R)
        {
            List<Autodesk.Revit.DB.XYZ> pts = new List<Autodesk.Revit.DB.XYZ>();
            curves.ForEach(p => pts.AddRange(p.Tessellate()));
            GetXLenAndYWidth(pts, out dXLen_R, out dYWidth_R);
        }

        /// <summary>
        /// 获取点组的宽度和长度
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="dXLen_R"></param>
        /// <param name="dYWidth_R"></param>
        public static void GetXLenAndYWidth(List<Autodesk.Revit.DB.XYZ> pts, out double dXLen_R, out double dYWidth_R)
        {
            if (pts != null && pts.Count > 0)
            {
                // Min starts at double.MaxValue and max at double.MinValue so the first point sets
                // both; with a single point both results are 0.
                double dMinX = double.MaxValue, dMaxX = double.MinValue;
                double dMinY = double.MaxValue, dMaxY = double.MinValue;
                foreach (var pt in pts)
                {
                    if (pt.X < dMinX)
                    {
                        dMinX = pt.X;
                    }

                    if (pt.X > dMaxX)
                    {
                        dMaxX = pt.X;
                    }

                    if (pt.Y < dMinY)
                    {
                        dMinY = pt.Y;
                    }

                    if (pt.Y > dMaxY)
                    {
                        dMaxY = pt.Y;
                    }
                }

                // Example: points (0,0), (3,1), (2,5) give dXLen_R = 3 and dYWidth_R = 5; Z plays
                // no part.
                dXLen_R = dMaxX - dMinX;
                dYWidth_R = dMaxY - dMinY;
            }
            else
            {
                // A null or empty list throws instead of returning zero sizes, and the loop and
                // curve overloads pass this on to their callers.
                throw new ArgumentException("pts为空");
            }
        }

        /// <summary>
        /// 获取curveloop中距离横纵基准线最远的两个点
        /// </summary>
        /// <param name="curveloop">房间曲线信息</param>
        /// <param name="horLine">横向基准线</param>
        /// <param name="verLine">纵向基准线</param>
        /// <param name="minPt">横纵基准线左下角点</param>
        /// <param name="maxPt">横纵基准线右上角点</param>
        public static void GetMinAndMaxPt(this Autodesk.Revit.DB.CurveLoop curveloop, Line horLine, Line verLine, out XYZ minPt, out XYZ maxPt)
        {
            List<XYZ> pts = new List<Autodesk.Revit.DB.XYZ>();
            curveloop.ToList().ForEach(p => pts.AddRange(p.Tessellate()));
            GetMinAndMaxPt(pts, horLine, verLine, out minPt, out maxPt);
        }

        /// <summary>
        /// 获取曲线组中距离横纵基准线最远的两个点
        /// </summary>
        /// <param name="curveloop">房间曲线信息</param>
        /// <param name="horLine">横向基准线</param>
        /// <param name="verLine">纵向基准线</param>
        /// <param name="minPt">横纵基准线左下角点</param>
        /// <param name="maxPt">横纵基准线右上角点</param>
        public static void GetMinAndMaxPt(List<Autodesk.Revit.DB.Curve> curves, Line horLine, Line verLine, out XYZ minPt, out XYZ maxPt)
        {
            List<XYZ> pts = new List<Autodesk.Revit.DB.XYZ>();
            curves.ForEach(p => pts.AddRange(p.Tessellate()));
            GetMinAndMaxPt(pts, horLine, verLine, out minPt, out maxPt);
        }

        /// <summary>
        /// 获取点组中距离横纵基准线最远的两个点
        /// </summary>
        /// <param name="curveloop">房间曲线信息</param>
        /// <param name="horLine">横向基准线</param>
        /// <param name="verLine">纵向基准线</param>
        /// <param name="minPt">横纵基准线左下角点</param>
        /// <param name="maxPt">横纵基准线右上角点</param>
        public static void GetMinAndMaxPt(List<Autodesk.Revit.DB.XYZ> pts, Line horLine, Line verLine, out XYZ minPt, out XYZ maxPt)
        {
            if (pts != null && pts.Count > 0 && horLine != null && verLine != null)
            {
                // 获取横纵线的交点
                XYZ crossPt = horLine.Project(verLine.Origin).XYZPoint;
                // crossPt, the point on horLine nearest verLine's origin, serves as the origin of
                // the local frame; both directions are normalized so the dot products below are
                // distances along them.
                XYZ horDir = horLine.Direction.Normalize();
                XYZ verDir = verLine.Direction.Normalize();

                // 所有点按沿横向基准线方向的距离排序
                List<System.Tuple<XYZ, double>> listHorDisSorted = new List<Tuple<XYZ, double>>();
                foreach (var point in pts)
                {
                    // Each value is the signed distance of the point from crossPt measured along
                    // horDir.
                    listHorDisSorted.Add(new System.Tuple<XYZ, double>(point, (point - crossPt).DotProduct(horDir)));
                }

                // The sort only serves to put the smallest distance first and the largest last for
                // the reads below.
                listHorDisSorted.Sort((a, b) => a.Item2.CompareTo(b.Item2));

                // 所有点按沿纵向基准线方向的距离排序
                List<System.Tuple<XYZ, double>> listVerDisSorted = new List<Tuple<XYZ, double>>();
                foreach (var point in pts)
                {
                    listVerDisSorted.Add(new System.Tuple<XYZ, double>(point, (point - crossPt).DotProduct(verDir)));
                }

                listVerDisSorted.Sort((a, b) => a.Item2.CompareTo(b.Item2));

                double dMinHor = listHorDisSorted.First().Item2;
                double dMaxHor = listHorDisSorted.Last().Item2;
                double dMinVer = listVerDisSorted.First().Item2;
                double dMaxVer = listVerDisSorted.Last().Item2;

                // Example: crossPt (0,0,0), horDir X, verDir Y, points (1,2,0) and (4,-1,0) give
                // minPt (1,-1,0) and maxPt (4,2,0); the corners need not be any of the input
                // points.
                minPt = crossPt + horDir * dMinHor + verDir * dMinVer;
                maxPt = crossPt + horDir * dMaxHor + verDir * dMaxVer;
            }
            else
            {
                // Thrown for a null or empty point list or a null reference line.
                throw new ArgumentException("参数不合法");
            }
        }
        /// <summary>
        /// 获取轮廓的边数
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static int GetNumberOfCurves(this CurveLoop loop)
        {
            // A null loop counts as zero curves instead of throwing.
            if (loop != null)
                return loop.ToList().Count;
            else
                return 0;
        }
    }
    /// <summary>
    /// Face类的扩展
    /// </summary>
    public static class FaceExtension
    {
        /// <summary>
        /// 获取图元几何中所有实体的面(实例几何按其位置), 没有实体时返回null
        /// </summary>
        public static System.Collections.Generic.List<Autodesk.Revit.DB.Face> GetAllFacesInElement(Autodesk.Revit.DB.Element element)
        {
            // Default Options are used, so detail level and view settings are the API defaults.
            var geometry = element.get_Geometry(new Autodesk.Revit.DB.Options());
            if (geometry == null)
                return null;
            // Instances are expanded through GetInstanceGeometry, which places their geometry at
            // the instance's position; other top-level objects pass through, and only Solid
            // objects contribute faces.
            var faces = geometry.SelectMany(g => g is Autodesk.Revit.DB.GeometryInstance gi ? gi.GetInstanceGeometry() : (System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject>)new[] { g })
                .OfType<Autodesk.Revit.DB.Solid>().SelectMany(s => s.Faces.Cast<Autodesk.Revit.DB.Face>()).ToList();
            // An element with geometry but no solid faces gives null, the same as no geometry at
            // all, so callers test for null rather than an empty list.
            return faces.Count == 0 ? null : faces;
        }

        /// <summary>
        /// 获取PlanarFace的法线
        /// </summary>
        /// <param name="planarFace"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetPlanarFaceNormal(this Autodesk.Revit.DB.PlanarFace planarFace)
        {
            // A null face returns null instead of throwing.
            if (planarFace != null)
            {
                return planarFace.FaceNormal;
            }
            else
                return null;
        }


        /// <summary>
        /// 获取Face的法线(由于Face类中没有提供直接获取其法线的方式，所以只能通过Triangulate方法获取网格化的数据再取第一组三角面片的法线)
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetNormal(this Autodesk.Revit.DB.Face face)
        {
            if (face != null)
            {
                // Triangulate(1.0) asks for the finest level of detail; only the first triangle of
                // the mesh is used.
                var mesh = face.Triangulate(1.0);
                if (mesh != null && mesh.NumTriangles > 0)
                {
                    MeshTriangle triangle = mesh.get_Triangle(0);
                    XYZ pt0 = triangle.get_Vertex(0);
                    XYZ pt1 = triangle.get_Vertex(1);
                    XYZ pt2 = triangle.get_Vertex(2);
                    // Normal of that one triangle from the cross product of two of its edges; its
                    // sense follows the triangle's vertex order, and on a curved face it describes
                    // only that triangle's area.
                    return (pt1 - pt0).CrossProduct(pt2 - pt0).Normalize();
                }
                else
                    return null;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// 自定义矩形类
    /// </summary>
    public class MyRectData
    {
        /// <summary>
        /// Stores the four bounds as given; nothing here checks that left ≤ right or rear ≤ front,
        /// which IntersectsWith relies on.
        /// </summary>
        public MyRectData(double right, double front, double left, double rear)
        {
            _right = right;
            _front = front;
            _left = left;
            _rear = rear;
        }
        /// <summary>
        /// 朝右矩形数据
        /// </summary>
        public double _right;

        /// <summary>
        /// 朝前矩形数据
        /// </summary>
        public double _front;

        /// <summary>
        /// 朝左矩形数据
        /// </summary>
        public double _left;

        /// <summary>
        /// 朝后矩形数据
        /// </summary>
        public double _rear;

        /// <summary>
        /// 判断两个矩形是否相交
        /// </summary>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <returns></returns>
        public static bool IntersectsWith(MyRectData param1, MyRectData param2)
        {
            // The outer test checks overlap of the [left, right] intervals, the inner one of
            // [rear, front]; both must hold. Ends are inclusive, so rectangles that only touch
            // count as intersecting: left 0 right 2 and left 2 right 5 match because 2 lies in [0,
            // 2].
            if (isInRange(param1._left, param2._left, param2._right)
                || isInRange(param2._left, param1._left, param1._right)
                || (param1._left <= param2._left && param1._right >= param2._right)
                || (param2._left <= param1._left && param2._right >= param1._right))
            {
                if (isInRange(param1._rear, param2._rear, param2._front)
                || isInRange(param2._rear, param1._rear, param1._front)
                    || (param1._rear <= param2._rear && param1._front >= param2._front)
                    || (param2._rear <= param1._rear && param2._front >= param1._front))
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// 判断param1是否在param2和param3的范围内
        /// </summary>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <returns></returns>
        private static bool isInRange(double param1, double param2, double param3)
        {
            // Inclusive at both ends; when param2 exceeds param3 the range is empty and the result
            // is false.
            if (param3 >= param1 && param1 >= param2)
            {
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// 比较自定义的XYZ是否相等的比较器
    /// </summary>
    public class HWXYZCompare : System.Collections.Generic.IEqualityComparer<Autodesk.Revit.DB.XYZ>
    {
        /// <summary>
        /// 容差
        /// </summary>
        private static double _dTol = 0.003;

        /// <summary>
        /// 获取容差
        /// </summary>
        public static double dTol
        {
            get
            {
                return _dTol;
            }
        }

        /// <summary>
        /// 设置容差
        /// </summary>
        /// <param name="dTol"></param>
        public static void SetTol(double dTol)
        {
            // Changes the tolerance for every HWXYZCompare at once, including comparers already
            // held by collections; no check keeps the value positive.
            _dTol = dTol;
        }
        /// <summary>
        /// 判断两个XYZ是否相等
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public bool Equals(XYZ a, XYZ b)
        {
            // Two nulls are not equal here, unlike default reference equality.
            if (a != null && b != null)
            {
                // Strictly less than the tolerance, so points exactly _dTol apart differ.
                // Closeness is not transitive: a chain of points each within tolerance of the next
                // can have ends that do not compare equal.
                return a.DistanceTo(b) < _dTol;
            }
            else
                return false;
        }
        /// <summary>
        /// 獲取HashCode
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public int GetHashCode(XYZ pt)
        {
            // Points within the tolerance must share a hash, so all points do; Equals decides.
            return 0;
        }
    }
}
