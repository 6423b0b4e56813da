using System;

namespace HWGeomToolKit.Geom
{
    // Circular arc through three points, running from start through middle to end; the turning
    // sense (counterclockwise or clockwise) follows from the order of the points.
    public class arc2 : entity2
    {
        private readonly point2 mStart;
        private readonly point2 mMiddle;
        private readonly point2 mEnd;

        // Circle data, valid when IsDegenerate is false. Sweep > 0 turns counterclockwise.
        internal readonly double CenterX;
        internal readonly double CenterY;
        internal readonly double Radius;
        internal readonly double StartAngle;
        internal readonly double Sweep;
        internal readonly bool IsDegenerate;

        // pointOnArc is any point of the arc strictly between start and end.
        public arc2(point2 start, point2 pointOnArc, point2 end)
        {
            mStart = start;
            mEnd = end;
            double mx = pointOnArc.x - start.x, my = pointOnArc.y - start.y;
            double bx = end.x - start.x, by = end.y - start.y;
            double cross = mx * by - my * bx;
            double lm = mx * mx + my * my, lb = bx * bx + by * by;
            if (Math.Abs(cross) <= 1e-12 * Math.Sqrt(lm * lb))
            {
                // Collinear or repeated points: no circle passes through them.
                IsDegenerate = true;
                mMiddle = pointOnArc;
                return;
            }
            double ux = (by * lm - my * lb) / (2 * cross);
            double uy = (mx * lb - bx * lm) / (2 * cross);
            CenterX = start.x + ux;
            CenterY = start.y + uy;
            Radius = Math.Sqrt(ux * ux + uy * uy);
            StartAngle = Math.Atan2(start.y - CenterY, start.x - CenterX);
            double endAngle = Math.Atan2(end.y - CenterY, end.x - CenterX);
            double ccwSweep = endAngle - StartAngle;
            while (ccwSweep <= 0) ccwSweep += 2 * Math.PI;
            while (ccwSweep > 2 * Math.PI) ccwSweep -= 2 * Math.PI;
            Sweep = cross > 0 ? ccwSweep : ccwSweep - 2 * Math.PI;
            double midAngle = StartAngle + Sweep / 2;
            mMiddle = new point2(CenterX + Radius * Math.Cos(midAngle), CenterY + Radius * Math.Sin(midAngle));
        }

        public point2 StartPoint()
        {
            return mStart;
        }

        public point2 EndPoint()
        {
            return mEnd;
        }

        // The point halfway along the arc.
        public point2 MiddlePoint()
        {
            return mMiddle;
        }

        public override bool isARC()
        {
            return true;
        }
    }
}
