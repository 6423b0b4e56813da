// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Entities
{
    public class PolylineVertex
    {
        internal readonly Vector3 Position;

        public PolylineVertex(double x, double y, double z)
        {
            Position = new Vector3(x, y, z);
        }
    }
}
