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
    }
}
