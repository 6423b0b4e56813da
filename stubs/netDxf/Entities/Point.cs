// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Entities
{
    public class Point : EntityObject
    {
        readonly Vector3 _position;

        public Point(double x, double y, double z)
        {
            _position = new Vector3(x, y, z);
        }

        internal override void Write(DxfWriter w)
        {
            WriteStart(w, "POINT");
            w.WritePoint(10, _position.X, _position.Y, _position.Z);
        }
    }
}
