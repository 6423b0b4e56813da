/*
 * Holds a tolerance pair used by the line helpers, plus point and vector helpers. These cover
 * cloning, parallel and perpendicular tests, cube-shaped boxes around a point and the elements
 * whose bounding boxes meet them, signed distances along a direction, a bounding rectangle in a
 * given frame, and rotation about an axis through the origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using SybeZa.GeometricTool;

namespace SybeZa.ExtensionsSet
{
    public class ExtensionTol
    {
        /// <summary>
        /// LineExtension.ProjectIntersect reads tol_vec for its direction tests and tol_pnt for its
        /// point distances.
        /// </summary>
        public double tol_vec = 0.5;
        public double tol_pnt = 1.0;
    }
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class XYZExtension
    {
        public static XYZ Clone(this XYZ src)
        {
            return new XYZ(src.X, src.Y, src.Z);
        }
        public static bool IsColinearTo(this XYZ vector, XYZ other, double tol = Math.PI / 180)
        {
            // The tol argument is not read; the result rests only on IsZeroLength of the cross
            // product.
            XYZ crossResult = vector.CrossProduct(other);
            return crossResult.IsZeroLength();
        }
        public static bool IsverticalTo(this XYZ vector, XYZ other, double tol)
        {
            XYZ crossResult = vector.CrossProduct(other);
            // Holds only for unit vectors: their cross product has length 1 at a right angle, e.g.
            // X and Y. For longer vectors the length exceeds 1 even at a right angle.
            return Math.Abs(crossResult.GetLength() - 1.0) < tol;
        }
        public static XYZ BasisXYZ
        {
            get
            {
                // A new unit vector along the (1,1,1) diagonal on each read; each component is
                // about 0.577.
                return new XYZ(1.0, 1.0, 1.0).Normalize();
            }
        }
        /// <summary>
        /// 获取包围某一点的边框.
        /// </summary>
        /// <param name="origin">包围点.</param>
        /// <param name="dir">包围边框每边到点的距离.</param>
        /// <returns>包围某一点边框.</returns>
        public static Outline CreateOutline(this XYZ origin, double dir)
        {
            // The box is a cube of side 2*dir centred on the point; dir 1 around (0,0,0) spans -1
            // to 1 on every axis.
            XYZ min = new XYZ(origin.X - dir, origin.Y - dir, origin.Z - dir);

            XYZ max = new XYZ(origin.X + dir, origin.Y + dir, origin.Z + dir);

            return new Outline(min, max);
        }

        /// <summary>
        /// 覆盖某一点的元素.
        /// </summary>
        /// <param name="origin">被覆盖点.</param>
        /// <param name="dir">覆盖方框的放大系数.</param>
        /// <param name="document">当前文档.</param>
        /// <returns>被方框覆盖的元素.</returns>
        public static List<Element> FindElements(this XYZ origin, double dir, Document document)
        {
            // Matches elements of any category whose bounding boxes meet that cube.
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(origin.CreateOutline(dir));

            return new FilteredElementCollector(document).WherePasses(filter).ToList();
        }

        /// <summary>
        /// 求解某一点在直线上的距离.
        /// </summary>
        /// <param name="origin">分布在直线上的点.</param>
        /// <param name="point">某一点.</param>
        /// <param name="dir">直线的向量.</param>
        /// <returns>结果距离顺直线方向.</returns>
        public static double DistanceTo(this XYZ origin, XYZ point, XYZ dir)
        {
            var dirVec = dir.Normalize();
            var curVector = point - origin;
            // The direction is normalized, so its length does not matter, and the result is
            // signed. With origin (0,0,0), point (2,5,0) and dir (10,0,0) the result is 2; point
            // (-3,0,0) gives -3.
            return dirVec.DotProduct(curVector);
        }

        public static List<XYZ> GetRect(this List<XYZ> points, XYZ xVec, XYZ yVec)
        {
            if (points == null || points.Count == 0)
            {
                throw new ArgumentNullException(nameof(points));
            }

            var trans = Transform.Identity;
            trans.set_Basis(0, xVec);
            trans.set_Basis(1, yVec);
            // The Z basis is the cross product of the two given axes, and the origin stays at the
            // world origin from Identity. The axes are used as given, so the box is a true
            // rectangle in that frame only if they are perpendicular unit vectors.
            trans.set_Basis(2, xVec.CrossProduct(yVec));

            // The inverse maps each world point into the frame, so X and Y become coordinates
            // along xVec and yVec.
            var inversePoints = points.Select(x => trans.Inverse.OfPoint(x)).ToList();
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            foreach (var point in inversePoints)
            {
                if (point.X < minX)
                {
                    minX = point.X;
                }

                if (point.X > maxX)
                {
                    maxX = point.X;
                }

                if (point.Y < minY)
                {
                    minY = point.Y;
                }

                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
            }

            // Corners are returned in frame coordinates with Z 0, not mapped back to world space,
            // in the order min, (minX,maxY), max, (maxX,minY). With world axes, points (0,0) and
            // (2,1) give (0,0), (0,1), (2,1), (2,0).
            var min = new XYZ(minX, minY, 0);
            var max = new XYZ(maxX, maxY, 0);

            return new List<XYZ>()
            {
                min,
                new XYZ(min.X, max.Y, 0),
                max,
                new XYZ(max.X, min.Y, 0)
            };
        }

        public static bool IsUnitCollinear(this XYZ vector, XYZ otherVector, double tol = 1E-4)
        {
            var cross = vector.CrossProduct(otherVector);
            // Unlike IsColinearTo, this uses the caller's tolerance on the cross product. For unit
            // vectors the cross length is the sine of the angle, so 1e-4 allows about 1e-4 radians
            // either way.
            return cross.IsAlmostEqualTo(XYZ.Zero, tol);
        }

        public static XYZ Rotation(this XYZ point, XYZ dir, double angle)
        {
            // The axis passes through the world origin, and the angle is in radians; a point off
            // the axis moves on a circle around it.
            var trans = Transform.CreateRotation(dir, angle);
            return trans.OfPoint(point);
        }

    }
}
