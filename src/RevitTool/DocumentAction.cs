using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Runs a change to the active document in its own transaction.
    /// </summary>
    public static class DocumentAction
    {
        /// <summary>
        /// Commits when the action returns true, rolls back otherwise.
        /// </summary>
        public static bool RunInTransaction(UIApplication uiapp, Func<bool> action, string transactionName)
        {
            using (var transaction = new Transaction(uiapp.ActiveUIDocument.Document, transactionName))
            {
                transaction.Start();
                if (!action())
                {
                    // Disposing a started transaction rolls it back.
                    return false;
                }
                transaction.Commit();
                return true;
            }
        }
    }
}
