// Stand-in for the host's (Revit 2021) families, family instances, element locations, host objects and walls,
// written from the library's calls, and the creation document's placing of a family instance at a point.
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public abstract partial class Location { }

    public partial class LocationPoint : Location
    {
        public LocationPoint(XYZ point, double rotation = 0) { Point = point; Rotation = rotation; }
        public XYZ Point { get; set; }
        public double Rotation { get; set; }
    }

    public partial class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }

    public partial class Element
    {
        public Location Location { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class ElementType
    {
        public virtual string FamilyName { get; set; } = "";
    }

    public partial class Family : Element
    {
        public Family(Document document) : base(document) { }
        public Category FamilyCategory { get; set; }
    }

    public partial class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family) : base(family.Document) { Family = family; Category = family.FamilyCategory; }
        public Family Family { get; }
        public override string FamilyName { get => Family.Name; set { } }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            Document.CheckModifiable();
            if (!IsActive) Document.Journal(() => IsActive = false);
            IsActive = true;
        }
    }

    public partial class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol, Location location) : base(symbol.Document)
        {
            Symbol = symbol; Category = symbol.Category; TypeId = symbol.Id; Location = location;
        }

        // As on the host, the symbol is the instance's type, also after ChangeTypeId.
        public FamilySymbol Symbol { get => Document.GetElement(TypeId) as FamilySymbol; set => TypeId = value.Id; }
        public Element Host { get; set; }
        public StructuralType StructuralType { get; set; }
    }

    public partial class HostObject : Element
    {
        public HostObject(Document document) : base(document) { }
    }

    public partial class Wall : HostObject
    {
        public Wall(Document document) : base(document) { Category = new Category(BuiltInCategory.OST_Walls, "Walls"); }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            document.CheckModifiable();
            if (!symbol.IsActive) throw new Exceptions.ArgumentException("The symbol is not active.", "symbol");
            return new FamilyInstance(symbol, new LocationPoint(location)) { StructuralType = structuralType }.WithFamilyConnectors();
        }
    }
}
