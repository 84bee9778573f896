/*
 * Turns Revit solids and meshes into flat triangle lists for export, and reports which materials
 * the geometry uses and whether it exceeds a triangle budget. get_aiMeshData appends vertices,
 * normals, UVs and triangle indices to lists the caller owns, keeping only the geometry whose
 * material matches the one requested for the current colour mode. get_solidMaterials and
 * get_meshzMaterials collect the distinct material ids found in allRevitMaterials and append -1
 * when some geometry has none. That -1 is the same value which, passed to get_aiMeshData as
 * faceMaterial or rvtMaterialIndex, selects geometry with no material. getRevitMaterialIndex
 * numbers materials from 1, and get_meshzMaterials numbers the entries it adds to
 * RevitMaterialsWithoutTexture after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using DataExchangeKitAddin;


public partial class gdxFileManaged : IDisposable
{

    /// <summary>
    /// Appends triangle data to the caller's lists and never clears them, so one set of lists can
    /// gather several elements or materials across calls. geometryName picks the sources: "solid"
    /// reads only the solids' faces, "mesh" and "meshNoTexture" read only the meshes, "all" reads
    /// both, and any other value adds nothing before the final normalizeNormals call. Triangle
    /// indices are stored as positions in the whole points list. Only solid faces add UVs.
    /// </summary>
    public void get_aiMeshData(
        Element revitElement
        , List<Solid> solids
        , List<XYZ> points
        , List<int> facetV1
        , List<int> facetV2
        , List<int> facetV3
        , List<XYZ> normals
        , List<UV> UVs
        , int docINdex
        , IList<Document> linkedDoc
        , int materialIndex
        , ElementId defaultMaterial
        , int rvtMaterialIndex
        , GraphicsExporter.ExportOptions option
        , bool overRide
        , int aiMaterialIndex
        , int faceMaterial
        , List<Mesh> meshs
        , string geometryName)
    {
        if (geometryName == "solid" || geometryName == "all")
        {
            // we're going to get the faces of each solid
            if (solids.Count > 0)
            {
                // Starting at points.Count makes each new triangle index point past the vertices
                // already in the list, including those added by earlier calls.
                int baseVtx = points.Count;
                int[] aifacetV1 = null;
                int[] aifacetV2 = null;
                int[] aifacetV3 = null;
                XYZ[] aipointsV = null, ainormalsV = null;
                UV[] aiUVs = null;

                for (int solidIndex = 0; solidIndex < solids.Count; solidIndex++)
                {
                    foreach (Face f in solids[solidIndex].Faces)
                    {
                        Mesh aimesh;
                        string faceType = f.GetType().ToString();

                        int materialId = f.MaterialElementId.IntegerValue;

                        // Under "Colors By View" without overRide, a faceMaterial other than -1
                        // keeps only faces with exactly that material id, and -1 keeps only faces
                        // with a negative id, meaning no material. For example, faceMaterial 7
                        // skips a face with id 9. With overRide set, no face is skipped here.
                        if (option.ColorsOption == "Colors By View" && !overRide && faceMaterial != -1 && faceMaterial != materialId) { continue; }
                        if (option.ColorsOption == "Colors By View" && !overRide && faceMaterial == -1 && materialId >= 0) { continue; }

                        // "Colors By Material" applies the same rule with rvtMaterialIndex. An
                        // index of 12 keeps only faces with id 12, and any value of -1 or below
                        // keeps only faces with no material. Any other ColorsOption value skips
                        // nothing.
                        if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex >= 0 && rvtMaterialIndex != materialId) { continue; }
                        if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex <= -1 && materialId >= 0) { continue; }

                        // Both values are read again for every face and are used only to pick the
                        // level of detail below.
                        string familyName = revitElement.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsValueString();
                        string categoryName = revitElement.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM_MT).AsValueString();

                        // The defaultGeometry field chooses Revit's own tessellation. Otherwise
                        // the detail level comes from the category and family.
                        if (defaultGeometry)
                        {
                            aimesh = f.Triangulate();
                        }
                        else
                        {
                            int lod = getLOD_value(categoryName, familyName);

                            // Values outside 0 to 10 fall back to 0, and the result is scaled to
                            // Triangulate's 0 to 1 range. For example, 7 becomes 0.7, while 15 or
                            // -1 becomes 0.
                            if (lod > 10 || lod < 0) { lod = 0; }
                            aimesh = f.Triangulate(lod / 10d);
                        }

                        List<UV> m_text_UVs = new List<UV>();
                        List<XYZ> edgeVertices = new List<XYZ>();


                        // A face that gives no mesh adds nothing to the output lists and leaves
                        // baseVtx unchanged.
                        if (aimesh != null)
                        {
                            // The arrays are sized for this face alone. Their triangle indices
                            // stay local to the face until the offset step further down.
                            aipointsV = new XYZ[aimesh.Vertices.Count];
                            ainormalsV = new XYZ[aimesh.Vertices.Count];
                            aiUVs = new UV[aimesh.Vertices.Count];
                            aifacetV1 = new int[aimesh.NumTriangles];
                            aifacetV2 = new int[aimesh.NumTriangles];
                            aifacetV3 = new int[aimesh.NumTriangles];



                            if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                            {
                                for (int i = 0; i < aimesh.Vertices.Count; ++i)
                                {
                                    aipointsV[i] = aimesh.Vertices[i];
                                    XYZ tempXYZ = aimesh.Vertices[i];

                                    double v = tempXYZ.Z;
                                    // For a cylinder, u is the angle of the vertex's world X and Y
                                    // in degrees, from about -180 to 180, and v is its world Z.
                                    // For example, the vertex (0, 2, 5) gets u ≈ 90 and v = 5.
                                    double u = Math.Atan2(tempXYZ.Y, tempXYZ.X) * 180 / 3.14159265;

                                    UV tempUV = new UV(u, v);
                                    aiUVs[i] = tempUV;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < aimesh.Vertices.Count; ++i)
                                {
                                    aipointsV[i] = aimesh.Vertices[i];
                                }
                                // For other face types, every edge is tessellated twice: once in
                                // model space and once in the face's own UV space, with each UV
                                // rounded by RoundPoint. That builds two parallel lists, which
                                // getVerticesPoints receives together with the mesh vertices. Its
                                // returned array replaces the UV array allocated above.
                                foreach (EdgeArray ear in f.EdgeLoops)
                                {
                                    foreach (Edge e1 in ear)
                                    {
                                        IList<XYZ> e1XYZ = e1.Tessellate();
                                        edgeVertices.AddRange(e1XYZ);

                                        foreach (UV ppp in e1.TessellateOnFace(f))
                                        {
                                            UV pp = RoundPoint(ppp);
                                            m_text_UVs.Add(pp);
                                        }
                                    }
                                }

                                aiUVs = getVerticesPoints(aipointsV, edgeVertices, m_text_UVs);

                                for (int ij = 0; ij < m_text_UVs.Count; ij++)
                                {
                                    m_text_UVs.RemoveAt(ij);
                                    edgeVertices.RemoveAt(ij);
                                }
                            }

                            // Each triangle's three corner indices are copied into three parallel
                            // arrays and converted from uint to int.
                            for (int i = 0; i < aimesh.NumTriangles; ++i)
                            {
                                MeshTriangle triangle = aimesh.get_Triangle(i);
                                uint tmpindex_1 = triangle.get_Index(0);
                                aifacetV1[i] = (int)tmpindex_1;
                                uint tmpindex_2 = triangle.get_Index(1);
                                aifacetV2[i] = (int)tmpindex_2;
                                uint tmpindex_3 = triangle.get_Index(2);
                                aifacetV3[i] = (int)tmpindex_3;
                            }


                            // A plane has the same normal everywhere, so the normal is computed
                            // once and copied to every vertex. The parameter point passed to
                            // ComputeNormal does not change the result.
                            if (faceType == "Autodesk.Revit.DB.PlanarFace")
                            {
                                PlanarFace facePlanar = (PlanarFace)f;
                                XYZ normal = f.ComputeNormal(new UV(facePlanar.Origin.X, facePlanar.Origin.Y));
                                normal = normal.Normalize();

                                for (int i = 0; i < ainormalsV.Length; ++i)
                                {
                                    ainormalsV[i] = normal;

                                }
                            }
                            else if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                            {
                                // Each vertex gets the normal at its own face parameters: its
                                // angle around the face's origin, in radians, and its height
                                // above it.
                                CylindricalFace faceCylindrical = (CylindricalFace)f;

                                for (int i = 0; i < ainormalsV.Length; ++i)
                                {
                                    XYZ normal = f.ComputeNormal(new UV(Math.Atan2(aipointsV[i].Y - faceCylindrical.Origin.Y, aipointsV[i].X - faceCylindrical.Origin.X), aipointsV[i].Z - faceCylindrical.Origin.Z));
                                    ainormalsV[i] = normal.Normalize();

                                }
                            }
                            else
                            {
                                // Here normals come from triangle cross products. The normal of
                                // triangle i (its length weighs it by the triangle's area) is
                                // added to its three corners; normalizeNormals makes the sums
                                // unit length.
                                for (int i = 0; i < aimesh.NumTriangles; ++i)
                                {

                                    XYZ vec0 = aipointsV[aifacetV1[i]];
                                    XYZ vec1 = aipointsV[aifacetV2[i]];
                                    XYZ vec2 = aipointsV[aifacetV3[i]];

                                    float vec_1_x = (float)(vec1.X - vec0.X);
                                    float vec_1_y = (float)(vec1.Y - vec0.Y);
                                    float vec_1_z = (float)(vec1.Z - vec0.Z);

                                    float vec_2_x = (float)(vec2.X - vec0.X);
                                    float vec_2_y = (float)(vec2.Y - vec0.Y);
                                    float vec_2_z = (float)(vec2.Z - vec0.Z);

                                    XYZ vec_1 = new XYZ(vec_1_x, vec_1_y, vec_1_z);
                                    XYZ vec_2 = new XYZ(vec_2_x, vec_2_y, vec_2_z);

                                    float vec_res_x = (float)(vec_2.Z * vec_1.Y - vec_2.Y * vec_1.Z);
                                    float vec_res_y = (float)(vec_2.X * vec_1.Z - vec_2.Z * vec_1.X);
                                    float vec_res_z = (float)(vec_2.Y * vec_1.X - vec_2.X * vec_1.Y);

                                    XYZ vec = new XYZ(vec_res_x, vec_res_y, vec_res_z);
                                    vec.Normalize();

                                    ainormalsV[aifacetV1[i]] = (ainormalsV[aifacetV1[i]] ?? XYZ.Zero) + vec;
                                    ainormalsV[aifacetV2[i]] = (ainormalsV[aifacetV2[i]] ?? XYZ.Zero) + vec;
                                    ainormalsV[aifacetV3[i]] = (ainormalsV[aifacetV3[i]] ?? XYZ.Zero) + vec;
                                }


                                // A vertex that no triangle uses gets the normal of the first
                                // triangle's first corner so that no entry stays null.
                                if (aimesh.NumTriangles > 0)
                                {
                                    for (int i = 0; i < aimesh.Vertices.Count; ++i)
                                    {
                                        {
                                            ainormalsV[i] = ainormalsV[i] ?? ainormalsV[aifacetV1[0]];
                                        }
                                    }
                                }
                            }

                            // Each local index is shifted by the vertex count already in the
                            // output. For example, if points held 10 entries and this face has 4
                            // vertices, indices 0 to 3 become 10 to 13 and baseVtx moves to 14.
                            for (int i = 0; i < aimesh.NumTriangles; ++i)
                            {
                                aifacetV1[i] = aifacetV1[i] + baseVtx;
                                aifacetV2[i] = aifacetV2[i] + baseVtx;
                                aifacetV3[i] = aifacetV3[i] + baseVtx;
                            }

                            // baseVtx must advance by this face's vertex count before the next
                            // face, or that face's indices would point at this face's vertices.
                            baseVtx += aimesh.Vertices.Count;
                        }

                        // The points, normals and three index arrays are appended together, so
                        // vertex j of this face lines up in points and normals, and the triangles
                        // refer to it through the shifted indices.
                        if (aimesh != null)
                        {
                            points.AddRange(aipointsV);

                            normals.AddRange(ainormalsV);

                            facetV1.AddRange(aifacetV1);
                            facetV2.AddRange(aifacetV2);
                            facetV3.AddRange(aifacetV3);

                            UVs.AddRange(aiUVs);
                        }

                    }
                }
            }
        }



        // Meshes are already triangulated. They skip level-of-detail handling, and their normals
        // always come from summed triangle normals.
        if (geometryName == "mesh" || geometryName == "all" || geometryName == "meshNoTexture")
        {
            if (meshs.Count > 0)
            {

                // baseVtx is read again from points, which by now includes every vertex the solid
                // faces added.
                int baseVtx = points.Count;

                for (int meshsIndex = 0; meshsIndex < meshs.Count; meshsIndex++)
                {

                    int[] aifacetV1;
                    int[] aifacetV2;
                    int[] aifacetV3;
                    XYZ[] aipointsV, ainormalsV;
                    // The mesh's own material id goes through the same colour-mode filter as solid
                    // faces.
                    int materialId = meshs[meshsIndex].MaterialElementId.IntegerValue;

                    if (option.ColorsOption == "Colors By View" && !overRide && faceMaterial != -1 && faceMaterial != materialId) { continue; }
                    if (option.ColorsOption == "Colors By View" && !overRide && faceMaterial == -1 && materialId >= 0) { continue; }

                    if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex >= 0 && rvtMaterialIndex != materialId) { continue; }
                    if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex <= -1 && materialId >= 0) { continue; }

                    {
                        aipointsV = new XYZ[meshs[meshsIndex].Vertices.Count];
                        ainormalsV = new XYZ[meshs[meshsIndex].Vertices.Count];
                        aifacetV1 = new int[meshs[meshsIndex].NumTriangles];
                        aifacetV2 = new int[meshs[meshsIndex].NumTriangles];
                        aifacetV3 = new int[meshs[meshsIndex].NumTriangles];

                        for (int i = 0; i < meshs[meshsIndex].Vertices.Count; ++i)
                        {
                            aipointsV[i] = meshs[meshsIndex].Vertices[i];
                        }


                        for (int i = 0; i < meshs[meshsIndex].NumTriangles; ++i)
                        {
                            MeshTriangle triangle = meshs[meshsIndex].get_Triangle(i);
                            uint tmpindex_1 = triangle.get_Index(0);
                            aifacetV1[i] = (int)tmpindex_1;
                            uint tmpindex_2 = triangle.get_Index(1);
                            aifacetV2[i] = (int)tmpindex_2;
                            uint tmpindex_3 = triangle.get_Index(2);
                            aifacetV3[i] = (int)tmpindex_3;
                        }


                        for (int i = 0; i < meshs[meshsIndex].NumTriangles; ++i)
                        {

                            XYZ vec0 = aipointsV[aifacetV1[i]];
                            XYZ vec1 = aipointsV[aifacetV2[i]];
                            XYZ vec2 = aipointsV[aifacetV3[i]];

                            float vec_1_x = (float)(vec1.X - vec0.X);
                            float vec_1_y = (float)(vec1.Y - vec0.Y);
                            float vec_1_z = (float)(vec1.Z - vec0.Z);

                            float vec_2_x = (float)(vec2.X - vec0.X);
                            float vec_2_y = (float)(vec2.Y - vec0.Y);
                            float vec_2_z = (float)(vec2.Z - vec0.Z);

                            XYZ vec_1 = new XYZ(vec_1_x, vec_1_y, vec_1_z);
                            XYZ vec_2 = new XYZ(vec_2_x, vec_2_y, vec_2_z);

                            float vec_res_x = (float)(vec_2.Z * vec_1.Y - vec_2.Y * vec_1.Z);
                            float vec_res_y = (float)(vec_2.X * vec_1.Z - vec_2.Z * vec_1.X);
                            float vec_res_z = (float)(vec_2.Y * vec_1.X - vec_2.X * vec_1.Y);

                            XYZ vec = new XYZ(vec_res_x, vec_res_y, vec_res_z);
                            vec.Normalize();

                            // Same rule as for faces. The normal of triangle i is added to its
                            // three corners.
                            ainormalsV[aifacetV1[i]] = (ainormalsV[aifacetV1[i]] ?? XYZ.Zero) + vec;
                            ainormalsV[aifacetV2[i]] = (ainormalsV[aifacetV2[i]] ?? XYZ.Zero) + vec;
                            ainormalsV[aifacetV3[i]] = (ainormalsV[aifacetV3[i]] ?? XYZ.Zero) + vec;

                        }

                        if (meshs[meshsIndex].NumTriangles > 0)
                        {
                            for (int i = 0; i < meshs[meshsIndex].Vertices.Count; ++i)
                            {
                                {
                                    ainormalsV[i] = ainormalsV[i] ?? ainormalsV[aifacetV1[0]];
                                }
                            }
                        }

                        // Offsets follow the solid branch, so each mesh's indices refer past every
                        // vertex already in points: the solid faces' and the earlier meshes'.
                        for (int i = 0; i < meshs[meshsIndex].NumTriangles; ++i)
                        {
                            aifacetV1[i] = aifacetV1[i] + baseVtx;
                            aifacetV2[i] = aifacetV2[i] + baseVtx;
                            aifacetV3[i] = aifacetV3[i] + baseVtx;
                        }

                        baseVtx += meshs[meshsIndex].Vertices.Count;

                    }

                    if (aipointsV != null)
                    {
                        // A mesh adds points, normals and indices, but adds nothing to UVs.
                        points.AddRange(aipointsV);

                        normals.AddRange(ainormalsV);

                        facetV1.AddRange(aifacetV1);
                        facetV2.AddRange(aifacetV2);
                        facetV3.AddRange(aifacetV3);
                    }


                }
            }

        }

        // The whole normals list is passed here, including entries that were in it before this
        // call.
        normalizeNormals(normals);

    }

    /// <summary>
    /// Returns the unit normal (P2 - P1) × (P3 - P1), worked in single precision, so
    /// counter-clockwise corners face the viewer. For example, (0,0,0), (1,0,0) and (0,1,0) give
    /// (0,0,1).
    /// </summary>
    public XYZ getTriangleNormal(XYZ Point1, XYZ Point2, XYZ Point3)
    {

        XYZ vec0 = Point1;
        XYZ vec1 = Point2;
        XYZ vec2 = Point3;

        float vec_1_x = (float)(vec1.X - vec0.X);
        float vec_1_y = (float)(vec1.Y - vec0.Y);
        float vec_1_z = (float)(vec1.Z - vec0.Z);

        float vec_2_x = (float)(vec2.X - vec0.X);
        float vec_2_y = (float)(vec2.Y - vec0.Y);
        float vec_2_z = (float)(vec2.Z - vec0.Z);

        XYZ vec_1 = new XYZ(vec_1_x, vec_1_y, vec_1_z);
        XYZ vec_2 = new XYZ(vec_2_x, vec_2_y, vec_2_z);

        float vec_res_x = (float)(vec_2.Z * vec_1.Y - vec_2.Y * vec_1.Z);
        float vec_res_y = (float)(vec_2.X * vec_1.Z - vec_2.Z * vec_1.X);
        float vec_res_z = (float)(vec_2.Y * vec_1.X - vec_2.X * vec_1.Y);

        XYZ vec = new XYZ(vec_res_x, vec_res_y, vec_res_z);
        return vec.Normalize();
    }

    /// <summary>
    /// Looks up a yes/no flag for a category, or for a category and family, in the keys of
    /// UserOptions.CategoriesFamiliesList. The flag is true only when the field reads "TT". When no
    /// key matches, the result is false.
    /// </summary>
    public bool BBoxFamilyCheck(string CategoryName, string familyName)
    {
        // With no family name, only category-wide keys are checked; these are the keys that start
        // with "###". The first key for the category decides the result. If none matches, the
        // search falls through to the family keys.
        if (familyName == "")
        {
            for (int i = 0; i < UserOptions.CategoriesFamiliesList.Count; ++i)
            {
                if (UserOptions.CategoriesFamiliesList.Keys[i].Substring(0, 3) == "###")
                {
                    // Splitting on the '#' character leaves two empty strings between fields. For
                    // example, "###Walls###TT" splits into "", "", "", "Walls", "", "", "TT", so
                    // index 3 holds the category and index 6 holds the flag.
                    string[] key = UserOptions.CategoriesFamiliesList.Keys[i].Split("###".ToCharArray());
                    if (key[3] != CategoryName) { continue; }
                    return key[6] == "TT" ? true : false;
                }
            }
        }

        for (int i = 0; i < UserOptions.CategoriesFamiliesList.Count; ++i)
        {
            if (UserOptions.CategoriesFamiliesList.Keys[i].Substring(0, 3) != "###")
            {
                // Family keys read the same way. For "Cat###X###Fam###TT", index 0 is the
                // category, 6 is the family and 9 is the flag.
                string[] key = UserOptions.CategoriesFamiliesList.Keys[i].Split("###".ToCharArray());

                if (key[0] != CategoryName) { continue; }
                bool familycheck = key[6] == familyName;

                if (!familycheck) { continue; }
                return key[9] == "TT" ? true : false;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true once the triangle count of all solid faces plus all meshes exceeds triangleNUM.
    /// It stops early as soon as the running total passes the limit. A negative triangleNUM always
    /// gives true, because 0 already exceeds it.
    /// </summary>
    public bool checkTriangleNum(List<Solid> solids, List<Mesh> meshz, int triangleNUM)
    {
        int newtriangleNUM = 0;
        int oldtriangleNUM = triangleNUM;

        if (solids.Count > 0)
        {
            if (newtriangleNUM > triangleNUM) { return true; }
            for (int solidIndex = 0; solidIndex < solids.Count; solidIndex++)
            {
                foreach (Face f in solids[solidIndex].Faces)
                {
                    // The check runs before each face is added, so the total may pass the limit on
                    // the last face. The final comparison below catches that case.
                    if (newtriangleNUM > oldtriangleNUM) { return true; }

                    Mesh aimesh;
                    // Faces are triangulated at the geometryLevelOfDetaials field. This is not the
                    // level get_aiMeshData uses, so the two triangle counts can differ.
                    aimesh = f.Triangulate(geometryLevelOfDetaials);

                    if (aimesh != null)
                    {
                        newtriangleNUM = newtriangleNUM + aimesh.NumTriangles;

                    }

                }
            }
        }

        if (meshz.Count > 0)
        {
            if (newtriangleNUM > oldtriangleNUM) { return true; }

            for (int meshsIndex = 0; meshsIndex < meshz.Count; meshsIndex++)
            {
                if (newtriangleNUM > oldtriangleNUM) { return true; }
                newtriangleNUM = newtriangleNUM + meshz[meshsIndex].NumTriangles;

            }
        }

        // For example, a limit of 100 with faces of 60 and 50 triangles gives 110, so the result
        // is true.
        bool returnValue = newtriangleNUM > oldtriangleNUM ? true : false;
        return returnValue;

    }

    /// <summary>
    /// Sorts each mesh's material into one of two groups. Materials that hasTexture rejects go into
    /// the returned list once each. Materials it accepts, when found in allRevitMaterials, add one
    /// entry per mesh to noTextureMaterial, noTxturMatID and matDocument. Those three lists grow in
    /// step, duplicates included. Meshes with no material id, or an id missing from
    /// allRevitMaterials, add -1 to the result once.
    /// </summary>
    public List<int> get_meshzMaterials(List<Mesh> meshz
        , Document Doc
        , List<int> noTextureMaterial
        , List<int> noTxturMatID)
    {
        List<int> materialMesh = new List<int>();
        Material rvtMat = null;
        bool non_Material_Mesh = false;

        for (int meshsIndex = 0; meshsIndex < meshz.Count; meshsIndex++)
        {
            bool materialFound = false;
            int curMaterialID = meshz[meshsIndex].MaterialElementId.IntegerValue;
            if (curMaterialID > -1)
            {
                Material material1 = (Material)Doc.GetElement(meshz[meshsIndex].MaterialElementId);
                bool withTexture = false;
                if (material1 != null)
                {
                    withTexture = hasTexture(material1, Doc);
                }

                int allRevitMaterialCount = allRevitMaterials.Count;
                // The returned list holds each id once, in the order first seen.
                if (!withTexture)
                {
                    for (int j = 0; j < allRevitMaterialCount; ++j)
                    {
                        if (allRevitMaterials[j].Id.IntegerValue == curMaterialID)
                        {
                            materialFound = true;
                            bool alreadyListed = false;
                            for (int k = 0; k < materialMesh.Count; ++k)
                            {
                                if (curMaterialID == materialMesh[k]) { alreadyListed = true; break; }
                            }

                            if (!alreadyListed)
                            {
                                materialMesh.Add(curMaterialID);
                            }
                            break;
                        }
                    }
                }
                else
                {

                    // rvtMat is cleared for each mesh, so a lookup that fails does not carry over
                    // the previous mesh's material.
                    rvtMat = null;
                    for (int j = 0; j < allRevitMaterialCount; ++j)
                    {
                        if (allRevitMaterials[j].Id.IntegerValue == curMaterialID)
                        {
                            materialFound = true;
                            rvtMat = allRevitMaterials[j];
                            break;
                        }
                    }

                    // rvtMat is set only when the id is found in allRevitMaterials; otherwise the
                    // mesh counts as one without a usable material.
                    int rvtMatID = rvtMat != null ? rvtMat.Id.IntegerValue : -1;
                    if (rvtMatID >= 0)
                    {
                        int noTextureIndex = -1;
                        for (int k = 0; k < RevitMaterialsWithoutTexture.Count; ++k)
                        {
                            if (RevitMaterialsWithoutTexture[k].Id.IntegerValue == rvtMatID) { noTextureIndex = k; break; }
                        }

                        if (noTextureIndex == -1)
                        {
                            RevitMaterialsWithoutTexture.Add(rvtMat);
                            noTextureIndex = RevitMaterialsWithoutTexture.Count - 1;
                        }

                        // These indices start after every allRevitMaterials position that
                        // getRevitMaterialIndex can return, so the two numberings do not collide.
                        // For example, with 20 materials, the first entry of
                        // RevitMaterialsWithoutTexture gets 21.
                        noTextureMaterial.Add(noTextureIndex + allRevitMaterialCount + 1);
                        noTxturMatID.Add(rvtMatID);
                        matDocument.Add(Doc);
                    }
                }

                if (materialFound) { continue; }
            }

            non_Material_Mesh = true;

        }

        // The -1 entry is added once, after all real ids, no matter how many meshes lacked a
        // material.
        if (non_Material_Mesh)
        {
            materialMesh.Add(-1);
        }
        return materialMesh;
    }
    /// <summary>
    /// Returns each face material id found in allRevitMaterials once, in the order first seen. It
    /// appends a single -1 at the end if any face has a negative id or one that is not in that
    /// list.
    /// </summary>
    public List<int> get_solidMaterials(List<Solid> solids)
    {
        List<int> materialMesh = new List<int>();
        bool non_Material_Mesh = false;

        for (int solidIndex = 0; solidIndex < solids.Count; solidIndex++)
        {
            foreach (Face f in solids[solidIndex].Faces)
            {
                bool geometriesWith_MaterialMesh = false;
                bool materialFound = false;
                int materialId = f.MaterialElementId.IntegerValue;
                if (materialId > -1)
                {
                    for (int j = 0; j < allRevitMaterials.Count; ++j)
                    {
                        if (allRevitMaterials[j].Id.IntegerValue == materialId)
                        {
                            materialFound = true;
                            bool alreadyListed = false;
                            for (int k = 0; k < materialMesh.Count; ++k)
                            {
                                if (materialId == materialMesh[k]) { alreadyListed = true; break; }
                            }

                            if (!alreadyListed)
                            {
                                materialMesh.Add(materialId);
                                geometriesWith_MaterialMesh = true;
                                break;
                            }


                            // A material that is already listed still counts as found, so the face
                            // is not marked as having no material.
                            geometriesWith_MaterialMesh = true;
                        }

                        if (geometriesWith_MaterialMesh) { break; }
                    }

                    if (materialFound) { continue; }
                }

                non_Material_Mesh = true;

            }

        }

        if (non_Material_Mesh)
        {
            materialMesh.Add(-1);
        }
        return materialMesh;


    }

    /// <summary>
    /// Returns the 1-based position of the material in allRevitMaterials, or 0 when the id is
    /// absent. For example, the material at list index 4 returns 5.
    /// </summary>
    public int getRevitMaterialIndex(int revitMaterialId)
    {
        for (int k = 0; k < allRevitMaterials.Count; ++k)
        {
            if (revitMaterialId == allRevitMaterials[k].Id.IntegerValue)
            {
                return (k + 1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the name of the first material with this id, or an empty string when no material has
    /// it.
    /// </summary>
    public string getRevitMaterialName(int revitMaterialId)
    {
        int index = -1;
        string revitMaterialName = "";
        for (int k = 0; k < allRevitMaterials.Count; ++k)
        {
            if (revitMaterialId == allRevitMaterials[k].Id.IntegerValue)
            {
                index = k;
                break;
            }
        }
        if (index != -1)
        {
            return allRevitMaterials[index].Name;
        }

        return revitMaterialName;
    }

}
