// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using netDxf.Tables;

namespace netDxf.Entities
{
    // Common part of every entity: layer "0" and the colour (none set means BYLAYER, no group 62).
    public abstract class EntityObject
    {
        public AciColor Color { get; set; }

        internal abstract void Write(DxfWriter w);

        internal void WriteStart(DxfWriter w, string type)
        {
            w.Write(0, type);
            w.Write(8, TableWriter.EntityLayer);
            if (Color != null) w.Write(62, Color.Index);
        }
    }
}
