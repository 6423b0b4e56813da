/*
 * Handles warnings raised during a transaction: each is recorded by its failing element ids and
 * failure definition, most are deleted, and Revit is then asked to commit. Two warning types are
 * left in place. A warning seen more than ten times on this instance is deleted, and processing
 * stops there. Records live on the instance, so counts grow across calls to the same preprocessor,
 * while _nErrorNums is static and shared.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Warning报警预处理类。（重载）
    /// </summary>
    public class MyFailuresPreprocessor : IFailuresPreprocessor
    {
        /// <summary>
        /// Counts only deleted warnings that offered no resolution. This class never resets it.
        /// </summary>
        public static int _nErrorNums = 0;
        public string FailureMessage { get; set; }
        public bool HasError { get; set; }
        private List<ProcessCount> _processedFailures { get; set; }
        /// <summary>
        /// 重载预处理Warning。
        /// </summary>
        /// <param name="failuresAccessor"></param>
        /// <returns></returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages();
            if (failList.Count == 0)
            {
                return FailureProcessingResult.Continue;
            }
            foreach (FailureMessageAccessor failure in failList)
            {
                // Errors and other non-warning severities are left untouched for Revit to handle.
                if (failure.GetSeverity() != FailureSeverity.Warning) continue;
                List<ElementId> ids = failure.GetFailingElementIds() as List<ElementId>;
                FailureDefinitionId id = failure.GetFailureDefinitionId();
                //排除错误项
                if (_processedFailures == null)
                {
                    _processedFailures = new List<ProcessCount>();
                }
                // A new record starts at 0, so count passes 10 on the twelfth sighting of the same
                // ids and definition.
                int n = _processedFailures.FindIndex(p => p.IsHaveThisFailure(ids, id));
                if (n >= 0)
                {
                    _processedFailures[n].count++;
                    if (_processedFailures[n].count > 10)
                    {
                        //如果Warnning超过10次，删掉报警
                        failuresAccessor.DeleteWarning(failure);
                        // Returning here skips the rest of the messages and the ResolveFailures
                        // call below.
                        return FailureProcessingResult.Continue;
                    }
                }
                else
                {
                    _processedFailures.Add(new ProcessCount(ids, id));
                }

                //这两个Warnning，不删除，用户自行决定
                if (id == BuiltInFailures.InaccurateFailures.PositionLockedMove
                    || id == BuiltInFailures.OverlapFailures.ModelsOverlap)
                {
                    continue;
                }
                // Both branches delete the warning; only a warning with no resolution adds to
                // _nErrorNums.
                if (failure.HasResolutions())
                {
                    failuresAccessor.DeleteWarning(failure);
                }
                else
                {
                    //删除Warnning
                    failuresAccessor.DeleteWarning(failure);
                    _nErrorNums++;
                }
            }
            // Resolves every message still there, not those just deleted. This is followed by a
            // request to commit.
            failuresAccessor.ResolveFailures(failuresAccessor.GetFailureMessages());

            return FailureProcessingResult.ProceedWithCommit;
        }
        private class ProcessCount
        {
            public FailureDefinitionId id { get; set; }
            public List<ElementId> faliureIds { get; set; }
            public int count { get; set; }
            public ProcessCount(List<ElementId> FaliureIds, FailureDefinitionId Id)
            {
                id = Id;
                faliureIds = FaliureIds;
            }
            /// <summary>
            /// True only when both lists are non-empty, each passed id is in the stored list and
            /// the definition GUIDs match. For example, stored {1,2,3} matches {2,3} but not {2,4}.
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
