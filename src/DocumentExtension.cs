using Autodesk.Revit.DB;

namespace SybeZa
{
    public static class DocumentExtension
    {
        /// <summary>
        /// Normal of the document's working plane, on which elements are placed: the horizontal
        /// level plane, facing up.
        /// </summary>
        public static XYZ PlaceNormal(this Document doc)
        {
            return XYZ.BasisZ;
        }
    }
}
