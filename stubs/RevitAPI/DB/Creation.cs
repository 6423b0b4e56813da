// Stand-in for the host's (Revit 2021) creation document and transactions, written from the library's
// calls: Document.Create.NewModelCurve adding a ModelCurve to the document, and Transaction opening the
// document for changes.
using System;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3,
        Pending = 4,
        Error = 5,
    }

    // A transaction opens the document for changes. Commit hands the failures posted meanwhile to the
    // failures preprocessor and rolls back when an error is left; RollBack undoes what was added or
    // changed since Start. Start, Commit and RollBack on a transaction in the wrong state throw.
    public partial class Transaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        FailureHandlingOptions options = new FailureHandlingOptions();
        int mark;

        public Transaction(Document document, string name) { this.document = document; Name = name; }
        public string Name { get; }
        public TransactionStatus GetStatus() => status;
        public FailureHandlingOptions GetFailureHandlingOptions() => options.Copy();
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { this.options = options.Copy(); }

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized || document.IsModifiable)
                throw new Exceptions.InvalidOperationException("The transaction has already been started, or another transaction is open in the document.");
            if (document.IsReadOnly) throw new Exceptions.InvalidOperationException("The document is read-only.");
            document.IsModifiable = true;
            mark = document.OpenJournal();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            CheckStarted();
            if (document.OpenSubTransactions > 0) throw new Exceptions.InvalidOperationException("A sub-transaction is still open.");
            bool commit = document.ProcessFailures(options.GetFailuresPreprocessor());
            if (!commit) return RollBack();
            document.IsModifiable = false;
            document.CloseJournal();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            document.UndoTo(mark);
            document.OpenSubTransactions = 0;
            document.IsModifiable = false;
            document.CloseJournal();
            return status = TransactionStatus.RolledBack;
        }

        void CheckStarted()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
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
