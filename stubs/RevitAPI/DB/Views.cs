// Stand-in for the host's (Revit 2021) views, written from the library's calls: view family types that a
// new document holds, plan, 3D and section views, templates, the active view, category and element hiding
// per view, a view's sketch plane, collecting what a view shows, and the user's selection.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        Elevation = 3,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        EngineeringPlan = 115,
        Section = 117,
        Detail = 118,
    }

    public enum ViewFamily
    {
        Invalid = 0,
        ThreeDimensional = 102,
        Elevation = 103,
        Section = 104,
        FloorPlan = 109,
        CeilingPlan = 110,
    }

    public partial class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document document, ViewFamily family, string name) : base(document) { ViewFamily = family; Name = name; }
        public ViewFamily ViewFamily { get; }
    }

    public partial class Document
    {
        View activeView;

        partial void AddDefaults()
        {
            new ViewFamilyType(this, ViewFamily.FloorPlan, "Floor Plan") { FamilyName = "Floor Plan" };
            new ViewFamilyType(this, ViewFamily.CeilingPlan, "Ceiling Plan") { FamilyName = "Ceiling Plan" };
            new ViewFamilyType(this, ViewFamily.ThreeDimensional, "3D View") { FamilyName = "3D View" };
            new ViewFamilyType(this, ViewFamily.Section, "Building Section") { FamilyName = "Section" };
            new ViewFamilyType(this, ViewFamily.Elevation, "Building Elevation") { FamilyName = "Elevation" };
            // A new project holds a text type, as the host's does.
            new TextElementType(this) { Name = "2.5mm Arial" };
        }

        public View ActiveView
        {
            get => activeView;
            internal set
            {
                if (value != null && (value.Document != this || value.IsTemplate)) throw new Exceptions.ArgumentException("The view cannot be made active.", "view");
                activeView = value;
            }
        }

        internal static T NewView<T>(T view, ViewType type, ElementId viewFamilyTypeId, ViewFamily family) where T : View
        {
            if (!(view.Document.GetElement(viewFamilyTypeId) is ViewFamilyType vft) || vft.ViewFamily != family)
                throw new Exceptions.ArgumentException("The view family type does not fit this view.", "viewFamilyTypeId");
            view.ViewType = type;
            view.TypeId = viewFamilyTypeId;
            view.Category = new Category(BuiltInCategory.OST_Views, "Views");
            return view;
        }
    }

    public partial class View
    {
        readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        readonly HashSet<ElementId> hiddenElements = new HashSet<ElementId>();
        SketchPlane sketchPlane;

        public ViewType ViewType { get; internal set; }
        public bool IsTemplate { get; private set; }
        public bool CanBePrinted => !IsTemplate && ViewType != ViewType.Undefined;
        public Level GenLevel => Document.GetElement(LevelId) as Level;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ { Min = new XYZ(-50, -50, -50), Max = new XYZ(50, 50, 50) };

        public SketchPlane SketchPlane
        {
            get => sketchPlane;
            set
            {
                Document.CheckModifiable();
                SketchPlane old = sketchPlane;
                Document.Journal(() => sketchPlane = old);
                sketchPlane = value;
                if (value != null) value.OwnerViewId = Id;
            }
        }

        public View CreateViewTemplate()
        {
            Document.CheckModifiable();
            var template = new View(Document) { ViewType = ViewType, IsTemplate = true, Name = Name + " Template", Category = Category, TypeId = TypeId };
            foreach (ElementId id in hiddenCategories) template.hiddenCategories.Add(id);
            return template;
        }

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);

        /// <summary>
        /// Any category id is accepted in this stub, while Revit throws ArgumentException for a
        /// category that cannot be hidden in the view.
        /// </summary>
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            Document.CheckModifiable();
            Change(hiddenCategories, categoryId, hide);
        }

        /// <summary>
        /// The ids are not checked in this stub, while Revit throws ArgumentException when an
        /// element cannot be hidden in the view.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIds)
        {
            Document.CheckModifiable();
            foreach (ElementId id in elementIds) Change(hiddenElements, id, true);
        }

        void Change(HashSet<ElementId> set, ElementId id, bool add)
        {
            if (set.Contains(id) == add) return;
            if (add) { set.Add(id); Document.Journal(() => set.Remove(id)); }
            else { set.Remove(id); Document.Journal(() => set.Add(id)); }
        }

        internal bool Shows(Element element)
        {
            if (element is ElementType || element is View || element.IsHidden(this)) return false;
            Category category = element.Category == null ? null : Document.Settings.Categories.Find(element.Category.Id);
            for (; category != null; category = category.Parent)
                if (GetCategoryHidden(category.Id)) return false;
            return true;
        }

        internal bool IsElementHidden(ElementId id) => hiddenElements.Contains(id);
    }

    public partial class View3D : View
    {
        View3D(Document document) : base(document) { }
        public bool IsLocked { get; private set; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            document.CheckModifiable();
            return Document.NewView(new View3D(document) { Name = "{3D}", ViewDirection = new XYZ(-1, 1, -1).Normalize() }, ViewType.ThreeD, viewFamilyTypeId, ViewFamily.ThreeDimensional);
        }

        public void SaveOrientationAndLock() { Document.CheckModifiable(); IsLocked = true; Document.Journal(() => IsLocked = false); }
    }

    public partial class ViewPlan : View
    {
        ViewPlan(Document document) : base(document) { }

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            document.CheckModifiable();
            if (!(document.GetElement(levelId) is Level level)) throw new Exceptions.ArgumentException("The level does not exist.", "levelId");
            var vft = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            bool ceiling = vft?.ViewFamily == ViewFamily.CeilingPlan;
            var plan = new ViewPlan(document) { Name = level.Name, LevelId = levelId, ViewDirection = ceiling ? -XYZ.BasisZ : XYZ.BasisZ };
            return Document.NewView(plan, ceiling ? ViewType.CeilingPlan : ViewType.FloorPlan, viewFamilyTypeId, ceiling ? ViewFamily.CeilingPlan : ViewFamily.FloorPlan);
        }
    }

    public partial class ViewSection : View
    {
        ViewSection(Document document) : base(document) { }

        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            document.CheckModifiable();
            // As on the host, the box's frame orients the view: its Z axis points towards the viewer.
            return Document.NewView(new ViewSection(document) { Name = "Section", CropBox = sectionBox, ViewDirection = sectionBox.Transform.BasisZ, Origin = sectionBox.Transform.Origin },
                ViewType.Section, viewFamilyTypeId, ViewFamily.Section);
        }
    }

    public partial class SketchPlane
    {
        internal ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        internal override bool OwnedBy(Element owner) => OwnerViewId == owner.Id;
    }

    public partial class Element
    {
        public bool IsHidden(View view) => view.IsElementHidden(Id);
    }

    public partial class FilteredElementCollector
    {
        // The model elements drawn in the view: instances with geometry that the view hides neither by
        // themselves nor by their category.
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            if (!(document.GetElement(viewId) is View view) || view.IsTemplate) throw new Exceptions.ArgumentException("viewId is not a view that can show elements.", "viewId");
            elements = document.Elements.Where(e => view.Shows(e) && e.get_BoundingBox(null) != null).ToList();
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId) { elements = elements.Where(e => e.Category?.Id == categoryId).ToList(); return this; }
    }

    public partial class Level
    {
        // The project base point sits at the origin, so elevations from it equal those from the origin.
        public double ProjectElevation => Elevation;
    }

    public partial class Grid : Element
    {
        Grid(Document document) : base(document) { }
    }

    public partial class TextElementType : ElementType
    {
        internal TextElementType(Document document) : base(document) { }
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        Selection.Selection selection;
        public Selection.Selection Selection => selection ?? (selection = new Selection.Selection(Document));
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.DB;

    // What the user has picked in the document's active view.
    public partial class Selection
    {
        readonly Document document;
        List<ElementId> ids = new List<ElementId>();
        internal Selection(Document document) { this.document = document; }
        public ICollection<ElementId> GetElementIds() => ids.Where(id => document.GetElement(id) != null).ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) { ids = elementIds.ToList(); }
    }
}
