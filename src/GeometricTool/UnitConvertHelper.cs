/*
 * Holds the feet-to-millimetre factor and a wrapper that converts a value in a given display unit
 * into Revit's internal units.
 */
using Autodesk.Revit.DB;

namespace SybeZa.GeometricTool
{
    public static class UnitConvertHelper
    {
        /// <summary>
        /// 英尺转毫米
        /// </summary>
        public const double convert2mm = 304.8;

        /// <summary>
        /// 按单位换算为Revit内部单位的值
        /// </summary>
        public static double ToPoint(double value, DisplayUnitType unitType)
        {
            return UnitUtils.ConvertToInternalUnits(value, unitType);
        }
    }
}
