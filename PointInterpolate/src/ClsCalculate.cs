/*
 * Computes plan distance, height difference and slope (rise over plan run) between 3D points; the
 * distance-and-slope overload turns a slope back into a height.
 */
using Autodesk.AutoCAD.Geometry;




namespace PointInterpolate
{
    class clsCalculate
    {
        public static double GetDistance(Point3d pt1, Point3d pt2)
        {
            Point2d pt01 = new Point2d(pt1.X, pt1.Y);
            Point2d pt02 = new Point2d(pt2.X, pt2.Y);
            double distance = pt01.GetDistanceTo(pt02);
            return distance;
        }

        public static double GetDelthaH(Point3d pt1, Point3d pt2)
        {
            double delthaH = pt2.Z - pt1.Z;
            return delthaH;
        }
        public static double GetDelthaH(double distance, double slope)
        {
            double delthaH =  distance*slope;
            return delthaH;
        }

        /// <summary>
        /// For (0,0,5) and (3,4,9): run 5, rise 4, slope 0.8; points that coincide in plan divide
        /// by zero, giving infinity or NaN.
        /// </summary>
        public static double GetSlope(Point3d pt1, Point3d pt2)
        {
            double distance = GetDistance(pt1, pt2);
            double deltaH = GetDelthaH(pt1, pt2);
            double slope = deltaH / distance;
            return slope;
        }
    }
}
