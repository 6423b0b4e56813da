using HWGeomToolKit.Geom;
using System.Collections.Generic;

namespace HWGeomToolKit.Test
{
    // A polyline or, with is_gram_isArea set, a filled polygon, as drawn by the debug output.
    public class xml_polyline2
    {
        public List<point2> ps = new List<point2>();
        public bool is_gram_isArea;
    }
}
