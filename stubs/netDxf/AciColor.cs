// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using System;

namespace netDxf
{
    // An R12 DXF stores only an AutoCAD Color Index (group 62), so an RGB colour is kept together
    // with the nearest index of an approximate ACI palette (1-9 standard, 10-249 hue grid, 250-255 greys).
    public class AciColor
    {
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public short Index { get; }

        /// <summary>
        /// Keeps only the RGB bytes and the nearest index; netDxf's AciColor built from RGB is also
        /// marked as true colour (UseTrueColor), a member this stub lacks.
        /// </summary>
        public AciColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            Index = NearestIndex(r, g, b);
        }

        static readonly int[][] Palette = BuildPalette();

        static short NearestIndex(int r, int g, int b)
        {
            short best = 7;
            long bestDist = long.MaxValue;
            for (short i = 1; i <= 255; i++)
            {
                int[] c = Palette[i];
                long d = (long)(c[0] - r) * (c[0] - r) + (long)(c[1] - g) * (c[1] - g) + (long)(c[2] - b) * (c[2] - b);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = i;
                }
            }
            return best;
        }

        static int[][] BuildPalette()
        {
            var p = new int[256][];
            p[0] = new[] { 0, 0, 0 };
            p[1] = new[] { 255, 0, 0 };
            p[2] = new[] { 255, 255, 0 };
            p[3] = new[] { 0, 255, 0 };
            p[4] = new[] { 0, 255, 255 };
            p[5] = new[] { 0, 0, 255 };
            p[6] = new[] { 255, 0, 255 };
            p[7] = new[] { 255, 255, 255 };
            p[8] = new[] { 128, 128, 128 };
            p[9] = new[] { 192, 192, 192 };
            double[] values = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int i = 10; i <= 249; i++)
            {
                int k = (i - 10) % 10;
                double hue = (i - 10) / 10 * 15.0;
                double sat = k % 2 == 0 ? 1.0 : 0.5;
                p[i] = FromHsv(hue, sat, values[k / 2]);
            }
            for (int i = 250; i <= 255; i++)
            {
                int v = 51 + (i - 250) * 204 / 5;
                p[i] = new[] { v, v, v };
            }
            return p;
        }

        static int[] FromHsv(double hue, double sat, double val)
        {
            double c = val * sat;
            double h = hue / 60.0;
            double x = c * (1 - Math.Abs(h % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; }
            else if (h < 2) { r = x; g = c; }
            else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; }
            else if (h < 5) { r = x; b = c; }
            else { r = c; b = x; }
            double m = val - c;
            return new[] { (int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255) };
        }
    }
}
