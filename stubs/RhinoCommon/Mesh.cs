// Stand-in for RhinoCommon (Rhino's SDK): Mesh with its vertex and face lists, naked edges and closedness.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();

        public MeshFaceList Faces { get; } = new MeshFaceList();

        public MeshFaceNormalList FaceNormals { get; } = new MeshFaceNormalList();

        public MeshVertexNormalList Normals { get; } = new MeshVertexNormalList();

        // Closed when the mesh has faces and every edge is shared by at least two faces.
        public bool IsClosed => Faces.Count > 0 && NakedEdges().Count == 0;

        // One mesh per brep face, each face fan-triangulated with its own corner vertices.
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            // meshingParameters is ignored here, so meshing settings change nothing, unlike
            // RhinoCommon, where they control how the brep is meshed.
            var meshes = new List<Mesh>();
            foreach (Point3d[] polygon in brep.Polygons)
            {
                var mesh = new Mesh();
                foreach (Point3d corner in polygon)
                {
                    mesh.Vertices.Add(corner);
                }
                for (int i = 1; i + 1 < polygon.Length; i++)
                {
                    mesh.Faces.AddFace(0, i, i + 1);
                }
                meshes.Add(mesh);
            }
            return meshes.ToArray();
        }

        public void Append(Mesh other)
        {
            int offset = Vertices.Count;
            foreach (Point3d point in other.Vertices.ToPoint3dArray())
            {
                Vertices.Add(point);
            }
            foreach (MeshFace face in other.Faces)
            {
                Faces.Add(new MeshFace(face.A + offset, face.B + offset, face.C + offset, face.D + offset));
            }
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            foreach (Mesh mesh in meshes)
            {
                Append(mesh);
            }
        }

        public bool Transform(Transform xform)
        {
            Vertices.Transform(xform);
            return true;
        }

        // The plug-in welds with an angle of pi, where every vertex shared by position becomes one.
        public void Weld(double angleToleranceRadians)
        {
            // The angle argument is ignored in this stub: vertices whose coordinates match after
            // rounding to 1e-8 always merge. RhinoCommon instead keeps vertices apart where their
            // faces meet at an angle greater than the tolerance.
            int[] ids = PositionIds();
            var kept = new Dictionary<int, int>();
            var points = Vertices.ToPoint3dArray();
            var welded = new MeshVertexList();
            for (int i = 0; i < points.Length; i++)
            {
                if (!kept.ContainsKey(ids[i]))
                {
                    kept[ids[i]] = welded.Add(points[i]);
                }
            }
            var faces = Faces.ToList();
            Vertices.ReplaceWith(welded);
            Faces.Clear();
            foreach (MeshFace face in faces)
            {
                Faces.Add(new MeshFace(kept[ids[face.A]], kept[ids[face.B]], kept[ids[face.C]], kept[ids[face.D]]));
            }
        }

        // One closed polyline (first point repeated at the end) per loop of naked edges; null when there is none.
        public Polyline[] GetNakedEdges()
        {
            List<int[]> naked = NakedEdges();
            if (naked.Count == 0)
            {
                return null;
            }
            // Naked edges join position ids, which are the indexes of the first vertex at each position.
            Point3d[] position = Vertices.ToPoint3dArray();
            var used = new bool[naked.Count];
            var loops = new List<Polyline>();
            for (int first = 0; first < naked.Count; first++)
            {
                if (used[first])
                {
                    continue;
                }
                used[first] = true;
                int start = naked[first][0];
                int current = naked[first][1];
                var loop = new List<Point3d> { position[start], position[current] };
                while (current != start)
                {
                    int next = -1;
                    for (int e = 0; e < naked.Count && next < 0; e++)
                    {
                        if (!used[e] && (naked[e][0] == current || naked[e][1] == current))
                        {
                            next = e;
                        }
                    }
                    if (next < 0)
                    {
                        break;
                    }
                    used[next] = true;
                    current = naked[next][0] == current ? naked[next][1] : naked[next][0];
                    loop.Add(position[current]);
                }
                loops.Add(new Polyline(loop));
            }
            return loops.ToArray();
        }

        // Only Rhino's display depends on these.
        public void UnifyNormals()
        {
        }

        public void RebuildNormals()
        {
        }

        /// <summary>
        /// Does nothing in this stub, while RhinoCommon's Compact removes unreferenced vertices and
        /// shrinks the mesh's arrays.
        /// </summary>
        public void Compact()
        {
        }

        /// <summary>
        /// Does nothing in this stub, while RhinoCommon's HealNakedEdges moves naked edge vertices
        /// within the distance to close gaps.
        /// </summary>
        public void HealNakedEdges(double distance)
        {
        }

        // Each vertex gets the index of the first vertex at the same position.
        private int[] PositionIds()
        {
            Point3d[] points = Vertices.ToPoint3dArray();
            var ids = new int[points.Length];
            var byKey = new Dictionary<(long, long, long), int>();
            for (int i = 0; i < points.Length; i++)
            {
                var key = (Key(points[i].X), Key(points[i].Y), Key(points[i].Z));
                if (!byKey.TryGetValue(key, out int id))
                {
                    id = i;
                    byKey[key] = id;
                }
                ids[i] = id;
            }
            return ids;
        }

        private static long Key(double value)
        {
            return (long)Math.Round(value * 1e8);
        }

        // Edges (by vertex position, in face order) that belong to a single face.
        private List<int[]> NakedEdges()
        {
            int[] ids = PositionIds();
            var edges = new List<int[]>();
            var count = new Dictionary<(int, int), int>();
            foreach (MeshFace face in Faces)
            {
                int[] corners = face.IsTriangle ? new[] { face.A, face.B, face.C } : new[] { face.A, face.B, face.C, face.D };
                for (int i = 0; i < corners.Length; i++)
                {
                    int a = ids[corners[i]];
                    int b = ids[corners[(i + 1) % corners.Length]];
                    if (a == b)
                    {
                        continue;
                    }
                    var key = (Math.Min(a, b), Math.Max(a, b));
                    count.TryGetValue(key, out int n);
                    count[key] = n + 1;
                    edges.Add(new[] { a, b });
                }
            }
            return edges.Where(e => count[(Math.Min(e[0], e[1]), Math.Max(e[0], e[1]))] == 1).ToList();
        }
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int A { get; }

        public int B { get; }

        public int C { get; }

        public int D { get; }

        public bool IsTriangle => C == D;
    }

    public class MeshVertexList
    {
        private readonly List<Point3d> points = new List<Point3d>();

        public int Count => points.Count;

        public bool UseDoublePrecisionVertices { get; set; }

        public int Add(Point3d vertex)
        {
            points.Add(vertex);
            return points.Count - 1;
        }

        public Point3d[] ToPoint3dArray()
        {
            return points.ToArray();
        }

        internal void Transform(Transform xform)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = xform.Apply(points[i]);
            }
        }

        internal void ReplaceWith(MeshVertexList other)
        {
            points.Clear();
            points.AddRange(other.points);
        }
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        private readonly List<MeshFace> faces = new List<MeshFace>();

        public int Count => faces.Count;

        public int AddFace(int vertex1, int vertex2, int vertex3)
        {
            return Add(new MeshFace(vertex1, vertex2, vertex3, vertex3));
        }

        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4)
        {
            return Add(new MeshFace(vertex1, vertex2, vertex3, vertex4));
        }

        public IEnumerator<MeshFace> GetEnumerator()
        {
            return faces.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal int Add(MeshFace face)
        {
            faces.Add(face);
            return faces.Count - 1;
        }

        internal void Clear()
        {
            faces.Clear();
        }
    }

    // Only Rhino's display depends on the normals.
    public class MeshFaceNormalList
    {
        public void ComputeFaceNormals()
        {
        }
    }

    public class MeshVertexNormalList
    {
        public void ComputeNormals()
        {
        }
    }
}
