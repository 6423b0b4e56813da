using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;

namespace SybeZa.RevitTool
{
    public partial class RibbonTool
    {
        /// <summary>
        /// The top-level window of the class and title given, or IntPtr.Zero when there is none.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// The toggle counterpart of NewPushButtonData: ".dll" is appended to assemblyName and both
        /// images come from imageName.
        /// </summary>
        public static ToggleButtonData NewToggleButtonData(string name, string text, string assemblyName, string className, string imageName)
        {
            ToggleButtonData toggleButtonData = new ToggleButtonData(name, text, assemblyName + ".dll", className);
            toggleButtonData.LargeImage = BmpImageSource(imageName);
            toggleButtonData.Image = BmpImageSource(imageName);
            return toggleButtonData;
        }
    }
}
