namespace Trigger.Service
{
    /// <summary>
    /// A point on a flat projection, such as Web Mercator metres.
    /// </summary>
    public struct Point2D
    {
        public double X;
        public double Y;

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
