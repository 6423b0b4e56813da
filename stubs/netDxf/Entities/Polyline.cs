// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using System.Collections.Generic;

namespace netDxf.Entities
{
    // An open 3D polyline: POLYLINE (flag 8), one VERTEX (flag 32) per vertex, SEQEND.
    public class Polyline : EntityObject
    {
        public List<PolylineVertex> Vertexes { get; } = new List<PolylineVertex>();

        internal override void Write(DxfWriter w)
        {
            if (Vertexes.Count < 2) return; // fewer than two vertices draw nothing
            WriteStart(w, "POLYLINE");
            w.Write(66, 1);
            w.WritePoint(10, 0, 0, 0);
            w.Write(70, 8);
            foreach (PolylineVertex v in Vertexes)
            {
                WriteStart(w, "VERTEX");
                w.WritePoint(10, v.Position.X, v.Position.Y, v.Position.Z);
                w.Write(70, 32);
            }
            WriteStart(w, "SEQEND");
        }
    }
}
