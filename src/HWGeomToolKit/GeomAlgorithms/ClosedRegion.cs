using HWGeomToolKit.Geom;
using System.Collections.Generic;

namespace HWGeomToolKit.GeomAlgorithms
{
    // One bounded face of the planar arrangement: its outer boundary as a closed chain of entities,
    // counterclockwise, each entity oriented from its start to its end along the chain, so the end
    // of one entity is the start of the next and the last ends where the first begins. Islands
    // lying inside the face are regions of their own and are not part of this chain.
    public class ClosedRegion
    {
        private readonly List<entity2> mBoundaries;

        internal double Area { get; }

        internal ClosedRegion(List<entity2> boundaries, double area)
        {
            mBoundaries = boundaries;
            Area = area;
        }

        public List<entity2> ClosedRegionBoundaries()
        {
            return new List<entity2>(mBoundaries);
        }
    }
}
