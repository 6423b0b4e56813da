using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    internal static class AnalyseUtil
    {
        /// <summary>
        /// The index pairs (each once) of faces whose outer loops share part of an edge.
        /// </summary>
        public static List<Tuple<int, int>> GetRelativeRelations(List<AnalysePlanarFace> faces)
        {
            var result = new List<Tuple<int, int>>();
            for (int i = 0; i < faces.Count; i++)
            {
                for (int j = i + 1; j < faces.Count; j++)
                {
                    if (faces[i].TupleLoops.Any(a => faces[j].TupleLoops.Any(b => new CurveLoopOverlapData(a.outLoop).TryProcessCurveLoop(b.outLoop))))
                    {
                        result.Add(new Tuple<int, int>(faces[i].Index, faces[j].Index));
                    }
                }
            }
            return result;
        }
    }
}
