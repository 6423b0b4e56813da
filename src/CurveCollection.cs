using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace SybeZa
{
    /// <summary>
    /// Curves kept together as one item.
    /// </summary>
    public class CurveCollection : List<Curve>
    {
    }
}
