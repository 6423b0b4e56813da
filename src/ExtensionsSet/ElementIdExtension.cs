/*
 * Resolves ids to elements and tests ids. The one-argument ToElement reads from the static
 * currDoc, which must be set before use, and returns null for any id that IsInvalid rejects.
 */
using Autodesk.Revit.DB;
using System.Reflection;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ElementIdExtension
    {
        /// <summary>
        /// Static, so one document is shared by every caller; nothing in this class assigns it.
        /// </summary>
        public static Document currDoc { get; set; }
        public static Element ToElement(this ElementId id, Document doc)
        {
            return doc.GetElement(id);
        }
        public static Element ToElement(this ElementId id)
        {
            return id.IsInvalid() ? default(Element) : currDoc.GetElement(id);
        }

        /// <summary>
        /// 是否无效的ElementId
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public static bool IsInvalid(this ElementId elementId)
        {
            // Null, the InvalidElementId sentinel and an integer value of -1 all count as invalid;
            // the null test runs first, so the later tests never see null.
            return elementId == null || elementId.Valid() == false || elementId.IntegerValue == -1;
        }
        /// <summary>
        /// 是否有效的ElementId
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public static bool IsValid(this ElementId elementId)
        {
            return !IsInvalid(elementId);
        }

        public static bool Valid(this ElementId elementId)
        {
            return elementId != ElementId.InvalidElementId;
        }
    }
}
