using Autodesk.Revit.DB;

namespace SybeZa.CommonFunction.Utils
{
    public static class DisplayUnitTypeExtension
    {
        /// <summary>
        /// Format options that show a value in the given display unit.
        /// </summary>
        public static FormatOptions ToFormatOptions(this DisplayUnitType displayUnitType)
        {
            return new FormatOptions(displayUnitType);
        }
    }
}
