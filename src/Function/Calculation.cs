using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino.Geometry;
using Novapoint.Service.TaskConnector;
using Vianova.Novapoint.Service.Geometry;
using Point = Rhino.Geometry.Point;
using Line = Rhino.Geometry.Line;
using Image = System.Drawing.Image;
using Rhino;

namespace Quadri_Grasshopper_Connector
{
    public static class Calculation
    {
        /// <summary>
        /// GetRhinoTasksTree and GetLeafTasks read CommonAttributes.RhinoTag directly, so setting
        /// this property does not affect them.
        /// </summary>
        public static string RHINOTAG { get; set; } = CommonAttributes.RhinoTag;
        public static Task GetRhinoTasksTree()
        {
            return TaskConnectionManager.GetGeneralDesignTasks(CommonAttributes.RhinoTag, false);
        }

        public static Tuple<List<CalcBasisObject>, List<CalcBasisObject>, List<CalcBasisObject>> GetAndSortTaskFeaturesFromTask(GeneralDesignTask inputCurrentTask, List<string> namePropertyExprList, out List<string> err)
        {
            err = new List<string>();
            var polygonFeatures = new List<Feature>();
            var lineFeatures = new List<Feature>();
            var allFeatures = new List<Feature>();
            var featuresToSort = new List<CalcBasisObject>();
            var alignmentFeatures = new List<CalcBasisObject>();
            //Fetch features
            try
            {
                allFeatures = inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.NDAPI_QL_All_CalcBasis);
            }
            catch (Exception e)
            {
                err.Add("Warning: Failed to get features from task. \n Quadri: " + e.Message);
            }
            // Each query has its own try block, so one that throws leaves only its own list empty
            // and the other lists are still processed.
            try
            {
                polygonFeatures = inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.NDAPI_QL_Surfaces_CalcBasis);
            }
            catch (Exception ex)
            {
                err.Add($"Warning: Ran into unexpected problem when retrieving polygon query features. \nMessage: " +
                        ex.Message);
            }
            try
            {
                lineFeatures = inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.NDAPI_QL_Lines_CalcBasis);
            }
            catch (Exception ex)
            {
                err.Add($"Warning: Ran into unexpected problem. \nMessage: " + ex.Message);
            }

            if (allFeatures != null)
            {
                foreach (var feature in allFeatures)
                {
                    // Only non-empty multi-geometries are unpacked. Alignments are kept apart from
                    // the other features and are not passed to the prioritisation.
                    if (feature.Geometry is NDAPI_MultiGeometry { Geometries.Count: > 0 } multiGeometry)
                    {
                        var tempList = new List<CalcBasisObject>();
                        var errTempBuilder = new StringBuilder();
                        QuadriMultiGeometry.UnpackMultiGeometry(multiGeometry, feature, inputCurrentTask,
                            Task.ClippingMode.NDAPI_QL_All_CalcBasis, ref tempList, ref errTempBuilder);
                        var alignments = tempList.Where(e => e.QuadriType == QuadriType.ALIGNMENT).ToList();
                        var otherFeatures = tempList.Where(e => e.QuadriType != QuadriType.ALIGNMENT).ToList();
                        featuresToSort.AddRange(otherFeatures);
                        alignmentFeatures.AddRange(alignments);
                        if (errTempBuilder.Length > 0)
                        {
                            err.Add(errTempBuilder.ToString());
                        }
                    }
                }
            }

            if (lineFeatures != null)
            {
                foreach (var line in lineFeatures)
                {
                    // Only the first geometry is used. A line feature whose first geometry is not
                    // a polyline is skipped without any warning.
                    if (line.Geometry is not NDAPI_MultiGeometry multiGeometry || multiGeometry.Geometries.Count == 0)
                    {
                        err.Add(
                            $"Warning: Invalid geometry. Feature with id: {line.Id} not imported.");
                    }
                    else if (multiGeometry[0] is NDAPI_Polyline polyline)
                    {
                        var tempfeature = new QuadriFeature(QuadriType.LINE, inputCurrentTask, line,
                            polyline, Task.ClippingMode.NDAPI_QL_Lines_CalcBasis);
                        featuresToSort.Add(tempfeature);

                    }
                }
            }
            if (polygonFeatures != null)
            {
                foreach (var polygon in polygonFeatures)
                {
                    if (polygon.Geometry is NDAPI_MultiGeometry multiGeometry &&   multiGeometry.Geometries.Count!=0)
                    {
                        // Only the first geometry decides the type here. A TIN becomes SURFACE and
                        // a polyline becomes POINT.
                        if (multiGeometry[0] is NDAPI_TinSurface tinSurface)
                        {
                            var tempfeature = new QuadriFeature(QuadriType.SURFACE, inputCurrentTask, polygon, tinSurface,
                                Task.ClippingMode.NDAPI_QL_Surfaces_CalcBasis);
                            featuresToSort.Add(tempfeature);
                        }
                        else if (multiGeometry[0] is NDAPI_Polyline polyline)
                        {
                            var tempfeature = new QuadriFeature(QuadriType.POINT, inputCurrentTask, polygon, polyline,
                                Task.ClippingMode.NDAPI_QL_Surfaces_CalcBasis);
                            featuresToSort.Add(tempfeature);
                        }

                    }
                }
            }
            //Sort features
            List<CalcBasisObject> sortedFeatures = new NTCFeaturePrioritation(featuresToSort).FinalOutputFeatures;
            // The attribute query runs only when names are requested, and it runs once for all of
            // them. Only the prioritised output list gets the attributes, not featuresToSort.
            if (namePropertyExprList.Count > 0)
            {
                var featsWithAttributes = inputCurrentTask.CalculationBasisQuery.GetResultFeaturesWithAttributesAsStrings();
                if (alignmentFeatures.Count > 0)
                {
                    foreach (var name in namePropertyExprList)
                    {
                        AddNeededAttributesToFeatures(alignmentFeatures, featsWithAttributes, name);
                    }
                }
                if (sortedFeatures.Count > 0)
                {
                    foreach (var name in namePropertyExprList)
                    {
                        AddNeededAttributesToFeatures(sortedFeatures, featsWithAttributes, name);
                    }
                }
            }
            // The returned tuple holds, in this order: alignments, prioritised features, and
            // calculation-basis tasks.
            var tasks = GetCalcBasisTasks(inputCurrentTask);
            return new Tuple<List<CalcBasisObject>, List<CalcBasisObject>, List<CalcBasisObject>>(alignmentFeatures, sortedFeatures, tasks);
        }

        private static void AddNeededAttributesToFeatures(List<CalcBasisObject> targetFeatures, FeatureSet featuresWithAttributes, string propertyNameExpr)
        {
            foreach (var feature in targetFeatures)
            {
                if (feature is QuadriFeature quadriFeature)
                {
                    bool hasFound = false;
                    for (var i = 0; i < featuresWithAttributes.Count; i++)
                    {
                        var withProps = featuresWithAttributes[i];
                        // Features are matched through their parent feature's Id, and only the
                        // first matching record and the first matching key are used.
                        if (withProps.Id == quadriFeature.GetParentFeature().Id)
                        {
                            for (var j = 0; j < withProps.Attributes.Count; j++)
                            {
                                var withProp = withProps.Attributes[j];
                                if (withProp.Key == propertyNameExpr)
                                {
                                    // A value that is already present is never overwritten.
                                    if (!quadriFeature.AttributesAsDict.ContainsKey(withProp.Key))
                                    {
                                        quadriFeature.AttributesAsDict.Add(withProp.Key, withProp.Value);
                                    }
                                    hasFound = true;

                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // Every requested name ends up as a key on every feature, with an empty string
                    // when no value was found.
                    if (!hasFound && !quadriFeature.AttributesAsDict.ContainsKey(propertyNameExpr))
                    {
                        quadriFeature.AttributesAsDict.Add(propertyNameExpr, string.Empty);
                    }
                }
            }
        }

        public static List<CalcBasisObject> GetCalcBasisTasks(GeneralDesignTask inputTask)
        {
            var tasks = new List<CalcBasisObject>();
            foreach (var calcBasisTask in inputTask.CalculationBasisQuery.SelectedTasks)
            {
                tasks.Add(new QuadriTask(calcBasisTask));
            }
            return tasks;
        }

        /// <summary>
        /// The tree is walked depth first. inputLeafPath is shared by ref across all levels, and
        /// leafTasks must not be null.
        /// </summary>
        public static void GetLeafTasks(Task taskTree, ref Dictionary<string, KeyValuePair<string, Task>> leafTasks,
            ref string inputLeafPath)
        {
            if (leafTasks == null)
            {
                throw new ArgumentNullException(nameof(leafTasks));
            }

            foreach (var child in taskTree.ChildTasks)
            {
                // A task counts as a leaf only if it has no children and carries the Rhino tag. It
                // is stored under its GUID together with the path of its parent folders.
                // Dictionary.Add throws if the same GUID appears twice.
                if (child.ChildTasks.Count == 0 &&
                    child.GetProperty("EXTERNAL_SYSTEM_TAG") == CommonAttributes.RhinoTag)
                {
                    //base case
                    leafTasks.Add(Convert.ToString(child.GUID),
                        new KeyValuePair<string, Task>(inputLeafPath, child));
                    continue;


                }
                inputLeafPath = $"{inputLeafPath}{child.Name}/";
                GetLeafTasks(child, ref leafTasks, ref inputLeafPath);
                // This removes exactly the "name/" that was appended before the recursion.
                // Example: "A/" becomes "A/B/" (length 4), and Remove(4 - 1 - 1) gives back "A/".
                // It only works because every recursive call also restores the path before
                // returning.
                var leftIndex = inputLeafPath.Length - child.Name.Length - 1;
                inputLeafPath = inputLeafPath.Remove(leftIndex);
            }
        }

        public static bool PerformExport(List<QuadriObjectCommon> inputList, bool showConversionRules,
            ref QuadriDesignTask inputTask, out string errorTop)
        {
            errorTop = "";
            var tempFeatures = CreateInputFeatures(inputList, inputTask, out string firstError);
            // The creation message is always added, even when it is empty. Only a failed insertion
            // makes the method return false.
            errorTop += "Create input features message: " + firstError + ".\n";
            if (!InsertFeaturesInTask(tempFeatures, showConversionRules, inputTask, out string e))
            {
                errorTop += e + "\n";
                return false;
            }
            return true;
        }

        public static List<Feature> CreateInputFeatures(List<QuadriObjectCommon> inputList, QuadriDesignTask inputTask,
                                                        out string error)
        {
            error = "";
            var outputList = new List<Feature>();
            var textureList = new List<QuadriTexture>();
            foreach (var quadriObject in inputList)
            {
                if (quadriObject.QuadriType == QuadriType.TEXTURE)
                {
                    // An object typed as TEXTURE that is not a QuadriTexture is dropped.
                    if (quadriObject is QuadriTexture quadriText)
                    {
                        textureList.Add(quadriText);
                    }
                }
                else
                {
                    outputList.Add(quadriObject.GetFeature());
                }
            }

            // Only handle textures when the installed version supports them
            if (TextureHandlingVersionCheck())
            {
                var textureFeatures = HandleTextures(inputTask, textureList, out string e);
                error += e + "\n";
                outputList.AddRange(textureFeatures);
            }

            return outputList;

        }
        private static List<Feature> HandleTextures(QuadriDesignTask inputTask, List<QuadriTexture> textureList, out string textureHandlingError)
        {
            string tempError;
            textureHandlingError = "";
            var outputList = new List<Feature>();
            var textures = new QuadriTextureTask(inputTask, textureList);
            string generalError = "";
            // The texture task is created only when there are textures. A texture that fails to
            // instantiate is reported, and the others still go on.
            if (textureList.Count != 0 && textures.InstantiateTextureTask(out generalError))
            {
                tempError = "";
                textures.QuadriTextures.ForEach(e =>
                {
                    if (e.InstantiateFeature(out string textureError))
                    {
                        outputList.Add(e.GetFeature());
                    }
                    else
                    {
                        tempError += textureError + "\n";
                    }

                });
                textureHandlingError += tempError + "\n";
            }
            textureHandlingError += generalError;

            return outputList;
        }
        /// <summary>
        /// Versioncheck to run texturehandling
        /// </summary>
        /// <returns></returns>
        public static bool TextureHandlingVersionCheck()
        {

            TaskConnectionManager.VersionNumberCheckFlag(false);
            TaskConnectionManager.VersionNumber(out var version, out _);
            // A version that cannot be read counts as unsupported.
            if (version == null || version.Major < 22)
            {
                return false;
            }

            return true;
        }
        public static bool InsertFeaturesInTask(List<Feature> inputList, bool showConversionRules, QuadriDesignTask inputTask, out string error)
        {
            error = "";
            // All child tasks are deleted before the session starts, so earlier results are gone
            // even if creating the new features fails below.
            inputTask.NTCDesignTask.Delete(Task.DeleteMode.DeleteChildTasks);
            var session = new Session();
            session.StartSession(inputTask.NTCDesignTask);
            try
            {
                // The first feature that throws stops the loop. Features created before it stay in
                // the session, which is then ended.
                foreach (Feature feature in inputList)
                {
                    inputTask.NTCDesignTask.CreateFeature(session, feature);
                }
            }
            catch (Exception e)
            {
                if (session == null)
                {
                    error = "Session object is null after creating task result features. \nException message: " + e.Message;
                    return false;
                }
                try
                {
                    session.EndSession();
                }
                catch (Exception eSessions)
                {
                    error = "ERROR: Unexpected error when ending session after . \nException message: " + eSessions.Message;
                    return false;
                }

                error = "ERROR: Unexpected error when creating task result features. \nException message: " + e.Message;
                return false;
            }

            //Conversion rules
            try
            {
                if (showConversionRules)
                {
                    session.ShowConversionRuleEditor();
                }
            }
            catch (Exception e)
            {
                if (session == null)
                {
                    error = "Session object is null when attempting to show the Conversion rule editor. \nException message: " + e.Message;
                    return false;
                }
                try
                {
                    session.EndSession();
                }
                catch (Exception eSessions)
                {
                    error = "ERROR: Unexpected error when ending session after attempting to show the Conversion rule editor. \nException message: " + eSessions.Message;
                    return false;
                }
                return true;
            }

            try
            {
                session.EndSession();
            }
            catch (Exception e)
            {
                error = "ERROR: Unexpected error when ending session. \nException message: " + e.Message;
                return false;
            }

            return true;
        }
        public static Mesh MeshFromBrep(Brep inputBrep, MeshingParameters meshingParameters = null)
        {
            // Return null if input brep is null
            if (inputBrep == null)
                return null;
            
            // Use fast mesh parameters and closed object postprocessing if used parameters were null
            var parameters = meshingParameters ?? MeshingParameters.FastRenderMesh;
            // When parameters are passed in, this flag is set on the caller's object itself, not
            // on a copy.
            parameters.ClosedObjectPostProcess = true;
            
            // The brep is meshed around the origin and moved back afterwards. Large world
            // coordinates would otherwise pass through the mesher and the mesh's default
            // single-precision vertex storage.
            Vector3d centerVec = new Vector3d(inputBrep.GetBoundingBox(true).Center);
            Brep brepClone = inputBrep.DuplicateBrep();
            brepClone.Transform(Transform.Translation(-centerVec));
            Mesh[] meshes = Mesh.CreateFromBrep(brepClone, parameters);

            // Return null if mesh is null
            if (meshes == null || meshes.Length == 0)
                return null;
            Mesh jointedMesh = new Mesh();
            jointedMesh.Append(meshes);
            // An angle tolerance of π welds every edge regardless of crease angle, so the joined
            // pieces share vertices and get smooth normals.
            jointedMesh.Weld(Math.PI);
            jointedMesh.Compact();
            jointedMesh.UnifyNormals();
            jointedMesh.RebuildNormals();
            // Double precision must be switched on before the translation back, otherwise the
            // restored large coordinates would be rounded to single precision.
            jointedMesh.Vertices.UseDoublePrecisionVertices = true;
            jointedMesh.Transform(Transform.Translation(centerVec));
            return jointedMesh;
        }
        public static bool CreateSurfaceBoundedSolidFromMesh(Mesh inputMesh,UnitSystem currentUnitSystem,  ref NDAPI_BoundedSolid outputSolid)
        {
            var boundaries = GetBoundarySurfacesFromClosedMesh(inputMesh, currentUnitSystem);
            if (boundaries.Count == 0)
            {
                return false;
            }

            var boundedSolid = new NDAPI_BoundedSolid();
            foreach (var boundary in boundaries)
            {
                boundedSolid.AddBoundary(boundary as NDAPI_TinSurface);
            }
            outputSolid = boundedSolid;
            return true;
        }

        public static List<NDAPI_Surface> GetBoundarySurfacesFromClosedMesh(Mesh closedMesh,UnitSystem currentUnitSystem)
        {
            
            closedMesh.Vertices.UseDoublePrecisionVertices = true;
            var temp = CreateTinSurfaceFromMesh(closedMesh, currentUnitSystem);
            // The whole closed mesh becomes one TIN surface, so this list always has exactly one
            // entry.
            return new List<NDAPI_Surface>() { temp.GetFeature().Geometry as NDAPI_TinSurface };
        }
        public static QuadriSurface CreateTinSurfaceFromMesh(Mesh inputMesh, UnitSystem currentUnitSystem)
        {
            var points = new List<NDAPI_Point>();
            inputMesh.Vertices.UseDoublePrecisionVertices = true;
            
            foreach (Point3d point in inputMesh.Vertices.ToPoint3dArray())
            {
                // Rhino points are converted to meters here. The reverse conversions below turn
                // meters back into the current unit system.
                points.Add(UnitConverter.ConvertPointToMeter(point,currentUnitSystem));
            }

            List<uint> indices = new List<uint>();
            foreach (var face in inputMesh.Faces)
            {
                if (face.IsTriangle)
                {
                    indices.Add((uint)face.A);
                    indices.Add((uint)face.B);
                    indices.Add((uint)face.C);
                }
                else
                {
                    // A quad A-B-C-D is split into the triangles A-B-C and A-C-D.
                    indices.Add((uint)face.A);
                    indices.Add((uint)face.B);
                    indices.Add((uint)face.C);
                    indices.Add((uint)face.A);
                    indices.Add((uint)face.C);
                    indices.Add((uint)face.D);
                }
            }


            // GetNakedEdges returns null for a closed mesh. In that case the outer ring is built
            // from all the vertices.
            Polyline[] nakedEdges = inputMesh.GetNakedEdges();
            var nakedEdgePoints = new List<NDAPI_Point>();

            // Set bounded surface properties i linestring form
            var boundedSurface = new NDAPI_BoundedSurface();
            NDAPI_TinSurface temp;
            if (nakedEdges != null)
            {
                foreach (var edge in nakedEdges)
                {
                    // Only the first naked-edge polyline is used, because the loop breaks after
                    // it. Taking SegmentCount points leaves out the final point, which for a
                    // closed loop is the repeat of the start.
                    for (int j = 0; j < edge.SegmentCount; j++)
                    {
                        nakedEdgePoints.Add(UnitConverter.ConvertPointToMeter(edge[j],currentUnitSystem));
                    }
                    break;
                }

                boundedSurface.OuterRing = new NDAPI_LineString()
                {
                    Points = nakedEdgePoints
                };
                temp = new NDAPI_TinSurface()
                { Boundary = boundedSurface, Indexes = indices, Vertexes = points };
            }
            else
            {
                boundedSurface.OuterRing = new NDAPI_LineString()
                {
                    Points = points
                };
                temp = new NDAPI_TinSurface()
                { Boundary = boundedSurface, Indexes = indices, Vertexes = points };
            }

            return new QuadriSurface(temp);
        }
        public static Mesh ConvertTinSurfaceToMesh(NDAPI_TinSurface inputTinSurface, UnitSystem inputCurrentUnitSystem)
        {
            var vertices = inputTinSurface.Vertexes;
            var indices = inputTinSurface.Indexes;
            var mesh = new Mesh();
            foreach (var point in vertices)
            {
                Point3d tempPoint = UnitConverter.ConvertPointFromMeter(point, inputCurrentUnitSystem);
                mesh.Vertices.Add(tempPoint);
            }

            // Indexes is read as consecutive triples, so its count has to be a multiple of three.
            for (int i = 0; i < indices.Count; i += 3)
            {
                mesh.Faces.AddFace((int)indices[i], (int)indices[i+1], (int)indices[i+2]);
            }

            mesh.UnifyNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Normals.ComputeNormals();
            mesh.Compact();
            return mesh;
        }
        public static Mesh ConvertBoundedSurfaceToMesh(NDAPI_BoundedSurface inputBoundedSurface,UnitSystem inputCurrentUnitSystem)
        {
            // Mesher för trianglar
            Mesh mymesh = new Mesh();
            bool trianguleringsuccess = false;
            Vianova.Novapoint.Service.TriangleSet triangleSet = new Vianova.Novapoint.Service.TriangleSet();
            try
            {
                triangleSet = GeometryHelper.Triangulate(inputBoundedSurface);
                trianguleringsuccess = true;
            }
            catch
            {
                trianguleringsuccess = false;
            }
            if (trianguleringsuccess)
            {
                var vertices = triangleSet.Vertices;
                var indices = triangleSet.Indexes;
                foreach (var point in vertices)
                {
                    Point3d tempPoint = UnitConverter.ConvertPointFromMeter(point, inputCurrentUnitSystem);
                    mymesh.Vertices.Add(tempPoint);
                }

                for (int i = 0; i < indices.Count; i += 3)
                {
                    mymesh.Faces.AddFace((int)indices[i], (int)indices[i + 1], (int)indices[i + 2]);
                }


            }
            else //alternativ för Planarybes
            {
                NDAPI_Polyline convertedPoly = inputBoundedSurface.OuterRing as NDAPI_Polyline;
                var lines = new List<Line>();
                // The last vertex is never read. On the final pass (i == Count - 2) the segment
                // closes back to vertex 0 instead. For five vertices this gives the segments 0-1,
                // 1-2, 2-3 and 3-0.
                for (int i = 0; i < convertedPoly.Vertices.Count - 1; i++)
                {

                    Point3d tempPoint3d = new Point3d();
                    Point3d tempPoint3d2 = new Point3d();

                    if (i == convertedPoly.Vertices.Count - 2)
                    {
                        tempPoint3d = UnitConverter.ConvertPointFromMeter(convertedPoly.Vertices[i], inputCurrentUnitSystem);
                        tempPoint3d2 = UnitConverter.ConvertPointFromMeter(convertedPoly.Vertices[0], inputCurrentUnitSystem);
                    }
                    else
                    {
                        tempPoint3d = UnitConverter.ConvertPointFromMeter(convertedPoly.Vertices[i], inputCurrentUnitSystem);
                        tempPoint3d2 = UnitConverter.ConvertPointFromMeter(convertedPoly.Vertices[i + 1], inputCurrentUnitSystem);
                    }

                    lines.Add(new Line(tempPoint3d, tempPoint3d2));
                }

                var polyCurve = new PolyCurve();
                foreach (var line in lines)
                {
                    polyCurve.Append(line);
                }
                
                foreach (var srf in Brep.CreatePlanarBreps(polyCurve, 0.001))
                {
                    var mesh = MeshFromBrep(srf, MeshingParameters.FastRenderMesh);
                    if (mesh != null)
                    {
                        mymesh.Append(mesh);
                    }

                }
            }
            
            return mymesh;
        }
        public static Mesh ConvertBoundedSolidToMeshes(NDAPI_BoundedSolid inputSolid, UnitSystem inputCurrentUnitSystem)
        {
            // just a list of meshes keeping track of triangles from each tinsurface boundary
            List<Mesh> meshes = new List<Mesh>();
            Mesh mesh = new Mesh();
            foreach (var boundary in inputSolid.Boundaries)
            {
                if (boundary is NDAPI_TinSurface tinSurface)
                {
                    var myMesh = ConvertTinSurfaceToMesh(tinSurface, inputCurrentUnitSystem);
                    meshes.Add(myMesh);
                }
                else if (boundary is NDAPI_BoundedSurface boundedSurface)
                {
                    // Bounded surfaces that carry a texture are not meshed, and boundaries of any
                    // other type are ignored.
                    if (boundedSurface.Texture == null)
                    {
                        var mymesh = ConvertBoundedSurfaceToMesh(boundedSurface,inputCurrentUnitSystem);
                        meshes.Add(mymesh);
                    }
                }

            }
            mesh.Append(meshes);
            mesh.UnifyNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Normals.ComputeNormals();
            
            // This closes gaps between the separately meshed boundary pieces that are within 0.001
            // in the mesh's current units.
            mesh.HealNakedEdges(0.001d);
            
            return mesh;
        }
        /// <summary>
        /// Returns a render mesh from inputFeature object if the feature is a BoundedSolid, TinSurface or GridSurface
        /// </summary>
        /// <param name="inputFeature"></param>
        /// <returns></returns>
        public static Mesh GetMeshFromSolidNTCFeature(QuadriFeature inputFeature,UnitSystem inputCurrentUnitSystem)
        {
            // For any other type, or a geometry that does not cast, the result is an empty mesh
            // rather than null.
            Mesh returnedMesh = new Mesh();
            // if type is closed mesh
            if (inputFeature.QuadriType== QuadriType.BOUNDEDSOLID)
            {
                var convertedFeature = inputFeature.Geometry as NDAPI_BoundedSolid;
                if (convertedFeature != null)
                {
                    returnedMesh= ConvertBoundedSolidToMeshes(convertedFeature, inputCurrentUnitSystem);
                }
            }
            else if (inputFeature.QuadriType == QuadriType.SURFACE)
            {
                var convertedFeature = inputFeature.Geometry as NDAPI_TinSurface;
                if (convertedFeature != null)
                {
                    returnedMesh= ConvertTinSurfaceToMesh(convertedFeature,inputCurrentUnitSystem);
                }
                else
                {
                    var temp = inputFeature.Geometry as NDAPI_GridSurface;
                    if (temp != null)
                    {
                        returnedMesh = GetGridCoordinates(temp,inputCurrentUnitSystem);
                    }
                }

            }
            return returnedMesh;
        }
        public static Mesh GetMeshFromOpenSolidFeature(QuadriFeature inputQuadriSurfaceFeature, UnitSystem inputCurrentUnitSystem)
        {
            Mesh mesh = new Mesh();
            if (inputQuadriSurfaceFeature.QuadriType == QuadriType.SURFACE || inputQuadriSurfaceFeature.QuadriType == QuadriType.BOUNDEDSOLID)
            {
                mesh = GetMeshFromSolidNTCFeature(inputQuadriSurfaceFeature, inputCurrentUnitSystem);
            }
            else if (inputQuadriSurfaceFeature.QuadriType ==QuadriType.EXTRUSION)
            {
                var convertedSolid = inputQuadriSurfaceFeature.Geometry as NDAPI_ExtrusionSolid;
                if (convertedSolid != null)
                {
                    Vianova.Novapoint.Service.TriangleSet triangleSet;
                    try
                    {
                        triangleSet = GeometryHelper.Tesselate(convertedSolid, true, 0.01);
                    }
                    catch (Exception)
                    {
                        // Null is returned only when tessellation throws. Every other path returns
                        // a mesh, which may be empty.
                        return null;
                    }
                    var vertices = triangleSet.Vertices;
                    var indices = triangleSet.Indexes;
                    foreach (var point in vertices)
                    {
                        Point3d tempPoint = UnitConverter.ConvertPointFromMeter(point, inputCurrentUnitSystem);
                        mesh.Vertices.Add(tempPoint);
                    }

                    for (int i = 0; i < indices.Count; i += 3)
                    {
                        mesh.Faces.AddFace((int)indices[i], (int)indices[i + 1], (int)indices[i + 2]);
                    }
                }
            }

            mesh.UnifyNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Normals.ComputeNormals();
            mesh.Compact();

            return mesh;
        }
        public static bool ConvertClosedMesh(Mesh inputMesh, UnitSystem currentUnitSystem, out  NDAPI_BoundedSolid outSolid)
        {
            // outSolid stays null whenever the conversion does not succeed.
            outSolid = null;
            NDAPI_BoundedSolid returnedSolid = new NDAPI_BoundedSolid();
            if (CreateSurfaceBoundedSolidFromMesh(inputMesh, currentUnitSystem, 
                                                  ref returnedSolid) &&returnedSolid!=null)
            {
                outSolid = returnedSolid;
                return true;
            }

            return false;

        }
        /// <summary>
        /// Returns a mesh based on GridSurface featurre from NTC
        /// </summary>
        /// <param name="inputGridSurface"></param>
        /// <param name="currentUnitSystem"></param>
        /// <returns>Quadri mesh based on grid</returns>
        public static Mesh GetGridCoordinates(NDAPI_GridSurface inputGridSurface, UnitSystem currentUnitSystem)
        {
            List<Point2d> OriginalProjectedGridPointList = new List<Point2d>(); // Men kräver kolumner och rader
            int NoOfGridValues = inputGridSurface.GridValues.Count;
            int NrOfRows = inputGridSurface.NumberOfRows;
            int NrOfColumns = inputGridSurface.NumberOfColumns;
            // Koordinat fr nedre vnstra hrn i gridplanet
            double GridSize = inputGridSurface.GridSize;
            Point3d ReferencePoint = new Point3d(inputGridSurface.LowleftCorner.X, inputGridSurface.LowleftCorner.Y, 0);


            // Points are laid out row by row, so the point at row i and column j has index i *
            // NrOfColumns + j and offset (GridSize * j, GridSize * i) from the lower-left corner.
            // If rows times columns does not equal the number of values, no points are made and
            // the result is an empty mesh.
            if (NrOfRows * NrOfColumns == NoOfGridValues)
            {
                for (int i = 0; i < NrOfRows; i++)
                {

                    for (int j = 0; j < NrOfColumns; j++)
                    {
                        Point2d TempPoint = new Point2d(GridSize * j, GridSize * i);
                        OriginalProjectedGridPointList.Add(TempPoint);

                    }
                }

            }
            var xAxis = new Vector3d(1, 0, 0);
            Vector3d DirVector = new Vector3d(inputGridSurface.DirectionVerter.X, inputGridSurface.DirectionVerter.Y, 0);

            var GridPointRefList = new List<NDAPI_Point>();
            // VectorAngle gives an unsigned angle from 0 to π, so the sign is set from
            // DirVector.Y. PlaneRotation turns points clockwise by a positive angle, so with this
            // sign the grid's local x axis ends up along DirVector whichever side of the x axis it
            // lies on.
            double rotationAngle = Vector3d.VectorAngle(xAxis, DirVector) * (DirVector.Y > 0 ? -1 : 1);

            // VectorAngle returns UnsetValue when it cannot measure an angle, for example for a
            // zero-length direction. No grid points are produced in that case.
            if (rotationAngle != RhinoMath.UnsetValue)
            {
                foreach (var gridpoint in OriginalProjectedGridPointList)
                {


                    Point3d tempRotPoint = PlaneRotation(gridpoint, rotationAngle);
                    Point3d trialRotPoint = ReferencePoint + tempRotPoint;
                    GridPointRefList.Add(new NDAPI_Point(trialRotPoint.X, trialRotPoint.Y, trialRotPoint.Z));



                }
            }


            // Heights are matched to points by index, so this relies on the same row-by-row order
            // as the loop above.
            if (GridPointRefList.Count == inputGridSurface.GridValues.Count)
            {
                for (int i = 0; i < GridPointRefList.Count; i++)
                {

                    GridPointRefList[i].Z = inputGridSurface.GridValues[i];
                }
            }


            Mesh MyMesh = new Mesh();

            foreach (var point in GridPointRefList)
            {
                Point3d gridPoint3d = UnitConverter.ConvertPointFromMeter(point,currentUnitSystem);

                MyMesh.Vertices.Add(gridPoint3d);

            }
            int rows = 0;

            // Only points in rows above the last can start a cell, hence (rows - 1) * columns. If
            // no grid points were built, the count is 0 and the mesh has vertices at most and no
            // faces.
            int ServerGridFacesCount = GridPointRefList.Count > 0 ? (NrOfRows - 1) * NrOfColumns : 0;
            // uv faces hr

            for (int i = 0; i < ServerGridFacesCount; i++)
            {
                // The last point of each row has no right-hand neighbour, so it starts no cell.
                // That index is skipped and `rows` moves to the next row. With 3 columns and 2
                // rows, ServerGridFacesCount is 3: i = 0 and 1 make cells and i = 2 is skipped.
                if (i != NrOfColumns - 1 + rows * NrOfColumns)
                {
                    NDAPI_Point point1 = GridPointRefList[i];
                    NDAPI_Point point2 = GridPointRefList[i + 1];
                    NDAPI_Point point3 = GridPointRefList[i + 1 + NrOfColumns];
                    NDAPI_Point point4 = GridPointRefList[i + NrOfColumns];
                    // A cell is left out when any of its four corners has a value at or below
                    // -99999.0. Each cell that is kept is split into two triangles along the
                    // diagonal from i to i + 1 + NrOfColumns.
                    if (point1.Z > -99999.0 && point2.Z > -99999.0 && point3.Z > -99999.0 && point4.Z > -99999.0)
                    {
                        MyMesh.Faces.AddFace(i, i + 1, i + 1 + NrOfColumns);
                        MyMesh.Faces.AddFace(i, i + 1 + NrOfColumns, i + NrOfColumns);
                    }
                }
                else { rows++; }
            }

            MyMesh.UnifyNormals();
            MyMesh.FaceNormals.ComputeFaceNormals();
            MyMesh.Normals.ComputeNormals();
            MyMesh.Compact();
            return MyMesh;
        }
        /// <summary>
        /// Help method to get a cartesian coordinate value from a 2D-point given a certain angle.
        /// </summary>
        /// <param name="inputPoint"></param>
        /// <param name="radian"></param>
        /// <returns>Cartesian coordinate</returns>
        private static Point3d PlaneRotation(Point2d inputPoint, double radian)
        {
            // This matrix rotates clockwise by a positive angle. For example, (1, 0) with radian =
            // -π/2 gives (0, 1). The Z of the result is always 0.
            double[][] R = new double[][]
            {
                new double[] { Math.Cos(radian), Math.Sin(radian), 0 },
                new double[] { -Math.Sin(radian), Math.Cos(radian), 0 },
                new double[] { 0, 0, 1 }
            };

            double[] PointMat = new double[] { inputPoint.X, inputPoint.Y, 0 };
            double[] PointMatRot = new double[3];
            for (int i = 0; i < 3; i++)
            {

                PointMatRot[i] = (PointMat[0] * R[i][0]) + (PointMat[1] * R[i][1]) + (PointMat[2] * R[i][2]);
            }
            return new Point3d(PointMatRot[0], PointMatRot[1], PointMatRot[2]);
        }
        
    }
}
