// Stand-in for the host's (Revit 2021) walls, wall types, wall openings and hosted instances, written from
// the library's calls: a wall's solid is rebuilt from its location line, type width and level parameters,
// or from the vertical profile (outline and opening loops) it was made from; its inserts are the instances
// and openings it hosts; a family instance shows its symbol's geometry at its placement. Also shared
// parameters bound to an element, and the swept profile of a framing instance along a line.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using RvtArg = Autodesk.Revit.Exceptions.ArgumentException;
using RvtInconsistent = Autodesk.Revit.Exceptions.ArgumentsInconsistentException;

namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2,
    }

    // A wall type is a system type with layers; its width is theirs.
    public partial class WallType : HostObjAttributes
    {
        // As on the host, a wall type is in the Walls category, as its walls are.
        internal WallType(Document document, string familyName, string name, CompoundStructure structure) : base(document, familyName, name, structure)
        {
            Category = new Category(BuiltInCategory.OST_Walls, "Walls");
        }
        /// <summary>
        /// Fixed at Basic in this stub, where Revit's wall types can also be curtain or stacked.
        /// </summary>
        public WallKind Kind { get; } = WallKind.Basic;
        public double Width => GetCompoundStructure().GetWidth();

        // The document's first wall type; a new project's basic 200 mm type when there is none yet.
        internal static WallType Default(Document document) =>
            document.Elements.OfType<WallType>().FirstOrDefault() ?? new WallType(document, "基本墙", "常规 - 200mm", CompoundStructure.CreateSimpleCompoundStructure(
                new List<CompoundStructureLayer> { new CompoundStructureLayer(200 / 304.8, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }));

        internal override Element CopyTo(Document document) => new WallType(document, FamilyName, Name, GetCompoundStructure());
    }

    public partial class Wall
    {
        const string NotALoop = "Curves do not form a continuous non-self-intersecting loop.";
        List<CurveLoop> profile;
        XYZ profileNormal;

        Wall(Document document, ElementId typeId, ElementId levelId, Curve location) : this(document)
        {
            TypeId = typeId; LevelId = levelId; Location = new LocationCurve(location);
            AddParameter("底部约束", StorageType.ElementId, BuiltInParameter.WALL_BASE_CONSTRAINT).Set(levelId);
            AddParameter("底部偏移", StorageType.Double, BuiltInParameter.WALL_BASE_OFFSET).Set(0.0);
            AddParameter("顶部约束", StorageType.ElementId, BuiltInParameter.WALL_TOP_CONSTRAINT);
            AddParameter("顶部偏移", StorageType.Double, BuiltInParameter.WALL_TOP_OFFSET).Set(0.0);
            AddParameter("无连接高度", StorageType.Double, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            AddParameter("顶部附着", StorageType.Integer, BuiltInParameter.WALL_TOP_IS_ATTACHED).Set(0);
        }

        public WallType WallType => Document.GetElement(TypeId) as WallType;
        public double Width => WallType?.Width ?? 0;
        public bool Flipped { get; private set; }
        public bool StructuralUsage { get; private set; }

        double LevelZ(BuiltInParameter p) => (Document.GetElement(get_Parameter(p).AsElementId()) as Level)?.Elevation ?? 0;
        double BottomZ => LevelZ(BuiltInParameter.WALL_BASE_CONSTRAINT) + get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
        double TopZ => get_Parameter(BuiltInParameter.WALL_TOP_CONSTRAINT).AsElementId() == ElementId.InvalidElementId
            ? BottomZ + get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble()
            : LevelZ(BuiltInParameter.WALL_TOP_CONSTRAINT) + get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();

        /// <summary>
        /// Each wall is extruded by itself with square ends. In this stub it is not joined to other
        /// walls and its inserts and openings are not cut from it, as they are in Revit.
        /// </summary>
        protected override void UpdateShape()
        {
            shape.Clear();
            double w = Width;
            if (w <= 0) return;
            if (profile != null)
            {
                var back = Transform.CreateTranslation(profileNormal * (-w / 2));
                shape.Add(GeometryCreationUtilities.CreateExtrusionGeometry(profile.Select(l => CurveLoop.CreateViaTransform(l, back)).ToList(), profileNormal, w));
                return;
            }
            double z0 = BottomZ, z1 = TopZ;
            if (!(Location is LocationCurve lc) || !(lc.Curve is Line || lc.Curve is Arc) || z1 - z0 < GeomTol.ShortCurve) return;
            // The footprint lies between the location curve offset half the width to either side
            // (for an arc, two arcs about its centre), closed by straight ends.
            Curve c = lc.Curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (z0 - lc.Curve.GetEndPoint(0).Z)));
            Curve right = Offset(c, -w / 2), left = Offset(c, w / 2);
            var loop = CurveLoop.Create(new List<Curve> { right, Line.CreateBound(right.GetEndPoint(1), left.GetEndPoint(1)), left.CreateReversed(), Line.CreateBound(left.GetEndPoint(0), right.GetEndPoint(0)) });
            shape.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop }, XYZ.BasisZ, z1 - z0));
        }

        // The horizontal curve moved d to its left.
        static Curve Offset(Curve c, double d)
        {
            XYZ At(double s) => c.Evaluate(s, true) + XYZ.BasisZ.CrossProduct(c.ComputeDerivatives(s, true).BasisX).Normalize() * d;
            return c is Line ? (Curve)Line.CreateBound(At(0), At(1)) : Arc.Create(At(0), At(1), At(0.5));
        }

        static void CheckTypeAndLevel(Document document, ElementId wallTypeId, ElementId levelId)
        {
            document.CheckModifiable();
            if (!(document.GetElement(wallTypeId) is WallType)) throw new RvtArg("The wall type is not valid.", "wallTypeId");
            if (!(document.GetElement(levelId) is Level)) throw new RvtArg("The level is not valid.", "levelId");
        }

        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            document.CheckModifiable();
            // Revit uses the document's default wall type for this overload, not the first wall
            // type found.
            return Create(document, curve, WallType.Default(document).Id, levelId, 10, 0, false, structural);
        }

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            CheckTypeAndLevel(document, wallTypeId, levelId);
            GeomTol.NotNull(curve, "curve");
            if (!curve.IsBound) throw new RvtArg("The curve is unbound.", "curve");
            if (!(height > 0)) throw new RvtArg("The height must be positive.", "height");
            var wall = new Wall(document, wallTypeId, levelId, curve.Clone()) { Flipped = flip, StructuralUsage = structural };
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(offset);
            wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(height);
            return wall;
        }

        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural)
            => Create(document, profile, wallTypeId, levelId, structural, null);

        // The curves, in the order given, close one loop after another: the first loop is the outline,
        // each further loop an opening inside it. All lie in one vertical plane.
        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal)
        {
            CheckTypeAndLevel(document, wallTypeId, levelId);
            GeomTol.NotNull(profile, "profile");
            var loops = new List<CurveLoop>();
            var cur = new CurveLoop();
            foreach (Curve c in profile)
            {
                if (c == null || !c.IsBound || cur.Curves.Count > 0 && cur.Curves.Last().GetEndPoint(1).DistanceTo(c.GetEndPoint(0)) > GeomTol.Vertex)
                    throw new RvtInconsistent(NotALoop);
                cur.Curves.Add(c.Clone());
                if (!cur.IsOpen()) { loops.Add(cur); cur = new CurveLoop(); }
            }
            if (cur.Curves.Count > 0 || loops.Count == 0) throw new RvtInconsistent(NotALoop);
            XYZ n;
            try { n = CurveMath.CommonNormal(loops); }
            catch (Exceptions.InvalidOperationException) { throw new RvtInconsistent(NotALoop); }
            if (Math.Abs(n.Z) > 1e-6) throw new RvtArg("The profile is not in a vertical plane.", "profile");
            if (normal != null)
            {
                if (normal.IsZeroLength() || normal.Normalize().CrossProduct(n).GetLength() > 1e-6)
                    throw new RvtInconsistent("The normal is not perpendicular to the plane of the profile.");
                n = normal.Normalize();
            }
            var groups = CurveMath.SortLoops(loops, n);
            if (groups.Count != 1 || groups[0].Count != loops.Count) throw new RvtInconsistent(NotALoop);
            XYZ h = XYZ.BasisZ.CrossProduct(n).Normalize(), o = loops[0].Curves[0].GetEndPoint(0);
            var pts = loops[0].SelectMany(c => c.Tessellate()).ToList();
            double t0 = pts.Min(p => p.DotProduct(h)), t1 = pts.Max(p => p.DotProduct(h));
            double z0 = pts.Min(p => p.Z), z1 = pts.Max(p => p.Z);
            XYZ a = o + h * (t0 - o.DotProduct(h)), b = o + h * (t1 - o.DotProduct(h));
            var wall = new Wall(document, wallTypeId, levelId, Line.CreateBound(new XYZ(a.X, a.Y, z0), new XYZ(b.X, b.Y, z0)))
            {
                StructuralUsage = structural, profile = groups[0], profileNormal = n,
            };
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(z0 - ((Level)document.GetElement(levelId)).Elevation);
            wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(z1 - z0);
            return wall;
        }
    }

    public partial class HostObject
    {
        /// <summary>
        /// Only addRectOpenings is read in this stub. Revit uses the other three flags to add
        /// shadows, embedded walls and shared embedded inserts.
        /// </summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
            => Document.Elements.Where(e => e is FamilyInstance fi && fi.Host == this || addRectOpenings && e is Opening op && op.Host == this)
                .Select(e => e.Id).ToList();
    }

    public partial class Opening : Element
    {
        internal Opening(Element host, XYZ start, XYZ end) : base(host.Document)
        {
            Host = host; IsRectBoundary = true; BoundaryRect = new List<XYZ> { start, end };
            Category = new Category(BuiltInCategory.OST_SWallRectOpening, "矩形直墙洞口");
        }

        public Element Host { get; }
        public bool IsRectBoundary { get; }
        public IList<XYZ> BoundaryRect { get; }
    }

    public partial class FamilySymbol
    {
        readonly List<GeometryObject> symbolShape = new List<GeometryObject>();

        // The geometry the loaded family defines for this type, in the family's coordinates (as
        // DirectShape.SetShape gives a shape).
        public void SetShape(IList<GeometryObject> shapeGeometry)
        {
            Document.CheckModifiable();
            symbolShape.Clear();
            symbolShape.AddRange(shapeGeometry);
        }

        internal GeometryElement SymbolGeometry => symbolShape.Count == 0 ? null : new GeometryElement(symbolShape);
    }

    public partial class FamilyInstance
    {
        public Transform GetTransform()
        {
            if (!(Location is LocationPoint lp)) return Transform.Identity;
            return Transform.CreateTranslation(lp.Point).Multiply(Transform.CreateRotation(XYZ.BasisZ, lp.Rotation));
        }

        protected override void UpdateShape()
        {
            shape.Clear();
            if (HasSweptProfile())
            {
                var axis = (Line)((LocationCurve)Location).Curve;
                var section = CurveLoop.Create(Symbol.SymbolGeometry.Cast<Curve>().ToList());
                shape.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.CreateViaTransform(section, SectionFrame(axis)) }, axis.Direction, axis.Length));
            }
            else if (Symbol?.SymbolGeometry is GeometryElement g) shape.Add(new GeometryInstance(g, GetTransform()));
        }
    }

    public partial class Element
    {
        public ElementId ChangeTypeId(ElementId typeId)
        {
            Document.CheckModifiable();
            // Any element type is accepted in this stub. Revit also throws when the type does not
            // suit the element, such as a floor type given for a wall.
            if (!(Document.GetElement(typeId) is ElementType)) throw new RvtArg("The type is not valid.", "typeId");
            ElementId old = TypeId;
            Document.Journal(() => TypeId = old);
            TypeId = typeId;
            return typeId;
        }
    }

    public partial class Document
    {
        /// <summary>
        /// Does nothing beyond checking that the document can be modified, unlike Revit, where it
        /// brings the model's elements up to date.
        /// </summary>
        public void Regenerate() => CheckModifiable();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, structuralType);
            instance.Host = host;
            // An instance hosted by a wall turns with the wall's line at its point.
            if (host?.Location is LocationCurve lc)
            {
                XYZ d = lc.Curve.ComputeDerivatives(lc.Curve.Project(location).Parameter, false).BasisX;
                ((LocationPoint)instance.Location).Rotation = Math.Atan2(d.Y, d.X);
            }
            instance.LevelId = host?.LevelId ?? ElementId.InvalidElementId;
            return instance;
        }

        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            document.CheckModifiable();
            if (!symbol.IsActive) throw new Exceptions.ArgumentException("The symbol is not active.", "symbol");
            return new FamilyInstance(symbol, new LocationCurve(curve.Clone())) { StructuralType = structuralType, LevelId = level.Id };
        }

        public Opening NewOpening(Wall wall, XYZ pntStart, XYZ pntEnd)
        {
            document.CheckModifiable();
            GeomTol.NotNull(wall, "wall");
            return new Opening(wall, pntStart, pntEnd);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Parameter
    {
        public Guid GUID { get; internal set; } = Guid.Empty;
        public bool IsShared => GUID != Guid.Empty;
    }

    public partial class Element
    {
        // A shared parameter bound to the element (as a project parameter binding adds it).
        public Parameter AddParameter(string name, StorageType storageType, Guid guid)
        {
            Parameter p = AddParameter(name, storageType);
            p.GUID = guid;
            return p;
        }

        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
    }

    public partial class Profile
    {
        internal Profile(CurveArray curves) { Curves = curves; }
        public CurveArray Curves { get; }
    }

    public partial class SweptProfile
    {
        readonly Profile profile;
        internal SweptProfile(Profile profile) { this.profile = profile; }
        public Profile GetSweptProfile() => profile;
    }

    public partial class FamilyInstance
    {
        // A framing instance on a line whose type is a section (curves in the family's XY plane) is that
        // section swept along the line, the section's X across and Y up.
        public bool HasSweptProfile() => Location is LocationCurve lc && lc.Curve is Line && Symbol?.SymbolGeometry is GeometryElement g && g.All(o => o is Curve);

        public SweptProfile GetSweptProfile()
        {
            if (!HasSweptProfile()) throw new Exceptions.InvalidOperationException("The instance has no swept profile.");
            var curves = new CurveArray();
            foreach (Curve c in Symbol.SymbolGeometry) curves.Append(c.Clone());
            return new SweptProfile(new Profile(curves));
        }

        Transform SectionFrame(Line axis)
        {
            XYZ x = XYZ.BasisZ.CrossProduct(axis.Direction);
            x = x.IsZeroLength() ? XYZ.BasisX : x.Normalize();
            Transform t = Transform.Identity;
            t.Origin = axis.GetEndPoint(0); t.BasisX = x; t.BasisY = axis.Direction.CrossProduct(x).Normalize(); t.BasisZ = axis.Direction;
            return t;
        }
    }
}
