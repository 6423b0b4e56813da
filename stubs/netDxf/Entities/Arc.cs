// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Entities
{
    // Runs counter-clockwise from the start to the end angle; angles in degrees, written in [0, 360).
    public class Arc : EntityObject
    {
        readonly Vector3 _center;
        readonly double _radius;
        readonly double _startAngle;
        readonly double _endAngle;

        public Arc(Vector3 center, double radius, double startAngle, double endAngle)
        {
            _center = center;
            _radius = radius;
            _startAngle = startAngle;
            _endAngle = endAngle;
        }

        static double Normalize(double degrees)
        {
            double a = degrees % 360.0;
            if (a < 0) a += 360.0;
            return a >= 360.0 ? 0.0 : a;
        }

        internal override void Write(DxfWriter w)
        {
            WriteStart(w, "ARC");
            w.WritePoint(10, _center.X, _center.Y, _center.Z);
            w.Write(40, _radius);
            w.Write(50, Normalize(_startAngle));
            w.Write(51, Normalize(_endAngle));
        }
    }
}
