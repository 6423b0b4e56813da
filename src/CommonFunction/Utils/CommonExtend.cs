/*
 * Extension helpers for Revit add-in code: they give a WPF window the host process's main window
 * as owner, find the 3D view to work in, and map a category to its BuiltInCategory.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using HWCommonTool4ZK;

namespace SybeZa.CommonFunction.Utils
{
    public static class CommonExtend
    {
        public static void SetOwnerToProcessMainWindow(this Window wnd)
        {
            IntPtr mainWindowHandle = HwOpenApp.MainProcess?.MainWindowHandle ?? IntPtr.Zero;

            // When there is no main process or no handle, the window is left without an owner.
            if (mainWindowHandle != IntPtr.Zero)
            {
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(wnd);
                windowInteropHelper.Owner = mainWindowHandle;
            }
        }

        public static View3D GetDefaultView3d(this Document document)
        {
            // Takes the first non-template 3D view, in collector order, whose name is either the
            // configured View3dName or "{3D}" (case ignored). The configured name is not preferred
            // over "{3D}". Returns null when no view matches.
            var view3d = new FilteredElementCollector(document).OfClass(typeof(View3D))
                .Where(o => !(o as View3D).IsTemplate).FirstOrDefault(o => o.Name == AppConfig.Instance.View3dName || o.Name.Equals("{3D}", StringComparison.CurrentCultureIgnoreCase));
            return (View3D)view3d;
        }

        public static BuiltInCategory GetBuiltInCategory(this Category category)
        {
            // Built-in categories have negative ids, which are cast directly; any other category
            // gives a value outside the enum's named members.
            return (BuiltInCategory)category.Id.IntegerValue;
        }
    }
}
