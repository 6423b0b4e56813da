// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Entities
{
    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }

        internal override void Write(DxfWriter w)
        {
            WriteStart(w, "CIRCLE");
            w.WritePoint(10, Center.X, Center.Y, Center.Z);
            w.Write(40, Radius);
        }
    }
}
