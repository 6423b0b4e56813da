using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace SybeZa.MEPTool
{
    /// <summary>
    /// A node of the route search: the element, the point it was entered at, the node it was
    /// reached from and its connector.
    /// </summary>
    public class MapNode
    {
        public Element element { get; set; }
        public XYZ fromPoint { get; set; }
        public MapNode parentNode { get; set; }
        public Connector connector { get; set; }
        public bool isTravel { get; set; }
        public List<MapNode> children { get; } = new List<MapNode>();
    }

    /// <summary>
    /// An end point of an MEP curve's location.
    /// </summary>
    public class MepCurveEnd
    {
        public MepCurveEnd(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }

    public static class MepElementExtension
    {
        /// <summary>
        /// Connectors of an MEP curve or fitting; empty for other elements.
        /// </summary>
        public static List<Connector> GetMepConnectors(this Element ele)
        {
            ConnectorManager cm = (ele as MEPCurve)?.ConnectorManager ?? (ele as FamilyInstance)?.MEPModel?.ConnectorManager;
            return cm == null ? new List<Connector>() : cm.Connectors.Cast<Connector>().ToList();
        }

        /// <summary>
        /// End point minus start point of the curve's location.
        /// </summary>
        public static XYZ LocationCurveXYZSub(this MEPCurve mep)
        {
            return mep.LocationCurveEnd().Point - mep.LocationCurveStart().Point;
        }

        public static MepCurveEnd LocationCurveStart(this MEPCurve mep)
        {
            return new MepCurveEnd((mep.Location as LocationCurve).Curve.GetEndPoint(0));
        }

        public static MepCurveEnd LocationCurveEnd(this MEPCurve mep)
        {
            return new MepCurveEnd((mep.Location as LocationCurve).Curve.GetEndPoint(1));
        }
    }
}
