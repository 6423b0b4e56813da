// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using System.Globalization;
using System.IO;
using System.Text;

namespace netDxf
{
    // Writes ASCII group code / value pairs, one per line, numbers in invariant culture.
    internal class DxfWriter
    {
        readonly TextWriter _w;

        public DxfWriter(TextWriter w)
        {
            _w = w;
        }

        public void Write(int code, string value)
        {
            _w.Write(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
            _w.Write("\r\n");
            _w.Write(value);
            _w.Write("\r\n");
        }

        public void Write(int code, int value)
        {
            Write(code, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(int code, double value)
        {
            if (value == 0) value = 0; // no "-0.0"
            Write(code, value.ToString("0.0##############", CultureInfo.InvariantCulture));
        }

        public void WritePoint(int code, double x, double y, double z)
        {
            Write(code, x);
            Write(code + 10, y);
            Write(code + 20, z);
        }

        // Text values: line breaks become spaces, characters outside ASCII become \U+XXXX.
        public static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s ?? "")
            {
                if (c == '\r' || c == '\n' || c == '\t') sb.Append(' ');
                else if (c < 32) continue;
                else if (c > 126) sb.Append("\\U+").Append(((int)c).ToString("X4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
