// Stand-in for the host's (Revit 2021) creation document and transactions, written from the library's
// calls: Document.Create.NewModelCurve adding a ModelCurve to the document, and Transaction opening the
// document for changes.
using System;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3 }

    public partial class Transaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name) { this.document = document; }

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized || document.IsModifiable)
                throw new Exceptions.InvalidOperationException("The transaction has already been started, or another transaction is open in the document.");
            document.IsModifiable = true;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            document.IsModifiable = false;
            return status = TransactionStatus.Committed;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) { document.IsModifiable = false; status = TransactionStatus.RolledBack; }
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            document.CheckModifiable();
            GeomTol.NotNull(sketchPlane, "sketchPlane");
            GeomTol.NotNull(geometryCurve, "geometryCurve");
            Plane plane = sketchPlane.GetPlane();
            foreach (XYZ p in new[] { geometryCurve.GetEndPoint(0), geometryCurve.GetEndPoint(1), geometryCurve.Evaluate(0.5, true) })
                if (Math.Abs((p - plane.Origin).DotProduct(plane.Normal)) > GeomTol.Scaled(p, plane.Origin))
                    throw new Exceptions.ArgumentException("Curve must be in the plane", "geometryCurve");
            return new ModelCurve(document, geometryCurve.Clone());
        }
    }
}
