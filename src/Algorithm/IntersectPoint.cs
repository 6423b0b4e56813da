/*
 * Represents a numbered intersection point and the curve pieces linked to it. Each
 * PropertyPointOnLine ties the point to a neighbouring point, a Transform whose BasisX and BasisY
 * drive the ordering, and the CurveData between them. SortPropertyList orders these around the
 * point by angle in the plane of a normal, after which GetNexProperty and GetPreProperty step
 * cyclically to the neighbouring piece. Equality is by near-equal coordinates.
 */
using Autodesk.Revit.DB;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    internal class IntersectPoint
    {
        public class PropertyPointOnLine
        {
            public IntersectPoint OtherPoint { get; set; }
            public Transform PointInfo { get; set; }
            public CurveData LineData { get; set; }

            public PropertyPointOnLine(IntersectPoint otherPoint, Transform toOtherPointInfo, CurveData lineData)
            {
                OtherPoint = otherPoint;
                PointInfo = toOtherPointInfo;
                LineData = lineData;
            }
        }

        public int Index { get; set; }
        public XYZ Point { get; set; }
        public List<PropertyPointOnLine> PropertyList { get; set; }

        /// <summary>
        /// Parameter of this point projected onto the node's original curve; SplitLineNode sorts
        /// its points by it.
        /// </summary>
        public double GetCurrentParameter(SplitLineNode lineNode)
        {
            Curve curve = lineNode.OriginCurve;

            return curve.Project(Point).Parameter;
        }

        public void PropertyListAdd(IntersectPoint otherPoint, Transform pointInfo, CurveData lineData)
        {
            // At most one entry per CurveData Index; a second add for the same piece is ignored
            // even if the other point differs.
            if (PropertyList.Any(a => a.LineData.Index == lineData.Index))
            {
                return;
            }
            PropertyList.Add(new PropertyPointOnLine(otherPoint, pointInfo, lineData));
        }

        public PropertyPointOnLine GetNexProperty(int pointIndex)
        {
            var find = PropertyList.FirstOrDefault(a => a.OtherPoint.Index == pointIndex);
            int index = PropertyList.IndexOf(find);
            // When no entry points to pointIndex, index stays -1 and the indexer throws; otherwise
            // the step wraps, e.g. the last of four entries goes to entry 0.
            if (index != -1)
            {
                index = index + 1;
                if (index == PropertyList.Count)
                {
                    index = 0;
                }
            }
            return PropertyList[index];
        }

        public PropertyPointOnLine GetPreProperty(int pointIndex)
        {
            var find = PropertyList.FirstOrDefault(a => a.OtherPoint.Index == pointIndex);
            int index = PropertyList.IndexOf(find);
            if (index != -1)
            {
                // Same wrap as GetNexProperty in the other direction: entry 0 steps to the last
                // entry.
                index = index - 1;
                if (index < 0)
                {
                    index = PropertyList.Count - 1;
                }
            }
            return PropertyList[index];
        }

        public void SortPropertyList(XYZ normal)
        {
            if (normal == null)
            {
                normal = XYZ.BasisZ;
            }

            // Angles are measured from the X axis, or from Y when the normal is parallel to X, so
            // the reference never lies along the normal.
            XYZ someVector = XYZ.BasisX;
            if (normal.IsParallel(someVector))
            {
                someVector = XYZ.BasisY;
            }

            PropertyList.Sort((a, b) =>
            {
                double v1 = someVector.AngleOnPlaneTo(a.PointInfo.BasisX, normal);
                double v2 = someVector.AngleOnPlaneTo(b.PointInfo.BasisX, normal);

                int result = 0;
                // 如果入射角相等
                if (Math.Abs(v1 - v2) < Math.PI / 180)
                {
                    result = 0;
                }
                else
                {
                    result = v1.CompareTo(v2);
                }

                if (result == 0)
                {
                    // 入射角相同的两条线
                    double limitAngle = Math.PI / 2;

                    // Tie break: BasisY's length, signed by whether it leans within 90 degrees of
                    // normal × a.BasisX, orders the pieces; a zero-length BasisY counts as sign 0.
                    XYZ someVector_1 = normal.CrossProduct(a.PointInfo.BasisX);

                    int dir1 = 0;
                    int dir2 = 0;

                    if (!a.PointInfo.BasisY.IsZeroLength())
                    {
                        dir1 = a.PointInfo.BasisY.AngleTo(someVector_1) < limitAngle ? 1 : -1;
                    }
                    if (!b.PointInfo.BasisY.IsZeroLength())
                    {
                        dir2 = b.PointInfo.BasisY.AngleTo(someVector_1) < limitAngle ? 1 : -1;
                    }

                    // With neither BasisY usable, the raw angles decide even inside the one-degree
                    // band.
                    if (dir2 == 0 && dir1 == 0)
                    {
                        result = v1.CompareTo(v2);
                    }
                    else
                    {
                        double number1 = a.PointInfo.BasisY.GetLength() * dir1;
                        double number2 = b.PointInfo.BasisY.GetLength() * dir2;

                        result = number1.CompareTo(number2);
                    }
                }
                return result;
            });
        }

        public IntersectPoint(int index, XYZ point)
        {
            Index = index;
            Point = point;

            PropertyList = new List<PropertyPointOnLine>();
        }

        /// <summary>
        /// Hash uses Point's coordinates only, so two points with different Index but the same XYZ hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (Point.X, Point.Y, Point.Z).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Because the hash uses exact coordinates, points that IsAlmostEqualTo would match but
            // that differ in the last digits compare unequal here.
            if (obj == null || GetType() != obj.GetType() || obj.GetHashCode() != GetHashCode())
            {
                return false;
            }

            var other = (IntersectPoint)obj;

            return other.Point.IsAlmostEqualTo(Point);
        }
    }
}
