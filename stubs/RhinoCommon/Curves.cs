// Stand-in for RhinoCommon (Rhino's SDK): Line, Circle, Rectangle3d, Polyline, PolyCurve and BoundingBox.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct Line
    {
        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }

        // A line from 'start' along 'span' (unitized) of the given length.
        public Line(Point3d start, Vector3d span, double length)
        {
            Vector3d direction = span;
            direction.Unitize();
            From = start;
            To = start + direction * length;
        }

        /// <summary>
        /// From and To are read-only in this stub, while RhinoCommon's Line lets both be set after
        /// construction.
        /// </summary>
        public Point3d From { get; }

        public Point3d To { get; }

        public Vector3d Direction => To - From;
    }

    public struct Circle
    {
        public Circle(Plane plane, double radius)
        {
            Plane = plane;
            Radius = radius;
        }

        public Plane Plane { get; private set; }

        public double Radius { get; private set; }

        public Point3d Center => Plane.Origin;

        public bool Transform(Transform xform)
        {
            Plane plane = Plane;
            Point3d rim = xform.Apply(plane.Origin + plane.XAxis * Radius);
            plane.Transform(xform);
            Plane = plane;
            Radius = (rim - plane.Origin).Length;
            return true;
        }

        // True when every point of the circle lies within the tolerance of the plane.
        public bool IsInPlane(Plane plane, double tolerance)
        {
            Vector3d normal = plane.ZAxis;
            normal.Unitize();
            double centerDistance = Math.Abs((Center - plane.Origin) * normal);
            double x = Plane.XAxis * normal;
            double y = Plane.YAxis * normal;
            return centerDistance + Radius * Math.Sqrt(x * x + y * y) <= tolerance;
        }
    }

    public struct Rectangle3d
    {
        private readonly Plane plane;
        private readonly double width;
        private readonly double height;

        public Rectangle3d(Plane plane, double width, double height)
        {
            this.plane = plane;
            this.width = width;
            this.height = height;
        }

        // Corners counter-clockwise in the rectangle's plane, starting at its origin.
        public Point3d Corner(int index)
        {
            double u = index == 1 || index == 2 ? width : 0;
            double v = index == 2 || index == 3 ? height : 0;
            return plane.Origin + plane.XAxis * u + plane.YAxis * v;
        }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points)
            : base(points)
        {
        }

        public int SegmentCount => Math.Max(Count - 1, 0);
    }

    public class PolyCurve : GeometryBase
    {
        internal List<Line> Segments { get; } = new List<Line>();

        public bool Append(Line line)
        {
            Segments.Add(line);
            return true;
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Min and Max are read-only in this stub, while RhinoCommon's BoundingBox lets both be
        /// set.
        /// </summary>
        public Point3d Min { get; }

        public Point3d Max { get; }

        public Point3d Center => (Min + Max) * 0.5;
    }
}
