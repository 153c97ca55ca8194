// Stand-in for Novapoint/Quadri (task connector API): points, triangle sets and the NDAPI geometry classes.
using System.Collections.Generic;

namespace Vianova.Novapoint.Service
{
    public class Point
    {
        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class PolylineVertex
    {
        public PolylineVertex(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// Triangles as vertices and three vertex indexes per triangle.
    /// </summary>
    public class TriangleSet
    {
        public List<Point> Vertices { get; } = new List<Point>();
        public List<uint> Indexes { get; } = new List<uint>();
    }
}

namespace Vianova.Novapoint.Service.Geometry
{
    public abstract class Geometry
    {
    }

    public class NDAPI_Point : Geometry
    {
        public NDAPI_Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class NDAPI_LineString : Geometry
    {
        public List<NDAPI_Point> Points { get; set; } = new List<NDAPI_Point>();
    }

    public class NDAPI_Polyline : Geometry
    {
        public List<PolylineVertex> Vertices { get; set; } = new List<PolylineVertex>();
    }

    /// <summary>
    /// A circle in the XY plane through its center.
    /// </summary>
    public class NDAPI_Circle : Geometry
    {
        public NDAPI_Circle(double x, double y, double z, double radius)
        {
            X = x;
            Y = y;
            Z = z;
            Radius = radius;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Radius { get; }
    }

    public class NDAPI_MultiGeometry : Geometry
    {
        public List<Geometry> Geometries { get; } = new List<Geometry>();

        public Geometry this[int index] => Geometries[index];

        public void AddGeometry(Geometry geometry)
        {
            Geometries.Add(geometry);
        }
    }

    public class NDAPI_MultiPoint : Geometry
    {
        public List<NDAPI_Point> Geometries { get; } = new List<NDAPI_Point>();

        public void AddGeometry(NDAPI_Point point)
        {
            Geometries.Add(point);
        }
    }

    public abstract class NDAPI_Surface : Geometry
    {
    }

    public class NDAPI_TinSurface : NDAPI_Surface
    {
        public NDAPI_BoundedSurface Boundary { get; set; }
        public List<uint> Indexes { get; set; } = new List<uint>();
        public List<NDAPI_Point> Vertexes { get; set; } = new List<NDAPI_Point>();
        public Texture Texture { get; set; }
    }

    /// <summary>
    /// A plane surface; its rings are line strings, polylines or circles.
    /// </summary>
    public class NDAPI_BoundedSurface : NDAPI_Surface
    {
        public Geometry OuterRing { get; set; }
        public List<Geometry> InnerRings { get; } = new List<Geometry>();
        public NDAPI_Point RepresentationPoint { get; set; }
        public Texture Texture { get; set; }
    }

    /// <summary>
    /// Heights on a regular grid of rows and columns from the lower left corner, turned to the direction vector.
    /// </summary>
    public class NDAPI_GridSurface : NDAPI_Surface
    {
        public List<double> GridValues { get; set; } = new List<double>();
        public int NumberOfRows { get; set; }
        public int NumberOfColumns { get; set; }
        public double GridSize { get; set; }
        public NDAPI_Point LowleftCorner { get; set; }
        public NDAPI_Point DirectionVerter { get; set; }
    }

    public class NDAPI_BoundedSolid : Geometry
    {
        public List<NDAPI_Surface> Boundaries { get; } = new List<NDAPI_Surface>();

        public void AddBoundary(NDAPI_Surface boundary)
        {
            Boundaries.Add(boundary);
        }
    }

    /// <summary>
    /// A profile (a bounded surface in the XY plane) swept along the extrusion curve.
    /// </summary>
    public class NDAPI_ExtrusionSolid : Geometry
    {
        public NDAPI_LineString ExtrusionCurve { get; set; }
        public List<NDAPI_BoundedSurface> Shells { get; } = new List<NDAPI_BoundedSurface>();

        public void AddShell(NDAPI_BoundedSurface shell)
        {
            Shells.Add(shell);
        }
    }

    public class NDAPI_DesignCurve : Geometry
    {
        public NDAPI_Polyline ComputedCurve { get; set; }
    }

    public class Texture
    {
        public string Uri { get; set; }
        public bool RepeatS { get; set; }
        public bool RepeatT { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public List<KeyValuePair<double, double>> Coordinates { get; } = new List<KeyValuePair<double, double>>();

        public void AddCoordinate(double s, double t)
        {
            Coordinates.Add(new KeyValuePair<double, double>(s, t));
        }
    }
}
