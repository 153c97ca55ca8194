// Stand-in for RhinoCommon (Rhino's SDK): Plane and the affine Transform.
namespace Rhino.Geometry
{
    public struct Plane
    {
        // X axis along xAxis, Y axis the part of yAxis square to it; both unitized, Z = X x Y.
        public Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Vector3d x = xAxis;
            x.Unitize();
            Vector3d y = yAxis - x * (x * yAxis);
            y.Unitize();
            Origin = origin;
            XAxis = x;
            YAxis = y;
            ZAxis = Vector3d.CrossProduct(x, y);
        }

        // The normal (0,0,1) gives the world XY plane; otherwise X is horizontal (Z x normal).
        public Plane(Point3d origin, Vector3d normal)
        {
            Vector3d z = normal;
            z.Unitize();
            Vector3d x = Vector3d.CrossProduct(new Vector3d(0, 0, 1), z);
            if (!x.Unitize())
            {
                x = new Vector3d(1, 0, 0);
            }
            Origin = origin;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
            ZAxis = z;
        }

        public Point3d Origin { get; }

        public Vector3d XAxis { get; }

        public Vector3d YAxis { get; }

        public Vector3d ZAxis { get; }

        internal void Transform(Transform xform)
        {
            Point3d origin = xform.Apply(Origin);
            Vector3d x = xform.Apply(Origin + XAxis) - origin;
            Vector3d y = xform.Apply(Origin + YAxis) - origin;
            this = new Plane(origin, x, y);
        }
    }

    // An affine transformation: p' = M p + T (the last row of Rhino's 4x4 matrix is always 0 0 0 1 here).
    public struct Transform
    {
        private double m00, m01, m02, m03;
        private double m10, m11, m12, m13;
        private double m20, m21, m22, m23;

        private static Transform Identity
        {
            get
            {
                var t = new Transform();
                t.m00 = 1;
                t.m11 = 1;
                t.m22 = 1;
                return t;
            }
        }

        public static Transform Translation(Vector3d motion)
        {
            Transform t = Identity;
            t.m03 = motion.X;
            t.m13 = motion.Y;
            t.m23 = motion.Z;
            return t;
        }

        // Maps geometry given in plane 'from' to the same local coordinates in plane 'to'.
        public static Transform PlaneToPlane(Plane from, Plane to)
        {
            Vector3d[] f = { from.XAxis, from.YAxis, from.ZAxis };
            Vector3d[] g = { to.XAxis, to.YAxis, to.ZAxis };
            var m = new double[3, 3];
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    double sum = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        sum += Component(g[k], r) * Component(f[k], c);
                    }
                    m[r, c] = sum;
                }
            }
            var t = new Transform
            {
                m00 = m[0, 0], m01 = m[0, 1], m02 = m[0, 2],
                m10 = m[1, 0], m11 = m[1, 1], m12 = m[1, 2],
                m20 = m[2, 0], m21 = m[2, 1], m22 = m[2, 2],
            };
            Point3d movedOrigin = t.Apply(from.Origin);
            t.m03 = to.Origin.X - movedOrigin.X;
            t.m13 = to.Origin.Y - movedOrigin.Y;
            t.m23 = to.Origin.Z - movedOrigin.Z;
            return t;
        }

        internal Point3d Apply(Point3d p)
        {
            return new Point3d(
                m00 * p.X + m01 * p.Y + m02 * p.Z + m03,
                m10 * p.X + m11 * p.Y + m12 * p.Z + m13,
                m20 * p.X + m21 * p.Y + m22 * p.Z + m23);
        }

        private static double Component(Vector3d v, int i)
        {
            return i == 0 ? v.X : i == 1 ? v.Y : v.Z;
        }
    }
}
