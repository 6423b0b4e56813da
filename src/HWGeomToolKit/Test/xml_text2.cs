using HWGeomToolKit.Geom;

namespace HWGeomToolKit.Test
{
    // A text label placed at txt_pos, as drawn by the debug output.
    public class xml_text2
    {
        public string text;
        public point2 txt_pos;
    }
}
