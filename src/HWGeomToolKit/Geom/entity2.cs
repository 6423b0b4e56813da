namespace HWGeomToolKit.Geom
{
    // Base of the 2D curve entities: a straight segment (lineseg2) or a circular arc (arc2).
    public abstract class entity2
    {
        public virtual bool isLine()
        {
            return false;
        }

        public virtual bool isARC()
        {
            return false;
        }
    }
}
