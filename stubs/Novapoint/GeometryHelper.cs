// Stand-in for Novapoint/Quadri (task connector API): triangulation of bounded surfaces and extrusion solids.
using System;
using System.Collections.Generic;
using System.Linq;
using Point = Vianova.Novapoint.Service.Point;
using TriangleSet = Vianova.Novapoint.Service.TriangleSet;

namespace Vianova.Novapoint.Service.Geometry
{
    public static class GeometryHelper
    {
        /// <summary>
        /// Chord height used to divide circles that are triangulated without a given tolerance, in meters.
        /// </summary>
        private const double CircleTolerance = 0.001;

        /// <summary>
        /// Triangles of the surface's outer ring (a line string or a circle) as a fan from its first point.
        /// </summary>
        public static TriangleSet Triangulate(NDAPI_BoundedSurface surface)
        {
            List<Point> ring = surface.OuterRing switch
            {
                NDAPI_LineString lineString => OpenRing(lineString.Points.Select(p => new Point(p.X, p.Y, p.Z)).ToList()),
                NDAPI_Circle circle => CirclePoints(circle, CircleTolerance),
                _ => throw new NotSupportedException("Only line string and circle rings can be triangulated.")
            };
            var result = new TriangleSet();
            result.Vertices.AddRange(ring);
            for (int i = 1; i < ring.Count - 1; i++)
            {
                result.Indexes.AddRange(new uint[] { 0, (uint)i, (uint)(i + 1) });
            }
            return result;
        }

        /// <summary>
        /// Places the profile's rings (their X and Y) perpendicular to the extrusion curve at each of its vertices and joins
        /// consecutive placements. Closes the ends with the outer ring when asked and the profile has no inner rings.
        /// </summary>
        public static TriangleSet Tesselate(NDAPI_ExtrusionSolid extrusion, bool closeEnds, double tolerance)
        {
            var path = extrusion.ExtrusionCurve.Points;
            if (path.Count < 2)
            {
                throw new ArgumentException("The extrusion curve needs two points or more.");
            }
            var frames = new List<(Point Origin, Point Right, Point Up)>();
            for (int k = 0; k < path.Count; k++)
            {
                var origin = new Point(path[k].X, path[k].Y, path[k].Z);
                var tangent = new Point(0, 0, 0);
                if (k > 0)
                {
                    tangent = Add(tangent, Unit(Sub(origin, ToPoint(path[k - 1]))));
                }
                if (k < path.Count - 1)
                {
                    tangent = Add(tangent, Unit(Sub(ToPoint(path[k + 1]), origin)));
                }
                tangent = Unit(tangent);
                var right = Cross(tangent, new Point(0, 0, 1));
                right = Length(right) < 1e-9 ? new Point(1, 0, 0) : Unit(right);
                frames.Add((origin, right, Cross(right, tangent)));
            }

            var result = new TriangleSet();
            foreach (var shell in extrusion.Shells)
            {
                var rings = new[] { shell.OuterRing }.Concat(shell.InnerRings).Select(r => ProfileRing(r, tolerance)).ToList();
                foreach (var ring in rings)
                {
                    int n = ring.Count;
                    int first = result.Vertices.Count;
                    foreach (var frame in frames)
                    {
                        foreach (var p in ring)
                        {
                            result.Vertices.Add(Add(frame.Origin, Add(Scale(frame.Right, p.X), Scale(frame.Up, p.Y))));
                        }
                    }
                    for (int k = 0; k < frames.Count - 1; k++)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            uint a = (uint)(first + k * n + i);
                            uint b = (uint)(first + k * n + (i + 1) % n);
                            uint c = (uint)(first + (k + 1) * n + (i + 1) % n);
                            uint d = (uint)(first + (k + 1) * n + i);
                            result.Indexes.AddRange(new[] { a, b, c, a, c, d });
                        }
                    }
                    if (closeEnds && rings.Count == 1)
                    {
                        int last = first + (frames.Count - 1) * n;
                        for (int i = 1; i < n - 1; i++)
                        {
                            result.Indexes.AddRange(new[] { (uint)first, (uint)(first + i + 1), (uint)(first + i) });
                            result.Indexes.AddRange(new[] { (uint)last, (uint)(last + i), (uint)(last + i + 1) });
                        }
                    }
                }
            }
            return result;
        }

        private static List<Point> ProfileRing(Geometry ring, double tolerance)
        {
            return ring switch
            {
                NDAPI_LineString lineString => OpenRing(lineString.Points.Select(p => new Point(p.X, p.Y, 0)).ToList()),
                NDAPI_Circle circle => CirclePoints(circle, tolerance),
                _ => throw new NotSupportedException("Only line string and circle rings can be tesselated.")
            };
        }

        /// <summary>
        /// The ring's points without a last point that repeats the first.
        /// </summary>
        private static List<Point> OpenRing(List<Point> points)
        {
            if (points.Count > 1 && Length(Sub(points[0], points[points.Count - 1])) < 1e-9)
            {
                points.RemoveAt(points.Count - 1);
            }
            return points;
        }

        /// <summary>
        /// Points around the circle, so many that no chord lies farther than the tolerance from the circle.
        /// </summary>
        private static List<Point> CirclePoints(NDAPI_Circle circle, double tolerance)
        {
            int count = 8;
            if (tolerance > 0 && tolerance < circle.Radius)
            {
                double angle = 2 * Math.Acos(1 - tolerance / circle.Radius);
                count = Math.Max(count, (int)Math.Ceiling(2 * Math.PI / angle));
            }
            var points = new List<Point>();
            for (int i = 0; i < count; i++)
            {
                double a = 2 * Math.PI * i / count;
                points.Add(new Point(circle.X + circle.Radius * Math.Cos(a), circle.Y + circle.Radius * Math.Sin(a), circle.Z));
            }
            return points;
        }

        private static Point ToPoint(NDAPI_Point p) => new Point(p.X, p.Y, p.Z);

        private static Point Add(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        private static Point Sub(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        private static Point Scale(Point a, double s) => new Point(a.X * s, a.Y * s, a.Z * s);

        private static Point Cross(Point a, Point b) => new Point(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        private static double Length(Point a) => Math.Sqrt(a.X * a.X + a.Y * a.Y + a.Z * a.Z);

        private static Point Unit(Point a)
        {
            double length = Length(a);
            return length == 0 ? a : Scale(a, 1 / length);
        }
    }
}
