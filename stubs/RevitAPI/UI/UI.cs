// Stand-in for the host's user-interface API (Autodesk.Revit.UI), written from the library's calls.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }
}
