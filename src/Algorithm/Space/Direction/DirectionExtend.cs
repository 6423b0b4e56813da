/*
 * Direction checks on lines and vectors, written as extension methods. Both EqualDir overloads
 * compare unit directions with IsAlmostEqualTo's default tolerance, so opposite lines do not
 * match.
 */
using Autodesk.Revit.DB;
using System;

namespace SybeZa.Algorithm.Space.Direction
{
    public static class DirectionExtend
    {
        /// <summary>
        /// 直线方向相同（同向，不含反向）
        /// </summary>
        public static bool EqualDir(this Line line, Line other)
        {
            return line.Direction.IsAlmostEqualTo(other.Direction);
        }

        /// <summary>
        /// 直线方向与向量同向
        /// </summary>
        public static bool EqualDir(this Line line, XYZ dir)
        {
            return line.Direction.IsAlmostEqualTo(dir.Normalize());
        }

        /// <summary>
        /// 两向量近似垂直
        /// </summary>
        public static bool IsAlmostNormalTo(this XYZ dir, XYZ other)
        {
            // Compares the cosine of the angle: a value up to 1e-9 means within about 1e-9 rad of
            // 90°.
            return Math.Abs(dir.Normalize().DotProduct(other.Normalize())) <= 1e-9;
        }
    }
}
