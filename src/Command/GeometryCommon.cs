using HWCommonTool;
using HWCommonTool4ZK;
using SybeZa.ImportUnit;
using SybeZa.RevitTool;
using System;
using System.Windows.Forms;

namespace SybeZa.Command
{
    /// <summary>
    /// State shared by the geometry commands.
    /// </summary>
    public class GeometryCommon : Singleton<GeometryCommon>
    {
        /// <summary>
        /// The shared instance, under the name the input helpers use.
        /// </summary>
        public static GeometryCommon Geometry => Instance;

        /// <summary>
        /// The host's main window as a WinForms owner, or null when the process has none.
        /// </summary>
        public IWin32Window MainWindow
        {
            get
            {
                IntPtr handle = HwOpenApp.MainProcess.MainWindowHandle;
                return handle == IntPtr.Zero ? null : new WindowHandle(handle);
            }
        }

        /// <summary>
        /// The unit of the current import.
        /// </summary>
        public ImportUnit.ImportUnit GetCurrentUnitType()
        {
            return ImportInstanceUnits.Instance.GetCurrentImportUnit();
        }
    }
}
