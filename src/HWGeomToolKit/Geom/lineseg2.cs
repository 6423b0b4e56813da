/*
 * A 2D segment kept as its two end points, which reports itself as a line through isLine.
 */
namespace HWGeomToolKit.Geom
{
    public class lineseg2 : entity2
    {
        public point2 mP1;
        public point2 mP2;

        public lineseg2(point2 p1, point2 p2)
        {
            mP1 = p1;
            mP2 = p2;
        }

        public override bool isLine()
        {
            return true;
        }
    }
}
