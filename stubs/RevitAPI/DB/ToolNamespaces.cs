// Stand-in for the host's (Revit 2021) API: namespaces that the library's model tools import without
// calling into them. Each holds the smallest host type that gives the namespace a member.
namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType
    {
        UndefinedSystemType = 0,
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyAnalysisDetailModelTier
    {
        NotComputed = 0,
    }
}

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetPropertyType
    {
        Unknown = 0,
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted = 0,
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs : System.EventArgs { }
}
