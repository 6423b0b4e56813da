// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Entities
{
    // Single-line text in the STANDARD style, its insertion point in the XY plane.
    public class Text : EntityObject
    {
        readonly string _value;
        readonly Vector2 _position;
        readonly double _height;

        public Text(string text, Vector2 position, double height)
        {
            _value = text;
            _position = position;
            _height = height;
        }

        internal override void Write(DxfWriter w)
        {
            WriteStart(w, "TEXT");
            w.WritePoint(10, _position.X, _position.Y, 0);
            w.Write(40, _height);
            w.Write(1, DxfWriter.Escape(_value));
        }
    }
}
