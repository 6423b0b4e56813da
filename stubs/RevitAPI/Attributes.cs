// Stand-in for the host's namespace of add-in attributes (Autodesk.Revit.Attributes). The library imports it
// without using any of its types; the host's transaction-mode enum is the smallest part that gives the namespace a type.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic = 0, Manual = 1, ReadOnly = 2 }
}
