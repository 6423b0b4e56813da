/*
 * Computes an axis-aligned box for an element by reading its geometry with default options and
 * expanding instances into placed geometry. It then tessellates every edge of every solid into
 * points and takes the per-axis minimum and maximum.
 */
using System.Linq;
using RevitAPI = Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    public static class HWRevitAlgorithm
    {
        /// <summary>
        /// The box around the element's solids (instance geometry placed); null when it has none.
        /// </summary>
        public static RevitAPI.BoundingBoxXYZ GetBoundingBox_ByGeometry(RevitAPI.Element element)
        {
            var geometry = element.get_Geometry(new RevitAPI.Options());
            if (geometry == null)
            {
                return null;
            }
            // Instances become their geometry in model coordinates, other objects pass through as
            // single items, and only solids contribute points.
            var points = geometry.SelectMany(g => g is RevitAPI.GeometryInstance gi ? gi.GetInstanceGeometry() : (System.Collections.Generic.IEnumerable<RevitAPI.GeometryObject>)new[] { g })
                .OfType<RevitAPI.Solid>().SelectMany(s => s.Faces.Cast<RevitAPI.Face>()).SelectMany(f => f.EdgeLoops.Cast<RevitAPI.EdgeArray>())
                .SelectMany(a => a.Cast<RevitAPI.Edge>()).SelectMany(e => e.AsCurve().Tessellate()).ToList();
            // Guards the Min and Max calls below, which would throw on an empty point list.
            if (points.Count == 0)
            {
                return null;
            }
            return new RevitAPI.BoundingBoxXYZ
            {
                Min = new RevitAPI.XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new RevitAPI.XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }
    }
}
