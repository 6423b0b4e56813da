using Autodesk.Revit.DB;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// Point, line and curve helpers of the curve-loop algorithms.
    /// </summary>
    public static class AlgorithmExtension
    {
        /// <summary>
        /// The same segment running toward increasing X; toward increasing Y when it is
        /// perpendicular to X, toward increasing Z when it is vertical.
        /// </summary>
        public static Line Uniform(this Line line)
        {
            XYZ direction = line.Direction;
            bool isReversed = Math.Abs(direction.X) > 1e-9 ? direction.X < 0
                : Math.Abs(direction.Y) > 1e-9 ? direction.Y < 0 : direction.Z < 0;
            return isReversed ? (Line)line.CreateReversed() : line;
        }

        /// <summary>
        /// True when both lines lie on one infinite line.
        /// </summary>
        public static bool IsAlmostEqualInfinityTo(this Line line, Line other)
        {
            return line.Direction.CrossProduct(other.Direction).GetLength() <= MathTool.Epsilon
                && (other.Origin - line.Origin).CrossProduct(line.Direction).GetLength() <= MathTool.Epsilon;
        }

        /// <summary>
        /// The points two bound lines have in common, each taken as infinite where they cross: the
        /// crossing point of two lines that cross; for two lines on one infinite line, the ends of
        /// the stretch they share (one point when they only touch); nothing for parallel lines apart.
        /// </summary>
        public static IEnumerable<XYZ> InfinityIntersect(this Line line, Line other)
        {
            if (line.IsAlmostEqualInfinityTo(other))
            {
                return line.GetEndPoints().Where(a => other.Distance(a) <= MathTool.Epsilon)
                    .Concat(other.GetEndPoints().Where(a => line.Distance(a) <= MathTool.Epsilon))
                    .Distinct(new HWXYZCompare()).ToList();
            }
            Line lineL = Line.CreateUnbound(line.Origin, line.Direction);
            Line lineR = Line.CreateUnbound(other.Origin, other.Direction);
            if (lineL.Intersect(lineR, out IntersectionResultArray results) != SetComparisonResult.Overlap)
            {
                return new List<XYZ>();
            }
            return new List<XYZ> { results.get_Item(0).XYZPoint };
        }

        /// <summary>
        /// The point with each coordinate rounded to 6 decimals.
        /// </summary>
        public static XYZ Round(this XYZ point)
        {
            return new XYZ(point.X.Round(6), point.Y.Round(6), point.Z.Round(6));
        }

        /// <summary>
        /// The point with each coordinate rounded to 9 decimals, which drops the noise of double
        /// arithmetic.
        /// </summary>
        public static XYZ DoubleRound(this XYZ point)
        {
            return new XYZ(point.X.Round(9), point.Y.Round(9), point.Z.Round(9));
        }

        /// <summary>
        /// value less than other, or equal to it within 1e-9.
        /// </summary>
        public static bool ApproximateLessThan(this double value, double other)
        {
            return value - other < 1e-9;
        }

        /// <summary>
        /// The curve itself when it is a line, otherwise the line joining its end points.
        /// </summary>
        public static Line ToLine(this Curve curve)
        {
            return curve as Line ?? Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        public static IEnumerable<XYZ> GetEndPoints(this Curve curve)
        {
            return new List<XYZ> { curve.GetEndPoint(0), curve.GetEndPoint(1) };
        }

        internal static LineStyleEnum LineStyle(this Curve curve)
        {
            if (curve is Line)
            {
                return LineStyleEnum.Line;
            }
            return curve is Arc ? LineStyleEnum.Arc : LineStyleEnum.Other;
        }

        /// <summary>
        /// Points along the loop from the first curve's start to the last curve's end, each curve
        /// tessellated and the point two curves share taken once.
        /// </summary>
        public static List<XYZ> Tessellate(this CurveLoop curveLoop)
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in curveLoop)
            {
                points.AddRange(curve.Tessellate().Skip(points.Count == 0 ? 0 : 1));
            }
            return points;
        }

        /// <summary>
        /// The mirror image of the point in the (infinite) line.
        /// </summary>
        public static XYZ Reflect(this XYZ point, Line mirror)
        {
            XYZ foot = mirror.Origin + mirror.Direction * (point - mirror.Origin).DotProduct(mirror.Direction);
            return foot * 2 - point;
        }

        /// <summary>
        /// Smallest and largest position of the points along the line, measured from its origin.
        /// </summary>
        public static Tuple<double, double> MinMaxPoint(this Line line, List<XYZ> points)
        {
            List<double> positions = points.Select(a => (a - line.Origin).DotProduct(line.Direction)).ToList();
            return new Tuple<double, double>(positions.Min(), positions.Max());
        }
    }
}
