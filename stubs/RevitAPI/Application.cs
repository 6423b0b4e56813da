// Stand-in for the host's application objects (Autodesk.Revit.ApplicationServices, Autodesk.Revit.Creation),
// written from the library's calls.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public Options NewGeometryOptions() => new Options();
    }
}
