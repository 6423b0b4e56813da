/*
 * Runs one Performance Adviser rule, chosen by its GUID, on the document, gathers the distinct
 * element ids its messages report, and deletes them one by one. Errors while reading a message or
 * deleting an id are swallowed per item. The method returns true unless an exception escapes those
 * inner handlers, including when the rule is not found and nothing is deleted. Document.Delete
 * needs an open transaction, which the method does not start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using PvLogiciels.DotNetProtector;

// 清除未使用的图元类型
namespace SybeZa.RevitTool {
    public class PurgeTool {
        [SkipObfus]
        public static bool PurgeUnusedFamilyAndSymbol(Document doc) {
            try {
                List<ElementId> listDelIds = new List<ElementId>();

                PerformanceAdviser pa = PerformanceAdviser.GetPerformanceAdviser();
                // Materialised as a List so the rule can be picked with Find by its GUID string.
                List<PerformanceAdviserRuleId> ruleIds = pa.GetAllRuleIds().ToList();

                // 检查项 4831:687:21
                var p4831 = ruleIds.Find(p => p.Guid.ToString().Equals("e8c63650-70b7-435a-9010-ec97660c1bda"));
                // When no rule matches, nothing runs and the method still returns true.
                if (p4831 != null && p4831.Guid != null) {
                    IList<FailureMessage> failures = pa.ExecuteRules(doc, new List<PerformanceAdviserRuleId> { p4831 });
                    foreach (FailureMessage p in failures) {
                        try {
                            List<ElementId> listEleId = p.GetFailingElements().ToList();
                            if (listEleId.Count > 0)
                                listEleId.ForEach(n => {
                                    // ElementId compares by value, so an id reported by several
                                    // messages is queued once; the check is a linear scan per id.
                                    if (listDelIds.FindIndex(m => (m.Equals(n))) != -1) return;
                                    listDelIds.Add(n);
                                });
                        } catch (Exception ex) {

                        }
                    }
                }

                listDelIds.ForEach(p=> {
                    // Each delete has its own try, so one failed id, such as one already removed
                    // along with an earlier deletion, does not stop the rest.
                    try {
                        doc.Delete(p);
                    } catch (Exception ex) {

                    }
                });

                return true;
            } catch (Exception ex) {
            }

            return false;
        }
    }
}
