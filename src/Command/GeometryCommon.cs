using HWCommonTool;
using SybeZa.ImportUnit;

namespace SybeZa.Command
{
    /// <summary>
    /// State shared by the geometry commands.
    /// </summary>
    public class GeometryCommon : Singleton<GeometryCommon>
    {
        /// <summary>
        /// The unit of the current import.
        /// </summary>
        public ImportUnit.ImportUnit GetCurrentUnitType()
        {
            return ImportInstanceUnits.Instance.GetCurrentImportUnit();
        }
    }
}
