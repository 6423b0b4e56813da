using System;
using System.Linq;
using Autodesk.Revit.DB;
using SybeZa.LogTool;
using SybeZa.MEPTool;

namespace HWCommonTool
{
    /// <summary>
    /// Small shared helpers of the MEP tools: debug output, min/max and the angle tolerance.
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// Angle tolerance in radians.
        /// </summary>
        public const double TOL = 1e-6;

        public static void Debug(string str)
        {
            DebugLog.WriteDebugLog(str);
        }

        public static double ComputeMin(double a, double b)
        {
            return Math.Min(a, b);
        }

        public static double ComputeMax(double a, double b)
        {
            return Math.Max(a, b);
        }
    }

    /// <summary>
    /// Element helpers of the MEP tools.
    /// </summary>
    public static class HWEleTool
    {
        /// <summary>
        /// The connector of an MEP curve or fitting nearest the point; null when it has none.
        /// </summary>
        public static Connector GetNearestConnector(Element ele, XYZ pt)
        {
            return ele.GetMepConnectors().OrderBy(c => c.Origin.DistanceTo(pt)).FirstOrDefault();
        }

        /// <summary>
        /// The part type set on the symbol's family.
        /// </summary>
        public static PartType GetPartType(this FamilySymbol symbol)
        {
            return (PartType)symbol.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger();
        }
    }
}
