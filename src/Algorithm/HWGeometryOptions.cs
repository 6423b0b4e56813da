/*
 * Pairs Revit geometry options with a transform for a geometry element; both properties can be set
 * only from within the class.
 */
using RevitAPI = Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    public class HWGeometryOptions
    {
        public RevitAPI.Options options { get; private set; }

        public RevitAPI.Transform transformForGeometryElement { get; private set; }
    }
}
