/*
 * Pairs a data point with its drawn position; CompareTo orders instances by the data point's X
 * only, ignoring Y and the drawn position.
 */
using System;
using System.Drawing;

namespace QUARAREN.GUI
{
    class DiagramPoint : IComparable
    {
        public readonly PointF Point;
        public PointF PointOnDiagram = new PointF(0,0);

        public DiagramPoint(PointF point)
        {
            this.Point = point;
        }

        public int CompareTo(object obj)
        {
            return Point.X.CompareTo(((DiagramPoint)obj).Point.X);
        }
    }
}
