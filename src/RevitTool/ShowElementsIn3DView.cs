using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CommonForm = SybeZa.CommonFunction;
using HWGeom = SybeZa.GeometricTool;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// 在三维视图中显示构件
    /// </summary>
    public class ShowElementsIn3DView
    {
    }
}
