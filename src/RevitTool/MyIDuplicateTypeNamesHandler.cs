using Autodesk.Revit.DB;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Copying types between documents without asking: a type name the destination already holds keeps the
    /// destination's type.
    /// </summary>
    public class MyIDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
