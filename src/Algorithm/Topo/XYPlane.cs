/*
 * Plan-geometry types for loop processing: XY is a mutable 2D vector, BoundBoxPlane finds the plan
 * extent of lines, ClockWiseMatch and AreaLoop pair a TopoEdge or a loop with an angle or an area,
 * and InnerLoopProfile relates loops that touch. InnerLoopProfile.Do sorts loops by absolute area
 * and links each loop to the larger loops that cross, touch or overlap it. It then walks those
 * links depth-first to fill OutLoops, and m_bUse on each profile means its search runs at most
 * once.
 */
using Autodesk.Revit.DB;
using SybeZa.DbrTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// XY is a class with setters, so variables holding the same instance see each other's changes.
    /// The operators below return new instances.
    /// </summary>
    internal class XY
    {
        private double m_x;
        private double m_y;
        public XY(double x, double y)
        {
            m_x = x;
            m_y = y;
        }

        /// <summary>
        /// Returns the counter-clockwise turn from this vector to dir, in (0, 2π]. From (1,0), dir
        /// (0,1) gives π/2 and dir (0,-1) gives 3π/2. A zero cross product falls to the second
        /// branch, so the same direction gives 2π and the opposite direction gives π. A zero-length
        /// vector gives NaN.
        /// </summary>
        public double CalAngle(XY dir)
        {
            double v1v2 = m_x * dir.X + m_y * dir.Y;
            double mod_v1v2 = Math.Sqrt(m_x * m_x + m_y * m_y) * Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
            double rad = Math.Acos(v1v2 / mod_v1v2);
            double crossVal = CrossProduct(dir);
            return (crossVal > 0) ? rad : 2 * Math.PI - rad;
        }

        private double CrossProduct(XY dir)
        {
            return m_x * dir.Y - m_y * dir.X;
        }
        public double GetLength()
        {
            return Math.Abs(Math.Sqrt(m_x * m_x + m_y * m_y));
        }

        public static XY operator -(XY left, XY right)
        {
            return new XY(left.m_x - right.m_x, left.m_y - right.m_y);
        }

        public static XY operator +(XY left, XY right)
        {
            return new XY(left.m_x + right.m_x, left.m_y + right.m_y);
        }

        public double X
        {
            set => m_x = value;
            get => m_x;
        }

        public double Y
        {
            set => m_y = value;
            get => m_y;
        }
    }

    /// <summary>
    /// 边界包围盒
    /// </summary>
    internal class BoundBoxPlane
    {
        private XY m_leftBottom;
        private XY m_rightTop;
        public BoundBoxPlane(List<Autodesk.Revit.DB.Line> lines)
        {
            CalcuBoundBox(lines);
        }

        /// <summary>
        /// Only X and Y are kept. minPt and maxPt are fresh copies of the first point, so updating
        /// them leaves the stored points untouched. For lines (0,5)-(3,1) and (2,-1)-(4,4),
        /// LeftBottom is (0,-1) and RightTop is (4,5). An empty list makes pts[0] throw.
        /// </summary>
        public void CalcuBoundBox(List<Autodesk.Revit.DB.Line> lines)
        {
            List<XY> pts = new List<XY>();
            foreach (Autodesk.Revit.DB.Line line in lines)
            {
                XYZ pt1 = line.GetEndPoint(0);
                XYZ pt2 = line.GetEndPoint(1);
                XY xy1 = new XY(pt1.X, pt1.Y);
                XY xy2 = new XY(pt2.X, pt2.Y);
                pts.Add(xy1);
                pts.Add(xy2);
            }

            XY minPt = new XY(pts[0].X, pts[0].Y), maxPt = new XY(pts[0].X, pts[0].Y);
            for (int i = 1; i < pts.Count; i++)
            {
                if (minPt.X > pts[i].X)
                    minPt.X = pts[i].X;
                if(minPt.Y > pts[i].Y)
                    minPt.Y = pts[i].Y;
            }

            m_leftBottom = minPt;

            for (int i = 1; i < pts.Count; i++)
            {
                if (maxPt.X < pts[i].X)
                    maxPt.X = pts[i].X;
                if (maxPt.Y < pts[i].Y)
                    maxPt.Y = pts[i].Y;
            }
            m_rightTop = maxPt;
        }

        public XY LeftBottom
        {
            get => m_leftBottom;
        }

        public XY RightTop
        {
            get => m_rightTop;
        }
    }

    /// <summary>
    /// 顺时针匹配算法
    /// </summary>
    internal class ClockWiseMatch
    {
        private XY m_dir;
        private TopoEdge m_topoEdge;
        /// <summary>
        /// Angle is never set in this class; callers fill it.
        /// </summary>
        public double Angle { set; get; }
        public XY Dir
        {
            get => m_dir;
        }

        public TopoEdge TopoEdge
        {
            get => m_topoEdge;
        }
        public ClockWiseMatch(TopoEdge edge)
        {
            m_topoEdge = edge;
            //这里需要保证正负，后面还有用途
            m_dir = new XY(edge.Direction.X, edge.Direction.Y);
        }
    }

    /// <summary>
    /// Holds a loop with an area supplied by the caller; nothing is computed here.
    /// </summary>
    internal class AreaLoop
    {
        private double m_nArea;
        private List<TopoEdge> m_topoEdges;
        public double LoopArea
        {
            get => m_nArea;
        }

        public List<TopoEdge> Loop
        {
            get => m_topoEdges;
        }
        public AreaLoop(List<TopoEdge> topoEdges, double area)
        {
            m_topoEdges = topoEdges;
            m_nArea = area;
        }
    }

    /// <summary>
    /// 内部边界排列和压缩
    /// </summary>
    internal class InnerLoopProfile
    {
        private List<List<TopoEdge>> m_srcLoops;
        private List<List<TopoEdge>> m_outLoops;
        private List<List<TopoEdge>> m_nearLoops;
        private List<Profile> m_profiles;
        public List<List<TopoEdge>> OutLoops
        {
            get => m_outLoops;
        }
        /// <summary>
        /// One node of the relation graph: a loop, whether its search has run, and the larger loops
        /// it touches.
        /// </summary>
        private class Profile
        {
            public bool m_bUse;
            public List<TopoEdge> m_loop;
            public List<Profile> m_relatedLoops;
            public Profile(List<TopoEdge> loop)
            {
                m_loop = loop;
                m_bUse = false;
                m_relatedLoops = new List<Profile>();
            }
        }

        /// <summary>
        /// The caller's list is kept, so Do's sort reorders it in place.
        /// </summary>
        public InnerLoopProfile(List<List<TopoEdge>> loops)
        {
            m_srcLoops = loops;
            m_profiles = new List<Profile>();
            m_outLoops = new List<List<TopoEdge>>();
            m_nearLoops = new List<List<TopoEdge>>();
        }

        public void Do()
        {
            //只压缩内部边界,外边界按照面积排序
            m_srcLoops.Sort((s1, s2) => Math.Abs(TopoCommon.CalcuLoopArea(s1)).CompareTo(Math.Abs(TopoCommon.CalcuLoopArea(s2))));
            //将边界线分析成包含关系和相交关系
            m_profiles = m_srcLoops.Select(p => new Profile(p)).ToList();
            for (int i = 0; i < m_srcLoops.Count; i++)
            {
                Profile fproFile = m_profiles[i];
                // Starting at i tests each pair once. The relation is recorded only on the smaller
                // loop, as the larger loop's own entry in m_profiles, so a search marks it used.
                for (int j = i; j < m_srcLoops.Count; j++)
                {
                    if (i == j)
                        continue;

                    if (LoopIntersectLoop(fproFile.m_loop, m_srcLoops[j]))
                        fproFile.m_relatedLoops.Add(m_profiles[j]);
                }
            }

            foreach (Profile profile in m_profiles)
            {
                // A loop already reached through a related loop is in m_outLoops.
                if (profile.m_bUse)
                    continue;
                List<TopoEdge> topoEdges = SearchFromOneProfile(profile);
                if (topoEdges != null && topoEdges.Count > 0)
                    m_outLoops.Add(topoEdges);
            }
        }

        /// <summary>
        /// Marks the profile used before visiting its related loops, so a cycle of related loops
        /// ends. A profile with no unused related loop, or whose related searches all return null,
        /// adds its own loop to m_outLoops and returns null. It returns its own loop, after storing
        /// the related result in m_nearLoops, only when a related search returns a non-empty list.
        /// </summary>
        private List<TopoEdge> SearchFromOneProfile(Profile Searchprofile)
        {
            Searchprofile.m_bUse = true;
            foreach (Profile profile in Searchprofile.m_relatedLoops)
            {
                if (profile.m_bUse)
                    continue;
                List<TopoEdge> result = SearchFromOneProfile(profile);
                if(result !=null && result.Count>0)
                {
                    m_nearLoops.Add(result);
                    return Searchprofile.m_loop;
                }
            }

            m_outLoops.Add(Searchprofile.m_loop);
            return null;
        }

        /// <summary>
        /// 两个直线是否靠近: parallel, on one line within 1e-3, and overlapping along it.
        /// </summary>
        /// <param name="lineFir"></param>
        /// <param name="lineSec"></param>
        /// <returns></returns>
        private bool IsOverlap(Autodesk.Revit.DB.Line lineFir, Autodesk.Revit.DB.Line lineSec)
        {
            XYZ dirLineFir = lineFir.Direction;
            XYZ dirlineSec = lineSec.Direction;
            //直线平行
            XYZ dirVertical = new XYZ(dirLineFir.Y, -dirLineFir.X, dirLineFir.Z);
            if (Math.Abs(dirVertical.DotProduct(dirlineSec)) > 1e-3)
                return false;
            //直线共线
            if (Math.Abs(dirVertical.DotProduct(lineSec.GetEndPoint(0) - lineFir.GetEndPoint(0))) > 1e-3)
                return false;
            //计算是否投影有交集
            double startU, endU;
            // Projects lineSec's ends onto lineFir as distances from lineFir's start, and the pair
            // overlaps when that interval meets 0 to lineFir.Length. For lineFir (0,0)-(10,0) and
            // lineSec (12,0)-(8,0), the ends give 12 and 8, and 8 ≤ 10, so the result is true. A
            // lineSec starting at (10,0) only touches lineFir and still counts.
            startU = dirLineFir.DotProduct(lineSec.GetEndPoint(0) - lineFir.GetEndPoint(0));
            endU = dirLineFir.DotProduct(lineSec.GetEndPoint(1) - lineFir.GetEndPoint(0));
            if (Math.Min(startU, endU) <= lineFir.Length && 0 <= Math.Max(startU, endU))
                return true;

            return false;
        }

        /// <summary>
        /// Compares every edge of one loop with every edge of the other as bound lines, so the cost
        /// grows with the product of their edge counts. The first pair that is not disjoint, or
        /// that IsOverlap accepts within its 1e-3 tolerances, returns true.
        /// </summary>
        private bool LoopIntersectLoop(List<TopoEdge> loopFir, List<TopoEdge> loopSec)
        {
            foreach (TopoEdge edgeFir in loopFir)
            {
                Autodesk.Revit.DB.Line retLineFir = Autodesk.Revit.DB.Line.CreateBound(edgeFir.EdgeKey.start, edgeFir.EdgeKey.end);
                foreach (TopoEdge edgeSec in loopSec)
                {
                    Autodesk.Revit.DB.Line retLineSec = Autodesk.Revit.DB.Line.CreateBound(edgeSec.EdgeKey.start, edgeSec.EdgeKey.end);
                    IntersectionResultArray intersectArray;
                    SetComparisonResult retInter = retLineFir.Intersect(retLineSec, out intersectArray);
                    if (retInter != SetComparisonResult.Disjoint)
                        return true;

                    if (retLineFir.Intersect(retLineSec) == SetComparisonResult.Overlap)
                    {
                        return true;
                    }
                    if(IsOverlap(retLineFir,retLineSec))
                        return true;
                }
            }

            return false;
        }
    }
}
