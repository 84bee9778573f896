/*
 * Converts a Revit element's solids and loose meshes into one combined triangle list: vertices,
 * per-vertex normals, UVs and three parallel lists of corner indices. Each solid face that passes
 * the colour and material filter is triangulated, either at Revit's default level or at a level
 * from getLOD_value. It then gets UVs and normals chosen by the face's type, is moved by its
 * solid's transform and is appended. Loose meshes pass the same filter, get cross-product normals
 * and their own transform, and add no UVs. Indices are shifted by the number of points already
 * present, so every face, mesh and call addresses the same list, and normalizeNormals finally runs
 * over the whole normals list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

public partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Appends results to the caller's lists and keeps nothing of its own. solids is paired by
    /// index with solidTransform and meshs with meshTransform, so each transform list needs at
    /// least as many entries as its geometry list. geometryName selects the passes: "solid" runs
    /// only the solid pass, "mesh" and "meshNoTexture" run only the mesh pass, "all" runs both, and
    /// any other value adds nothing before normalizeNormals runs. option.ColorsOption, overRide,
    /// faceMaterial and rvtMaterialIndex decide which faces and meshes are kept.
    /// </summary>
    public void get_aiMeshData(Element revitElement, List<Solid> solids, List<XYZ> points, List<int> facetV1, List<int> facetV2, List<int> facetV3, List<XYZ> normals, List<UV> UVs, int docINdex, IList<Autodesk.Revit.DB.Document> linkedDoc , int materialIndex, ElementId defaultMaterial, int rvtMaterialIndex, GraphicsExporter.ExportOptions option, bool overRide, int aiMaterialIndex, int faceMaterial ,List<Mesh> meshs, string geometryName,  List< Transform> solidTransform, List<Transform> meshTransform)
        {
            // Starts from the number of points the caller already holds, so this call's indices
            // continue after entries added by earlier calls. For example, with 12 points already
            // present, the first new vertex gets index 12.
            int iCounter = points.Count;
            Mesh mesh;
            XYZ[] vertices = null;
            XYZ[] normalsA = null;
            XYZ normal;
            int[] facetVertex1 = null;
            int[] facetVertex2 = null;
            int[] facetVertex3 = null;
            UV[] faceUVs = null;
            List<ElementId> materialsIDs = new List<ElementId>();

            // The keyword is applied to the solid pass, which runs only for "solid" and "all".
            ICollection<ElementId> materialIds = revitElement.GetMaterialIds(false);
            if (geometryName == "solid" || geometryName == "all")
            {
                if (solids.Count > 0)
                {
                    for (int n = 0; n < solids.Count; n++)
                    {
                        foreach (Face Face in solids[n].Faces)
                        {
                            string faceType = Face.GetType().ToString();
                            // Each face is filtered by its material id as an integer.
                            // InvalidElementId is -1, so a face with no material has a negative f.
                            int f = Face.MaterialElementId.IntegerValue;
                            // With "Colors By View" and overRide false, a faceMaterial other than
                            // -1 keeps only faces whose material id equals it. For example, a
                            // faceMaterial of 5 skips a face with material 7. A faceMaterial of -1
                            // keeps only faces without a material.
                            if (option.ColorsOption == "Colors By View" && overRide == false && faceMaterial != -1 && (faceMaterial != f))
                            {
                                continue;
                            }
                            else if (option.ColorsOption == "Colors By View" && overRide == false && faceMaterial == -1 && (f >= 0))
                            {
                                continue;
                            }
                            else if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex >= 0 && (rvtMaterialIndex != f))
                            {
                                continue;
                            }
                            else if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex <= -1 && (f >= 0))
                            {
                                continue;
                            }
                            double level2detail = geometryLevelOfDetaials;
                            // The element's type and category, as display strings, are the keys
                            // that getLOD_value uses to look up the level of detail.
                            string elementType = revitElement.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString();
                            string category = revitElement.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM).AsValueString();
                            // When defaultGeometry is set, Revit's own triangulation level is used
                            // and the per-category level is not looked up.
                            if (defaultGeometry)
                                mesh = Face.Triangulate();
                            else
                            {
                                int LOD_values = getLOD_value(category, elementType);

                                // Values outside 0 to 10 fall back to 0. After the division below,
                                // the level passed to Triangulate is between 0.0 and 1.0. For
                                // example, 7 gives 0.7 and 12 gives 0.0.
                                if (LOD_values > 10 || LOD_values < 0)
                                    LOD_values = 0;

                                level2detail = LOD_values / 10d;
                                mesh = Face.Triangulate(level2detail);
                            }

                            List<XYZ> edgePoints = new List<XYZ>();
                            List<UV> facesUVs = new List<UV>();
                            List<UV> projectUVs = new List<UV>();

                            List<XYZ> revitPoints = new List<Autodesk.Revit.DB.XYZ>();
                            List<int> faceVerts1 = new List<int>();
                            List<int> faceVerts2 = new List<int>();
                            List<int> faceVerts3 = new List<int>();
                            List<XYZ> faceNorms = new List<Autodesk.Revit.DB.XYZ>();
                            // If triangulation returned no mesh, nothing is appended for this face
                            // and iCounter stays the same, so later indices still line up.
                            if (mesh != null)
                            {
                                #region Seperating mesh components

                                // The arrays are new for each face. normalsA starts with null
                                // entries, which the accumulation of triangle normals below relies
                                // on.
                                vertices = new XYZ[mesh.Vertices.Count];
                                normalsA = new XYZ[mesh.Vertices.Count];
                                faceUVs = new UV[mesh.Vertices.Count];

                                #region Separate Array counters

                                facetVertex1 = new int[mesh.NumTriangles];
                                facetVertex2 = new int[mesh.NumTriangles];
                                facetVertex3 = new int[mesh.NumTriangles];

                                #endregion

                                #region Triangle Mesh vertices and UVs for Cylindrical Faces only

                                // The face kind is taken from the full type name string, so only
                                // these exact Revit face classes take the special branches.
                                if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                                {

                                    for (int i = 0; i < mesh.Vertices.Count; i++)
                                    {
                                        vertices[i] = mesh.Vertices[i];

                                        XYZ pnt = mesh.Vertices[i];

                                        double v = pnt.Z;
                                        // u is the vertex's angle about the world Z axis,
                                        // converted from radians to degrees, and v is its height.
                                        // For example, a vertex at (0, 2, 5) gets about (90, 5).
                                        double u = Math.Atan2(pnt.Y, pnt.X) * 180 / 3.14159265;

                                        UV uv2 = new UV(u, v);
                                        faceUVs[i] = uv2;
                                    }


                                }

                                #endregion

                                #region Triangle Mesh vertices and UVs for other faces

                                else
                                {
                                    for (int i = 0; i < mesh.Vertices.Count; i++)
                                    {
                                        vertices[i] = mesh.Vertices[i];
                                    }

                                    // Every edge of every loop adds its model-space tessellation
                                    // to edgePoints and its tessellation in face parameters,
                                    // rounded by RoundPoint, to projectUVs. Both lists are filled
                                    // in the same edge order.
                                    foreach (Autodesk.Revit.DB.EdgeArray eArr in Face.EdgeLoops)
                                    {
                                        foreach (Edge ed in eArr)
                                        {
                                            Autodesk.Revit.DB.Curve curEdge = ed.AsCurve();
                                            XYZ edgePointStart = curEdge.GetEndPoint(0);
                                            XYZ edgePointEnd = curEdge.GetEndPoint(1);
                                            IList<XYZ> edgePnts = ed.Tessellate();
                                            edgePoints.AddRange(edgePnts);
                                            foreach (var pnt in ed.TessellateOnFace(Face))
                                            {
                                                UV projectUV = pnt;
                                                projectUV = RoundPoint(projectUV);
                                                projectUVs.Add(projectUV);
                                            }
                                        }
                                    }

                                    // getVerticesPoints receives the mesh vertices together with
                                    // those edge points and face UVs. Its result replaces the UV
                                    // array allocated above for this face.
                                    faceUVs = getVerticesPoints(vertices, edgePoints, projectUVs);

                                    for (int j = 0; j < projectUVs.Count; j++)
                                    {
                                        projectUVs.RemoveAt(j);
                                        edgePoints.RemoveAt(j);
                                    }
                                }

                                #endregion

                                // Copies each triangle's three corner indices. At this point they
                                // are local to this face's mesh, from 0 to Vertices.Count − 1.
                                for (int i = 0; i < mesh.NumTriangles; i++)
                                {
                                    MeshTriangle mTri = mesh.get_Triangle(i);

                                    int ind = (int)mTri.get_Index(0);
                                    facetVertex1[i] = ind;

                                   int ind1 = (int)mTri.get_Index(1);
                                    facetVertex2[i] = ind1;

                                    int ind2 = (int)mTri.get_Index(2);
                                    facetVertex3[i] = ind2;
                                }
                                #endregion

                                #region Triangle Mesh normals for Planar Faces

                                // A planar face has the same normal everywhere, so one normal is
                                // computed and given to every vertex.
                                if (faceType == "Autodesk.Revit.DB.PlanarFace")
                                {
                                    PlanarFace planarFace = (PlanarFace)Face;
                                    normal = planarFace.ComputeNormal(new Autodesk.Revit.DB.UV(planarFace.Origin.X, planarFace.Origin.Y));
                                    normal = normal.Normalize();

                                    for (int i = 0; i < normalsA.Length; i++)
                                    {
                                        normalsA[i] = normal;
                                    }
                                }

                                #endregion

                                #region Triangle Mesh normals for Cylindrical Faces

                                else if (faceType == "Autodesk.Revit.DB.CylindricalFace")
                                {
                                    // Each vertex gets the normal at its own face parameters: its
                                    // angle around the face's origin, in radians, and its height
                                    // above it.
                                    CylindricalFace cylindricalFace = (CylindricalFace)Face;
                                    for (int i = 0; i < normalsA.Length; i++)
                                    {
                                        normal = cylindricalFace.ComputeNormal(new Autodesk.Revit.DB.UV(Math.Atan2(vertices[i].Y - cylindricalFace.Origin.Y, vertices[i].X - cylindricalFace.Origin.X), vertices[i].Z - cylindricalFace.Origin.Z));
                                        normalsA[i] = normal.Normalize();
                                    }
                                }

                                #endregion

                                #region Triangle Mesh normals calculations

                                else
                                {
                                    // The cross product is (sec − fir) × (thi − fir), so
                                    // counter-clockwise corners give the outward side. For
                                    // example, corners (0,0,0), (1,0,0) and (0,1,0) give (0,0,1).
                                    for (int i = 0; i < mesh.NumTriangles; i++)
                                    {
                                        XYZ fir = vertices[facetVertex1[i]];
                                        XYZ sec = vertices[facetVertex2[i]];
                                        XYZ thi = vertices[facetVertex3[i]];
                                        XYZ vec1 = new XYZ((sec.X - fir.X), (sec.Y - fir.Y), (sec.Z - fir.Z));
                                        XYZ vec2 = new XYZ((thi.X - fir.X), (thi.Y - fir.Y), (thi.Z - fir.Z));
                                        double cx = vec2.Z * vec1.Y - vec2.Y * vec1.Z;
                                        double cy = vec2.X * vec1.Z - vec2.Z * vec1.X;
                                        double cz = vec2.Y * vec1.X - vec2.X * vec1.Y;
                                        XYZ crossPrd = new XYZ(cx, cy, cz);
                                        crossPrd.Normalize();
                                        // normalsA has one slot per vertex; the triangle's normal
                                        // (its length weighs it by the triangle's area) is added
                                        // to its three corners, and normalizeNormals makes the
                                        // sums unit length.
                                        normalsA[facetVertex1[i]] = (normalsA[facetVertex1[i]] ?? XYZ.Zero) + crossPrd;
                                        normalsA[facetVertex2[i]] = (normalsA[facetVertex2[i]] ?? XYZ.Zero) + crossPrd;
                                        normalsA[facetVertex3[i]] = (normalsA[facetVertex3[i]] ?? XYZ.Zero) + crossPrd;
                                    }
                                    // A vertex that no triangle uses gets the normal of the first
                                    // triangle's first corner so that no entry is left null for
                                    // the transform step.
                                    if (mesh.NumTriangles > 0)
                                    {
                                        for (int i = 0; i < mesh.Vertices.Count; i++)
                                        {
                                            normalsA[i] = normalsA[i] ?? normalsA[facetVertex1[0]];
                                        }
                                    }
                                }

                                #endregion

                                #region Change the vertices if index is not starting from zero

                                // The indices are shifted by the number of vertices already in
                                // points, from earlier calls and earlier faces. This lets them
                                // address the combined points list. For example, if points was
                                // empty and the first face had 4 vertices, index 0 of the second
                                // face becomes 4.
                                for (int i = 0; i < mesh.NumTriangles; i++)
                                {
                                    facetVertex1[i] = facetVertex1[i] + iCounter;
                                    facetVertex2[i] = facetVertex2[i] + iCounter;
                                    facetVertex3[i] = facetVertex3[i] + iCounter;
                                }
                                // Advances only when a mesh was appended, so the offset always
                                // equals the number of points added so far.
                                iCounter = iCounter + mesh.Vertices.Count;

                                #endregion
                            }

                            Autodesk.Revit.DB.Transform transform = Autodesk.Revit.DB.Transform.Identity;
                            List<XYZ> currentPoints = new List<XYZ>();
                            List<XYZ> newPoints = new List<XYZ>();

                            List<XYZ> currentNormals = new List<XYZ>();
                            List<XYZ> newNormals = new List<XYZ>();


                            List<XYZ> Points = new List<XYZ>();
                            List<XYZ> Normals = new List<XYZ>();

                            // Every face of solid n uses that solid's transform.
                            transform = solidTransform[n];

                            if (mesh != null)
                            {
                                // Vertices and normals are overwritten in place. Each coordinate
                                // is read into a local first because both the new point and the
                                // new normal are built from the old values.
                                for (int i = 0; i < vertices.Length; i++)
                                {
                                    double VX = vertices[i].X;
                                    double VY = vertices[i].Y;
                                    double VZ = vertices[i].Z;

                                    double NX = normalsA[i].X;
                                    double NY = normalsA[i].Y;
                                    double NZ = normalsA[i].Z;

                                    // The basis components are read again for each vertex. They
                                    // are the same for every vertex of the face.
                                    double T_BAS_X_X = transform.BasisX.X;
                                    double T_BAS_X_Y = transform.BasisX.Y;
                                    double T_BAS_X_Z = transform.BasisX.Z;

                                    double T_BAS_Y_X = transform.BasisY.X;
                                    double T_BAS_Y_Y = transform.BasisY.Y;
                                    double T_BAS_Y_Z = transform.BasisY.Z;

                                    double T_BAS_Z_X = transform.BasisZ.X;
                                    double T_BAS_Z_Y = transform.BasisZ.Y;
                                    double T_BAS_Z_Z = transform.BasisZ.Z;

                                    {
                                        {
                                            // Maps a point into the target coordinate system as
                                            // origin + X·BasisX + Y·BasisY + Z·BasisZ. For
                                            // example, with origin (10,0,0) and identity bases,
                                            // (1,2,3) becomes (11,2,3). A normal is a direction,
                                            // so it turns with the bases only.
                                            vertices[i] = new XYZ(transform.Origin.X + (T_BAS_X_X * VX + T_BAS_Y_X * VY + T_BAS_Z_X * VZ), transform.Origin.Y + (T_BAS_X_Y * VX + T_BAS_Y_Y * VY + T_BAS_Z_Y * VZ), transform.Origin.Z +
                                              (T_BAS_X_Z * VX + T_BAS_Y_Z * VY + T_BAS_Z_Z * VZ));

                                            normalsA[i] = new XYZ((T_BAS_X_X * NX + T_BAS_Y_X * NY + T_BAS_Z_X * NZ), (T_BAS_X_Y * NX + T_BAS_Y_Y * NY + T_BAS_Z_Y * NZ),
                                          (T_BAS_X_Z * NX + T_BAS_Y_Z * NY + T_BAS_Z_Z * NZ));
                                        }

                                    }
                                }
                            }

                            if (mesh != null)
                            {
                                // The four arrays are appended in the same order, so entry i of
                                // points, normals and UVs describes the same vertex. The facet
                                // lists receive indices that are already global.
                                points.AddRange(vertices);
                                normals.AddRange(normalsA);
                                facetV1.AddRange(facetVertex1);
                                facetV2.AddRange(facetVertex2);
                                facetV3.AddRange(facetVertex3);
                                UVs.AddRange(faceUVs);
                            }
                        }
                    }
                }
            }

            // The mesh pass also runs for "meshNoTexture", and it adds no UVs in any mode.
            if (geometryName == "mesh" || geometryName == "all" || geometryName == "meshNoTexture")
            {
                if (meshs.Count > 0)
                {
                    // Taken after the solid pass has finished, so mesh indices begin after every
                    // point that pass added.
                    int iCounter2 = points.Count;
                    for (int n = 0; n < meshs.Count; n++)
                    {
                        // Each mesh is filtered by its own material id, with the same four rules
                        // as the solid faces.
                        int f = meshs[n].MaterialElementId.IntegerValue;

                        if (option.ColorsOption == "Colors By View" && overRide == false && faceMaterial != -1 && (faceMaterial != f))
                        {
                            continue;
                        }
                        else if (option.ColorsOption == "Colors By View" && overRide == false && faceMaterial == -1 && (f >= 0))
                        {
                            continue;
                        }
                        else if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex >= 0 && (rvtMaterialIndex != f))
                        {
                            continue;
                        }
                        else if (option.ColorsOption == "Colors By Material" && rvtMaterialIndex <= -1 && (f >= 0))
                        {
                            continue;
                        }
                        // Fresh arrays for each mesh. The null entries in normalsA let each
                        // vertex's normal sum start from zero.
                        vertices = new XYZ[meshs[n].Vertices.Count];
                        normalsA = new XYZ[meshs[n].Vertices.Count];
                        facetVertex1 = new int[meshs[n].NumTriangles];
                        facetVertex2 = new int[meshs[n].NumTriangles];
                        facetVertex3 = new int[meshs[n].NumTriangles];

                        #region Triangle Mesh vertices and UVs for other faces

                        // Vertices and triangle indices are copied unchanged. Unlike the solid
                        // pass, no face type is checked and no UVs are made.
                        for (int i = 0; i < meshs[n].Vertices.Count; i++)
                        {
                            vertices[i] = meshs[n].Vertices[i];
                        }

                        for (int i = 0; i < meshs[n].NumTriangles; i++)
                        {
                            MeshTriangle mTri = meshs[n].get_Triangle(i);

                            int ind = (int)mTri.get_Index(0);
                            facetVertex1[i] = ind;

                            int ind1 = (int)mTri.get_Index(1);
                            facetVertex2[i] = ind1;

                            int ind2 = (int)mTri.get_Index(2);
                            facetVertex3[i] = ind2;
                        }
                        #endregion

                        // The normals use the same right-hand cross product as the solid path, one
                        // per triangle, added to the triangle's three corners.
                        for (int i = 0; i < meshs[n].NumTriangles; i++)
                        {
                            XYZ fir = vertices[facetVertex1[i]];
                            XYZ sec = vertices[facetVertex2[i]];
                            XYZ thi = vertices[facetVertex3[i]];
                            XYZ vec1 = new XYZ((sec.X - fir.X), (sec.Y - fir.Y), (sec.Z - fir.Z));
                            XYZ vec2 = new XYZ((thi.X - fir.X), (thi.Y - fir.Y), (thi.Z - fir.Z));
                            double cx = vec2.Z * vec1.Y - vec2.Y * vec1.Z;
                            double cy = vec2.X * vec1.Z - vec2.Z * vec1.X;
                            double cz = vec2.Y * vec1.X - vec2.X * vec1.Y;
                            XYZ crossPrd = new XYZ(cx, cy, cz);
                            crossPrd.Normalize();
                            normalsA[facetVertex1[i]] = (normalsA[facetVertex1[i]] ?? XYZ.Zero) + crossPrd;
                            normalsA[facetVertex2[i]] = (normalsA[facetVertex2[i]] ?? XYZ.Zero) + crossPrd;
                            normalsA[facetVertex3[i]] = (normalsA[facetVertex3[i]] ?? XYZ.Zero) + crossPrd;
                        }
                        // Same fallback as in the solid pass: vertices that no triangle uses take
                        // the first triangle's first-corner normal, so none stays null for the
                        // transform.
                        if (meshs[n].NumTriangles > 0)
                        {
                            for (int i = 0; i < meshs[n].Vertices.Count; i++)
                            {
                                normalsA[i] = normalsA[i] ?? normalsA[facetVertex1[0]];
                            }
                        }

                        // These indices are offset by every vertex already in points, including
                        // those added by the solid loop and by earlier meshes in this loop.
                        for (int i = 0; i < meshs[n].NumTriangles; i++)
                        {
                            facetVertex1[i] = facetVertex1[i] + iCounter2;
                            facetVertex2[i] = facetVertex2[i] + iCounter2;
                            facetVertex3[i] = facetVertex3[i] + iCounter2;
                        }
                        // Advances after every mesh that passed the filter, keeping the next
                        // mesh's indices past this one's vertices.
                        iCounter2 = iCounter2 + meshs[n].Vertices.Count;

                        Autodesk.Revit.DB.Transform transform = Autodesk.Revit.DB.Transform.Identity;
                        List<XYZ> currentPoints = new List<XYZ>();
                        List<XYZ> newPoints = new List<XYZ>();

                        List<XYZ> currentNormals = new List<XYZ>();
                        List<XYZ> newNormals = new List<XYZ>();


                        List<XYZ> Points = new List<XYZ>();
                        List<XYZ> Normals = new List<XYZ>();

                        // Mesh n is placed by meshTransform[n], the entry paired with it by index.
                        transform = meshTransform[n];

                        {
                            // Applies the same origin-plus-bases mapping as the solid pass to each
                            // vertex, and the bases only to each normal.
                            for (int i = 0; i < vertices.Length; i++)
                            {
                                double VX = vertices[i].X;
                                double VY = vertices[i].Y;
                                double VZ = vertices[i].Z;

                                double NX = normalsA[i].X;
                                double NY = normalsA[i].Y;
                                double NZ = normalsA[i].Z;

                                double T_BAS_X_X = transform.BasisX.X;
                                double T_BAS_X_Y = transform.BasisX.Y;
                                double T_BAS_X_Z = transform.BasisX.Z;

                                double T_BAS_Y_X = transform.BasisY.X;
                                double T_BAS_Y_Y = transform.BasisY.Y;
                                double T_BAS_Y_Z = transform.BasisY.Z;

                                double T_BAS_Z_X = transform.BasisZ.X;
                                double T_BAS_Z_Y = transform.BasisZ.Y;
                                double T_BAS_Z_Z = transform.BasisZ.Z;

                                {
                                    {
                                        vertices[i] = new XYZ(transform.Origin.X + (T_BAS_X_X * VX + T_BAS_Y_X * VY + T_BAS_Z_X * VZ), transform.Origin.Y + (T_BAS_X_Y * VX + T_BAS_Y_Y * VY + T_BAS_Z_Y * VZ), transform.Origin.Z +
                                          (T_BAS_X_Z * VX + T_BAS_Y_Z * VY + T_BAS_Z_Z * VZ));

                                        // A normal is a direction: it turns with the bases only.
                                        normalsA[i] = new XYZ((T_BAS_X_X * NX + T_BAS_Y_X * NY + T_BAS_Z_X * NZ), (T_BAS_X_Y * NX + T_BAS_Y_Y * NY + T_BAS_Z_Y * NZ),
                                      (T_BAS_X_Z * NX + T_BAS_Y_Z * NY + T_BAS_Z_Z * NZ));
                                    }

                                }
                            }
                        }

                        // Appends this mesh's points, normals and global indices. Because nothing
                        // is added to UVs here, UVs line up with points only for vertices that
                        // came from solid faces.
                        if (vertices != null)
                        {
                            points.AddRange(vertices);
                            normals.AddRange(normalsA);
                            facetV1.AddRange(facetVertex1);
                            facetV2.AddRange(facetVertex2);
                            facetV3.AddRange(facetVertex3);
                        }
                    }
                }
            }

            // Runs once, after both passes, over the whole normals list, including normals that
            // earlier calls appended. Planar and cylindrical normals are already unit length,
            // while normals summed from triangles are not.
            normalizeNormals(normals);
        }
}
