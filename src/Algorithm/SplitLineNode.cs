/*
 * Gathers the intersection points found on one original curve and orders them along it. Points are
 * added once per Index, SortIntersectList sorts them by their projected parameter on OriginCurve,
 * and CalculateMinMaxPoint boxes the points lying on a given line. SteppedIndex starts empty.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    internal class SplitLineNode
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public int Index { get; set; }
        public Curve OriginCurve { get; set; }
        public List<int> SteppedIndex { get; set; }
        public List<IntersectPoint> IntersectList { get; set; }

        public SplitLineNode(int index, Curve originCurve)
        {
            Index = index;
            this.OriginCurve = originCurve;
            SteppedIndex = new List<int>();
            IntersectList = new List<IntersectPoint>();
        }

        public void SortIntersectList()
        {
            // Order follows OriginCurve's parameter, e.g. on a line from its start to its end, and
            // each comparison projects both points again.
            IntersectList.Sort(CompareByParameter);
        }

        /// <summary>
        /// Uses a tighter tolerance (MathTool.Epsilon) than PreCurveNode. With no points on xLine, the box
        /// collapses to the origin.
        /// </summary>
        public void CalculateMinMaxPoint(Line xLine, Line yLine, XYZ origin)
        {
            List<XYZ> pLst = new List<XYZ>();
            foreach (IntersectPoint point in this.IntersectList)
            {
                bool isIntersect = false;
                if (xLine.Distance(point.Point) < MathTool.Epsilon)
                {
                    isIntersect = true;
                }

                if (isIntersect)
                    pLst.Add(point.Point);
            }

            if (pLst.Count > 0)
            {
                // X and Y of the box come from each line's MinMaxPoint over the kept points; Z is
                // fixed at 0.
                var y = yLine.MinMaxPoint(pLst);
                var x = xLine.MinMaxPoint(pLst);
                Min = new XYZ(x.Item1, y.Item1, 0);
                Max = new XYZ(x.Item2, y.Item2, 0);
            }
            else
            {
                Min = new XYZ(0, 0, 0);
                Max = new XYZ(0, 0, 0);
            }
        }

        public void IntersectListAdd(IntersectPoint intersectPoint)
        {
            // Duplicates are judged by Index, not by position, so two points with different
            // indexes at the same spot are both kept.
            if (IntersectList.Any(a => a.Index == intersectPoint.Index))
            {
                return;
            }
            IntersectList.Add(intersectPoint);
        }

        private int CompareByParameter(IntersectPoint a, IntersectPoint b)
        {
            return a.GetCurrentParameter(this).CompareTo(b.GetCurrentParameter(this));
        }
    }
}
