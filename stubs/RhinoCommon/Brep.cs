// Stand-in for RhinoCommon (Rhino's SDK): Brep made of planar polygon faces, and MeshingParameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Brep : GeometryBase
    {
        // Each face is a planar polygon: its corners in order, without repeating the first.
        internal List<Point3d[]> Polygons { get; } = new List<Point3d[]>();

        // A solid when it is a closed shell: its faces' mesh has no naked edge.
        public bool IsSolid
        {
            get
            {
                var mesh = new Mesh();
                mesh.Append(Mesh.CreateFromBrep(this, null));
                return mesh.IsClosed;
            }
        }

        // A closed box with its six faces turned outwards.
        public static Brep CreateFromBox(BoundingBox box)
        {
            Point3d n = box.Min;
            Point3d x = box.Max;
            Point3d[] c =
            {
                new Point3d(n.X, n.Y, n.Z), new Point3d(x.X, n.Y, n.Z), new Point3d(x.X, x.Y, n.Z), new Point3d(n.X, x.Y, n.Z),
                new Point3d(n.X, n.Y, x.Z), new Point3d(x.X, n.Y, x.Z), new Point3d(x.X, x.Y, x.Z), new Point3d(n.X, x.Y, x.Z),
            };
            int[][] faces =
            {
                new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 },
                new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 },
            };
            var brep = new Brep();
            foreach (int[] face in faces)
            {
                brep.Polygons.Add(face.Select(i => c[i]).ToArray());
            }
            return brep;
        }

        // One planar face bounded by a closed loop of lines; null when the loop is open or not planar.
        public static Brep[] CreatePlanarBreps(PolyCurve inputLoop, double tolerance)
        {
            List<Line> lines = inputLoop.Segments;
            if (lines.Count < 3)
            {
                return null;
            }
            for (int i = 0; i < lines.Count; i++)
            {
                if ((lines[i].To - lines[(i + 1) % lines.Count].From).Length > tolerance)
                {
                    return null;
                }
            }
            Point3d[] corners = lines.Select(l => l.From).ToArray();
            var center = new Point3d();
            var normal = new Vector3d();
            for (int i = 0; i < corners.Length; i++)
            {
                Point3d a = corners[i];
                Point3d b = corners[(i + 1) % corners.Length];
                center += new Vector3d(a) * (1.0 / corners.Length);
                normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!normal.Unitize() || corners.Any(p => Math.Abs((p - center) * normal) > tolerance))
            {
                return null;
            }
            var brep = new Brep();
            brep.Polygons.Add(corners);
            return new[] { brep };
        }

        /// <summary>
        /// The accurate flag is ignored; for flat polygon faces the box of their corners is already
        /// exact.
        /// </summary>
        public BoundingBox GetBoundingBox(bool accurate)
        {
            List<Point3d> points = Polygons.SelectMany(p => p).ToList();
            return new BoundingBox(
                new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }

        public Brep DuplicateBrep()
        {
            var copy = new Brep();
            copy.Polygons.AddRange(Polygons.Select(p => (Point3d[])p.Clone()));
            return copy;
        }

        public bool Transform(Transform xform)
        {
            for (int f = 0; f < Polygons.Count; f++)
            {
                Polygons[f] = Polygons[f].Select(xform.Apply).ToArray();
            }
            return true;
        }
    }

    public class MeshingParameters
    {
        /// <summary>
        /// Both presets return the same default-constructed object here, unlike RhinoCommon, where
        /// they carry different meshing density settings.
        /// </summary>
        public static MeshingParameters FastRenderMesh => new MeshingParameters();

        public static MeshingParameters QualityRenderMesh => new MeshingParameters();

        public bool ClosedObjectPostProcess { get; set; }
    }
}
