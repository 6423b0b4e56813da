// Stand-in for the host's API (Revit): model curves, written from the library's calls. A model
// curve is an element of a document that holds one geometry curve.
namespace Autodesk.Revit.DB
{
    public partial class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve) : base(document)
        {
            GeomTol.NotNull(curve, "curve");
            GeometryCurve = curve;
        }

        public Curve GeometryCurve { get; }
    }
}
