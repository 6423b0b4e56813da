using RevitAPI = Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// Static home for geometry helpers; it cannot be instantiated.
    /// </summary>
    public static class HWRevitAlgorithm
    {
    }
}
