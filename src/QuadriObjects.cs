using Novapoint.Service.TaskConnector;
using Novapoint.Service.TaskConnector.Features;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Abstract class. Base object class for quadri objects
    /// </summary>
    public abstract class CalcBasisObject          // non-instantiable base class for calcBasis
    {
        public QuadriType QuadriType { get; set; }  // sets quadri specific type (SURFACE,LINE,FEATURE)
    }

    /// <summary>
    /// Enum containing global coordinate axis identifiers
    /// </summary>
    public enum Coord
    {
        XY,
        YZ,
        XZ,
        /// <summary>
        /// BASE and TOP have no case in the GlobalPlane constructor, so like INVALID they leave
        /// Plane at its default value.
        /// </summary>
        BASE,
        TOP,
        INVALID
    }

    /// <summary>
    /// Class for storing planes associated with global Coord values
    /// </summary>
    public class GlobalPlane
    {
        public Coord PlaneCoord{get;}                           // Public coord axis identifier with get descriptor only
        public Rhino.Geometry.Plane Plane;                      // Public plane class variable
        public Rhino.Geometry.Plane GlobalXY;                   // Public Global XY-Plane
        public Rhino.Geometry.Plane GlobalYZ;                   // Public Global YZ-Plane
        public Rhino.Geometry.Plane GlobalXZ;                   // Public Global XZ-Plane

        Point3d GlobalZero = new Point3d(0,0,0);                // Global zero point
        Vector3d Xdir = new Vector3d(1,0,0);                   // Global X vector
        Vector3d Ydir = new Vector3d(0,1,0);                   // Global Y vector
        Vector3d Zdir= new Vector3d(0,0,1);                    // Global Z vector

        /// <summary>
        /// Constructor for individual planes
        /// </summary>
        /// <param name="inputCoord"> Input axis coordinate</param>
        public GlobalPlane(Coord inputCoord)        // Constructor for planes outside of class
        {
            PlaneCoord = inputCoord;
            // Only XY, YZ and XZ set Plane; the three global planes below are built for every
            // value.
            switch (inputCoord)
            {
                case Coord.XY:
                    Plane = CreateXY();
                    break;
                case Coord.YZ:
                    Plane= CreateYZ();
                    break;
                case Coord.XZ:
                    Plane = CreateXZ();
                    break;
            }

            GlobalXY = CreateXY();
            GlobalXZ = CreateXZ();
            GlobalYZ = CreateYZ();
        }

        /// <summary>
        /// Constructor for storing Global planes
        /// </summary>
        public GlobalPlane()                                            // Constructor for global planes
        {
            GlobalXY = CreateXY();
            GlobalXZ = CreateXZ();
            GlobalYZ = CreateYZ();
        }

        /// <summary>
        /// Creates Global XY Plane
        /// </summary>
        /// <returns> Rhino Plane</returns>
        Rhino.Geometry.Plane CreateXY()
        {
            Rhino.Geometry.Plane XY = new Rhino.Geometry.Plane(GlobalZero, Xdir, Ydir);
            return XY;
        }

        /// <summary>
        /// Creates Global YZ Plane
        /// </summary>
        /// <returns> Rhino Plane</returns>
        Rhino.Geometry.Plane CreateYZ()
        {
            // The normal is Y × Z = +X.
            Rhino.Geometry.Plane YZ = new Rhino.Geometry.Plane(GlobalZero, Ydir, Zdir);
            return YZ;
        }

        /// <summary>
        /// Creates Global XZ Plane
        /// </summary>
        /// <returns> Rhino Plane</returns>

        Rhino.Geometry.Plane CreateXZ()
        {
            // The normal is X × Z = -Y; mapping this plane to XY sends world Z to Y.
            Rhino.Geometry.Plane XZ = new Rhino.Geometry.Plane(GlobalZero, Xdir, Zdir);
            return XZ;
        }

        /// <summary>
        /// Creates a transform matrix to transform a plane to the global XY-Plane
        /// </summary>
        /// <param name="sourcePlane"> Input source plane</param>
        /// <returns> Transform matrix</returns>
        public Rhino.Geometry.Transform GetTransformToXyMatrix(Rhino.Geometry.Plane sourcePlane)    // Returns transform matrix for plane orientation
        {
            // Maps the source plane's origin and axes onto GlobalXY; for example, GlobalXZ sends
            // (3,0,4) to (3,4,0).
            Grasshopper.Kernel.Types.Transforms.Orientation ToXYOrientation = new Grasshopper.Kernel.Types.Transforms.Orientation(sourcePlane, GlobalXY);
            Rhino.Geometry.Transform ToXYTransfomMatrix = ToXYOrientation.ToMatrix();
            return ToXYTransfomMatrix;
        }
    }

    /// <summary>
    /// Class responsible for sorting input features for use in translating to quadri objects
    /// </summary>
    public class NTCFeaturePrioritation
    {
        // Declear local variables
        List<KeyValuePair<int, QuadriFeature>> TempOutputFeatures = new List<KeyValuePair<int, QuadriFeature>>();
        List<QuadriFeature> inputFeatures = new List<QuadriFeature>();
        /// <summary>
        /// List order is the call priority. Reference link lines come first, then polygon surfaces.
        /// Polygon lines follow, then no-clipping features, each only for a parent id not yet
        /// present.
        /// </summary>
        public List<CalcBasisObject> FinalOutputFeatures { get; private set; }
        List<KeyValuePair<int,QuadriFeature>> NoClippingFeatures = new List<KeyValuePair<int, QuadriFeature>>();
        List<KeyValuePair<int,QuadriFeature>> RefLinkFeatures = new List<KeyValuePair<int, QuadriFeature>>();
        List<KeyValuePair<int,QuadriFeature>> PolygonFeatures = new List<KeyValuePair<int,QuadriFeature>>();

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="inputList"> Takes in list of CalcBasisObjects but sorts for only valid Quadri Commands. May be extended in the future.</param>
        public NTCFeaturePrioritation(List<CalcBasisObject>inputList)
        {
            // Sorts input list for input features, may be extended in the future with conditional logic
            foreach (CalcBasisObject calcBasisObject in inputList)
            {
                // Only QuadriFeature items with NoClipping, ReferenceLink or PolygonOnlyPlan reach
                // the output; everything else is dropped. Each is keyed by its parent feature id,
                // which groups the lines and surfaces of one parent.
                if (calcBasisObject is QuadriFeature calcBasisInputFeature)        // Check Quadri features for clipping mode keys
                {
                    switch (calcBasisInputFeature.ClippingMode)
                    {
                        case Task.ClippingMode.NoClipping:
                            NoClippingFeatures.Add(new KeyValuePair<int, QuadriFeature>(calcBasisInputFeature.GetParentFeature().Id, calcBasisInputFeature)); // Extends the no clipping list
                            break;

                        case Task.ClippingMode.ReferenceLink:
                            RefLinkFeatures.Add(new KeyValuePair<int, QuadriFeature>(calcBasisInputFeature.GetParentFeature().Id, calcBasisInputFeature));  // Extends the reference link list
                            break;

                        case Task.ClippingMode.PolygonOnlyPlan:
                            PolygonFeatures.Add(new KeyValuePair<int, QuadriFeature>(calcBasisInputFeature.GetParentFeature().Id, calcBasisInputFeature));          // Extends the polygon list
                            break;
                        default:
                            break;
                    }
                }
            }

            // SortInput creates FinalOutputFeatures, so it must run before SetFinalOutput; the
            // reverse order would hit a null list.
            SortInput();                // Sort input method
            SetFinalOutput();           // Sets final output
        }

        /// <summary>
        /// Sorts input features into list for prioritizing quadri calls
        /// </summary>
        void SortInput()
        {
            FinalOutputFeatures = new List<CalcBasisObject>();

            foreach (KeyValuePair<int, QuadriFeature> pair in RefLinkFeatures)          // Querys for all RefLink Features
            {   
                // Reference link features of any type other than LINE are dropped.
                if (pair.Value.QuadriType==QuadriType.LINE)                             // Adds reference link features to output list
                {
                    TempOutputFeatures.Add(pair);   // Start adding to output feature list (Highest Priority)              
                }
            }

            List<KeyValuePair<int, QuadriFeature>> PolyLineFeatures = new List<KeyValuePair<int, QuadriFeature>>();    // Temoporary list for polygon lines

            foreach (KeyValuePair<int, QuadriFeature> pair in PolygonFeatures)          // Query for only polygon surfaces and lines and adds them to the output list
            {
                // Polygon features that are neither SURFACE nor LINE are dropped.
                if (pair.Value.QuadriType == QuadriType.SURFACE)
                {
                    TempOutputFeatures.Add(pair);
                }
                if (pair.Value.QuadriType==QuadriType.LINE)                             // Adds temp link lines for later query
                {
                    PolyLineFeatures.Add(pair);
                }
            }

            List<int> SetDifferenceIntersections = new List<int>();             // Creates a temporary set difference variable for storing polyline ids present and doesnt exist in surfaces output list

            foreach (KeyValuePair<int, QuadriFeature> polygonLine in PolyLineFeatures)    // Query comparing ids present in the polytline but not in the surface list
            {
                // The test is against everything output so far, so a polygon line is also skipped
                // when a reference link line shares its parent id. The Contains test keeps each id
                // once; without it, FindAll below would add the same lines again for each
                // duplicate.
                if (TempOutputFeatures.Any(a => a.Key==polygonLine.Key)==false && SetDifferenceIntersections.Contains(polygonLine.Key)==false)        
                {   
                    SetDifferenceIntersections.Add(polygonLine.Key);
                }
            }

            foreach (int id in SetDifferenceIntersections)                          // Queries ids for features without surfaces
            {
                // All lines of one parent are added together, grouped in the order the ids were
                // first seen.
                foreach (KeyValuePair<int, QuadriFeature> pair in PolyLineFeatures.FindAll(a => a.Key==id))      // Only adds unique entities with no surface
                {
                    TempOutputFeatures.Add (pair);
                }
            }

          // Making to sure that matching No Clippibg line and Surface features are only called once
            List<int> noClippingWithNoSurface = new List<int>();                        // COntains ids of no clipping features with no existing surface

            foreach (KeyValuePair<int, QuadriFeature> noClipPair in NoClippingFeatures)
            {
                // Any type passes here, so a no-clipping surface and line of the same parent are
                // both added, but only when no earlier group used that id.
                if (TempOutputFeatures.Any(a => a.Key == noClipPair.Key) == false && noClippingWithNoSurface.Any(a=>a== noClipPair.Key) == false)    // Breaks if theres any ids in current output, and previous iterations (for robustness)
                noClippingWithNoSurface.Add(noClipPair.Key);
            }

            foreach (int id in noClippingWithNoSurface)
            {
                foreach (KeyValuePair<int, QuadriFeature> pair in NoClippingFeatures.FindAll(a => a.Key == id))
                {
                    TempOutputFeatures.Add(pair);
                }
            }
        }

        /// <summary>
        /// Sets final sorted output features list
        /// </summary>
        void SetFinalOutput()           // Sets the temporary output features as the permanent output feature list
        {
            // TempOutputFeatures order is kept unchanged.
            foreach (KeyValuePair<int,QuadriFeature> pair in TempOutputFeatures)
            {
                FinalOutputFeatures.Add(pair.Value);
            }
        }        
    }
}
