using Autodesk.Revit.DB;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class LineExtension
    {
        public static Line Copy(this Line src)
        {
            return Line.CreateBound(src.GetEndPoint(0), src.GetEndPoint(1));
        }
        /// <summary>
        /// The tolerance parameter is not consulted; the test relies on the zero-length check's
        /// built-in tolerance.
        /// </summary>
        public static bool IsColinearTo(this Line line, XYZ other, double tol)
        {
            XYZ lineDir = line.Direction;
            XYZ otherDir = other - line.GetEndPoint(0);
            XYZ crossResult = lineDir.CrossProduct(otherDir);
            return crossResult.IsZeroLength();
        }
        public static bool IsColinearTo(this Line line, Line other, double tol)
        {
            XYZ crossResult = line.Direction.CrossProduct(other.Direction);
            return crossResult.IsZeroLength() && line.IsColinearTo(other.GetEndPoint(0), tol);
        }
        public static Line Transform(this Line input, Transform trans)
        {
            return Line.CreateBound(
                input.GetEndPoint(0).Transform(trans),
                input.GetEndPoint(1).Transform(trans)
                );
        }

        public static XYZ StartPoint(this Line input)
        {
            return input.GetEndPoint(0);
        }
        public static XYZ EndPoint(this Line input)
        {
            return input.GetEndPoint(1);
        }
        /// <summary>
        ///Finds the midpoint of the Line or Arc object.
        /// </summary>
        /// <returns>Midpoint of Line or Arc.</returns>
        public static XYZ MidPoint(this Line line)
        {
            var Start = line.StartPoint();
            var End = line.EndPoint();
            return (Start + End) / 2;
        }

        /// <summary>
        /// 直线与直线之间的距离
        /// </summary>
        /// <param name="line"></param>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public static double Distance(this Line line, Line otherLine)
        {
            // Both lines are extended to unbounded ones so the intersection test ignores their
            // endpoints.
            Line tempLine = Line.CreateUnbound(line.Origin, line.Direction);
            Line targetTempLine = Line.CreateUnbound(otherLine.Origin, otherLine.Direction);

            IntersectionResultArray result;
            tempLine.Intersect(targetTempLine, out result);

            // When the extended lines meet, e.g. crossing lines, this returns 0.
            if (result != null)
            {
                return default;
            }

            // Otherwise parallel lines are measured from this line's origin to the other extended
            // line, and skew lines along their common normal.
            XYZ normal = line.Direction.CrossProduct(otherLine.Direction);
            return normal.IsZeroLength() ? targetTempLine.Project(line.Origin).Distance : Math.Abs((otherLine.Origin - line.Origin).DotProduct(normal.Normalize()));
        }


        /// <summary>
        ///Returns an intersection point of this line Line with other line.Line.
        /// </summary>
        /// <param name="src">This line Line.</param>
        /// <param name="des">The other line Line.</param>
        /// <returns>If the lines intersect, this method returns the intersection point else return null.</returns>
        public static XYZ IntersectWith(this Line src, Line des)
        {
            IntersectionResultArray iResultArray;
            var setComparisonResult = src.Intersect(des, out iResultArray);
            // Revit reports a single-point crossing of two lines as Overlap, so any other result
            // means there is no intersection point.
            return setComparisonResult != SetComparisonResult.Overlap ||
                   iResultArray == null
                 ? null
                 : iResultArray.get_Item(0).XYZPoint;
        }


        public static bool IsOn(this Line src, XYZ point, double tol)
        {
            // The line is rebuilt as bounded so the projection distance is measured to the segment
            // and not to an infinite line.
            src = Line.CreateBound(src.GetEndPoint(0),
                              src.GetEndPoint(1));

            return src.Project(point).Distance <= tol;
        }
        /// <summary>
        /// The point's projection on the extended line; tol is not consulted.
        /// </summary>
        public static XYZ Project(this Line src, XYZ point, double tol)
        {
            return Line.CreateUnbound(src.GetEndPoint(0), src.Direction).Project(point).XYZPoint;
        }
        /// <summary>
        /// src与des的投影交点
        /// </summary>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static XYZ ProjectIntersect(this Line src, Line des, ExtensionTol tol)
        {
            Line l1 = Line.CreateBound(src.GetEndPoint(0),
                          src.GetEndPoint(1));

            Line l2 = Line.CreateBound(des.GetEndPoint(0),
                          des.GetEndPoint(1));
            // Only parallel, non-colinear pairs give a projection result; every other pair returns
            // XYZ.Zero as the no-result value.
            if (!l1.IsParallel(l2, tol.tol_vec)) { return XYZ.Zero; }
            if (l1.IsColinearTo(l2, tol.tol_vec)) { return XYZ.Zero; }

            // The start of des is dropped onto src, and ls runs from that foot back to the start
            // of des.
            XYZ pt = des.GetEndPoint(0).Project(src).XYZPoint;
            Line ls = Line.CreateBound(pt, des.GetEndPoint(0));
            // This branch covers a foot off the segment beyond tolerance, or a foot landing
            // exactly on the start parameter.
            if (l1.Project(pt).Distance > tol.tol_pnt || l1.Project(pt).Parameter == 0.0)
            {
                if (l1.Project(pt).Parameter == 0.0 && sameCurve(l1, ls, tol))
                {
                    return ls.EndPoint();
                }
                if (l1.GetEndPoint(1).IsAlmostEqualTo(ls.StartPoint()))
                {
                    return ls.StartPoint();
                }
                return XYZ.Zero;
            }
            if (l1.IsAlmostEqualTo(ls) && !ls.GetEndPoint(1).IsOn(l1, tol.tol_pnt))
            {
                return ls.GetEndPoint(1);
            }
            if (ls.IsAlmostEqualTo(l1))
            {
                return XYZ.Zero;
            }

            return pt;

            // Reports whether both ends of l2 lie on l1 within the point tolerance.
            static bool sameCurve(Line l1, Line l2, ExtensionTol tol)
            {
                if (l2.GetEndPoint(0).IsOn(l1, tol.tol_pnt) && l2.GetEndPoint(1).IsOn(l1, tol.tol_pnt))
                {
                    return true;
                }
                if (l2.GetEndPoint(0).IsOn(l1, tol.tol_pnt) && l2.GetEndPoint(1).IsOn(l1, tol.tol_pnt))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Collects every element whose bounding box intersects the box built around the line from
        /// the width and height.
        /// </summary>
        public static List<Element> FindElements(this Line line, double with, double height, Document document)
        {
            BoundingBoxIntersectsFilter filter = line.CreateBoxIntersectsFilter(with, height, document);
            return new FilteredElementCollector(document).WherePasses(filter).ToList();
        }

        public static BoundingBoxIntersectsFilter CreateBoxIntersectsFilter(this Line line, double with, double height, Document document)
        {
            return new BoundingBoxIntersectsFilter(line.CreateOutline(with, height));
        }

        public static Outline CreateOutline(this Line line, double with, double height)
        {
            XYZ transP = line.MidPoint();

            // Helper axis used to find a sideways direction. For non-vertical lines it is a
            // vertical line at the start point, for vertical lines the X axis there.
            Line tempLine = Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(0) + XYZ.BasisX);

            if (!line.Direction.IsParallel(XYZ.BasisZ))
            {
                tempLine = Line.CreateBound(line.StartPoint(), line.StartPoint() + XYZ.BasisZ);
            }

            // Half the width along the line direction crossed with the helper axis gives the left
            // offset. Width 2 gives an offset of length 1, also for a sloped line.
            XYZ transD = line.Direction.CrossProduct(tempLine.Direction).Normalize().Multiply(with / 2);//偏左距离
            // Half the height across both the line and the width; the side lines take it too.
            XYZ transH = line.Direction.CrossProduct(line.Direction.CrossProduct(tempLine.Direction)).Normalize().Multiply(height / 2);

            Line startLine = line.Copy();
            Line endLine = line.Copy();
            Line LeftLine = line.Copy();
            Line RightLine = line.Copy();

            Transform StartTransform = Autodesk.Revit.DB.Transform.CreateTranslation(transP);

            Transform EndTransform = Autodesk.Revit.DB.Transform.CreateTranslation(transP);

            if (line.Direction.IsParallel(XYZ.BasisZ))
            {
                LeftLine = line.GetOffsetLine(transD + transH);

                RightLine = line.GetOffsetLine((transD + transH).Negate());
            }
            else
            {
                LeftLine = line.GetOffsetLine(transD + transH);

                RightLine = line.GetOffsetLine((transD + transH).Negate());

                StartTransform = Autodesk.Revit.DB.Transform.CreateTranslation(line.StartPoint());

                EndTransform = Autodesk.Revit.DB.Transform.CreateTranslation(line.EndPoint());
            }

            startLine.Transform(StartTransform);

            endLine.Transform(EndTransform);

            // The box corners are taken at both ends of the stretch the side lines share.
            double[] startParamArr = LeftLine.IsIntersectline(RightLine);

            double[] endParamArr = LeftLine.IsIntersectline(RightLine);
            // The outline grows to enclose every added corner, so the order of points does not
            // matter.
            Outline outline = new Outline(
                                          LeftLine.Evaluate(startParamArr[0], true),
                                          LeftLine.Evaluate(startParamArr[0], true)
                                          );

            outline.AddPoint(RightLine.Evaluate(startParamArr[0], true));

            outline.AddPoint(LeftLine.Evaluate(endParamArr[1], true));

            outline.AddPoint(RightLine.Evaluate(endParamArr[1], true));

            // The box's other two long edges (width and height offset in opposite senses): for a line
            // both sloped and diagonal in plan their corners lie outside the side lines' ones.
            foreach (Line edge in new[] { line.GetOffsetLine(transD - transH), line.GetOffsetLine(transH - transD) })
            {
                outline.AddPoint(edge.GetEndPoint(0));
                outline.AddPoint(edge.GetEndPoint(1));
            }

            return outline;
        }
        /// <summary>
        ///     根据输入的距离和方向向量，返回一条与当前线平行的新线
        /// </summary>
        /// <param name="line">输入线</param>
        /// <param name="Vector">偏移向量</param>
        /// <returns>新线</returns>
        public static Line GetOffsetLine(this Line line, XYZ Vector)
        {
            // An offset along the line's own direction only slides the line along itself, so it is
            // rejected.
            XYZ _vVector = line.Direction;

            if (Vector == null)
                throw new ApplicationException("参数Vector不能为空！");

            if (_vVector.IsAlmostEqualTo(Vector) || _vVector.Negate().IsAlmostEqualTo(Vector))
                throw new ApplicationException("线条无法偏移！");

            Transform ElementMove = Autodesk.Revit.DB.Transform.CreateTranslation(Vector);//生成角度与形参1相同的平移转置矩阵。
            return line.Transform(ElementMove);
        }

        public static XYZ Transform(this XYZ point, Transform trans)
        {
            return trans.OfPoint(point);
        }

        public static XYZ YNegate(this XYZ point)
        {
            return new XYZ(point.X, -point.Y, point.Z);
        }

        public static IntersectionResult Project(this XYZ point, Line line)
        {
            return line.Project(point);
        }

        public static bool IsOn(this XYZ point, Line line, double tol)
        {
            return line.IsOn(point, tol);
        }

        public static bool IsParallel(this Line line, Line other, double tol)
        {
            return line.Direction.IsParallel(other.Direction, tol);
        }

        public static bool IsAlmostEqualTo(this Line line, Line other)
        {
            return line.GetEndPoint(0).IsAlmostEqualTo(other.GetEndPoint(0)) && line.GetEndPoint(1).IsAlmostEqualTo(other.GetEndPoint(1));
        }

        /// <summary>
        /// The normalized parameters on this line of the feet of the other line's ends, in order.
        /// </summary>
        public static double[] IsIntersectline(this Line line, Line other)
        {
            Line unbound = Line.CreateUnbound(line.GetEndPoint(0), line.Direction);
            double[] result = { unbound.Project(other.GetEndPoint(0)).Parameter / line.Length, unbound.Project(other.GetEndPoint(1)).Parameter / line.Length };
            Array.Sort(result);
            return result;
        }
    }
}
