/*
 * Deletes each non-error failure message that Revit reports during a transaction, then asks Revit
 * to commit. PreprocessFailures first drops errors from its working list. It then records each
 * remaining warning in _processedFailures by its failing element ids and failure definition,
 * deletes the warning and increments _nErrorNums. The records live on the instance, so counts
 * carry over between calls to the same preprocessor. _nErrorNums is static and shared by all
 * instances.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace SybeZa.RevitTool
{
    /// <summary>
    /// Warning报警预处理类。（重载）
    /// </summary>
    public class HWFailuresPreprocessor : IFailuresPreprocessor
    {
        string _failureMessage = null;
        private bool _hasError;
        public string FailureMessage { get => _failureMessage; set => _failureMessage = value; }
        public bool HasError { get => _hasError; set => _hasError = value; }

        /// <summary>
        /// Created on the first warning and kept for the life of the instance. A new record starts
        /// at count 0.
        /// </summary>
        private List<ProcessCount> _processedFailures;
        /// <summary>
        /// Public and static, so every instance shares it. This class only adds to it, once per
        /// deleted warning.
        /// </summary>
        public static int _nErrorNums = 0;

        /// <summary>
        /// 重载预处理Warning。
        /// </summary>
        /// <param name="failuresAccessor"></param>
        /// <returns></returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            List<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages() as List<FailureMessageAccessor>;
            if (failList.Count == 0)
            {
                return FailureProcessingResult.Continue;
            }
            // Error-severity messages leave only the working list, so they are neither counted nor
            // deleted here.
            failList.RemoveAll(failure => failure.GetSeverity() == FailureSeverity.Error);
            if (failList.Count == 0)
            {
                // Only errors were reported, so Revit's default handling takes over.
                return FailureProcessingResult.Continue;
            }
            foreach (FailureMessageAccessor failure in failList)
            {
                List<ElementId> ids = failure.GetFailingElementIds() as List<ElementId>;
                FailureDefinitionId id = failure.GetFailureDefinitionId();
                if (_processedFailures == null)
                {
                    _processedFailures = new List<ProcessCount>();
                }
                // Finds an earlier record whose stored ids contain all of this warning's ids and
                // whose definition matches.
                int n = _processedFailures.FindIndex(p => p.IsHaveThisFailure(ids, id));
                if (n >= 0)
                {
                    _processedFailures[n].count++;
                }
                else
                {
                    _processedFailures.Add(new ProcessCount(ids, id));
                }

                // Whether or not the warning offers a resolution, it is deleted and counted the
                // same way.
                if (failure.HasResolutions())
                {
                    failuresAccessor.DeleteWarning(failure);
                    _nErrorNums++;
                }
                else
                {
                    failuresAccessor.DeleteWarning(failure);
                    _nErrorNums++;
                }
            }
            // Resolves only the remaining warnings, none of those just deleted, and then asks to
            // commit.
            failuresAccessor.ResolveFailures(failuresAccessor.GetFailureMessages().Where(failure => failure.GetSeverity() != FailureSeverity.Error).ToList());
            return FailureProcessingResult.ProceedWithCommit;
        }

        private class ProcessCount
        {
            public FailureDefinitionId id;
            public List<ElementId> faliureIds;
            public int count;
            public ProcessCount(List<ElementId> FaliureIds, FailureDefinitionId Id)
            {
                id = Id;
                faliureIds = FaliureIds;
            }
            /// <summary>
            /// True only when both id lists are non-empty, every passed id is in the stored list
            /// and the definition GUIDs are equal. For example, stored {1,2,3} matches {2,3} but
            /// not {2,4}.
            /// </summary>
            public bool IsHaveThisFailure(List<ElementId> FaliureIds, FailureDefinitionId Id)
            {
                if (faliureIds == null || faliureIds.Count == 0 || FaliureIds == null || FaliureIds.Count <= 0)
                {
                    return false;
                }
                foreach (var item in FaliureIds)
                {
                    if (!faliureIds.Exists(p => p.Equals(item)))
                    {
                        return false;
                    }
                }
                return Id.Guid.Equals(id.Guid);
            }
        }
    }
}
