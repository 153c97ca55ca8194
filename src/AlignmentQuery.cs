using Grasshopper.Kernel.Geometry;
using Novapoint.Service.TaskConnector.Features;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Looks up points and tangents on an alignment given as chainage/point pairs. Every lookup
    /// expects the pairs sorted by ascending chainage and at least two entries. List-based calls
    /// write into outputPointList and outputTangentList, one entry per input chainage, in input
    /// order.
    /// </summary>
    public class AlignmentQuery
    {
        List<double> chainageList = new List<double>();                             // External chainage list
        List<KeyValuePair<double,Point3d>> AlignmentGeometry = new List<KeyValuePair<double,Point3d>>();        // Store alignment geometry for external use
        double offsetLength;                                                        // Stores offset length for external use
        double offsetAngle;                                                         // Stores offset angle for external use
        bool boolPerpendicular;                                                     // Stores boolean value for perpendicular offset

        public List<Point3d> outputPointList = new List<Point3d>();                 // Public output list 3D point  / Output out of external use only
        public List<Vector3d>outputTangentList = new List<Vector3d>();              // Public output list Vector 3D / Output out of external use only

        public List<double> ChainageIntervals= new List<double>();                  // Public output chainage intervals list for external use

        public KeyValuePair<double,Point3d>   startPoint;                                    // Public KVP start pair for external use
        public KeyValuePair<double, Point3d> endPoint;                                      // Public KVP end pair for external use
        public Point3d pointOffset;                                                 // Public point offset vector for external use

        public AlignmentQuery() { }                                                 // Constructor

        /// <summary>
        /// Handles a list of chainages to be queried on the alignment
        /// </summary>
        /// <param name="inputAlignmentGeom"> Input alignment geometry </param>
        /// <param name="inputchainage"> Input list of chainages to query </param>
        public void HandleInputChainage(List<KeyValuePair<double, Point3d>> inputAlignmentGeom, List<double> inputchainage)                // Handle external calls for a list of chainage values
        {
            // The output lists are not cleared here, so repeated calls append to earlier results;
            // this includes calls made through SetChainageIntervalPoints. A chainage outside the
            // alignment still adds an entry: the origin point and a zero vector.
            foreach (double chainage in inputchainage)                                          // Compares input alignmt geometry with input chainage values
            {
                Tuple<Point3d, Vector3d>pointVectorTuple=HandleInputChainage(inputAlignmentGeom, chainage);

                outputPointList.Add(pointVectorTuple.Item1);
                outputTangentList.Add(pointVectorTuple.Item2);
            }

        }

        /// <summary>
        /// Overload. Handles one point chainage input
        /// </summary>
        /// <param name="inputAlignmentGeom"> Input alignment Geometry </param>
        /// <param name="inputchainage"> Input chainage </param>
        public Tuple<Point3d,Vector3d> HandleInputChainage(List<KeyValuePair<double, Point3d>> inputAlignmentGeom, double inputchainage)                // Handle external calls for one chainage value for external use
        {
            return GetPointAndVectorOnChainageValue(inputAlignmentGeom, inputchainage);
        }

        /// <summary>
        /// Handles list of chainage inputs with an offset
        /// </summary>
        /// <param name="inputAlignmentGeometry"> Input alignment geometry </param>
        /// <param name="inputChainage"> List of input chainage values to query </param>
        /// <param name="inputoffsetLength"> Offset length</param>
        /// <param name="inputOffsetAngle">Offset angle</param>
        /// <param name="inputperpendicular"> Bool value for perpendicularity</param>
        public void HandleInputChainageWithOffset(List<KeyValuePair<double, Point3d>> inputAlignmentGeometry, List<double> inputChainage, double inputoffsetLength, double inputOffsetAngle, bool inputperpendicular)
        {
            // Clearing first keeps the outputs matched one to one with this call's chainage list.
            outputPointList.Clear();
            outputTangentList.Clear();

            AlignmentGeometry = inputAlignmentGeometry;
            offsetAngle = inputOffsetAngle;
            offsetLength = inputoffsetLength;
            boolPerpendicular = inputperpendicular;

            foreach (double chainageVal in inputChainage)
            {
                Tuple<Point3d, Vector3d> pointWithOffsetAndTanget=HandleInputChainageWithOffset(inputAlignmentGeometry, chainageVal, inputoffsetLength, inputOffsetAngle, inputperpendicular);
                
                outputPointList.Add(pointWithOffsetAndTanget.Item1);
                outputTangentList.Add(pointWithOffsetAndTanget.Item2);
            }
        }

        public Tuple<Point3d, Vector3d> HandleInputChainageWithOffset(List<KeyValuePair<double, Point3d>> inputAlignmentGeometry, double inputChainage, double inputoffsetLength, double inputOffsetAngle, bool inputperpendicular)
        {
            // SetOffsetPoint reads offsetAngle, offsetLength and boolPerpendicular from the fields
            // rather than from parameters, so these must be stored before it is called.
            AlignmentGeometry = inputAlignmentGeometry;
            offsetAngle = inputOffsetAngle;
            offsetLength = inputoffsetLength;
            boolPerpendicular = inputperpendicular;

            Tuple<Point3d, Vector3d> PointOnAlignment = GetPointAndVectorOnChainageValue(inputAlignmentGeometry, inputChainage);
            Point3d offsetPoint = SetOffsetPoint(PointOnAlignment.Item1, PointOnAlignment.Item2);

            // The tangent returned is the one at the alignment point, not at the offset point.
            return new Tuple<Point3d, Vector3d>(offsetPoint, PointOnAlignment.Item2);

        }

        public void SetChainageIntervalPoints(List<KeyValuePair<double, Point3d>> inputAlignmentGeometry, int start, int end, double interval)
        {
            AlignmentGeometry = inputAlignmentGeometry;

            List<double> chainageIntervalList = CreateIntervalList(inputAlignmentGeometry, interval, start, end);

            // ChainageIntervals is replaced on each call, while the point and tangent lists are
            // appended to.
            ChainageIntervals = chainageIntervalList;

            HandleInputChainage(inputAlignmentGeometry, chainageIntervalList);
        }


        /// <summary>
        /// Gets a point and vector from a chanage value on an alignment chaianaged keyvaluepair 
        /// </summary>
        /// <param name="inputAlignmentGeom"> Input alignment geometry </param>
        /// <param name="inputChainage"> Input chainage value</param>
        /// <returns> Tuple containing a 3d point and 3dpoint vector</returns>
        Tuple<Point3d, Vector3d> GetPointAndVectorOnChainageValue(List<KeyValuePair<double, Point3d>> inputAlignmentGeom, double inputChainage)        // Returns corresponding point to input chainage on alignment geometry with tanget vector for 3D polyline
        {
            Point3d endPointEval = new Point3d();

            Point3d pointOut = new Point3d();

            bool boolExactChainageValuePresent = false;

            Tuple<Point3d, Vector3d> pointDirectionPair = new Tuple<Point3d, Vector3d>(new Point3d(),new Vector3d());

            // These locals hide the public startPoint and endPoint fields, which this method
            // leaves untouched.
            KeyValuePair<double, Point3d> startPoint = new KeyValuePair<double, Point3d>();
            KeyValuePair<double, Point3d> middlePoint = new KeyValuePair<double, Point3d>();
            KeyValuePair<double, Point3d> endPoint = new KeyValuePair<double, Point3d>();

            Vector3d tangetVector = new Vector3d();

            bool boolFound = false;

            // The scan stops at the first key not less than the input chainage, so the result
            // depends on ascending order; an unsorted list picks the wrong segment.
            for (int i = 0; i < inputAlignmentGeom.Count; i++)                                    // Iterates through input list
            {
                if (inputAlignmentGeom[i].Key >= inputChainage)                                // Breaks out at first chainage not less than input value
                {
                    // Exact double equality: a chainage that differs from a vertex key only by
                    // rounding takes the interpolation path instead.
                    if (inputAlignmentGeom[i].Key == inputChainage)                              // Compares if values are the same and returns the key pair point
                    {
                        boolExactChainageValuePresent = true;                                   // Sets boolean value for true value in list => prevent 0 value in distance calculation earlier on
                                                                 
                        pointOut = inputAlignmentGeom[i].Value;                                 // Sets output point
                        
                        // Reads entry i-1, so an exact match on the last key needs at least two
                        // entries.
                        if (i == inputAlignmentGeom.Count-1)                                    // Accounts for last value in the list
                        {
                            startPoint = inputAlignmentGeom[i-1];                               // Sets start and end values to generate correct tangent vector
                            endPoint = inputAlignmentGeom[i];
                            tangetVector = GetTangetVector(startPoint.Value, endPoint.Value);   // Gets tangent line vector

                            endPointEval = endPoint.Value;
                        }
                        else if (i>0)                                                           // Accounts for all values in the middle of the list
                        {
                            middlePoint = inputAlignmentGeom[i];

                            startPoint = inputAlignmentGeom[i-1];                               // Sets start and end values to generate correct tangent vector                            
                            endPoint = inputAlignmentGeom[i+1];
                            // At interior vertices the tangent is the mean of the two neighbouring
                            // unit directions, which is shorter than unit length at a bend.
                            tangetVector = GetTangetVector(startPoint.Value, middlePoint.Value, endPoint.Value);

                            endPointEval = middlePoint.Value;                                   // Sets end point for distance evaluation if exact value is not used for output point
                        }
                        else                                                                    // Accounts for the first value in the list
                        {
                            // Reads entry i+1, so an exact match on the first key needs a second
                            // entry. Only the tangent is set; the exact point skips interpolation,
                            // so startPoint can keep its default.
                            tangetVector = GetTangetVector(inputAlignmentGeom[i].Value, inputAlignmentGeom[i+1].Value);
                        }
                        
                    }
                    else if (i == 0)                                                            // Chainage before the first value: not found
                    {
                        // A chainage below the first key leaves boolFound false, so the caller
                        // gets the empty tuple.
                        break;
                    }
                    else
                    {
                        startPoint = inputAlignmentGeom[i - 1];                                 // Sets start point 
                        endPoint = inputAlignmentGeom[i];                                       // Sets end point

                        // Interpolation starts from the previous vertex and runs along the
                        // direction towards the found vertex.
                        endPointEval = startPoint.Value;                                        // Sets start point as base for distance evaluation

                        tangetVector = GetTangetVector(startPoint.Value, endPoint.Value);
                    }
                    boolFound = true;
                    break;
                }
            }

            // Also reached when the chainage is above the last key; the result is then the origin
            // and a zero vector, not null.
            if (!boolFound)         // Return empty tuple if no value was found
            {
                return pointDirectionPair;
            }

            if (!boolExactChainageValuePresent)    // Sets value of chainage is not determined
            {
                // Chainage distance calculation needs chainage values along the line, not the input parameters...
                double startChainage = startPoint.Key;
                // Chainage distance is measured in plan. Example: start key 100, input 110, unit
                // tangent (0.6, 0, 0.8). The plan length is 0.6 and the scalar 16.67, so the point
                // moves 10 in X and 13.33 in Z. The segment therefore needs a nonzero plan length.
                double distanceToNextChainage = inputChainage - startChainage;
                double tangentLength = Math.Sqrt(tangetVector.X * tangetVector.X + tangetVector.Y * tangetVector.Y);
                double scalar = (distanceToNextChainage) / (tangentLength);

                // NDAPI_Point only holds the three scaled components here.
                NDAPI_Point scaledTangent = new NDAPI_Point(scalar * tangetVector.X, scalar * tangetVector.Y, scalar * tangetVector.Z);
                pointOut = new Point3d(endPointEval.X + scaledTangent.X, endPointEval.Y + scaledTangent.Y, endPointEval.Z + scaledTangent.Z);

            }

            pointDirectionPair = new Tuple<Point3d, Vector3d>(pointOut, tangetVector);

            return pointDirectionPair;
           
        }

        /// <summary>
        /// Get tangent vecotor of two 3D points
        /// </summary>
        /// <param name="startPoint"> Input start point</param>
        /// <param name="endPoint">Input end point</param>
        /// <returns> Tangent vector</returns>
        Vector3d GetTangetVector(Point3d startPoint, Point3d endPoint)                                        // Creates tangenent vector of two points
        {
            // The direction is unitized, so the interpolation above always scales a unit vector.
            Line l = new Line(startPoint, endPoint);
            Vector3d tanget = l.Direction;
            tanget.Unitize();
            return tanget;
        }

        /// <summary>
        /// Creates a tangent vector line of three POINT3D values at a given input point
        /// </summary>
        /// <param name="startPoint"> Start point</param>
        /// <param name="middlePoint"> Middle Pont</param>
        /// <param name="endPoint"> End point</param>
        /// <returns> Tangent vector at middle point</returns>
        Vector3d GetTangetVector(Point3d startPoint, Point3d middlePoint, Point3d endPoint)
        {
            Line line1 = new Line(startPoint, middlePoint);
            Line line2 = new Line(middlePoint, endPoint);

            Vector3d v1 = line1.Direction;
            v1.Unitize();
            Vector3d v2 = line2.Direction;
            v2.Unitize();

            // v1 + (v2 - v1) / 2 equals (v1 + v2) / 2. Example: v1 (1,0,0) and v2 (0,1,0) give
            // (0.5, 0.5, 0), length about 0.707; opposite directions give a zero vector.
            Vector3d subtract = Vector3d.Subtract(v2, v1);
            Vector3d divideBy_2 = new Vector3d(subtract.X / 2, subtract.Y / 2, subtract.Z / 2);

            return Vector3d.Add(v1, divideBy_2);
        }

        /// <summary>
        /// Scann input list to find first whole num value
        /// </summary>
        /// <param name="inputAlignmentGeometry">Input list</param>
        /// <returns>First whole num value in list minus decimal</returns>
        int  FindFirstWholeNumber(List<KeyValuePair<double,Point3d>> inputAlignmentGeometry)
        {
            // Adds one, then truncates toward zero: 12.3 gives 13, 12.0 gives 13, and -2.5 gives
            // -1 because % keeps the sign of the dividend.
            double firstValue = inputAlignmentGeometry[0].Key;
                 firstValue += 1; 

            int roundDownValue = Convert.ToInt32(firstValue - firstValue % 1);
            return roundDownValue;

        }

        /// <summary>
        /// Creates a new list containing chainage values of specified intervals along input alignment
        /// </summary>
        /// <param name="inputAlignmentGeometry">Input alignment geometry</param>
        /// <param name="intervalInput">Interval value</param>
        /// <param name="start"> Start point for iteration</param>
        /// <param name="end"> End Point for iteraion</param>
        /// <returns>List of chainage interval values</returns>
        List<double> CreateIntervalList(List<KeyValuePair<double,Point3d>> inputAlignmentGeometry, double intervalInput, int start, int end)
        {
            double startValue = 0;
            double minValueAlignment = inputAlignmentGeometry[0].Key;
            double maxValueAlignment = inputAlignmentGeometry[inputAlignmentGeometry.Count-1].Key;
            double startIntervalValue = start;
            double endIntervalValue = end;

            // start and end are clamped to the first and last keys. On an alignment that begins at
            // 12.4, start 0 becomes 12.4, and later values are 12.4 plus multiples of the interval
            // rather than whole numbers.
            if (start < minValueAlignment)
            {
                startIntervalValue = minValueAlignment;
            }
            if (end > maxValueAlignment)
            {
                endIntervalValue = maxValueAlignment;
            }
       

            startValue += startIntervalValue;
            List<double> tempList = new List<double>();
            // The start value is always the first entry, even when start is above end.
            tempList.Add(startValue);

            // intervalInput must be positive; zero or negative never moves the value past the end,
            // so the loop never ends. The end is included only if repeated addition lands on it
            // exactly: range 0 to 25 with step 10 gives 0, 10, 20.
            while (startValue < endIntervalValue)
            {
                startValue += intervalInput;
                if (startValue >= startIntervalValue && startValue <= endIntervalValue)
                {
                    tempList.Add(startValue);
                }
            }
            return tempList;
        }

        /// <summary>
        /// Sets a offset point from tangent vector and offset values
        /// </summary>
        /// <param name="inputPointOnAlignment"> Input point on alignment line</param>
        /// <param name="tangent">Tangent vector at given point</param>
        /// <returns></returns>
        Point3d SetOffsetPoint(Point3d inputPointOnAlignment, Vector3d tangent)
        {
            Vector3d tangentVector = new Vector3d(tangent);

            // Tangent × Z points to the right of the travel direction in plan: tangent (1,0,0)
            // gives (0,-1,0). A vertical tangent gives a zero cross product.
            Vector3d alignmentPerpend = Vector3d.CrossProduct(tangentVector, new Vector3d(0, 0, 1));
            alignmentPerpend.Unitize();

            // Without the perpendicular flag, the rotation axis is the tangent flattened to plan,
            // so the offset swings in a vertical plane. With it, the axis is the 3D tangent, and
            // the swing plane tilts with the grade.
            if (!boolPerpendicular)
            {
                Vector3d XY = new Vector3d(tangentVector.X, tangentVector.Y, 0);
                tangentVector = new Vector3d(XY);
                tangentVector.Unitize();
            }

            // offsetAngle is given in degrees.
            double angle = offsetAngle * Math.PI / 180;

            Vector3d rotate = new Vector3d(alignmentPerpend);
            // Rotating by the negated angle makes positive angles lift the offset. With tangent
            // (1,0,0), 90 degrees turns (0,-1,0) into (0,0,1), while 0 degrees keeps a level
            // offset to the right.
            rotate.Rotate(-angle, tangentVector);

            // The line runs offsetLength along the rotated direction, so its end point is the
            // offset point.
            Line l = new Line(inputPointOnAlignment, rotate, offsetLength);

            return l.To;         
        }        
    }  
}
