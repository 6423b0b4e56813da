// Stand-in for the host's (Revit 2021) rooms, written from the library's calls: a room placed at a point
// is bounded by the smallest closed chain of straight walls on its level around that point; its boundary
// runs on the wall centre lines or on their faces (finish), and its solid rises from the level by its height.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3,
    }

    public partial class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
    }

    public partial class BoundarySegment
    {
        readonly Curve curve;
        internal BoundarySegment(Curve curve, ElementId elementId) { this.curve = curve; ElementId = elementId; }
        public Curve GetCurve() => curve.Clone();
        public ElementId ElementId { get; }
    }

    public partial class SpatialElement : Element
    {
        public SpatialElement(Document document) : base(document) { }
    }

    public partial class SpatialElementGeometryResults
    {
        readonly Solid solid;
        internal SpatialElementGeometryResults(Solid solid) { this.solid = solid; }
        public Solid GetGeometry() => solid;
    }

    public partial class SpatialElementGeometryCalculator
    {
        readonly SpatialElementBoundaryOptions options;
        public SpatialElementGeometryCalculator(Document document) : this(document, new SpatialElementBoundaryOptions()) { }
        public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options) { this.options = options; }

        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
        {
            // Spaces are rejected here, unlike Revit's calculator.
            var room = spatialElement as Room ?? throw new Exceptions.ArgumentException("The element is not a room.", "spatialElement");
            IList<IList<BoundarySegment>> segments = room.GetBoundarySegments(options);
            if (segments.Count == 0) throw new Exceptions.ArgumentException("The room is not enclosed.", "spatialElement");
            var loops = segments.Select(l => CurveLoop.Create(l.Select(s => s.GetCurve()).ToList())).ToList();
            // A plain extrusion of the boundary by UnboundedHeight; in Revit, floors, ceilings and
            // roofs above also shape the room's solid.
            return new SpatialElementGeometryResults(GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, room.UnboundedHeight));
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement
    {
        readonly UV point;
        internal Room(Level level, UV point) : base(level.Document)
        {
            LevelId = level.Id; this.point = point;
            Category = new Category(BuiltInCategory.OST_Rooms, "房间");
        }

        public Level Level => Document.GetElement(LevelId) as Level;
        /// <summary>
        /// Settable and starting at 10 here; in Revit it is read-only, derived from the room's
        /// limits and offsets.
        /// </summary>
        public double UnboundedHeight { get; set; } = 10;

        // A bounded room's geometry (and so its box) is its solid; an unbounded room has none.
        protected override void UpdateShape()
        {
            shape.Clear();
            if (GetBoundarySegments(new SpatialElementBoundaryOptions()).Count > 0)
                shape.Add(new SpatialElementGeometryCalculator(Document).CalculateSpatialElementGeometry(this).GetGeometry());
        }

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            double z = Level.Elevation;
            // Only straight walls on the room's level bound it here; Revit also uses curved walls,
            // room separation lines and other bounding elements.
            var walls = Document.Elements.OfType<Wall>().Where(w => w.LevelId == LevelId && (w.Location as LocationCurve)?.Curve is Line).ToList();
            var best = Chains(walls, z).Select(c => new { c, poly = c.Select(t => new UV(t.Item1.X, t.Item1.Y)).ToList() })
                .Where(x => CurveMath.Classify(x.poly, point, 1e-9) > 0)
                .OrderBy(x => Math.Abs(CurveMath.PolyArea(x.poly))).FirstOrDefault();
            var result = new List<IList<BoundarySegment>>();
            if (best == null) return result;
            var chain = best.c;
            if (CurveMath.PolyArea(best.poly) < 0) { chain.Reverse(); chain = chain.Select((t, i) => Tuple.Create(chain[(i + chain.Count - 1) % chain.Count].Item1, t.Item2)).ToList(); }
            // chain[i] = (start point, wall) of the i-th edge, counterclockwise.
            int n = chain.Count;
            var corners = new List<XYZ>();
            for (int i = 0; i < n; i++)
            {
                // CoreBoundary and CoreCenter fall on the centre line here; Revit puts them on the
                // core's face and centre.
                double off = options.SpatialElementBoundaryLocation == SpatialElementBoundaryLocation.Finish ? chain[i].Item2.Width / 2 : 0;
                double offPrev = options.SpatialElementBoundaryLocation == SpatialElementBoundaryLocation.Finish ? chain[(i + n - 1) % n].Item2.Width / 2 : 0;
                XYZ p = chain[i].Item1, prev = chain[(i + n - 1) % n].Item1, next = chain[(i + 1) % n].Item1;
                XYZ d0 = (p - prev).Normalize(), d1 = (next - p).Normalize();
                XYZ a = prev + XYZ.BasisZ.CrossProduct(d0) * offPrev, b = p + XYZ.BasisZ.CrossProduct(d1) * off;
                double den = d0.X * d1.Y - d0.Y * d1.X;
                if (Math.Abs(den) < 1e-12) { corners.Add(b); continue; }
                double t = ((b.X - a.X) * d1.Y - (b.Y - a.Y) * d1.X) / den;
                corners.Add(a + d0 * t);
            }
            // One loop at most; Revit adds loops for islands inside the room.
            result.Add(Enumerable.Range(0, n).Select(i => new BoundarySegment(Line.CreateBound(corners[i], corners[(i + 1) % n]), chain[i].Item2.Id)).ToList());
            return result;
        }

        // Closed chains of wall centre lines, as (edge start, wall) lists.
        static List<List<Tuple<XYZ, Wall>>> Chains(List<Wall> walls, double z)
        {
            Func<XYZ, XYZ> flat = p => new XYZ(p.X, p.Y, z);
            var segs = walls.Select(w => { Curve c = ((LocationCurve)w.Location).Curve; return Tuple.Create(flat(c.GetEndPoint(0)), flat(c.GetEndPoint(1)), w); }).ToList();
            var used = new bool[segs.Count];
            var chains = new List<List<Tuple<XYZ, Wall>>>();
            for (int s = 0; s < segs.Count; s++)
            {
                if (used[s]) continue;
                var chain = new List<Tuple<XYZ, Wall>> { Tuple.Create(segs[s].Item1, segs[s].Item3) };
                var taken = new List<int> { s };
                XYZ end = segs[s].Item2;
                while (end.DistanceTo(segs[s].Item1) > GeomTol.Vertex)
                {
                    int k = Enumerable.Range(0, segs.Count).Where(j => !used[j] && !taken.Contains(j)
                        && (segs[j].Item1.DistanceTo(end) <= GeomTol.Vertex || segs[j].Item2.DistanceTo(end) <= GeomTol.Vertex)).DefaultIfEmpty(-1).First();
                    if (k < 0) break;
                    bool forward = segs[k].Item1.DistanceTo(end) <= GeomTol.Vertex;
                    chain.Add(Tuple.Create(end, segs[k].Item3));
                    end = forward ? segs[k].Item2 : segs[k].Item1;
                    taken.Add(k);
                }
                if (end.DistanceTo(segs[s].Item1) > GeomTol.Vertex || chain.Count < 3) continue;
                taken.ForEach(j => used[j] = true);
                chains.Add(chain);
            }
            return chains;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    public partial class Document
    {
        public Room NewRoom(Level level, UV point)
        {
            document.CheckModifiable();
            GeomTol.NotNull(level, "level");
            GeomTol.NotNull(point, "point");
            return new Room(level, point);
        }
    }
}
