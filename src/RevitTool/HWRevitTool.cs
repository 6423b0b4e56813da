using Autodesk.Revit.DB;
using System.Linq;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Family type lookup.
    /// </summary>
    public static class HWRevitTool
    {
        /// <summary>
        /// The type of the named family with the given name; with an empty name, the family's first type. Null when none.
        /// </summary>
        public static FamilySymbol GetFamilySymbol(Document doc, string familyName, string symbolName)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.FamilyName == familyName && (string.IsNullOrEmpty(symbolName) || s.Name == symbolName));
        }
    }
}
