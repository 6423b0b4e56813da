// Stand-in for the host's (Revit 2021) element search by solid and in a view, links, imports, groups and
// model-curve arrays, written from the library's calls, and the namespaces the library only imports. A solid
// filter passes an element whose solids share volume with the given (convex, planar-faced) solid.
using System;
using System.Collections.Generic;
using System.Linq;
using RvtArg = Autodesk.Revit.Exceptions.ArgumentException;

namespace Autodesk.Revit.DB
{
    public partial class ElementIntersectsSolidFilter : ElementFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) { GeomTol.NotNull(solid, "solid"); this.solid = solid; }

        public override bool PassesFilter(Element element)
        {
            var solids = Solids(element.get_Geometry(new Options())).Where(s => s.Faces.Size > 0).ToList();
            // Only the planar faces of the given solid bound the region tested here, taken as
            // convex, and its curved faces are ignored; Revit's filter tests against the solid as
            // given, curved faces included.
            var planes = solid.Faces.Cast<Face>().OfType<PlanarFace>().ToList();
            foreach (Solid s in solids)
            {
                if (Edges(s).Any(seg => Clips(planes, seg.Item1, seg.Item2))) return true;
                if (Edges(solid).Any(seg => Inside(s, seg.Item1))) return true;
                // The box's edges may also pass through a planar solid with no corner of either inside the other.
                var sPlanes = s.Faces.Cast<Face>().OfType<PlanarFace>().ToList();
                if (sPlanes.Count == s.Faces.Size && Edges(solid).Any(seg => Crosses(s, sPlanes, seg.Item1, seg.Item2))) return true;
            }
            return false;
        }

        internal static IEnumerable<Solid> Solids(IEnumerable<GeometryObject> geometry)
        {
            if (geometry == null) yield break;
            foreach (GeometryObject g in geometry)
            {
                if (g is Solid s) yield return s;
                else if (g is GeometryInstance gi) foreach (Solid t in Solids(gi.GetInstanceGeometry())) yield return t;
            }
        }

        static IEnumerable<Tuple<XYZ, XYZ>> Edges(Solid s)
        {
            foreach (Face f in s.Faces)
                foreach (EdgeArray ea in f.EdgeLoops)
                    foreach (Edge e in ea)
                    {
                        IList<XYZ> pts = e.AsCurve().Tessellate();
                        for (int i = 0; i + 1 < pts.Count; i++) yield return Tuple.Create(pts[i], pts[i + 1]);
                    }
        }

        // Whether a piece of the segment lies strictly inside the convex solid bounded by the planes.
        static bool Clips(List<PlanarFace> faces, XYZ p0, XYZ p1)
        {
            double tE = 0, tL = 1, tol = 1e-9;
            XYZ d = p1 - p0;
            foreach (PlanarFace f in faces)
            {
                double num = f.FaceNormal.DotProduct(f.Origin - p0), den = f.FaceNormal.DotProduct(d);
                if (Math.Abs(den) < 1e-12) { if (num <= tol) return false; continue; }
                double t = num / den;
                if (den < 0) tE = Math.Max(tE, t); else tL = Math.Min(tL, t);
                if (tE >= tL - tol) return false;
            }
            return faces.All(f => f.FaceNormal.DotProduct(f.Origin - (p0 + d * ((tE + tL) / 2))) > tol);
        }

        // Whether a piece of the segment lies inside the planar solid, convex or not: the pieces between the
        // face planes are tested at their middles, a middle on a face (touching) not counting.
        static bool Crosses(Solid s, List<PlanarFace> faces, XYZ p0, XYZ p1)
        {
            XYZ d = p1 - p0;
            var ts = new List<double> { 0, 1 };
            foreach (PlanarFace f in faces)
            {
                double den = f.FaceNormal.DotProduct(d);
                if (Math.Abs(den) > 1e-12) ts.Add(Math.Min(1, Math.Max(0, f.FaceNormal.DotProduct(f.Origin - p0) / den)));
            }
            ts.Sort();
            return ts.Zip(ts.Skip(1), (a, b) => p0 + d * ((a + b) / 2)).Any(m => faces.All(f => (f.Project(m)?.Distance ?? 1) > 1e-7) && Inside(s, m));
        }

        // Point in solid: a ray crossing the faces an odd number of times.
        static bool Inside(Solid s, XYZ p)
        {
            XYZ dir = new XYZ(0.5773, 0.5774, 0.5775).Normalize();
            int hits = 0;
            foreach (Face f in s.Faces)
            {
                if (!(f is PlanarFace pf)) continue;
                double den = pf.FaceNormal.DotProduct(dir);
                if (Math.Abs(den) < 1e-12) continue;
                double t = pf.FaceNormal.DotProduct(pf.Origin - p) / den;
                if (t <= 1e-9) continue;
                IntersectionResult r = pf.Project(p + dir * t);
                if (r != null && r.Distance < 1e-7) hits++;
            }
            return hits % 2 == 1;
        }
    }

    public partial class LogicalAndFilter : ElementFilter
    {
        readonly ElementFilter a, b;
        /// <summary>
        /// No null check on either filter here, unlike Revit, which throws an ArgumentNullException
        /// for a null argument.
        /// </summary>
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { a = filter1; b = filter2; }
        public override bool PassesFilter(Element element) => a.PassesFilter(element) && b.PassesFilter(element);
    }

    public partial class FilteredElementCollector
    {
        // The stand-in has no view-owned elements: every element is view independent.
        public FilteredElementCollector WhereElementIsViewIndependent() => this;
    }

    public partial class SolidOptions
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId) { MaterialId = materialId; GraphicsStyleId = graphicsStyleId; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class OverrideGraphicSettings
    {
        public bool IsValidObject { get; private set; } = true;
        public void Dispose() => IsValidObject = false;
    }

    public partial class View
    {
        readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
            => overrides.TryGetValue(elementId, out OverrideGraphicSettings o) ? o : new OverrideGraphicSettings();
    }

    public partial class RevitLinkInstance : Element
    {
        readonly Document linkDocument;
        readonly Transform transform;

        internal RevitLinkInstance(Document host, Document linkDocument, Transform transform) : base(host)
        {
            this.linkDocument = linkDocument; this.transform = new Transform(transform);
        }

        public Document GetLinkDocument() => linkDocument;
        public Transform GetTransform() => new Transform(transform);
    }

    public partial class ImportInstance : Element
    {
        internal ImportInstance(Document document) : base(document) { }
    }

    public partial class Group : Element
    {
        readonly List<ElementId> members;
        internal Group(Document document, IEnumerable<ElementId> members) : base(document)
        {
            this.members = members.ToList();
            Category = new Category(BuiltInCategory.OST_IOSModelGroups, "模型组");
        }

        public ICollection<ElementId> GetMemberIds() => members.ToList();
    }

    public partial class ModelCurveArray : ApiArray<ModelCurve>
    {
        public void Append(ModelCurve item) { GeomTol.NotNull(item, "item"); items.Add(item); }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public ModelCurveArray NewModelCurveArray(CurveArray geometryCurveArray, SketchPlane sketchPlane)
        {
            var result = new ModelCurveArray();
            foreach (Curve c in geometryCurveArray) result.Append(NewModelCurve(c, sketchPlane));
            return result;
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            document.CheckModifiable();
            if (elementIds == null || elementIds.Count == 0 || elementIds.Any(id => document.GetElement(id) == null))
                throw new Exceptions.ArgumentException("The elements cannot be grouped.", "elementIds");
            return new Group(document, elementIds);
        }
    }
}

// Namespaces the library imports without calling into them; one host type gives each its name.
namespace Autodesk.Revit.DB.Events { public partial class DocumentChangedEventArgs { } }
namespace Autodesk.Revit.DB.Plumbing { public partial class Pipe { } }
namespace Autodesk.Revit.DB.Mechanical { public partial class Duct { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { public partial class Schema { } }
namespace Autodesk.Revit.UI.Events { public partial class IdlingEventArgs { } }
namespace Autodesk.Revit.DB.Analysis { public enum EnergyAnalysisDetailModelTier { NotComputed = 0 } }
namespace Autodesk.Revit.DB.Visual { public enum AssetPropertyType { Unknown = 0 } }
