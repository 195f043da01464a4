// Stand-in for the CAD program's geometry types (Autodesk.AutoCAD.Geometry): only what the
// plug-ins call, with real computations.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d p) => GetVectorTo(p).Length;
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.X - X, p.Y - Y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        /// <summary>Angle from the X axis, counterclockwise, 0 to 2π.</summary>
        public double Angle
        {
            get { double a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; }
        }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d();
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        /// <summary>The vector turned a quarter turn counterclockwise in plan (a vertical vector gives X).</summary>
        public Vector3d GetPerpendicularVector() => X == 0 && Y == 0 ? new Vector3d(Length, 0, 0) : new Vector3d(-Y, X, 0);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
    }

    public struct Matrix3d
    {
        private double[] m; // row-major 4x4; null means identity
        public Matrix3d(double[] data) { m = data; }
        public static Matrix3d Identity => new Matrix3d();
        internal Point3d Apply(Point3d p)
        {
            if (m == null) return p;
            return new Point3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                               m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                               m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }
    }
}
