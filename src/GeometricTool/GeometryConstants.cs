using Autodesk.Revit.DB;

namespace SybeZa.GeometricTool
{
    public static class LineEx
    {
        /// <summary>
        /// Distance (ft) under which two points count as the same point of a line.
        /// </summary>
        public const double SameLine = 0.001;
    }

    public static class FM_PointSets
    {
        public const double distancePh = 0.001;
        public const double distancedx = 0.001;
    }

    public static class TransCommon
    {
        /// <summary>
        /// Shortest arc length (mm).
        /// </summary>
        public const double MINARCLENGTH = 1.0;
    }

    public static class ExTransCommon
    {
        public const string ERROR_LINE_NULL = "曲线为空";
        public const string ERROR_CURVE_ZERO_LENGTH = "曲线长度为零";
        public const string ERROR_CANNOT_CREATE_LINE = "无法创建直线";
    }

    public static class ExtGolbalCfg
    {
        public static ForgeTypeId DefaultLengthUnitTypeId { get; set; } = UnitTypeId.Millimeters;
    }
}
