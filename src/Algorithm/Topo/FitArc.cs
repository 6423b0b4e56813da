/*
 * Replaces runs of consecutive lines in a closed planar loop with Revit arcs. MakeFitArc builds
 * the object, whose constructor gets the plane from a CurveLoop and links one FitEdge per line in
 * input order. It then calls Fit, which walks the edges and seeds an arc from an edge and its
 * successor through TwoEdgeFitArcDo. Fit grows that arc with TryFitArc(ref Arc, FitEdge) and
 * writes either the arc or the plain line to OutCurves. Each edge's m_bUse flag is the shared
 * state marking consumed edges, and m_arc carries a seeded arc from the two-edge test back to its
 * caller.
 */
using Autodesk.Revit.DB;
using SybeZa.DbrTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm.Topo
{
    internal class FitArc
    {
        private List<Autodesk.Revit.DB.Curve> m_outCurves;
        private CurveLoop m_curveLoop;
        private Plane m_plane;
        private XYZ m_xDir;
        private XYZ m_yDir;
        private XYZ m_normal;
        private List<FitEdge> m_fitEdges; 
        private double m_nTolerance;
        private Arc m_arc;
        public List<Autodesk.Revit.DB.Curve> OutCurves
        {
            get => m_outCurves;
        }

        /// <summary>
        /// CurveLoop.Create and GetPlane need the lines to join end to end in order and to lie in
        /// one plane; otherwise Revit throws here. preEdge starts as a throwaway node, and each
        /// later line becomes nextEdge of the one before it.
        /// </summary>
        private FitArc(List<Autodesk.Revit.DB.Line> lines, double nTolerance=0.0)
        {
            List<Autodesk.Revit.DB.Curve> curves = new List<Autodesk.Revit.DB.Curve>();
            for (int i = 0; i < lines.Count; i++)
            {
                curves.Add(lines[i]);
            }

            m_outCurves = new List<Curve>();
            m_curveLoop = CurveLoop.Create(curves);
            m_plane = m_curveLoop.GetPlane();
            m_xDir = m_plane.XVec;
            m_yDir = m_plane.YVec;
            m_normal = m_plane.Normal;
            m_nTolerance = nTolerance;
            m_fitEdges = new List<FitEdge>();
            FitEdge curFitEdge = new FitEdge();
            FitEdge preEdge = new FitEdge();
            for (int i = 0; i < lines.Count; i++)
            {
                Autodesk.Revit.DB.Line line = lines[i];
                curFitEdge.m_curLine = line;
                curFitEdge.m_bUse = false;
                curFitEdge.m_bArc = false;
                m_fitEdges.Add(curFitEdge);
                preEdge.nextEdge = curFitEdge;
                preEdge = curFitEdge;
                curFitEdge = new FitEdge();
            }

            for (int i = 0; i < m_fitEdges.Count - 1; i++)
            {
                m_fitEdges[m_fitEdges.Count - 1].nextEdge = m_fitEdges[0];
            }
        }

        /// <summary>
        /// The returned list is OutCurves itself. nTolerance is stored in m_nTolerance, which the
        /// two-edge test reads only when it is given a previous centre.
        /// </summary>
        public static List<Autodesk.Revit.DB.Curve> MakeFitArc(List<Autodesk.Revit.DB.Line> lines, double nTolerance = 0.0)
        {
            FitArc fitArc = new FitArc(lines, nTolerance);
            fitArc.Fit();
            return fitArc.m_outCurves;
        }

        /// <summary>
        /// Each unused edge at nIndex is marked used, and if its successor is still unused the pair
        /// is tried as an arc seed. Without a seed, the line goes out unchanged. With one, the arc
        /// is grown from later edges, then from earlier ones, and written out, after which the walk
        /// resumes one past nIndex.
        /// </summary>
        private void Fit()
        {
            Arc arc = null;
            int nIndex = 0;
            FitEdge curEdge = null, nextEdge = null;
            while(nIndex < m_fitEdges.Count)
            {
                curEdge = m_fitEdges[nIndex];
                nextEdge = curEdge.nextEdge;
                if (!curEdge.m_bUse)
                {
                    curEdge.m_bUse = true;
                    // The last edge's next is the first one, already fitted or output.
                    if (!nextEdge.m_bUse)
                    {
                        nextEdge.m_bUse = true;
                        TwoEdgeFitArcDo(curEdge, nextEdge, ref arc);
                    }
                    // arc is null both when the successor was already used and when no seed
                    // formed. In both cases the successor's flag is cleared so it can still start
                    // or join its own run.
                    if (arc == null)
                    {
                        nextEdge.m_bUse = false;
                        m_outCurves.Add(curEdge.m_curLine);
                    }
                    else
                    {
                        bool bFind = false;
                        // Each successful extension moves nIndex to that edge, so the walk resumes
                        // past the last edge absorbed.
                        for (int i = nIndex + 1; i < m_fitEdges.Count; i++)
                        {
                            if (TryFitArc(ref arc, m_fitEdges[i]))
                            {
                                nIndex = i;
                                bFind = true;
                                continue;
                            }
                        }

                        if (!bFind)
                        {
                            // A success in this second scan sets nIndex back to that earlier
                            // index.
                            for (int i = 0; i < nIndex; i++)
                            {
                                if (TryFitArc(ref arc, m_fitEdges[i]))
                                {
                                    nIndex = i;
                                    bFind = true;
                                    continue;
                                }
                            }
                        }
                        m_outCurves.Add(arc);
                    }
                    arc = null;
                    nIndex = nIndex + 1;
                    continue;
                }
                nIndex = nIndex + 1;
            }
        }

        /// <summary>
        /// preCenter is null and radius is 0, so the tolerance check is skipped. The loop's edge
        /// only gates the call: the same two-edge test runs while another edge is still unused, and
        /// a failed test changes nothing, so repeating it gives the same answer. curArc takes m_arc
        /// only when firstEdge was marked as an arc. An exception from the geometry calls, for
        /// example Arc.Create on collinear points, leaves curArc null.
        /// </summary>
        private void TwoEdgeFitArcDo(FitEdge firstEdge, FitEdge secEdge, ref Arc curArc)
        {
            XYZ preCenter = null;
            double radius = 0.0;
            try
            {
                for (int i = 0; i < m_fitEdges.Count; i++)
                {
                    FitEdge edge = m_fitEdges[i];
                    if (edge.m_bUse)
                        continue;

                    if (TryFitArc(firstEdge, secEdge, preCenter, radius))
                    {
                        curArc = firstEdge.m_bArc ? m_arc : null;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                curArc = null;
            }
        }

        /// <summary>
        /// An unused edge continues the arc when either of its endpoints lies within 2 feet
        /// (Revit's internal length unit) of the arc's end point, and its other end and its middle
        /// lie on the arc's circle within 0.0635001, that end off the arc's ends. The arc is then
        /// extended to that other end, the edge becomes used, the test recurses along nextEdge
        /// until an edge is used or does not continue it, and true is returned.
        /// </summary>
        private bool TryFitArc(ref Arc arc, FitEdge secEdge)
        {
            if (secEdge.m_bUse)
                return false;
            XYZ pt1 = arc.GetEndPoint(0);
            XYZ pt2 = arc.GetEndPoint(1);
            XYZ center = arc.Center;
            double radius = arc.Radius;
            Func<XYZ, bool> onArc = p => Math.Abs(center.DistanceTo(p) - radius) <= 0.0635001d;
            Func<XYZ, bool> extendsArc = p => onArc(p) && !p.IsAlmostEqualTo(pt1) && !p.IsAlmostEqualTo(pt2);
            XYZ midPt = secEdge.m_curLine.Evaluate(0.5, true);
            // Only endpoints within 2 of the arc's second end are tried, first the edge's start
            // and then its end.
            double nLength = secEdge.m_curLine.GetEndPoint(0).DistanceTo(pt2);
            FitEdge curEdge = null;
            if (nLength < 2 && onArc(midPt) && extendsArc(secEdge.m_curLine.GetEndPoint(1)))
            {
                secEdge.m_bUse = true;
                // Arc.Create takes the two ends first and a point on the arc third, so the new arc
                // still ends at pt1 and pt2 and passes through the edge's far end.
                arc = Arc.Create(pt1, secEdge.m_curLine.GetEndPoint(1), pt2);
                curEdge = secEdge.nextEdge;
                TryFitArc(ref arc, curEdge);
                return true;
            }

            nLength = secEdge.m_curLine.GetEndPoint(1).DistanceTo(pt2);
            if(nLength < 2 && onArc(midPt) && extendsArc(secEdge.m_curLine.GetEndPoint(0)))
            {
                secEdge.m_bUse = true;
                arc = Arc.Create(pt1, secEdge.m_curLine.GetEndPoint(0), pt2);
                curEdge = secEdge.nextEdge;
                TryFitArc(ref arc, curEdge);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A candidate centre is found by intersecting the perpendiculars, 1000 to either side, at
        /// the middles of line1 and line2, turned a quarter turn about the plane normal: the centre
        /// of the circle through line1's ends and line2's end. The edges are marked as arc only
        /// when the centre is equally far, within 0.0635001, from line1's middle, line2's start and
        /// line2's middle, so neither line strays from the arc by more. With preCenter set, the
        /// distance from preCenter to the centre must also be within m_nTolerance of radius.
        /// </summary>
        private bool TryFitArc(FitEdge firEdge, FitEdge secEdge, XYZ preCenter = null, double radius = 0.0)
        {
            Autodesk.Revit.DB.Line line1 = firEdge.m_curLine;
            Autodesk.Revit.DB.Line line2 = secEdge.m_curLine;
            XYZ line1Dir = line1.Direction;
            XYZ line1EndPt = line1.GetEndPoint(1);
            XYZ line1MidPt = line1.Evaluate(0.5, true);
            Transform transform = Transform.CreateRotation(m_normal, Math.PI / 2);
            XYZ rotateDir = transform.OfVector(line1Dir);
            Autodesk.Revit.DB.Line vertLine = Autodesk.Revit.DB.Line.CreateBound(line1MidPt.Subtract(rotateDir * 1000), line1MidPt.Add(rotateDir * 1000));
            XYZ line2Dir = line2.Direction;
            XYZ line2Start = line2.GetEndPoint(0);
            // Moving line2's start by half its length along its direction gives line2's middle.
            Transform moveTransform = Transform.CreateTranslation(line2Dir * line2.Length / 2);
            XYZ line2MoveStart = moveTransform.OfPoint(line2Start);
            XYZ line2RotateDir = transform.OfVector(line2Dir);
            Autodesk.Revit.DB.Line crossLine = Autodesk.Revit.DB.Line.CreateBound(line2MoveStart.Subtract(line2RotateDir * 1000), line2MoveStart.Add(line2RotateDir * 1000));
            IntersectionResultArray intersectionResultArray;
            // The perpendiculars are bounded at 1000 to each side, so a centre farther than that
            // from either middle yields no intersection and the method returns false.
            vertLine.Intersect(crossLine, out intersectionResultArray);
            if (intersectionResultArray != null && intersectionResultArray.Size > 0)
            {
                XYZ pt = intersectionResultArray.get_Item(0).XYZPoint;
                // The centre's distance to line2's start is the reference radius. For unit-circle
                // chords each spanning 45 degrees, a chord's middle lies about 0.924 from the
                // centre, 0.076 off the circle, so bIn fails. Chords spanning a smaller angle on
                // the same circle bring the middles closer.
                double nDis = pt.DistanceTo(line2Start);
                List<XYZ> ptList = new List<XYZ>() { line1MidPt, line2Start, line2MoveStart };
                bool bIn = true, bInRadius = true;
                for (int i = 0; i < ptList.Count; i++)
                {
                    if (Math.Abs(nDis - pt.DistanceTo(ptList[i])) > 0.0635001d)
                        bIn = false;
                }
                // m_arc is made and true is returned whenever the perpendiculars meet, whatever
                // the checks say. Only firEdge.m_bArc tells the caller that the fit passed.
                m_arc = Arc.Create(line1.GetEndPoint(0), line2.GetEndPoint(1), line1EndPt);
                if (preCenter != null)
                {
                   nDis = preCenter.DistanceTo(pt);
                   if (Math.Abs(nDis - radius) > m_nTolerance)
                        bInRadius = false;
                }

                if(bIn && bInRadius)
                {
                    firEdge.m_bUse = true;
                    firEdge.m_bArc = true;
                    secEdge.m_bUse = true;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// A ring node holding one input line, the next edge, and whether the edge has been
        /// consumed or starts an arc.
        /// </summary>
        private class FitEdge
        {
            internal Autodesk.Revit.DB.Line m_curLine;
            internal FitEdge nextEdge;
            internal bool m_bUse;
            internal bool m_bArc;
        }
    }
}
