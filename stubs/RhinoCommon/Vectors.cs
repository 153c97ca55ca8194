// Stand-in for RhinoCommon (Rhino's SDK): points and vectors (Point3d, Point2d, Vector3d).
using System;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public void Transform(Transform xform)
        {
            this = xform.Apply(this);
        }

        public static Point3d operator +(Point3d a, Point3d b)
        {
            return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Point3d operator +(Point3d a, Vector3d b)
        {
            return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3d operator *(Point3d a, double t)
        {
            return new Point3d(a.X * t, a.Y * t, a.Z * t);
        }
    }

    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3d(Vector3d v)
            : this(v.X, v.Y, v.Z)
        {
        }

        public Vector3d(Point3d p)
            : this(p.X, p.Y, p.Z)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool Unitize()
        {
            double length = Length;
            if (length == 0)
            {
                return false;
            }
            X /= length;
            Y /= length;
            Z /= length;
            return true;
        }

        // Rotates this vector by the angle (radians) around the axis, right-handed (Rodrigues' formula).
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            Vector3d k = rotationAxis;
            if (!k.Unitize())
            {
                return false;
            }
            double cos = Math.Cos(angleRadians);
            double sin = Math.Sin(angleRadians);
            Vector3d v = this;
            this = v * cos + CrossProduct(k, v) * sin + k * ((k * v) * (1 - cos));
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        // The angle (radians, 0 to pi) between two vectors; RhinoMath.UnsetValue when one has no length.
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize())
            {
                return RhinoMath.UnsetValue;
            }
            double dot = Math.Max(-1.0, Math.Min(1.0, a * b));
            return Math.Acos(dot);
        }

        public static Vector3d Add(Vector3d a, Vector3d b)
        {
            return a + b;
        }

        public static Vector3d Subtract(Vector3d a, Vector3d b)
        {
            return a - b;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3d operator -(Vector3d a)
        {
            return new Vector3d(-a.X, -a.Y, -a.Z);
        }

        public static Vector3d operator *(Vector3d a, double t)
        {
            return new Vector3d(a.X * t, a.Y * t, a.Z * t);
        }

        public static double operator *(Vector3d a, Vector3d b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

    }
}
