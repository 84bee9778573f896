using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

    public partial class gdxFileManaged : IDisposable
    {
        #region Custom Exporter - Detail Information

        /// <summary>
        /// Collects the triangulated geometry data of an element
        /// </summary>
        /// <param name="revitElement">The Revit element</param>
        /// <param name="solids">data corresponding to faces </param>
        /// <param name="points">data corresponding to vertices of face </param>
        /// <param name="facetV1">data corresponding to triangle mesh of the face </param>
        /// <param name="facetV2">data corresponding to triangle mesh of the face </param>
        /// <param name="facetV3">data corresponding to triangle mesh of the face </param>
        /// <param name="normals">data corresponding to Normal Vertices of the face </param>
        /// <param name="UVs">data UV mapping of the face </param>
        /// <param name="option">Geometry Exporting Options</param>
        /// <param name="materialIndex">For Lighting/Materials </param>
        /// <param name="defaultMaterial">For Element Material color</param>
        /// <param name="overRide">material rendering appearance of the material in the shading model</param>
        /// <param name="aiMaterialIndex">For Lighting/Materials index</param>
        /// <param name="faceMaterial">For Element Material color</param>
        /// <param name="UVIndex">Index of UVMapping</param>
        /// <param name="meshs">List of Mesh data</param>
        /// <param name="geometryName">Geometry generation name (solid/mesh/meshAndSolid)</param>
        /// <param name="solidTransform">Solid Transform data</param>
        /// <param name="meshTransform">Mesh Transform data</param>
        public void get_aiMeshData(
            Autodesk.Revit.DB.Element revitElement, List<Solid> solids,
            List<XYZ> points, List<int> facetV1,
            List<int> facetV2, List<int> facetV3,
            List<XYZ> normals, List<Autodesk.Revit.DB.UV> UVs, GraphicsExporter.ExportOptions option,
            int materialIndex, Autodesk.Revit.DB.ElementId defaultMaterial, bool overRide,
            int aiMaterialIndex, int faceMaterial, List<int> UVIndex,
            List<Mesh> meshs,
            string geometryName,
            List<Autodesk.Revit.DB.Transform> solidTransform,
            List<Autodesk.Revit.DB.Transform> meshTransform
            )
        {
            //using solid geometry
            if (geometryName == "solid" || geometryName == "all")
            {
          
                // Running vertex offset for the solid section. Each face's triangle indices are
                // local to its own mesh, so they are shifted by the number of vertices already
                // in the point list, from earlier faces or from before this call.
                int count = points.Count;
                if (solids.Count > 0)
                {

                    for (int k = 0; k < solids.Count; k++)
                    {
                        Autodesk.Revit.DB.Solid solid = solids[k];

                        foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                        {


                            // The full type name, for example "Autodesk.Revit.DB.PlanarFace",
                            // drives the UV and normal branches below.
                            var faceType = face.GetType().ToString();

                            //check viewPort  color Type
                            if (option.ColorsOption == "Colors By View")
                            {

                                //skip faces whose material does not match the requested one
                                if (!overRide && faceMaterial != -1 && faceMaterial != face.MaterialElementId.IntegerValue)
                                {
                                    continue;
                                }
                                if (!overRide && faceMaterial == -1 && face.MaterialElementId.IntegerValue >= 0)
                                {
                                    continue;
                                }
                            }

                            //check aiMaterial Type
                            if (option.ColorsOption == "Colors By Material")
                            {

                                //skip faces whose material does not match the requested one
                                if (materialIndex >= 0 && materialIndex != face.MaterialElementId.IntegerValue)
                                {
                                    continue;
                                }
                                if (materialIndex <= -1 && face.MaterialElementId.IntegerValue >= 0)
                                {
                                    continue;
                                }
                            }

                            // These two parameter strings are read for every face but only feed
                            // getLOD_value in the non-default triangulation branch.
                            string typeName = revitElement.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.AsValueString();
                            string categoryName = revitElement.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM)?.AsValueString();


                            // Triangulate the faces.
                            Autodesk.Revit.DB.Mesh mesh;
                            // When defaultGeometry is set, Revit's own default triangulation is
                            // used and the element's type and category values do not affect the
                            // result.
                            if (defaultGeometry == true)
                            {
                                mesh = face.Triangulate();
                            }
                            else
                            {
                                int lod = getLOD_value(categoryName, typeName);
                                // The value from getLOD_value is only used in the range 0 to 10.
                                // Anything outside that range, negative or above 10, falls back to
                                // 0.
                                if (lod > 10 || lod < 0)
                                {
                                    lod = 0;
                                }

                                // Scale to the 0.0 to 1.0 level-of-detail range that
                                // Face.Triangulate takes. For example, a value of 7 gives 0.7, and
                                // a value of 15 is first clamped to 0, giving 0.0.
                                double levelOfDetail = lod / 10.0;
                                mesh = face.Triangulate(levelOfDetail);
                            }

                            List<UV> vUVs = new List<UV>();
                            List<XYZ> vEdgeLoop = new List<XYZ>();


                            // A face that fails to triangulate adds nothing, and the offset does
                            // not move.
                            if (mesh is null == false)
                            {
                                Autodesk.Revit.DB.XYZ[] vertices;
                                Autodesk.Revit.DB.XYZ[] normal;
                                vertices = new Autodesk.Revit.DB.XYZ[mesh.Vertices.Count];
                                normal = new Autodesk.Revit.DB.XYZ[mesh.Vertices.Count];
                                Autodesk.Revit.DB.UV[] UVA = new Autodesk.Revit.DB.UV[mesh.Vertices.Count];
                                int[] f1 = new int[mesh.NumTriangles];
                                int[] f2 = new int[mesh.NumTriangles];
                                int[] f3 = new int[mesh.NumTriangles];

                                // Face types are matched by exact runtime type name, so only these
                                // exact classes take the special branches; any other face type
                                // uses the edge-loop UVs and normals from its triangles.
                                if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                                {
                                    for (int i = 0; i < mesh.Vertices.Count; i++)
                                    {
                                        vertices[i] = mesh.Vertices[i];

                                        Autodesk.Revit.DB.XYZ vertex = mesh.Vertices[i];

                                        // get UV-Mapping for cylindrical faces
                                        double height = vertex.Z;
                                        // U is the angle around the Z axis in degrees, from -180
                                        // to 180, and V is the height. For example, the vertex (0,
                                        // 1, 5) maps to U = 90, V = 5. The angle is measured about
                                        // the model origin, not the face's own axis.
                                        double angle = Math.Atan2(vertex.Y, vertex.X) * 180 / (3.14159265);
                                        // The UV constructor takes (u, v), so the angle goes first
                                        // and the height second.
                                        Autodesk.Revit.DB.UV uvPoint = new Autodesk.Revit.DB.UV(angle, height);
                                        UVA[i] = uvPoint;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < mesh.Vertices.Count; i++)
                                    {
                                        vertices[i] = mesh.Vertices[i];
                                        normal[i] = Autodesk.Revit.DB.XYZ.Zero;
                                    }

                                    // get EdgeLoops
                                    foreach (Autodesk.Revit.DB.EdgeArray loop in face.EdgeLoops)
                                    {
                                        foreach (Autodesk.Revit.DB.Edge edge in loop)
                                        {
                                            // Each edge contributes its 3D tessellation points and
                                            // its UV points on this face in the same order, so
                                            // vEdgeLoop and vUVs stay paired by position.
                                            IList<XYZ> vertxs = edge.Tessellate();
                                            vEdgeLoop.AddRange(vertxs);

                                            foreach (var UV2 in edge.TessellateOnFace(face))
                                            {
                                                var UV3 = RoundPoint(UV2);
                                                vUVs.Add(UV3);
                                            }
                                        }
                                    }

                                    // UVA is replaced by the array getVerticesPoints returns, so
                                    // its length comes from that call rather than from the
                                    // allocation above.
                                    UVA = getVerticesPoints(vertices, vEdgeLoop, vUVs);

                                    for (int j = 0; j < vUVs.Count; j++)
                                    {
                                        vUVs.RemoveAt(j);

                                        vEdgeLoop.RemoveAt(j);
                                    }
                                }

                                for (int i = 0; i < mesh.NumTriangles; i++)
                                {
                                    MeshTriangle triangle = mesh.get_Triangle(i);
                                    uint index1 = triangle.get_Index(0);
                                    f1[i] = (int)index1;

                                    uint index2 = triangle.get_Index(1);
                                    f2[i] = (int)index2;

                                    uint index3 = triangle.get_Index(2);
                                    f3[i] = (int)index3;
                                }

                                //as general triangle Planner faces have defantl normals
                                if (faceType == "Autodesk.Revit.DB.PlanarFace")
                                {
                                    var faceP = (Autodesk.Revit.DB.PlanarFace)face;

                                    // A planar face has one normal everywhere, so it is computed
                                    // once and copied to every vertex.
                                    Autodesk.Revit.DB.XYZ normalP = faceP.ComputeNormal(new Autodesk.Revit.DB.UV(faceP.Origin.X, faceP.Origin.Y));

                                    normalP = normalP.Normalize();
                                    for (int i = 0; i < normal.Length; i++)
                                    {
                                        normal[i] = normalP;
                                    }
                                }
                                else if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                                {
                                    //as general triangle CylindricalFace faces have CylindricalFace normals
                                    var faceC = (Autodesk.Revit.DB.CylindricalFace)face;

                                    for (int i = 0; i < normal.Length; i++)
                                    {
                                        // Each vertex takes the cylinder's normal at its own face
                                        // parameters: its angle (radians) about the face's origin
                                        // and its height above it.
                                        Autodesk.Revit.DB.XYZ normal2 = faceC.ComputeNormal(new Autodesk.Revit.DB.UV(Math.Atan2(vertices[i].Y - faceC.Origin.Y, vertices[i].X - faceC.Origin.X), vertices[i].Z - faceC.Origin.Z));

                                        //make sure the normal vectors are normalize
                                        normal[i] = normal2.Normalize();
                                    }
                                }
                                else
                                {
                                    //--- get Normals Settings by Composit Vector of Cross of V1V2 and V1V3 --- //
                                    for (int i = 0; i < mesh.NumTriangles; i++)
                                    {
                                        Autodesk.Revit.DB.XYZ v1, v2, v3;
                                        v1 = vertices[f1[i]];
                                        // v2 and v3 are the second and third corners. ab runs from
                                        // the first to the second triangle index and ac from the
                                        // first to the third, so the cross product below is ab ×
                                        // ac and follows the f1, f2, f3 winding.
                                        v2 = vertices[f2[i]];
                                        v3 = vertices[f3[i]];

                                        var xx2 = (float)(v2.X - v1.X);
                                        var yy2 = (float)(v2.Y - v1.Y);
                                        var z2 = (float)(v2.Z - v1.Z);

                                        var xx3 = (float)(v3.X - v1.X);
                                        var yy3 = (float)(v3.Y - v1.Y);
                                        var z3 = (float)(v3.Z - v1.Z);

                                        Autodesk.Revit.DB.XYZ ab = new Autodesk.Revit.DB.XYZ(xx2, yy2, z2);
                                        Autodesk.Revit.DB.XYZ ac = new Autodesk.Revit.DB.XYZ(xx3, yy3, z3);
                                        // Components of ab × ac. For ab = (1,0,0) and ac = (0,1,0)
                                        // this gives (0,0,1).
                                        var xxx = (float)((ac.Z * ab.Y) - (ac.Y * ab.Z));
                                        var yyy = (float)((ac.X * ab.Z) - (ac.Z * ab.X));
                                        var zzz = (float)((ac.Y * ab.X) - (ac.X * ab.Y));
                                        Autodesk.Revit.DB.XYZ normalCross = new Autodesk.Revit.DB.XYZ(xxx, yyy, zzz);
                                        normalCross.Normalize();


                                        // Normals are per vertex but are computed per triangle:
                                        // each triangle adds its normal (its length weighs it by
                                        // the triangle's area) to its own three vertices, whose
                                        // sums normalizeNormals makes unit length at the end.
                                        normal[f1[i]] = normal[f1[i]] + normalCross;
                                        normal[f2[i]] = normal[f2[i]] + normalCross;
                                        normal[f3[i]] = normal[f3[i]] + normalCross;
                                    }
                                }



                                for (int i = 0; i < mesh.NumTriangles; i++)
                                {
                                    // Shift local indices into the combined list. For example, if
                                    // the first face added 4 vertices, count is 4, so local index
                                    // 0 of the second face becomes 4 and local index 2 becomes 6.
                                    f1[i] = f1[i] + count;
                                    f2[i] = f2[i] + count;
                                    f3[i] = f3[i] + count;
                                }

                                // Advance the offset only after this face's indices are shifted;
                                // doing it first would skip this face's own vertices.
                                count = count + mesh.Vertices.Count;

                                //--- get Geometry Solid Transform --- //

                                //get Solid transform
                                var transform = solidTransform[k];

                                var transBasisX = transform.BasisX;
                                var transBasisY = transform.BasisY;
                                var transBasisZ = transform.BasisZ;

                                for (int i = 0; i < vertices.Length; i++)
                                {
                                    double x = vertices[i].X;
                                    double y = vertices[i].Y;
                                    double z = vertices[i].Z;

                                    double nx = normal[i].X;
                                    double ny = normal[i].Y;
                                    double nz = normal[i].Z;

                                    // Each vertex is mapped as BasisX*x + BasisY*y + BasisZ*z +
                                    // Origin. For example, with identity bases and Origin
                                    // (10,0,0), the vertex (1,2,3) becomes (11,2,3).
                                    double vx = (transBasisX.X * x + transBasisY.X * y + transBasisZ.X * z) + transform.Origin.X;
                                    double vy = (transBasisX.Y * x + transBasisY.Y * y + transBasisZ.Y * z) + transform.Origin.Y;
                                    double vz = (transBasisX.Z * x + transBasisY.Z * y + transBasisZ.Z * z) + transform.Origin.Z;

                                    // Normals turn with the bases only; the origin does not move them.
                                    double nx2 = (transBasisX.X * nx + transBasisY.X * ny + transBasisZ.X * nz);
                                    double ny2 = (transBasisX.Y * nx + transBasisY.Y * ny + transBasisZ.Y * nz);
                                    double nz2 = (transBasisX.Z * nx + transBasisY.Z * ny + transBasisZ.Z * nz);

                                    //transformed vertices and normals
                                    Autodesk.Revit.DB.XYZ v2 = new Autodesk.Revit.DB.XYZ(vx, vy, vz);
                                    Autodesk.Revit.DB.XYZ n2 = new Autodesk.Revit.DB.XYZ(nx2, ny2, nz2);

                                    vertices[i] = v2;
                                    normal[i] = n2;
                                }

                                if (vertices != null)
                                {
                                    // All six arrays are appended together so that points, normals
                                    // and UVs share positions, and the shifted indices refer to
                                    // them.
                                    points.AddRange(vertices);
                                    normals.AddRange(normal);
                                    facetV1.AddRange(f1);
                                    facetV2.AddRange(f2);
                                    facetV3.AddRange(f3);
                                    UVs.AddRange(UVA);
                                }
                            }
                        }


                    }

                }
            }

            //using mesh geometry

            if (geometryName == "mesh" || geometryName == "all" || geometryName == "meshNoTexture")
            {
                if (meshs.Count > 0)
                {
                    // Vertex offset for the mesh section, with the same role as in the solid
                    // section: it starts after the points already in the list (solid faces too).
                    int count = points.Count;
                    for (int i = 0; i < meshs.Count; i++)
                    {
                        //check ViewType Settings
                        if (option.ColorsOption == "Colors By View")
                        {
                            //skip meshes whose material does not match the requested one
                            if (!overRide && faceMaterial != -1 && faceMaterial != meshs[i].MaterialElementId.IntegerValue)
                            {
                                continue;
                            }
                            if (!overRide && faceMaterial == -1 && meshs[i].MaterialElementId.IntegerValue >= 0)
                            {
                                continue;
                            }
                        }


                        if (option.ColorsOption == "Colors By Material")
                        {
                            //skip meshes whose material does not match the requested one
                            if (materialIndex >= 0 && materialIndex != meshs[i].MaterialElementId.IntegerValue)
                            {
                                continue;
                            }
                            if (materialIndex <= -1 && meshs[i].MaterialElementId.IntegerValue >= 0)
                            {
                                continue;
                            }
                        }




                        //get Mesh array data | each Mesh has vertices ,normals , triangles array  , according
                        Autodesk.Revit.DB.XYZ[] vertices;
                        Autodesk.Revit.DB.XYZ[] normal;

                        vertices = new Autodesk.Revit.DB.XYZ[meshs[i].Vertices.Count];
                        normal = new Autodesk.Revit.DB.XYZ[meshs[i].Vertices.Count];


                        // Triangle index arrays are sized by triangle count, while vertices and
                        // normals are sized by vertex count.
                        int[] f1 = new int[meshs[i].NumTriangles];
                        int[] f2 = new int[meshs[i].NumTriangles];
                        int[] f3 = new int[meshs[i].NumTriangles];


                        for (int j = 0; j < meshs[i].Vertices.Count; j++)
                        {
                            vertices[j] = meshs[i].Vertices[j];
                            normal[j] = Autodesk.Revit.DB.XYZ.Zero;
                        }

                        for (int j = 0; j < meshs[i].NumTriangles; j++)
                        {
                            MeshTriangle triangle = meshs[i].get_Triangle(j);
                            uint index1 = triangle.get_Index(0);
                            f1[j] = (int)index1;

                            uint index2 = triangle.get_Index(1);
                            f2[j] = (int)index2;

                            uint index3 = triangle.get_Index(2);
                            f3[j] = (int)index3;
                        }

                        //normals from the cross product of two triangle edges

                        for (int j = 0; j < meshs[i].NumTriangles; j++)
                        {
                            Autodesk.Revit.DB.XYZ v1, v2, v3;
                            v1 = vertices[f1[j]];
                            // As in the solid branch, the normal is ab × ac
                            // for the f1, f2, f3 winding.
                            v2 = vertices[f2[j]];
                            v3 = vertices[f3[j]];

                            float xx2 = (float)(v2.X - v1.X);
                            float yy2 = (float)(v2.Y - v1.Y);
                            float z2 = (float)(v2.Z - v1.Z);

                            float xx3 = (float)(v3.X - v1.X);
                            float yy3 = (float)(v3.Y - v1.Y);
                            float z3 = (float)(v3.Z - v1.Z);

                            Autodesk.Revit.DB.XYZ ab = new Autodesk.Revit.DB.XYZ(xx2, yy2, z2);
                            Autodesk.Revit.DB.XYZ ac = new Autodesk.Revit.DB.XYZ(xx3, yy3, z3);
                            float xxx = (float)((ac.Z * ab.Y) - (ac.Y * ab.Z));
                            float yyy = (float)((ac.X * ab.Z) - (ac.Z * ab.X));
                            float zzz = (float)((ac.Y * ab.X) - (ac.X * ab.Y));
                            Autodesk.Revit.DB.XYZ normalCross = new Autodesk.Revit.DB.XYZ(xxx, yyy, zzz);
                            normalCross.Normalize();


                            // Each triangle adds its normal to its own three vertices, as in the
                            // solid branch.
                            normal[f1[j]] = normal[f1[j]] + normalCross;
                            normal[f2[j]] = normal[f2[j]] + normalCross;
                            normal[f3[j]] = normal[f3[j]] + normalCross;
                        }

                        for (int j = 0; j < meshs[i].NumTriangles; j++)
                        {
                            f1[j] = f1[j] + count;
                            f2[j] = f2[j] + count;
                            f3[j] = f3[j] + count;
                        }

                        count = count + meshs[i].Vertices.Count;

                        //use mesh BasisTransform
                        {
                            // meshTransform must have one entry per mesh, at the same index i.
                            var transform = meshTransform[i];

                            var transBasisX = transform.BasisX;
                            var transBasisY = transform.BasisY;
                            var transBasisZ = transform.BasisZ;

                            for (int j = 0; j < vertices.Length; j++)
                            {
                                double x = vertices[j].X;
                                double y = vertices[j].Y;
                                double z = vertices[j].Z;

                                double nx = normal[j].X;
                                double ny = normal[j].Y;
                                double nz = normal[j].Z;

                                double vx = (transBasisX.X * x + transBasisY.X * y + transBasisZ.X * z) + transform.Origin.X;
                                double vy = (transBasisX.Y * x + transBasisY.Y * y + transBasisZ.Y * z) + transform.Origin.Y;
                                double vz = (transBasisX.Z * x + transBasisY.Z * y + transBasisZ.Z * z) + transform.Origin.Z;

                                double nx2 = (transBasisX.X * nx + transBasisY.X * ny + transBasisZ.X * nz);
                                double ny2 = (transBasisX.Y * nx + transBasisY.Y * ny + transBasisZ.Y * nz);
                                double nz2 = (transBasisX.Z * nx + transBasisY.Z * ny + transBasisZ.Z * nz);

                                //transformed vertices and normals
                                Autodesk.Revit.DB.XYZ v2 = new Autodesk.Revit.DB.XYZ(vx, vy, vz);
                                Autodesk.Revit.DB.XYZ n2 = new Autodesk.Revit.DB.XYZ(nx2, ny2, nz2);

                                vertices[j] = v2;
                                normal[j] = n2;
                            }
                        }

                        if (vertices != null)
                        {
                            // No UVs are appended for meshes, so the UV list only grows from solid
                            // faces.
                            points.AddRange(vertices);
                            normals.AddRange(normal);
                            facetV1.AddRange(f1);
                            facetV2.AddRange(f2);
                            facetV3.AddRange(f3);
                        }

                    }

                }



            }
            // Runs once after both sections and covers the whole normals list, including anything
            // it held before this call.
            normalizeNormals(normals);
        }




        #endregion

    }
