// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
namespace netDxf.Tables
{
    // The symbol tables an R12 reader expects before the entities: the CONTINUOUS line type,
    // layer "0" (the only layer the entities use) and the STANDARD text style that TEXT refers to.
    internal static class TableWriter
    {
        public static void WriteTables(DxfWriter w)
        {
            w.Write(0, "TABLE");
            w.Write(2, "LTYPE");
            w.Write(70, 1);
            w.Write(0, "LTYPE");
            w.Write(2, "CONTINUOUS");
            w.Write(70, 0);
            w.Write(3, "Solid line");
            w.Write(72, 65);
            w.Write(73, 0);
            w.Write(40, 0.0);
            w.Write(0, "ENDTAB");

            w.Write(0, "TABLE");
            w.Write(2, "LAYER");
            w.Write(70, 1);
            w.Write(0, "LAYER");
            w.Write(2, EntityLayer);
            w.Write(70, 0);
            w.Write(62, 7);
            w.Write(6, "CONTINUOUS");
            w.Write(0, "ENDTAB");

            w.Write(0, "TABLE");
            w.Write(2, "STYLE");
            w.Write(70, 1);
            w.Write(0, "STYLE");
            w.Write(2, "STANDARD");
            w.Write(70, 0);
            w.Write(40, 0.0);
            w.Write(41, 1.0);
            w.Write(50, 0.0);
            w.Write(71, 0);
            w.Write(42, 2.5);
            w.Write(3, "txt");
            w.Write(4, "");
            w.Write(0, "ENDTAB");
        }

        public const string EntityLayer = "0";
    }
}
