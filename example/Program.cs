// The README's example: an outline with a hole drawn as loose lines; the library finds its closed regions and
// their nesting, offsets the outline by 1 ft and exports all of it to a DXF file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using HWDxf;
using SybeZa.Algorithm;

/// <summary>
/// Runs the library end to end on two rectangles. It finds the closed regions formed by their loose
/// edges and prints their areas. It then groups the regions into outlines with holes, reports the
/// largest outline, and offsets that outline's edges by 1 ft each. Finally it writes the input
/// lines and the offset loop to a DXF file and prints how many entities that file holds.
/// </summary>
static class Program
{
    /// <summary>
    /// Joins each x,y pair to the next, and the last pair back to the first through the modulo: 8
    /// values give 4 lines, the fourth from (xy[6], xy[7]) to (xy[0], xy[1]).
    /// </summary>
    static List<Curve> Polygon(params double[] xy) =>
        Enumerable.Range(0, xy.Length / 2).Select(i => (Curve)Line.CreateBound(new XYZ(xy[2 * i], xy[2 * i + 1], 0),
            new XYZ(xy[(2 * i + 2) % xy.Length], xy[(2 * i + 3) % xy.Length], 0))).ToList();

    static void Main(string[] args)
    {
        List<Curve> lines = Polygon(0, 0, 20, 0, 20, 12, 0, 12).Concat(Polygon(5, 4, 9, 4, 9, 8, 5, 8)).ToList();
        List<CurveLoop> regions = CloseLoopAlgorithm.GetClosedRegions_Max(lines);
        Console.WriteLine("closed regions: " + regions.Count + ", areas (ft²): " + string.Join(", ", regions.Select(l => CurveLoopTool.CalCulateArea(l))));

        List<CurveLoopHasHole> groups = CurveLoopCompareInOut.GroupCurveLoopHasHole(regions.Select(l => new CurveLoopHasConvexLoops(l, XYZ.BasisZ)).ToList());
        // Ordering by outer-loop area makes the 20 × 12 rectangle (240 ft²) win over anything
        // smaller, such as the 4 × 4 square (16 ft²).
        CurveLoopHasHole outline = groups.OrderByDescending(g => CurveLoopTool.CalCulateArea(g.OutLoop.CurveLoop)).First();
        Console.WriteLine("outline area " + CurveLoopTool.CalCulateArea(outline.OutLoop.CurveLoop) + " ft² with " + outline.HoleList.Count + " hole(s) of area "
            + string.Join(", ", outline.HoleList.Select(h => CurveLoopTool.CalCulateArea(h.OutLoop.CurveLoop))));

        string error = null;
        var offset = new CurveLoop();
        List<Curve> outer = outline.OutLoop.CurveLoop.ToList();
        bool done = OffsetCurveLoop2.Run(null, XYZ.BasisZ, outer, outer.Select(c => 1.0).ToList(), true, ref error, ref offset);
        Console.WriteLine("offset by 1 ft: " + (done ? "corners " + string.Join(" ", offset.Select(c => c.GetEndPoint(0))) : "failed: " + error));

        string path = Path.Combine(args.Length > 0 ? args[0] : Path.GetTempPath(), "example.dxf");
        var dxf = new dxfTool(path);
        foreach (Curve c in lines.Concat(offset)) dxf.Add(c);
        dxf.Save();
        // Counting the trimmed lines equal to VERTEX or LINE gives a rough check of how many
        // entities the writer emitted.
        Console.WriteLine("DXF written: " + path + " (" + File.ReadAllLines(path).Count(l => l.Trim() == "VERTEX" || l.Trim() == "LINE") + " vertices/lines)");
    }
}
