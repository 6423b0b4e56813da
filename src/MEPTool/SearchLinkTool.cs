/*
 * Collects the pipes and ducts linked to both ends of a curve by following connectors, optionally
 * keeping only those that continue in line. MepData holds one curve together with the end the walk
 * leaves from and the outward direction there. SearchCollinearMep builds one MepData for each end
 * of the start curve and runs FindLink, which recurses through fittings. It then sorts each end's
 * results by distance from that end.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using HWCommonTool;

namespace SybeZa.MEPTool
{
    public class MepData
    {
        /// <summary>
        /// InitData runs here, so every property is set, or bisVaild is false, before the object is
        /// used.
        /// </summary>
        public MepData(MEPCurve mep, bool bIsOnStart)
        {
            this.mep = mep;
            this.bIsOnStart = bIsOnStart;
            this.InitData();
        }

        public bool bIsOnStart { get; private set; }
        public bool bisVaild { get; private set; }

        public MEPCurve mep { get; private set; }
        public Line loc { get; private set; }
        public XYZ pt { get; private set; }
        public XYZ dir { get; private set; }
        public Connector con { get; private set; }

        /// <summary>
        /// The previous curve in the walk; it is null for the starting curve, which FindLink uses
        /// to find the root.
        /// </summary>
        public MepData parent { get; set; }

        public MepData left { get; set; }
        public MepData right { get; set; }
        public MepData mid { get; set; }

        void InitData()
        {
            try
            {
                LocationCurve lc = mep.Location as LocationCurve;
                Line line = lc.Curve as Line;

                XYZ start = line.GetEndPoint(0);
                XYZ end = line.GetEndPoint(1);
                loc = line;

                // The direction points outward from the chosen end, e.g. a line from (0,0,0) to
                // (10,0,0) taken at its start gives pt (0,0,0) and dir (-1,0,0).
                if (bIsOnStart)
                {
                    pt = start;
                    dir = (start - end).Normalize();
                    con = HWEleTool.GetNearestConnector(mep, start);
                }
                else
                {
                    pt = end;
                    dir = (end - start).Normalize();
                    con = HWEleTool.GetNearestConnector(mep, end);
                }

                bisVaild = true;
            }
            catch (Exception ex)
            {
                // A location that is not a line throws above and marks the data invalid; FindLink
                // skips such curves.
                bisVaild = false;
                CommonTools.Debug("MepData InitData" + ex);
            }
        }
    }

    public class SearchLinkTool
    {
        public static void SearchCollinearMep(MEPCurve startMep,
            out List<MepData> resultOnStart, out List<MepData> resultOnEnd)
        {
            resultOnStart = new List<MepData>();
            resultOnEnd = new List<MepData>();
            try
            {
                MepData mdStart = new MepData(startMep, true);
                MepData mdEnd = new MepData(startMep, false);
                // Passing true keeps only collinear curves in both result lists.
                resultOnStart = FindLink(mdStart, true);
                resultOnEnd = FindLink(mdEnd, true);

                XYZ fastPt = mdStart.pt;
                // Each result's pt is its far end from the link, so the lists run from nearest to
                // farthest along the run.
                resultOnStart.Sort((a, b) => a.pt.DistanceTo(fastPt).CompareTo(b.pt.DistanceTo(fastPt)));
                fastPt = mdEnd.pt;
                resultOnEnd.Sort((a, b) => a.pt.DistanceTo(fastPt).CompareTo(b.pt.DistanceTo(fastPt)));
            }
            catch (Exception ex)
            {
                // On failure both lists keep whatever was assigned before the exception, which is
                // an empty list if FindLink threw.
                string msg = "SearchCollinearMep " + ex.Message;
                CommonTools.Debug(msg);
            }
        }

        public static List<MepData> FindLink(MepData startMep, bool bJustFindCollinearMep = false)
        {
            List<MepData> rc = null;
            try
            {
                // The walk starts at the connector nearest the chosen end of the curve.
                Connector c = HWEleTool.GetNearestConnector(startMep.mep, startMep.pt);
                rc = new List<MepData>();
                if (null != c)
                    FindLink(startMep.mep, c, startMep, ref rc, bJustFindCollinearMep);
            }
            catch (Exception ex)
            {
                // Any failure surfaces as ApplicationException, which SearchCollinearMep catches.
                throw new ApplicationException("FindLink inner−error");
            }
            return rc;
        }
        /// <summary>
        /// Depth-first walk over connected elements. Fittings are passed through to their other
        /// connectors, keeping the same parent, so collinearity is judged against the last curve. A
        /// curve already in the list, or the curve the walk started from, is skipped, which stops cycles.
        /// </summary>
        static void FindLink(Element findEle, Connector curCon, MepData parent,
            ref List<MepData> findMepDatas, bool bJustFindCollinearMep = false)
        {
            try
            {
                if (null == curCon || !curCon.IsConnected)
                    return;

                // The root is the starting curve, found by following parent links.
                MepData root = parent;
                while (null != root.parent)
                    root = root.parent;
                ConnectorSet connectors = curCon.AllRefs;
                ConnectorSetIterator iter = connectors.ForwardIterator();
                while (iter.MoveNext())
                {
                    Connector linkcon = iter.Current as Connector;
                    if (null == linkcon || null == linkcon.Owner || linkcon.Owner.Id == findEle.Id)
                        continue;

                    Element find = linkcon.Owner;
                    if (find.Id == root.mep.Id || findMepDatas.Exists(p => p.mep.Id == find.Id))
                        continue;

                    if (find is FamilyInstance fitting)
                    {
                        ConnectorManager fittingConManager = fitting.MEPModel?.ConnectorManager;
                        if (null == fittingConManager)
                            continue;

                        foreach (Connector other in fittingConManager.Connectors)
                        {
                            if (other.Id == linkcon.Id)
                                continue;
                            FindLink(fitting, other, parent, ref findMepDatas, bJustFindCollinearMep);
                        }
                    }
                    else if (find is MEPCurve mep)
                    {
                        Line line = (mep.Location as LocationCurve)?.Curve as Line;
                        if (null == line)
                            continue;

                        // Finds which end of the found curve touches the link; its MepData is
                        // built on the other end so that pt and dir face onward.
                        bool bLinkOnStart = line.GetEndPoint(0).DistanceTo(linkcon.Origin) < line.GetEndPoint(1).DistanceTo(linkcon.Origin);
                        MepData md = new MepData(mep, !bLinkOnStart);
                        if (!md.bisVaild)
                            continue;
                        md.parent = parent;

                        // Both directions point outward along the walk, so a straight continuation
                        // has an angle near 0, e.g. parent (1,0,0) and next (1,0,0) is kept, while
                        // a branch at (0,1,0), 90 degrees off, is skipped when it exceeds
                        // CommonTools.TOL.
                        if (bJustFindCollinearMep
                            && (null == parent.dir || md.dir.AngleTo(parent.dir) > CommonTools.TOL))
                            continue;

                        findMepDatas.Add(md);
                        // The walk continues from the found curve's far connector, with that curve
                        // as the new parent.
                        FindLink(mep, md.con, md, ref findMepDatas, bJustFindCollinearMep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the curves found so far stay in the list.
                string msg = "FindLink " + ex.Message;
                CommonTools.Debug(msg);
            }
        }

    }

}
