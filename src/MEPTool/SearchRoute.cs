/*
 * Finds a chain of MEPCurves joined through connectors and fittings from a start pipe to an end
 * pipe, and returns it in order from start to end. CreateRoute builds a root MapNode and passes it
 * to FindChild. FindChild is a depth-first search that links each reached pipe to its parent node
 * and returns the node for the end pipe. GetRoute then follows parentNode links back to the root
 * and reverses the list. On the way it collects two-connector piping fittings on each node's
 * connector, and horizontal pipes joined partway along.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using SybeZa.LogTool;
using Autodesk.Revit.DB.Mechanical;


namespace SybeZa.MEPTool
{
    public class SearchRoute
    {
        /// <summary>
        /// 构建路由关系
        /// </summary>
        /// <param name="startSelect">起点管道</param>
        /// <param name="endSelect">终点管道</param>
        /// <returns></returns>
        public static List<Element> CreateRoute(Element startSelect, Element endSelect)
        {
            // An empty list comes back when either selection is not an MEPCurve or the start pipe
            // has no connectors.
            var route = new List<Element>();
            if ((startSelect is MEPCurve) && (endSelect is MEPCurve))
            {
                var startCurve = (startSelect as MEPCurve).Location as LocationCurve;
                var startConnectors = startSelect.GetMepConnectors();
                if (startConnectors.Count == 0)
                {
                    return route;
                }
                Autodesk.Revit.DB.Curve startLine = startCurve.Curve;

                XYZ startPoint1 = startLine.GetEndPoint(0);

                // The start node takes the first connector of the start pipe, so GetRoute can scan
                // fittings at that end.
                var searchNode = new MapNode() { element = startSelect, fromPoint = startPoint1, parentNode=null,connector=startConnectors[0],isTravel= false };
                List<ElementId> allFind = new List<ElementId>();
                // allFind starts empty and gathers every pipe visited during the whole search.
                // retNode is the end pipe's node, or null when the end pipe can't be reached.
                var retNode = FindChild(ref searchNode, ref endSelect, ref allFind);
                // The fittings list is built but not passed on; callers that need it use the
                // overload with out parameters.
                return GetRoute(retNode, out List<FamilyInstance> connectFits);
            }
            return route;
        }

        /// <summary>
        /// 构建路由关系
        /// </summary>
        /// <param name="startSelect">起点管道</param>
        /// <param name="endSelect">终点管道</param>
        /// <returns></returns>
        public static List<Element> CreateRoute(Element startSelect, Element endSelect,out List<FamilyInstance> connectFits,out bool bFindAtEndPt)
        {
            var route = new List<Element>();
            // bFindAtEndPt becomes true only when the end pipe is reached. connectFits stays null
            // only when a selection isn't an MEPCurve, because GetRoute always assigns a list.
            bFindAtEndPt = false;
            if ((startSelect is MEPCurve) && (endSelect is MEPCurve))
            {
                var startCurve = (startSelect as MEPCurve).Location as LocationCurve;

                Autodesk.Revit.DB.Curve startLine = startCurve.Curve;

                XYZ startPoint1 = startLine.GetEndPoint(0);

                // This overload has no early return for zero connectors. FirstOrDefault then
                // leaves the root connector null, and GetRoute skips the fitting scan for that
                // node.
                var searchNode = new MapNode() { element = startSelect, fromPoint = startPoint1, connector = startSelect.GetMepConnectors().FirstOrDefault() };
                List<ElementId> allFind = new List<ElementId>();
                var retNode = FindChild(ref searchNode, ref endSelect, ref allFind);
                if(retNode!=null)
                {
                    bFindAtEndPt = true;
                }
                return GetRoute(retNode, out connectFits);
            }
            connectFits = null;
            return route;
        }

        /// <summary>
        /// 通过取出最后一个节点来寻找根节点（起始元素）
        /// </summary>
        /// <param name="retNode"></param>
        /// <returns></returns>
        private static List<Element> GetRoute(MapNode retNode, out List<FamilyInstance> connectFits)
        {
            var route = new List<Element>();
            int i = 0;  //最大循环1000
            bool bLoop = true;
            connectFits = new List<FamilyInstance>();
            // A null node means the end was not reached, giving an empty route and an empty
            // fittings list.
            if(retNode!=null)
            {
                route.Add(retNode.element);
                // Only nodes that have a connector get their attached fittings and side pipes
                // checked; FindChild gives each node the connector at its entry point.
                if (retNode.connector != null && retNode.connector.GetMEPConnectorInfo().IsConnector)
                {
                    var refs = retNode.connector.AllRefs;
                    foreach (Connector connector in refs)
                    {
                        // 排除自身，只取水平管道
                        if (connector.Owner.Id == retNode.connector.Owner.Id)
                            continue;

                        FamilyInstance fi = null;
                        // Each linked owner is sorted into one of three cases. A family instance
                        // is a fitting candidate, a horizontal MEPCurve may be a side pipe, and
                        // anything else is skipped.
                        if (connector.Owner is FamilyInstance)
                        {
                            fi = connector.Owner as FamilyInstance;
                        }
                        else if (connector.Owner is MEPCurve)
                        {
                            MEPCurve mep = connector.Owner as MEPCurve;
                            // Horizontal means the Z of LocationCurveXYZSub rounds to zero at five
                            // decimals. Example: a Z of 0.000004 counts as horizontal, while
                            // 0.00001 does not.
                            if (Math.Round(Math.Abs(mep.LocationCurveXYZSub().Z), 5) == 0)
                            {
                                // 如果配合点位于管道端点，说明是正好连在端点，否则是本管道中间引出
                                if ((retNode.connector.Origin.DistanceTo(mep.LocationCurveStart().Point) < 0.0001)
                                || (retNode.connector.Origin.DistanceTo(mep.LocationCurveEnd().Point) < 0.0001))
                                {
                                }
                                else
                                {
                                    // Both ends of this pipe lie more than 0.0001 from the
                                    // connector origin, so it joins partway along and is added as
                                    // a side pipe. A pipe meeting the connector at one of its ends
                                    // adds nothing.
                                    route.Add(connector.Owner as MEPCurve);
                                }
                            }
                        }
                        else
                            continue;
                        if (fi != null)
                        {
                            // A fitting is kept when it has exactly two connectors, both piping,
                            // and exactly one of them is connected to this node's connector.
                            // Three-connector fittings such as tees fail the size check.
                            if (fi.MEPModel != null
                                      && fi.MEPModel.ConnectorManager != null
                                      && fi.MEPModel.ConnectorManager.Connectors != null
                                      && fi.MEPModel.ConnectorManager.Connectors.Size == 2
                                      && fi.MEPModel.ConnectorManager.Connectors.OfType<Connector>().All(cc => cc.Domain == Domain.DomainPiping)
                                      && fi.MEPModel.ConnectorManager.Connectors.OfType<Connector>()
                                        .Where(cc => cc.IsConnectedTo(retNode.connector)).Count() == 1)
                            {
                                connectFits.Add(fi);
                            }
                        }
                    }
                }
                var parentNode = retNode.parentNode;

                // At most 1000 parent nodes are added. A longer chain is cut off before its root,
                // so the route then lacks the start end.
                while (bLoop)
                {
                    if ((parentNode == null) || (i == 1000))
                    {
                        bLoop = false;
                        break;
                    }
                    var node = parentNode;
                    route.Add(node.element);
                    i++;
                    // FindChild only builds nodes for MEPCurves, so this test passes for each node
                    // it made. The scan below repeats the end node's logic on each parent's
                    // connector.
                    if (node.element is MEPCurve)
                    {
                        if (node.connector != null && node.connector.GetMEPConnectorInfo().IsConnector)
                        {
                            var refs = node.connector.AllRefs;
                            foreach (Connector connector in refs)
                            {
                                // 排除自身，只取水平管道
                                if (connector.Owner.Id == node.connector.Owner.Id)
                                    continue;

                                FamilyInstance fi = null;
                                if (connector.Owner is FamilyInstance)
                                {
                                    fi = connector.Owner as FamilyInstance;
                                }
                                else if (connector.Owner is MEPCurve)
                                {
                                    MEPCurve mep = connector.Owner as MEPCurve;
                                    if (Math.Round(Math.Abs(mep.LocationCurveXYZSub().Z), 5) == 0)
                                    {
                                        // 如果配合点位于管道端点，说明是正好连在端点，否则是本管道中间引出
                                        if ((node.connector.Origin.DistanceTo(mep.LocationCurveStart().Point) < 0.0001)
                                        || (node.connector.Origin.DistanceTo(mep.LocationCurveEnd().Point) < 0.0001))
                                        {
                                        }
                                        else
                                        {
                                            route.Add(connector.Owner as MEPCurve);
                                        }
                                    }
                                }
                                else
                                    continue;

                                if (fi != null)
                                {
                                    if (fi.MEPModel != null
                                              && fi.MEPModel.ConnectorManager != null
                                              && fi.MEPModel.ConnectorManager.Connectors != null
                                              && fi.MEPModel.ConnectorManager.Connectors.Size == 2
                                              && fi.MEPModel.ConnectorManager.Connectors.OfType<Connector>().All(cc => cc.Domain == Domain.DomainPiping)
                                              && fi.MEPModel.ConnectorManager.Connectors.OfType<Connector>()
                                                .Where(cc => cc.IsConnectedTo(node.connector)).Count() == 1)
                                    {
                                        connectFits.Add(fi);
                                    }
                                }
                            }
                        }
                    }
                    parentNode = node.parentNode;
                }
            }
            

            // A fitting met at two nodes (a start pipe's end and the next pipe's entry) is listed once.
            connectFits = connectFits.Distinct().ToList();
            // Reversing puts the root first, and each side pipe lands just before the node whose
            // connector found it. Example: [end, endSide, root] becomes [root, endSide, end].
            route.Reverse(0, route.Count);
            return route;

        }

        /// <summary>
        /// 寻找当前节点下所有子元素
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static MapNode FindChild(ref MapNode node, ref Element endSelectEle,ref List<ElementId> allFind)
        {
            // Returns the end pipe's node, or null when no unvisited pipe reached from this node
            // leads there.
            var currEle = node.element as MEPCurve;
            if (currEle == null)
            {
                return null;
            }
            // The end pipe is matched by Id before it is marked visited, so reaching it ends this
            // branch at once.
            if (endSelectEle.Id.Equals(currEle.Id))
            {
                return node;
            }

            //将当前元素筛入
            allFind.Add(currEle.Id);

            //与当前管道直接相连的管道, and those joined to it through fittings (one or more joined to each other); past the
            // start, not back through the connector the pipe was entered by (a tee's other leg is not on the way on)
            Connector entry = node.parentNode == null ? null : node.connector;
            // passedFits is new for each pipe. It stops Beyond from expanding the same fitting
            // twice, which also ends loops between fittings joined to each other.
            var passedFits = new HashSet<ElementId>();
            // A connector on anything other than a fitting with a connector manager is returned as
            // it is. A fitting's connectors are followed to all their refs, recursing through
            // further fittings. Example: pipe → elbow → coupling → pipe B yields B's connector and
            // also the current pipe's own connector, which the visited check later drops.
            IEnumerable<Connector> Beyond(Connector c)
            {
                if (!(c.Owner is FamilyInstance fit) || fit.MEPModel?.ConnectorManager == null)
                    return new[] { c };
                if (!passedFits.Add(fit.Id))
                    return new Connector[0];
                return fit.MEPModel.ConnectorManager.Connectors.OfType<Connector>().SelectMany(fc => fc.AllRefs.OfType<Connector>()).SelectMany(Beyond).ToList();
            }
            // These are the refs of each piping connector on this pipe except the entry, expanded
            // through fittings, keeping only connectors owned by an MEPCurve. At the root, entry
            // is null, so both ends are searched.
            List<Connector> linkedCurves = currEle.GetMepConnectors().OfType<Connector>()
                .Where(cn => cn.Domain == Domain.DomainPiping && cn != entry)
                .SelectMany(cn => cn.AllRefs.OfType<Connector>())
                .Where(c => c.Owner != null)
                .SelectMany(Beyond)
                .Where(c => c.Owner is MEPCurve)
                .ToList();

            foreach (Connector reached in linkedCurves)
            {
                MEPCurve item = (MEPCurve)reached.Owner;
                // allFind is shared by ref across the whole search, so a pipe explored in a failed
                // branch is never tried again from another branch. The path returned is the first
                // one found depth-first, not necessarily the shortest.
                if (allFind.Exists(p => p.Equals(item.Id)))
                {
                    continue;
                }

                var itemCurve = item.Location as LocationCurve;
                if (itemCurve == null)
                {
                    continue;
                }
                Autodesk.Revit.DB.Curve itemLine = itemCurve.Curve;
                XYZ itemPoint1 = itemLine.GetEndPoint(0);
                XYZ itemPoint2 = itemLine.GetEndPoint(1);

                // Example: a child with ends (0,0,0) and (5,0,0), reached at origin (5,0,0), has
                // distance 0 to the second end against 5 to the first. fromPoint is then (5,0,0).
                XYZ fromPoint = itemPoint1;
                // The child's end at the connector it was reached by becomes its entry point (the end
                // nearer the current pipe may be the far one, as beside a return bend).
                if (reached.Origin.DistanceTo(itemPoint2) < reached.Origin.DistanceTo(itemPoint1))
                {
                    fromPoint = itemPoint2;
                }

                // The child's connector is the one HWEleTool.GetNearestConnector gives for
                // fromPoint. The child's own FindChild excludes it as its entry, and GetRoute
                // scans its refs.
                var childNode = new MapNode() { element = item, fromPoint = fromPoint, parentNode = node, connector = HWCommonTool.HWEleTool.GetNearestConnector(item, fromPoint) };
                node.children.Add(childNode);
                // The first branch that reaches the end pipe passes its node straight back up the
                // recursion, ending every loop above.
                var retNode = FindChild(ref childNode, ref endSelectEle, ref allFind);
                if (retNode != null)
                {
                    return retNode;
                }
            }
            // Every candidate was either visited already or led nowhere, so this branch fails.
            return null;
        }
    }
}
