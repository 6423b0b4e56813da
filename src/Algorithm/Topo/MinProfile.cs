using System;
using System.Collections.Generic;
using System.Linq;
using TTransform = Autodesk.Revit.DB.Transform;
using TXYZ = Autodesk.Revit.DB.XYZ;
using TLine = Autodesk.Revit.DB.Line;
using SybeZa.GeometricTool;
using SybeZa.Algorithm.Space;
using System.Runtime.CompilerServices;
using SybeZa.Algorithm.Space.Direction;
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// Maps the input curves into a local frame built from the first curve's direction and point3.
    /// </summary>
    class MinProfile
    {
        private List<Line> m_LocalLines = new List<Line>();
        private List<List<Line>> m_wLineLoops = new List<List<Line>>();
        private List<List<Curve>> m_curveLoops;

        public List<List<Line>> WLineLoops
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_wLineLoops; }
        }

        public List<List<Curve>> WCurveLoops
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_curveLoops; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MinProfile(List<Curve> curves, XYZ point3, bool bFit = false)
        {
            // curves must not be empty. The first curve's start point is the origin of the local
            // frame.
            XYZ point1 = curves[0].GetEndPoint(0);
            XYZ point2 = curves[0].GetEndPoint(1);

            Transform transform = Transform.Identity;
            // An orthonormal frame: X along the first curve, Z normal to the plane of the three
            // points, Y in that plane towards point3.
            transform.BasisX = (point2 - point1).Normalize();
            transform.BasisZ = transform.BasisX.CrossProduct(point3 - point1).Normalize();
            transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX);

            TTransform transform1 = Transform.CreateTranslation(point1); 
            TTransform transform2 = TTransform.CreateRotation(XYZ.BasisX, SybeZa.GeometricTool.MathCalculation.AngleBetweenZVector(point1, point2, point3));
            // World to local: into the frame at point1 (basis, then translation, inverted), then
            // the rotation about X; the loop goes back to the world by the inverse.
            TTransform toLocal = transform2.Multiply(transform1.Multiply(transform).Inverse);
            if (m_LocalLines.Count == 0)
            {
                foreach (Curve curve in curves)
                {
                    // A line gives itself, any other curve its chords.
                    List<TLine> pieces = new List<TLine>();
                    HWUtils.Curve2Lines(curve, pieces);
                    pieces.ForEach(l => m_LocalLines.Add(l.CreateTransformed(toLocal) as TLine));
                }
                // A closing segment from the last end back to the first start closes the local
                // outline.
                m_LocalLines.Add(Line.CreateBound(m_LocalLines.Last().GetEndPoint(1), m_LocalLines[0].GetEndPoint(0)));
                m_wLineLoops.Add(m_LocalLines.Select(l => l.CreateTransformed(toLocal.Inverse) as TLine).ToList());
            }

            if (m_wLineLoops.Count > 0)
            {
                if (bFit)
                {
                    // The given curves, arcs kept, closed by the same closing segment.
                    if (m_curveLoops == null)
                    {
                        m_curveLoops = new List<List<Curve>>();
                        m_curveLoops.Add(curves.Concat(new Curve[] { Line.CreateBound(curves.Last().GetEndPoint(1), curves[0].GetEndPoint(0)) }).ToList());
                    }

                }
            }
        }

        /// <summary>
        /// 截取极小轮廓线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<TLine> Curve2LengthLine(List<Curve> curves)
        {
            List<TLine> lines = new List<TLine>();

            foreach (Curve curve in curves)
            {
                if (curve as TLine != null)
                {
                    lines.Add(curve as TLine);
                    continue;
                }
                // An arc gives two lines, any other curve (or a drawn circle) its chords.
                if (curve is Arc arc && arc.IsBound) Curve2Line(arc, lines);
                else HWUtils.Curve2Lines(curve, lines);
            }
            return lines;
        }

        /// <summary>
        /// Replaces an arc with two lines from its ends that meet at v2, its midpoint. res is the
        /// central angle of the chord. Example: radius 1 with chord √2 gives 2*asin(0.707)=π/2. A
        /// chord equal to the diameter gives π.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Curve2Line(Arc curve, List<TLine> lines)
        {
            double res, radio;
            List<XYZ> vs = curve.Tessellate();
            if (curve.Radius > (vs[0] - curve.Center).GetLength() + (vs[1] - curve.Center).GetLength() - curve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)))
            {
                res = 2 * Math.Asin((curve.GetEndPoint(1) - curve.GetEndPoint(0)).GetLength() * 0.5 / curve.Radius);
            }
            else
            {
                if (curve.Radius.IsAlmostEquals(curve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) * 0.5))
                {
                    res = Math.PI;
                }
                else
                {
                    res = 2 * Math.Asin((curve.GetEndPoint(1) - curve.GetEndPoint(0)).GetLength() * 0.5 / curve.Radius);
                }
            }

            // radio is tan(res/2). For res=π/2 it is 1, so v2 lies (|v-centre|-radius) beyond v
            // along the direction v1→v: v itself, as v is on the arc.
            radio = Math.Tan(res * 0.5);

            // v is the arc's midpoint and v1 its start; the lines run from its start and to its end.
            XYZ v = curve.Evaluate(0.5, true);
            XYZ v1 = curve.GetEndPoint(0);
            XYZ v2 = (v - v1).Normalize() * ((v - curve.Center).GetLength() - curve.Radius) / radio + v;
            TLine line = TLine.CreateBound(v1, v2);
            lines.Add(line);
            lines.Add(TLine.CreateBound(v2, curve.GetEndPoint(1)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Fit2ArcCurve()
        {
            foreach (List<Line> p in m_wLineLoops)
            {
                List<Curve> tem = new List<Curve>();
                foreach (Line l in p)
                {
                    tem.Add(Line.CreateBound(l.GetEndPoint(0), l.GetEndPoint(1)));
                }
                m_curveLoops.Add(tem);
            }
        }
    }
}
