/*
 * Navigates from a Revit Part to its source element and rebuilds the curves it was sketched from.
 * The host lookups read only the first source id and turn any exception into null.
 * GetTheOriginalPartLineAndPlane gets the sketch plane through GetPlaneOfSketch, then gathers
 * geometry through GetReferences on the sketch element, and raises curve ends below the plane
 * origin's height up to that height.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.ExtensionsSet
{
   public static class PartExtension
    {

        public static Part GetHostPart(this Part part)
        {
            ICollection<LinkElementId> _partIds = default(ICollection<LinkElementId>);
            try
            {
                _partIds = part.GetSourceElementIds();
                if (_partIds != null)
                {
                    if (_partIds.Count > 0)
                    {
                        // Only the first source id is used; the result is null if that element is
                        // not a Part.
                        return part.Document.GetElement(_partIds.FirstOrDefault().HostElementId) as Part;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static Element GetHostEle(this Part part)
        {
            ICollection<LinkElementId> _partHostIds = default(ICollection<LinkElementId>);
            try
            {
                _partHostIds = part.GetSourceElementIds();
                // There is no null check here as in GetHostPart; a null collection throws, and the
                // catch then returns null.
                if (_partHostIds.Count > 0)
                {
                    return part.Document.GetElement(_partHostIds.FirstOrDefault().HostElementId);

                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
       /// <summary>
       /// 草图的过滤器
       /// </summary>
       public static ElementClassFilter sketchPlaneFilter { get; set; }

        /// <summary>
        /// 获取Part的所基于草图创建的平面
        /// </summary>
        /// <param name="part"></param>
        /// <param name="partplane"></param>
        /// <returns></returns>
        public static bool GetPlaneOfSketch(this Part part, out Plane partplane)
        {
            partplane = null;
            try
            {
                // A sketch id that resolves to something other than a SketchPlane gives false, and
                // so does any exception; in both cases the plane stays null.
                ElementId id = part.SketchId;
                SketchPlane sketchPlane = part.Document.GetElement(id) as SketchPlane;
                if (sketchPlane != null)
                {
                    partplane = sketchPlane.GetPlane();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public static void GetTheOriginalPartLineAndPlane(Document doc,Part selPart,out List<Curve> partCurves,out Plane plane) 
        {
            Plane plane1 = null;
            if (!selPart.GetPlaneOfSketch(out plane1))
            {
              
                // Without a sketch plane both outputs are null, so callers must check before using
                // them.
                partCurves =null;
                  plane = null;
                  return;
            }
            plane = plane1;
            List<Curve> partCurves1 = new List<Curve>();
            ElementId eleId = selPart.SketchId;

         // Each reference on the sketch element is resolved back to its geometry object and cast
         // to Curve.
         var findCVLoops= doc.GetElement(eleId).GetReferences(FindReferenceTarget.All)
                .Select(n => (Curve)doc.GetElement(n.ElementId).GetGeometryObjectFromReference(n))
                .ToList();

            findCVLoops.ForEach(
                cur =>
                {
                    XYZ start = cur.GetEndPoint(0);

                    XYZ end = cur.GetEndPoint(1);

                    // Only Z is compared with the plane origin's Z. Any curve with an end below
                    // that height becomes a straight line between its adjusted ends. With origin Z
                    // 0, a curve from Z -2 to Z -1 becomes a line at Z 0 with the same X and Y,
                    // and one from Z 3 to Z -1 keeps its start and has its end raised to 0.
                    if (start.Z < plane1.Origin.Z && end.Z < plane1.Origin.Z)
                    {
                        Line line = Line.CreateBound(new XYZ(start.X, start.Y, plane1.Origin.Z), new XYZ(end.X, end.Y, plane1.Origin.Z));
                        partCurves1.Add(line);
                    }
                    else if (end.Z < plane1.Origin.Z)
                    {
                        Line line = Line.CreateBound(new XYZ(start.X, start.Y, start.Z), new XYZ(end.X, end.Y, plane1.Origin.Z));
                        partCurves1.Add(line);
                    }
                    else if (start.Z < plane1.Origin.Z)
                    {
                        Line line = Line.CreateBound(new XYZ(start.X, start.Y, plane1.Origin.Z), new XYZ(end.X, end.Y, end.Z));
                        partCurves1.Add(line);
                    }
                    else if (start.Z >= plane1.Origin.Z && end.Z >= plane1.Origin.Z)
                    {
                        partCurves1.Add(cur);
                    }
                }
                );
            partCurves = partCurves1;


        }

        /// <summary>
        /// References to the curves and faces of the element's geometry.
        /// </summary>
        public static IList<Reference> GetReferences(this Element element, FindReferenceTarget target)
        {
            // ComputeReferences makes the geometry objects carry references; without it Reference
            // is null and the filter below drops every object. Only the top level of the geometry
            // is scanned.
            var geometry = element.get_Geometry(new Options { ComputeReferences = true });
            // An element with no geometry gives an empty list.
            if (geometry == null)
                return new List<Reference>();
            return geometry.Where(g => g.Reference != null && (target == FindReferenceTarget.All
                || (target == FindReferenceTarget.Curve && g is Curve) || (target == FindReferenceTarget.Face && g is Face)))
                .Select(g => g.Reference).ToList();
        }
    }
}
