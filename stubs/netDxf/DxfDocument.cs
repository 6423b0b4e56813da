// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using System.IO;
using System.Text;
using netDxf.Entities;
using netDxf.Objects;
using netDxf.Tables;

namespace netDxf
{
    // An in-memory drawing; Save writes it as an R12 (AC1009) ASCII DXF, every entity on layer "0".
    public class DxfDocument
    {
        public EntityCollection Entities { get; } = new EntityCollection();

        public void Save(string file)
        {
            using (var stream = new StreamWriter(file, false, Encoding.ASCII))
            {
                var w = new DxfWriter(stream);

                w.Write(0, "SECTION");
                w.Write(2, "HEADER");
                w.Write(9, "$ACADVER");
                w.Write(1, "AC1009");
                w.Write(0, "ENDSEC");

                w.Write(0, "SECTION");
                w.Write(2, "TABLES");
                TableWriter.WriteTables(w);
                w.Write(0, "ENDSEC");

                w.Write(0, "SECTION");
                w.Write(2, "ENTITIES");
                foreach (EntityObject e in Entities)
                    e.Write(w);
                w.Write(0, "ENDSEC");

                w.Write(0, "EOF");
            }
        }
    }
}
