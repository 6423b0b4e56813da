// Stand-in for the host's API (Revit): model curves, written from the library's calls. A model
// curve is an element of a document in the Lines category that holds one geometry curve, its geometry.
namespace Autodesk.Revit.DB
{
    public partial class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve) : base(document)
        {
            GeomTol.NotNull(curve, "curve");
            GeometryCurve = curve;
            Category = new Category(BuiltInCategory.OST_Lines, "Lines");
            shape.Add(curve);
        }

        public Curve GeometryCurve { get; }
    }
}
