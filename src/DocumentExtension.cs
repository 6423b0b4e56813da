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

        /// <summary>
        /// The family of this name, ignoring case (FamilyTool.getFamily), or null.
        /// </summary>
        public static Family GetFamily(this Document doc, string familyName)
        {
            return RevitTool.FamilyTool.getFamily(doc, familyName);
        }

        /// <summary>
        /// Runs the action in one transaction: committed when it returns, rolled back when it throws.
        /// </summary>
        public static void Run(this Document doc, System.Action action)
        {
            using (Transaction ts = new Transaction(doc, "Run"))
            {
                ts.Start();
                action();
                ts.Commit();
            }
        }
    }
}
