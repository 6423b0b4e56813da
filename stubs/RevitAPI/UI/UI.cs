// Stand-in for the host's user-interface API (Autodesk.Revit.UI), written from the library's calls.
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }
        public IList<UIView> GetOpenUIViews() => OpenUIViews;
        public List<UIView> OpenUIViews { get; } = new List<UIView>();
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public partial class UIView
    {
        public ElementId ViewId { get; set; }
        /// <summary>
        /// Always returns the corners (-1, -1, 0) and (1, 1, 0), whatever the view shows; Revit
        /// returns the view's current zoom rectangle.
        /// </summary>
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { new XYZ(-1, -1, 0), new XYZ(1, 1, 0) };
    }

    public static partial class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            System.Console.WriteLine(title + ": " + mainInstruction);
            return TaskDialogResult.Ok;
        }
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2 }
}
