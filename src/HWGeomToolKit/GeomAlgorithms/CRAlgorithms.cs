using HWGeomToolKit.Geom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HWGeomToolKit.GeomAlgorithms
{
    // Closed-region analysis of 2D line segments and arcs (coordinates in feet). The curves are
    // split at every intersection, coincident vertices are merged, curves that bound nothing
    // (dangling chains, bridges between loops) are dropped, and the faces of the remaining planar
    // graph are traced. Every bounded face is returned as a region, largest area first.
    public class CRAlgorithms
    {
        // Two points closer than this are one vertex; a point this close to a curve lies on it.
        private const double Tol = 1e-6;

        // Largest gap between two free end points that adjustClose joins: 1 foot, the gap that
        // CloseLoopAlgorithm.AdjustCloseProfilesPrecision also closes.
        private const double CloseGap = 1.0;

        public CRAlgorithms()
        {
        }

        // adjustClose: before the analysis, end points that touch no other curve are joined in
        // pairs, nearest first, when they are at most CloseGap apart and their curves do not
        // cross within CloseGap of them; both ends move to the midpoint of the gap. A null list
        // gives no regions.
        public List<ClosedRegion> ClosedRegionsAnalysis(List<entity2> entities, bool adjustClose = false)
        {
            List<ClosedRegion> regions = new List<ClosedRegion>();
            if (entities == null) return regions;

            List<Seg> segs = new List<Seg>();
            foreach (entity2 entity in entities)
            {
                Seg seg = Seg.From(entity);
                if (seg != null) segs.Add(seg);
            }
            if (adjustClose) CloseGaps(segs);
            segs.RemoveAll(s => s.Length() <= Tol);

            SplitAtIntersections(segs);
            Graph graph = new Graph(segs);
            graph.PruneDangling();
            List<List<int>> faces = graph.TraceFaces();
            if (graph.RemoveBridges())
            {
                graph.PruneDangling();
                faces = graph.TraceFaces();
            }

            foreach (List<int> face in faces)
            {
                double area = graph.SignedArea(face);
                if (area > Tol * Tol) regions.Add(new ClosedRegion(graph.Boundary(face), area));
            }
            return regions.OrderByDescending(r => r.Area).ToList();
        }

        private static void CloseGaps(List<Seg> segs)
        {
            List<Tuple<int, int>> freeEnds = new List<Tuple<int, int>>();
            for (int i = 0; i < segs.Count; i++)
            {
                for (int k = 0; k < 2; k++)
                {
                    Pt p = segs[i].End(k);
                    bool touches = false;
                    for (int j = 0; j < segs.Count && !touches; j++)
                        touches = j != i && segs[j].Dist(p) <= Tol;
                    if (!touches) freeEnds.Add(Tuple.Create(i, k));
                }
            }

            List<Tuple<double, int, int>> pairs = new List<Tuple<double, int, int>>();
            for (int a = 0; a < freeEnds.Count; a++)
            {
                for (int b = a + 1; b < freeEnds.Count; b++)
                {
                    if (freeEnds[a].Item1 == freeEnds[b].Item1) continue;
                    Pt pa = segs[freeEnds[a].Item1].End(freeEnds[a].Item2);
                    double d = (pa - segs[freeEnds[b].Item1].End(freeEnds[b].Item2)).Len;
                    // Curves crossing near their ends (lines overshooting a corner) already meet.
                    if (d <= CloseGap && !Intersections(segs[freeEnds[a].Item1], segs[freeEnds[b].Item1]).Any(p => (p - pa).Len <= CloseGap))
                        pairs.Add(Tuple.Create(d, a, b));
                }
            }

            bool[] used = new bool[freeEnds.Count];
            foreach (Tuple<double, int, int> pair in pairs.OrderBy(p => p.Item1))
            {
                if (used[pair.Item2] || used[pair.Item3]) continue;
                used[pair.Item2] = used[pair.Item3] = true;
                Tuple<int, int> ea = freeEnds[pair.Item2], eb = freeEnds[pair.Item3];
                Pt mid = (segs[ea.Item1].End(ea.Item2) + segs[eb.Item1].End(eb.Item2)) * 0.5;
                segs[ea.Item1] = segs[ea.Item1].WithEnd(ea.Item2, mid);
                segs[eb.Item1] = segs[eb.Item1].WithEnd(eb.Item2, mid);
            }
        }

        private static void SplitAtIntersections(List<Seg> segs)
        {
            foreach (Seg seg in segs)
            {
                seg.Cuts.Add(Tuple.Create(0.0, seg.A));
                seg.Cuts.Add(Tuple.Create(1.0, seg.B));
            }
            // Sweep along X: only curves whose X ranges overlap are tested against each other.
            List<Seg> order = segs.OrderBy(s => s.MinX).ToList();
            for (int i = 0; i < order.Count; i++)
            {
                Seg si = order[i];
                for (int j = i + 1; j < order.Count; j++)
                {
                    Seg sj = order[j];
                    if (sj.MinX > si.MaxX + Tol) break;
                    if (sj.MinY > si.MaxY + Tol || sj.MaxY < si.MinY - Tol) continue;
                    foreach (Pt p in Intersections(si, sj))
                    {
                        si.AddCut(p);
                        sj.AddCut(p);
                    }
                }
            }
        }

        // Points shared by two curves: end points of either lying on the other (touching and
        // overlapping curves) and proper crossings.
        private static List<Pt> Intersections(Seg a, Seg b)
        {
            List<Pt> result = new List<Pt>();
            foreach (Pt p in new[] { b.A, b.B }) if (a.Dist(p) <= Tol) result.Add(p);
            foreach (Pt p in new[] { a.A, a.B }) if (b.Dist(p) <= Tol) result.Add(p);

            List<Pt> crossings = new List<Pt>();
            if (!a.IsArc && !b.IsArc) LineLine(a, b, crossings);
            else if (!a.IsArc) LineCircle(a, b, crossings);
            else if (!b.IsArc) LineCircle(b, a, crossings);
            else CircleCircle(a, b, crossings);
            foreach (Pt p in crossings)
                if (a.Dist(p) <= 2 * Tol && b.Dist(p) <= 2 * Tol) result.Add(p);
            return result;
        }

        private static void LineLine(Seg a, Seg b, List<Pt> result)
        {
            Pt d1 = a.B - a.A, d2 = b.B - b.A;
            double den = Pt.Cross(d1, d2);
            // Parallel lines: any shared piece is found through the end points.
            if (Math.Abs(den) <= 1e-12 * d1.Len * d2.Len) return;
            double t = Pt.Cross(b.A - a.A, d2) / den;
            result.Add(a.A + d1 * t);
        }

        private static void LineCircle(Seg line, Seg arc, List<Pt> result)
        {
            Pt d = line.B - line.A;
            Pt c = new Pt(arc.Cx, arc.Cy);
            double dd = Pt.Dot(d, d);
            double t0 = Pt.Dot(c - line.A, d) / dd;
            Pt foot = line.A + d * t0;
            double h = (foot - c).Len;
            if (h > arc.R + Tol) return;
            if (h >= arc.R)
            {
                result.Add(foot);
                return;
            }
            double w = Math.Sqrt(arc.R * arc.R - h * h) / Math.Sqrt(dd);
            result.Add(line.A + d * (t0 - w));
            result.Add(line.A + d * (t0 + w));
        }

        private static void CircleCircle(Seg a, Seg b, List<Pt> result)
        {
            Pt c1 = new Pt(a.Cx, a.Cy), c2 = new Pt(b.Cx, b.Cy);
            Pt dv = c2 - c1;
            double d = dv.Len;
            // Concentric arcs: a shared piece (same radius) is found through the end points.
            if (d <= Tol) return;
            if (d > a.R + b.R + Tol || d < Math.Abs(a.R - b.R) - Tol) return;
            double x = (d * d + a.R * a.R - b.R * b.R) / (2 * d);
            double h2 = a.R * a.R - x * x;
            Pt ex = dv * (1 / d);
            Pt foot = c1 + ex * x;
            if (h2 <= 0)
            {
                result.Add(foot);
                return;
            }
            Pt ey = new Pt(-ex.Y, ex.X) * Math.Sqrt(h2);
            result.Add(foot + ey);
            result.Add(foot - ey);
        }

        private struct Pt
        {
            public readonly double X;
            public readonly double Y;

            public Pt(double x, double y)
            {
                X = x;
                Y = y;
            }

            public double Len => Math.Sqrt(X * X + Y * Y);

            public static Pt operator +(Pt a, Pt b) => new Pt(a.X + b.X, a.Y + b.Y);
            public static Pt operator -(Pt a, Pt b) => new Pt(a.X - b.X, a.Y - b.Y);
            public static Pt operator *(Pt a, double k) => new Pt(a.X * k, a.Y * k);
            public static double Cross(Pt a, Pt b) => a.X * b.Y - a.Y * b.X;
            public static double Dot(Pt a, Pt b) => a.X * b.X + a.Y * b.Y;
            public static Pt Of(point2 p) => new Pt(p.x, p.y);
            public point2 ToPoint2() => new point2(X, Y);
        }

        // A straight segment A-B, or an arc from A to B on the circle (Cx, Cy, R) starting at
        // angle A0 and turning by Sw (counterclockwise when positive). Parameter t runs 0..1.
        private class Seg
        {
            public bool IsArc;
            public Pt A, B;
            public double Cx, Cy, R, A0, Sw;
            public double MinX, MinY, MaxX, MaxY;
            public readonly List<Tuple<double, Pt>> Cuts = new List<Tuple<double, Pt>>();

            public static Seg From(entity2 entity)
            {
                if (entity is lineseg2 line)
                    return line.mP1 == null || line.mP2 == null ? null : Line(Pt.Of(line.mP1), Pt.Of(line.mP2));
                if (entity is arc2 arc)
                    return arc.StartPoint() == null || arc.EndPoint() == null ? null : Arc(arc);
                return null;
            }

            public static Seg Line(Pt a, Pt b)
            {
                Seg seg = new Seg { A = a, B = b };
                seg.MinX = Math.Min(a.X, b.X);
                seg.MaxX = Math.Max(a.X, b.X);
                seg.MinY = Math.Min(a.Y, b.Y);
                seg.MaxY = Math.Max(a.Y, b.Y);
                return seg;
            }

            // A degenerate arc (collinear points) is taken as the segment from start to end.
            public static Seg Arc(arc2 arc)
            {
                if (arc.IsDegenerate) return Line(Pt.Of(arc.StartPoint()), Pt.Of(arc.EndPoint()));
                Seg seg = new Seg
                {
                    IsArc = true,
                    A = Pt.Of(arc.StartPoint()),
                    B = Pt.Of(arc.EndPoint()),
                    Cx = arc.CenterX,
                    Cy = arc.CenterY,
                    R = arc.Radius,
                    A0 = arc.StartAngle,
                    Sw = arc.Sweep,
                };
                seg.MinX = seg.Cx - seg.R;
                seg.MaxX = seg.Cx + seg.R;
                seg.MinY = seg.Cy - seg.R;
                seg.MaxY = seg.Cy + seg.R;
                return seg;
            }

            public Pt End(int k) => k == 0 ? A : B;

            public Seg WithEnd(int k, Pt p)
            {
                Pt a = k == 0 ? p : A, b = k == 1 ? p : B;
                if (!IsArc) return Line(a, b);
                return Arc(new arc2(a.ToPoint2(), At(0.5).ToPoint2(), b.ToPoint2()));
            }

            public double Length() => IsArc ? R * Math.Abs(Sw) : (B - A).Len;

            public Pt At(double t)
            {
                if (!IsArc) return A + (B - A) * t;
                double angle = A0 + Sw * t;
                return new Pt(Cx + R * Math.Cos(angle), Cy + R * Math.Sin(angle));
            }

            // Parameter of the point's projection; below 0 or above 1 when it falls outside.
            public double ParamOf(Pt p)
            {
                if (!IsArc)
                {
                    Pt d = B - A;
                    return Pt.Dot(p - A, d) / Pt.Dot(d, d);
                }
                double span = Math.Abs(Sw);
                double turn = (Math.Atan2(p.Y - Cy, p.X - Cx) - A0) * Math.Sign(Sw);
                turn %= 2 * Math.PI;
                if (turn < 0) turn += 2 * Math.PI;
                if (turn <= span) return turn / span;
                double pastEnd = turn - span, beforeStart = 2 * Math.PI - turn;
                return pastEnd < beforeStart ? 1 + pastEnd / span : -beforeStart / span;
            }

            public double Dist(Pt p)
            {
                double t = ParamOf(p);
                if (t < 0 || t > 1) return Math.Min((p - A).Len, (p - B).Len);
                if (!IsArc) return (p - At(t)).Len;
                return Math.Abs((p - new Pt(Cx, Cy)).Len - R);
            }

            public void AddCut(Pt p)
            {
                Cuts.Add(Tuple.Create(Math.Max(0, Math.Min(1, ParamOf(p))), p));
            }
        }

        private class Edge
        {
            public int U, V;
            public bool IsArc;
            public double Cx, Cy, R, Sw;
            public Pt Mid;
            public bool Alive = true;
        }

        // Planar graph of the split curves. Half-edge h runs along edge h / 2, from U to V when h
        // is even and from V to U when odd.
        private class Graph
        {
            private readonly List<Pt> mVertices = new List<Pt>();
            private readonly Dictionary<Tuple<long, long>, List<int>> mCells = new Dictionary<Tuple<long, long>, List<int>>();
            private readonly List<Edge> mEdges = new List<Edge>();
            private readonly Dictionary<Tuple<int, int>, List<Edge>> mEdgesByEnds = new Dictionary<Tuple<int, int>, List<Edge>>();
            private List<int>[] mOutgoing;
            private int[] mSlot;
            private int[] mFaceOf;

            public Graph(List<Seg> segs)
            {
                foreach (Seg seg in segs)
                {
                    List<Tuple<double, Pt>> cuts = seg.Cuts.OrderBy(c => c.Item1).ToList();
                    int prev = Vertex(cuts[0].Item2);
                    double prevT = cuts[0].Item1;
                    for (int k = 1; k < cuts.Count; k++)
                    {
                        int cur = Vertex(cuts[k].Item2);
                        if (cur == prev) continue;
                        AddEdge(prev, cur, seg, prevT, cuts[k].Item1);
                        prev = cur;
                        prevT = cuts[k].Item1;
                    }
                }
            }

            private int Vertex(Pt p)
            {
                long cx = (long)Math.Floor(p.X / Tol), cy = (long)Math.Floor(p.Y / Tol);
                for (long dx = -1; dx <= 1; dx++)
                {
                    for (long dy = -1; dy <= 1; dy++)
                    {
                        if (!mCells.TryGetValue(Tuple.Create(cx + dx, cy + dy), out List<int> ids)) continue;
                        foreach (int id in ids)
                            if ((mVertices[id] - p).Len <= Tol) return id;
                    }
                }
                mVertices.Add(p);
                Tuple<long, long> key = Tuple.Create(cx, cy);
                if (!mCells.TryGetValue(key, out List<int> cell)) mCells[key] = cell = new List<int>();
                cell.Add(mVertices.Count - 1);
                return mVertices.Count - 1;
            }

            // Pieces of overlapping curves come out more than once; each is kept once.
            private void AddEdge(int u, int v, Seg seg, double t0, double t1)
            {
                Edge edge = new Edge { U = u, V = v, IsArc = seg.IsArc };
                if (seg.IsArc)
                {
                    edge.Cx = seg.Cx;
                    edge.Cy = seg.Cy;
                    edge.R = seg.R;
                    edge.Sw = seg.Sw * (t1 - t0);
                    edge.Mid = seg.At((t0 + t1) / 2);
                }
                Tuple<int, int> key = Tuple.Create(Math.Min(u, v), Math.Max(u, v));
                if (!mEdgesByEnds.TryGetValue(key, out List<Edge> same)) mEdgesByEnds[key] = same = new List<Edge>();
                foreach (Edge other in same)
                {
                    if (!edge.IsArc && !other.IsArc) return;
                    if (edge.IsArc && other.IsArc && (edge.Mid - other.Mid).Len <= 10 * Tol) return;
                }
                same.Add(edge);
                mEdges.Add(edge);
            }

            private int Origin(int h) => (h & 1) == 0 ? mEdges[h >> 1].U : mEdges[h >> 1].V;

            private int Dest(int h) => (h & 1) == 0 ? mEdges[h >> 1].V : mEdges[h >> 1].U;

            // Signed turning sweep of an arc half-edge (positive counterclockwise), 0 for a line.
            private double Sweep(int h) => (h & 1) == 0 ? mEdges[h >> 1].Sw : -mEdges[h >> 1].Sw;

            // Direction angle in [0, 2pi) of the half-edge leaving its origin, and its curvature
            // (positive when it bends to the left) to order curves leaving along the same tangent.
            private void Leaving(int h, out double angle, out double curvature)
            {
                Edge edge = mEdges[h >> 1];
                Pt o = mVertices[Origin(h)];
                Pt dir;
                curvature = 0;
                if (edge.IsArc)
                {
                    Pt r = o - new Pt(edge.Cx, edge.Cy);
                    bool ccw = Sweep(h) > 0;
                    dir = ccw ? new Pt(-r.Y, r.X) : new Pt(r.Y, -r.X);
                    curvature = (ccw ? 1 : -1) / edge.R;
                }
                else
                {
                    dir = mVertices[Dest(h)] - o;
                }
                angle = Math.Atan2(dir.Y, dir.X);
                if (angle < 0) angle += 2 * Math.PI;
                if (2 * Math.PI - angle < 1e-12) angle = 0;
            }

            public void PruneDangling()
            {
                int[] degree = new int[mVertices.Count];
                List<int>[] incident = Enumerable.Range(0, mVertices.Count).Select(i => new List<int>()).ToArray();
                for (int e = 0; e < mEdges.Count; e++)
                {
                    if (!mEdges[e].Alive) continue;
                    degree[mEdges[e].U]++;
                    degree[mEdges[e].V]++;
                    incident[mEdges[e].U].Add(e);
                    incident[mEdges[e].V].Add(e);
                }
                Queue<int> ends = new Queue<int>(Enumerable.Range(0, mVertices.Count).Where(v => degree[v] == 1));
                while (ends.Count > 0)
                {
                    int v = ends.Dequeue();
                    foreach (int e in incident[v])
                    {
                        if (!mEdges[e].Alive) continue;
                        mEdges[e].Alive = false;
                        int other = mEdges[e].U == v ? mEdges[e].V : mEdges[e].U;
                        degree[v]--;
                        if (--degree[other] == 1) ends.Enqueue(other);
                    }
                }
            }

            // An edge with the same face on both sides bounds nothing (a bridge between loops).
            public bool RemoveBridges()
            {
                bool removed = false;
                for (int e = 0; e < mEdges.Count; e++)
                {
                    if (mEdges[e].Alive && mFaceOf[2 * e] == mFaceOf[2 * e + 1])
                    {
                        mEdges[e].Alive = false;
                        removed = true;
                    }
                }
                return removed;
            }

            // Faces as cycles of half-edges, each face on the left of its half-edges: after
            // arriving at a vertex the walk leaves by the first edge met turning clockwise from
            // the edge it came in on (its sharpest left turn), so every face is a minimal one.
            // Bounded faces come out counterclockwise, the outside of each connected part clockwise.
            public List<List<int>> TraceFaces()
            {
                mOutgoing = Enumerable.Range(0, mVertices.Count).Select(i => new List<int>()).ToArray();
                double[] angles = new double[2 * mEdges.Count], curvatures = new double[2 * mEdges.Count];
                for (int h = 0; h < 2 * mEdges.Count; h++)
                {
                    if (!mEdges[h >> 1].Alive) continue;
                    Leaving(h, out angles[h], out curvatures[h]);
                    mOutgoing[Origin(h)].Add(h);
                }
                mSlot = new int[2 * mEdges.Count];
                foreach (List<int> outgoing in mOutgoing)
                {
                    outgoing.Sort((p, q) =>
                    {
                        if (Math.Abs(angles[p] - angles[q]) > 1e-9) return angles[p].CompareTo(angles[q]);
                        if (curvatures[p] != curvatures[q]) return curvatures[p].CompareTo(curvatures[q]);
                        return p.CompareTo(q);
                    });
                    for (int i = 0; i < outgoing.Count; i++) mSlot[outgoing[i]] = i;
                }

                List<List<int>> faces = new List<List<int>>();
                mFaceOf = Enumerable.Repeat(-1, 2 * mEdges.Count).ToArray();
                for (int start = 0; start < 2 * mEdges.Count; start++)
                {
                    if (!mEdges[start >> 1].Alive || mFaceOf[start] >= 0) continue;
                    List<int> face = new List<int>();
                    int h = start;
                    do
                    {
                        mFaceOf[h] = faces.Count;
                        face.Add(h);
                        List<int> around = mOutgoing[Dest(h)];
                        h = around[(mSlot[h ^ 1] + around.Count - 1) % around.Count];
                    } while (h != start && mFaceOf[h] < 0);
                    faces.Add(face);
                }
                return faces;
            }

            // Shoelace area of the chords (taken about the first vertex) plus, for each arc, the
            // circular segment between chord and arc.
            public double SignedArea(List<int> face)
            {
                Pt origin = mVertices[Origin(face[0])];
                double area = 0;
                foreach (int h in face)
                {
                    area += Pt.Cross(mVertices[Origin(h)] - origin, mVertices[Dest(h)] - origin) / 2;
                    if (mEdges[h >> 1].IsArc)
                    {
                        double s = Sweep(h), r = mEdges[h >> 1].R;
                        area += r * r / 2 * (s - Math.Sin(s));
                    }
                }
                return area;
            }

            public List<entity2> Boundary(List<int> face)
            {
                List<entity2> boundary = new List<entity2>();
                foreach (int h in face)
                {
                    Edge edge = mEdges[h >> 1];
                    point2 from = mVertices[Origin(h)].ToPoint2(), to = mVertices[Dest(h)].ToPoint2();
                    if (edge.IsArc) boundary.Add(new arc2(from, edge.Mid.ToPoint2(), to));
                    else boundary.Add(new lineseg2(from, to));
                }
                return boundary;
            }
        }
    }
}
