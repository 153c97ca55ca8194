using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Vianova.Novapoint.Service.Geometry;
using Grasshopper.Kernel.Types.Transforms;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Class containing outer ring of quadri features with functionality for converting to other gemotery formats
    /// </summary>
    public class ExtrudeRing
    {
        /// <summary>
        /// Starts INVALID and changes only when the ring lies in a global coordinate plane through
        /// the origin.
        /// </summary>
        public GlobalPlane GlobalPlane { get; set; } = new GlobalPlane(Coord.INVALID);
        public NDAPI_LineString LineString { get; private set; }
        public NDAPI_Circle Circle { get; private set; }
        public Rhino.Geometry.Circle RGCircle { get; private set; }
        public RingType RingType { get; private set; } = RingType.INVALID;
        public List<Point3d> RGVertices=new List<Point3d>();
        UnitSystem CurrentUnitSystem;

        /// <summary>
        /// COnstructor
        /// </summary>
        /// <param name="inputList">Input list of geometry, either one circle or list of 3d pts for a quadri style outer ring type</param>
        /// <param name="currentUnitSystem">Current Rhino UnitSystem </param>
        public ExtrudeRing(List<object> inputList, UnitSystem currentUnitSystem)
        {
            RGVertices.Clear();
            CurrentUnitSystem = currentUnitSystem;
            // This local hides the RGCircle property; it is copied to the property only when the
            // input is a circle.
            Rhino.Geometry.Circle RGCircle = new Rhino.Geometry.Circle();       // Temporary circle for iteration

            // Both checks run on the same list and a circle takes priority. RGVertices is replaced
            // by the point check's output list either way.
            bool boolIsCircle = ExtractCircleFromInput(inputList, out RGCircle);        // Check for circle input
            bool boolIsLine = ExtractPointListFromInput(inputList, out RGVertices);     // Check for line (open and closed) input
            // An empty list, mixed item types or fewer than three points leave both RingType and
            // GlobalPlane INVALID.
            if (!boolIsCircle && !boolIsLine) { return; }

            if (boolIsCircle)      // Set circle as input
            {
                this.RGCircle = RGCircle;
                RingType = RingType.CIRCLE;
                // SetGlobalPlane reads RingType and the stored geometry, so both must be set
                // before the call.
                SetGlobalPlane();
                return;
            }

            if (boolIsLine)       // Set linestring as input
            {
                RingType = RingType.LINESTRING;
                SetGlobalPlane();
                return;
            }
        }

        /// <summary>
        /// Translates input geometry to basePoint and ReferencePoint for quadri
        /// </summary>
        public void TranslateBaseAndReferencePoint()
        {
            Rhino.Geometry.Plane XY = new Rhino.Geometry.Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1));       // Creates XY Plane
            // Orientation maps GlobalPlane.Plane onto world XY. From XZ, point (3,0,4) goes to
            // (3,4,0); from YZ, (0,2,5) goes to (2,5,0).
            Transform translateMatrix = new Orientation(GlobalPlane.Plane, XY).ToMatrix();      // Creates transform matrix

            // With RingType INVALID neither branch runs, and LineString and Circle stay null.
            if (RingType==RingType.LINESTRING)      // Handles LineString
            {
                List<Point3d>movedLines = new List<Point3d>();          // Creates temporary vertice storage
                foreach (Point3d ln in RGVertices)
                {
                    // Point3d is a struct, so transforming this copy leaves RGVertices in their
                    // original placement.
                    Point3d movedPoint = ln;
                    movedPoint.Transform(translateMatrix);      // Transforms points to global xy plane
                    movedLines.Add(movedPoint);
                }
                SetLineStringOuterRing(movedLines);     // Sets movedLines for export
            }

            else if (RingType==RingType.CIRCLE)         // Handles Circle
            {
                // Circle is also a struct; RGCircle keeps its original placement.
                Rhino.Geometry.Circle movedCircle = RGCircle;
                movedCircle.Transform(translateMatrix);     // Transforms points to global xy plane
                SetCircleOuterRing(movedCircle);            // Sets movedCircle for export
            }
        }

        /// <summary>
        /// Sets the output circle for export
        /// </summary>
        /// <param name="inputCircle"> Input Circle </param>
        void SetCircleOuterRing(Rhino.Geometry.Circle inputCircle)
        {
            NDAPI_Point center = UnitConverter.ConvertPointToMeter(inputCircle.Center, CurrentUnitSystem);      // Converts circle centerpoint
            // The radius uses the same unit factor as the centre: 500 in millimetres becomes 0.5.
            double radius = inputCircle.Radius * RhinoMath.UnitScale(CurrentUnitSystem, UnitSystem.Meters);     // Converts circle radius

            Circle = new NDAPI_Circle(center.X, center.Y, center.Z, radius);        // Sets output
        }

        /// <summary>
        /// Sets a LineString for export
        /// </summary>
        /// <param name="inputList"> Input points</param>
        void SetLineStringOuterRing(List<Point3d>inputList)
        {
            // Each call replaces LineString. Vertices are written in input order, and no closing
            // point is added.
            LineString = new NDAPI_LineString();                                // Creates new linestring
            foreach (Point3d pt in inputList)
            {
                LineString.Points.Add(UnitConverter.ConvertPointToMeter(pt, CurrentUnitSystem));        // Sets output
            }
        }

        /// <summary>
        /// Extracts a circle input from an input list, either or, true if input is a circle
        /// </summary>
        /// <param name="inputList">Input list of objects</param>
        /// <param name="circleOut">Output circle</param>
        /// <returns> Boolean</returns>
        bool ExtractCircleFromInput(List<object> inputList ,out Rhino.Geometry.Circle circleOut)
        {
            GH_Circle circleTest = new GH_Circle();         // Creates temporary circle

            circleOut = new Rhino.Geometry.Circle();

            try
            {
                // A first element of another type throws an invalid cast and yields false; an
                // empty list throws out of range and is caught the same way.
                circleTest = (GH_Circle)inputList[0];       // Tries to cast object to GH_Circle
            }
            catch       // Return false if input is not a circle
            {
                return false;
            }
   
            // A null first element casts without error, which is why this check is needed.
            if(circleTest==null) // Return false if input not a circle
            {
                return false;
            }

            // Only the first element is examined; any further items are ignored.
            circleTest.CastTo<Rhino.Geometry.Circle>(out circleOut);    // Set circle if input is not false
            return true;
        }

        /// <summary>
        /// Extracts any number of points 3D  from a list of objects
        /// </summary>
        /// <param name="inputList"> Input list of objects </param>
        /// <returns> Boolean</returns>
        bool ExtractPointListFromInput(List<object> inputList, out List<Point3d>outputList)
        {
            outputList = new List<Point3d>();                               // Output List

            GH_Point testPoint = new GH_Point();                            // Checks if input is a point value
            try
            {testPoint = (GH_Point)inputList[0];}
            catch
            {
                return false;
            }
            if(testPoint == null) { return false; }                         // Returns false if input is not point value

            // Every element must be a GH_Point; a single item of another type rejects the whole
            // list.
            foreach (var input in inputList)
            {
                GH_Point gHPoint = input as GH_Point;
                if(gHPoint == null) { return false; }                       // Returns false if a later input is not a point value
                Point3d pointOut = new Point3d();   
                gHPoint.CastTo<Point3d>(out pointOut);      // Casts input point to grasshopper point
                outputList.Add(pointOut);      
            }
            // Open and closed point lists are both accepted; nothing checks that the first and
            // last points match.
            if (outputList.Count>2)      // Only creates an outer ring with more than two points
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the global plane of the outer ring
        /// </summary>
        void SetGlobalPlane()
        {
            if (RingType == RingType.LINESTRING)        // Handles linestring input
            {
                List<Point3d> LSPoints = RGVertices;    // Sets points as temporary list
                double totalX = 0;
                double totalY = 0;
                double totalZ = 0;

                // Because of the absolute values, a sum is zero only when every vertex has that
                // coordinate exactly zero; there is no tolerance.
                foreach (Point3d pt in LSPoints)
                {
                    totalX += Math.Abs(pt.X);           // Sums up all X values
                    totalY += Math.Abs(pt.Y);           // Sums up all Y values
                    totalZ += Math.Abs(pt.Z);           // Sums up all Z values
                }

                // Order matters when two sums are zero: points all on the Z axis match YZ here
                // before XZ. If no sum is zero the plane stays INVALID, so a ring at z = 5 gets no
                // plane.
                if (totalX == 0)                        // If no values are present on X axis, this implies YZ-Plane
                {
                    GlobalPlane = new GlobalPlane(Coord.YZ);
                }
                else if (totalY == 0)                   // If no values are present on Y axis, this implies XZ-Plane
                {
                    GlobalPlane = new GlobalPlane(Coord.XZ);
                }
                else if (totalZ == 0)                   // If no values are present on Z axis, this implies XY-Plane
                {
                    GlobalPlane = new GlobalPlane(Coord.XY);
                }
            }
            else if (RingType == RingType.CIRCLE)   // Handles Circle
            {
                GlobalPlane globalPlane = new GlobalPlane();

                // Tolerance 0 and planes through the origin: a circle at height 5 lies in none of
                // them. XY is tested first.
                bool isXY = RGCircle.IsInPlane(globalPlane.GlobalXY, 0); // Checks circle against global planes
                bool isXZ = RGCircle.IsInPlane(globalPlane.GlobalXZ, 0);
                bool isYZ = RGCircle.IsInPlane(globalPlane.GlobalYZ, 0);

                if (isXY)   // True if circle normal is parallel to Z axis
                {
                    GlobalPlane = new GlobalPlane(Coord.XY);
                    return;
                }

                if (isXZ)   // True if circle normal is parallel to Y axis
                {
                    GlobalPlane = new GlobalPlane(Coord.XZ);
                    return;
                }

                if (isYZ)   // True if circle normal is parallel to X axis
                {
                    GlobalPlane = new GlobalPlane(Coord.YZ);
                }
            }
            return;
        }
    }
}
