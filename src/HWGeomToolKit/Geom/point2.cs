/*
 * A mutable 2D point whose ToString gives "(x, y)", with the numbers in the current culture's
 * format.
 */
namespace HWGeomToolKit.Geom
{
    public class point2
    {
        public double x;
        public double y;

        public point2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
