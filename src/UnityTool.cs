using Autodesk.Revit.DB;

namespace SybeZa
{
    /// <summary>
    /// Unit helpers.
    /// </summary>
    public static class UnityTool
    {
        /// <summary>
        /// The empty unit id: no display unit given.
        /// </summary>
        public static readonly ForgeTypeId NullUnit = new ForgeTypeId();
    }
}
