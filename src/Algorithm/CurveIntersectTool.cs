using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    public class CurveIntersectTool
    {
        /// <summary>
        /// Line与Curve相交，没有交点，返回Empty，有交点，返回交点列表
        /// </summary>
        public static List<XYZ> LineIntersectCurve(Line lineL, Curve curveR, double minDistance)
        {
            // line与arc相交，需要将线无限延长,arc不会
            Line lengthenLine = GeometricTool.CurveExtend.SafeCreate(lineL.Origin - 10000 * lineL.Direction, lineL.Origin + 10000 * lineL.Direction);

            // Both curves become polylines, so hits on arcs are only as exact as the tessellation;
            // a closed curve (a full circle, unbound) also gets the chord back to its start.
            var curveRGeometry = curveR.Tessellate().Select(a => a).ToList();
            if (!curveR.IsBound) curveRGeometry.Add(curveRGeometry[0]);
            var lengthenGeometry = lengthenLine.Tessellate().Select(a => a).ToList();
            var lst = new List<XYZ>();
            for (int i = 0; i < curveRGeometry.Count() - 1; i++)
            {
                var line = Line.CreateBound(curveRGeometry[i], curveRGeometry[i + 1]);

                for (int j = 0; j < lengthenGeometry.Count() - 1; j++)
                {
                    var result = LineIntersectLine(line, Line.CreateBound(lengthenGeometry[j], lengthenGeometry[j + 1]), minDistance, out XYZ intersectPoint);
                    if (result == LineIntersectState.Intersecting)
                    {
                        lst.Add(intersectPoint);
                    }
                    else if (result == LineIntersectState.LineAlapLine)
                    {
                        // For collinear segments, the ends of each lying on the other stand in for
                        // the intersection: the segment's own ends (those off lineL are dropped
                        // below) and lineL's ends on the segment.
                        lst.Add(curveRGeometry[i]);
                        lst.Add(curveRGeometry[i + 1]);
                        if (lineL.IsBound) lst.AddRange(lineL.Tessellate().Where(a => line.Distance(a) <= minDistance));
                    }
                }
            }

            // Duplicates from adjoining segments are merged, and points off the original,
            // unextended line are dropped.
            return lst.Distinct(new GeometricTool.HWXYZCompare()).Where(a => lineL.Distance(a) <= minDistance).ToList();
        }

        /// <summary>
        /// Line与Line相交
        /// </summary>
        public static LineIntersectState LineIntersectLine(Line lineL, Line lineR, double minDistance, out XYZ intersectPoint)
        {
            // Both lines are rebuilt between their end points and made to run the same way.
            Line baseLine = GeometricTool.CurveExtend.SafeCreate(lineL.GetEndPoint(0), lineL.GetEndPoint(1)).Uniform();
            Line rLine = GeometricTool.CurveExtend.SafeCreate(lineR.GetEndPoint(0), lineR.GetEndPoint(1)).Uniform();

            // 0.0017 rad is about 0.1°. Lines closer than that to parallel go down the parallel
            // branch.
            if (CurveLoopFittingTool.IsSameDirection(baseLine.Direction, rLine.Direction, 0.0017))
            {
                bool isEndPointIntersect = false;

                // 平行的几种情况
                if (Math.Abs(baseLine.Distance(rLine.Origin)) < minDistance || baseLine.IsAlmostEqualInfinityTo(rLine))
                {
                    var sharedPoints = baseLine.InfinityIntersect(rLine).Where(a => baseLine.Distance(a) < minDistance).ToList();

                    // Two, three or four shared points on the base line all mean the lines overlap.
                    if (sharedPoints.Count() == 2)
                    {
                        intersectPoint = null;
                        return LineIntersectState.LineAlapLine;
                    }
                    else if (sharedPoints.Count == 4)
                    {
                        intersectPoint = null;
                        return LineIntersectState.LineAlapLine;
                    }
                    else if (sharedPoints.Count == 3)
                    {
                        intersectPoint = null;
                        return LineIntersectState.LineAlapLine;
                    }
                    else if (lineL.Distance(lineR.GetEndPoint(1)) < minDistance || lineL.Distance(lineR.GetEndPoint(0)) < minDistance)
                    {
                        // 出现交点去重错误的情况时
                        // 1、不共线且在端点相交
                        // 2、在某种特殊情况下，起点相交，终点相交同一个点，交点去重功能将起点相交和终点相交当作同一个交点返回
                        isEndPointIntersect = true;
                    }
                }

                // Parallel lines that do not touch at an endpoint are reported as not
                // intersecting.
                if (!isEndPointIntersect)
                {
                    intersectPoint = null;
                    return LineIntersectState.NoIntersecting;
                }
            }

            SetComparisonResult c1 = baseLine.Intersect(rLine, out IntersectionResultArray r1);
            if (c1 == SetComparisonResult.Disjoint)
            {
                intersectPoint = null;
                return LineIntersectState.NoIntersecting;
            }
            else if (c1 == SetComparisonResult.Overlap)
            {
                intersectPoint = r1.get_Item(0).XYZPoint;
                return LineIntersectState.Intersecting;
            }
            else
            {
                // A remaining case with an endpoint on the other line is treated as not
                // intersecting; otherwise the lines overlap.
                if (lineL.Distance(lineR.GetEndPoint(1)) < minDistance || lineL.Distance(lineR.GetEndPoint(0)) < minDistance)
                {
                    intersectPoint = null;
                    return LineIntersectState.NoIntersecting;
                }

                intersectPoint = null;
                return LineIntersectState.LineAlapLine;
            }
        }

        /// <summary>
        /// The point where the lines meet; null when they miss or lie along each other.
        /// </summary>
        public static XYZ LineIntersectLine_Origin(Line line1, Line line2)
        {
            if (line1.Intersect(line2, out IntersectionResultArray results) != SetComparisonResult.Overlap)
            {
                return null;
            }

            return results.get_Item(0).XYZPoint;
        }

        public static bool RayIntersectLineseg(Line rayLine, Line otherLine, out XYZ intersect)
        {
            rayLine.Intersect(otherLine, out IntersectionResultArray arr);
            if (arr != null)
            {
                var result = new List<XYZ>();
                for (int i = 0; i < arr.Size; i++)
                {
                    result.Add(arr.get_Item(i).XYZPoint);
                }
                // Keeps only hits ahead of the origin, within 0.0349 rad (2°) of the ray
                // direction; the nearest one wins.
                result = result.Where(a => (a - rayLine.Origin).Normalize().AngleTo(rayLine.Direction) < 0.03490658503988659).ToList();
                result.Sort((a, b) => a.DistanceTo(rayLine.Origin).CompareTo(b.DistanceTo(rayLine.Origin)));
                if (result.Count > 0)
                {
                    intersect = result.First();
                    return true;
                }
            }
            intersect = null;
            return false;
        }

        /// <summary>
        /// Returns null both when the curves miss and when no points come back (curves lying
        /// along each other give no points).
        /// </summary>
        public static List<XYZ> CurveIntersectCurve_Origin(Curve curve1, Curve curve2)
        {
            if (curve1.Intersect(curve2, out IntersectionResultArray results) != SetComparisonResult.Overlap)
            {
                return null;
            }

            int count = results.Size;
            if (count > 0)
            {
                var lst = new List<XYZ>();
                for (int i = 0; i < count; i++)
                {
                    lst.Add(results.get_Item(i).XYZPoint);
                }
                return lst;
            }
            return null;
        }

        public static bool PointIsOnLine(Line line, XYZ point, double minDistance)
        {
            var range = line.Distance(point);
            return range <= minDistance;
        }

        /// <summary>
        /// Returns the shared stretch of two overlapping lines, or null. Lines that start at the
        /// same point give null.
        /// </summary>
        public static Line GetOverlopLine(Line lineL, Line lineR, double minDistance)
        {
            if (lineL.Intersect(lineR, out IntersectionResultArray array) == SetComparisonResult.Overlap)
            {
                XYZ start0 = lineL.GetEndPoint(0).Round();

                if (start0.IsAlmostEqualTo(lineR.GetEndPoint(0)))
                {
                    return null;
                }

                if (array.Size == 2)
                {
                    return Line.CreateBound(array.get_Item(0).XYZPoint, array.get_Item(1).XYZPoint);
                }
                else if (array.Size == 1)
                {
                    // One shared point: the lines cross, meet in a T or at a corner, or touch end to
                    // end, and share no stretch.
                    return null;
                }
                else
                {
                    // An overlap from Intersect is expected to give one or two points; any other
                    // count throws.
                    throw new Exception("线与线之间相交为Overlap，刚刚线交点个数不是2");
                }
            }

            return null;
        }
    }
}
