// Stand-in for the host's (Revit 2021) model classes, written from the library's calls: categories, types,
// levels, materials, parts, sketch planes, shapes, references and element collection with filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Category
    {
        public Category(BuiltInCategory id, string name) { Id = new ElementId((int)id); Name = name; }
        public ElementId Id { get; }
        public string Name { get; }
    }

    public partial class ElementType : Element
    {
        public ElementType(Document document) : base(document) { }
    }

    public partial class Material : Element
    {
        Material(Document document) : base(document) { }

        public static ElementId Create(Document document, string name)
        {
            document.CheckModifiable();
            // Any name is accepted here, even one already in use, while Revit's Material.Create
            // throws an ArgumentException for a duplicate name.
            return new Material(document) { Name = name }.Id;
        }
    }

    public partial class Level : Element
    {
        Level(Document document, double elevation) : base(document) { Elevation = elevation; }
        public double Elevation { get; set; }

        public static Level Create(Document document, double elevation)
        {
            document.CheckModifiable();
            return new Level(document, elevation) { Category = new Category(BuiltInCategory.OST_Levels, "Levels") };
        }
    }

    public partial class SketchPlane : Element
    {
        readonly Plane plane;
        SketchPlane(Document document, Plane plane) : base(document) { this.plane = plane; }
        public Plane GetPlane() => Plane.CreateByOriginAndBasis(plane.Origin, plane.XVec, plane.YVec);

        public static SketchPlane Create(Document document, Plane plane)
        {
            document.CheckModifiable();
            return new SketchPlane(document, plane) { Category = new Category(BuiltInCategory.OST_SketchPlanes, "Sketch Planes") };
        }
    }

    public partial class DirectShape : Element
    {
        DirectShape(Document document) : base(document) { }

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            document.CheckModifiable();
            // Any category id is taken in this stub, and the category gets an empty name, while
            // Revit throws when DirectShape.IsValidCategoryId rejects the category.
            return new DirectShape(document) { Category = new Category((BuiltInCategory)categoryId.IntegerValue, "") };
        }

        public void SetShape(IList<GeometryObject> shapeGeometry)
        {
            Document.CheckModifiable();
            shape.Clear();
            // The geometry is stored without the validity check Revit makes, and Revit throws for
            // shapes a DirectShape cannot hold.
            shape.AddRange(shapeGeometry);
            foreach (GeometryObject g in shapeGeometry) g.Reference = new Reference(this, g);
        }
    }

    public partial class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public ElementId HostElementId { get; }
    }

    public partial class Part : Element
    {
        readonly List<ElementId> sources;
        Part(Document document, IEnumerable<ElementId> sources) : base(document) { this.sources = sources.ToList(); }
        public ElementId SketchId { get; set; } = ElementId.InvalidElementId;
        public ICollection<LinkElementId> GetSourceElementIds() => sources.Select(id => new LinkElementId(id)).ToList();

        public static Part Create(Document document, ICollection<ElementId> sourceElementIds)
        {
            document.CheckModifiable();
            return new Part(document, sourceElementIds);
        }
    }

    public abstract partial class GeometryObject
    {
        public Reference Reference { get; internal set; }
    }

    public enum FindReferenceTarget { Element = 0, Mesh = 1, Edge = 2, Curve = 3, Face = 4, All = 5 }

    public partial class Reference
    {
        public Reference(Element element) : this(element, null) { }
        internal Reference(Element element, GeometryObject target) { ElementId = element.Id; Target = target; }
        public ElementId ElementId { get; }
        internal GeometryObject Target { get; }
    }

    public abstract partial class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public partial class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        public override bool PassesFilter(Element element) => type.IsInstanceOfType(element);
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        readonly ElementId category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = new ElementId(category); }
        public override bool PassesFilter(Element element) => element.Category?.Id == category;
    }

    public partial class BoundingBoxIntersectsFilter : ElementFilter
    {
        readonly Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }

        public override bool PassesFilter(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            return box != null && outline.Intersects(new Outline(box.Min, box.Max), 0);
        }
    }

    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> elements;
        /// <summary>
        /// In this stub the elements can be listed with no filter applied, while Revit throws an
        /// InvalidOperationException when a collector with no filter is iterated or its elements
        /// are extracted.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements.ToList(); }

        public FilteredElementCollector WherePasses(ElementFilter filter) { elements = elements.Where(filter.PassesFilter).ToList(); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsElementType() { elements = elements.Where(e => e is ElementType).ToList(); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { elements = elements.Where(e => !(e is ElementType)).ToList(); return this; }
        public IList<Element> ToElements() => elements.ToList();
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class View : Element
    {
        public View(Document document) : base(document) { }
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public XYZ Origin { get; set; } = XYZ.Zero;
    }
}
