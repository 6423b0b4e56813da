/*
 * Looks up an element's type and built-in category. The document-checking overload calls the plain
 * one, which returns the element itself when it is already a type, else the element its type id
 * names.
 */
using Autodesk.Revit.DB;
using System.Reflection;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ElementExtension
    {

        public static ElementType ElementType(this Element element, Document doc)
        {
            var elementType = element.ElementType();
            Document doc1 = element.Document;
            // The type is always resolved in the element's own document, and it is returned only
            // when that document is the one passed in; otherwise the result is null.
            return (doc == doc1) ? elementType : default;

        }
        public static ElementType ElementType(this Element element)
        {
            return (element is Autodesk.Revit.DB.ElementType) ? (ElementType)element : element.Document.GetElement(element.GetTypeId()) as ElementType;
        }

        public static BuiltInCategory BuiltInCategory(this Element element)
        {
            // An element with no category maps to enum value 0.
            return (BuiltInCategory)((element.Category == null) ? 0 : element.Category.Id.IntegerValue);
        }
    }
}
