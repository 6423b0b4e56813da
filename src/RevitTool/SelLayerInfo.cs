using Autodesk.Revit.DB;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// A layer of an imported drawing picked by the user: the graphics style of the layer's
    /// subcategory.
    /// </summary>
    public class SelLayerInfo
    {
        public GraphicsStyle _graStyle;

        public SelLayerInfo(GraphicsStyle graStyle)
        {
            _graStyle = graStyle;
        }
    }
}
