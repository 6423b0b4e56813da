using Autodesk.Revit.DB;

namespace SybeZa.GeometricTool
{
    public static class PlaneExtension
    {
        /// <summary>
        /// The foot of the point on the plane.
        /// </summary>
        public static XYZ ProjectOnto(this Plane plane, XYZ point)
        {
            return point - plane.Normal * (point - plane.Origin).DotProduct(plane.Normal);
        }

        /// <summary>
        /// The foot of the point on the plane; with toUV, its (u, v, 0) in the plane's own axes.
        /// </summary>
        public static XYZ Project(Plane plane, XYZ point, bool toUV)
        {
            XYZ foot = plane.ProjectOnto(point);
            return toUV ? new XYZ((foot - plane.Origin).DotProduct(plane.XVec), (foot - plane.Origin).DotProduct(plane.YVec), 0) : foot;
        }
    }
}
