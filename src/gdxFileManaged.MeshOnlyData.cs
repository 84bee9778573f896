/*
 * Turns a list of Revit meshes into flat shared buffers. Each kept mesh adds its vertices to
 * points, one summed normal per vertex to normals, and its triangle corner indices to facetV1 to
 * facetV3, shifted past the points already present. Which meshes are kept depends on the export
 * colour option and the face or material index passed in. Since the shift starts at points.Count,
 * repeated calls can gather several elements into the same lists and their triangle indices still
 * point at the right vertices. Once all meshes are added, normalizeNormals runs over the whole
 * normals list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

public partial class gdxFileManaged : IDisposable
{
    public void get_aiMeshzData(Element revitElement,
        List<Mesh> meshs, List<XYZ> points, List<int> facetV1, List<int> facetV2,
        List<int> facetV3, List<XYZ> normals, List<UV> UVs,
        GraphicsExporter.ExportOptions option, bool maltipleMaterial, int materialIndex,
        ElementId defaultMaterial,
        bool overRide, int aiMaterialIndex, int faceMaterial, List<int> UVIndex)
    {
        // These locals are declared once and reused for every mesh; the vertex and facet lists are
        // created fresh for each kept mesh.
        List<int> facetVertex1;
        List<XYZ> vertices;
        int meshIndex;
        int num2;
        int i;
        XYZ xyz;
        XYZ xyz2;
        XYZ xyz3;
        int num5;
        List<int> facetVertex3;
        // Running count of vertices already in points, from earlier calls and earlier meshes in
        // this call, used to shift each mesh's local triangle indices. Example: if points is empty
        // and the first kept mesh has 8 vertices, index 0 of the second becomes 8.
        int vertexOffset = points.Count;
        // A skipped mesh adds nothing to the output and does not advance vertexOffset.
        for (meshIndex = 0; meshIndex < meshs.Count; meshIndex++)
        {
            // The material id is negative when the mesh has no material element, as with
            // InvalidElementId (-1).
            int materialId = meshs[meshIndex].MaterialElementId.IntegerValue;
            // With "Colors By View" and no override, these two tests together keep a mesh only
            // when faceMaterial is -1 and the mesh id is negative, or when the mesh id equals
            // faceMaterial. Example: faceMaterial 42 keeps meshes of material 42 and drops those
            // of material 17.
            if ((option.ColorsOption != "Colors By View") || overRide ||
                (faceMaterial == -1) || (faceMaterial == materialId))
            {
                if ((option.ColorsOption != "Colors By View") || overRide ||
                    (faceMaterial != -1) || (materialId < 0))
                {
                    // With "Colors By Material", the same rule is applied to materialIndex. An
                    // index of 5 keeps only material 5, and an index of -1 keeps only meshes with
                    // a negative material id.
                    if ((option.ColorsOption != "Colors By Material") ||
                        (materialIndex < 0) || (materialIndex == materialId))
                    {
                        if ((option.ColorsOption != "Colors By Material") ||
                            (materialIndex > -1) || (materialId < 0))
                        {
                            vertices = new List<XYZ>();
                            facetVertex1 = new List<int>();
                            var facetVertex2 = new List<int>();
                            facetVertex3 = new List<int>();
                            // One normal slot per vertex.
                            var vertexNormals = new List<XYZ>(new XYZ[meshs[meshIndex].Vertices.Count]);
                            for (i = 0; i < meshs[meshIndex].Vertices.Count; i++)
                            {
                                vertices.Add(meshs[meshIndex].Vertices[i]);
                            }

                            // Each triangle's corner indices are local to this mesh, running from
                            // 0 to Vertices.Count - 1.
                            for (i = 0; i < meshs[meshIndex].NumTriangles; i++)
                            {
                                MeshTriangle triangle = meshs[meshIndex].get_Triangle(i);
                                facetVertex1.Add((int) triangle.get_Index(0));
                                facetVertex2.Add((int) triangle.get_Index(1));
                                facetVertex3.Add((int) triangle.get_Index(2));
                            }

                            // One normal per triangle, from the cross product of the two edges
                            // leaving the first corner, so the winding order of the corners sets
                            // its direction. It is added to the triangle's three corners (its
                            // length weighs it by the triangle's area); normalizeNormals makes the
                            // sums unit length.
                            for (i = 0; i < facetVertex1.Count; i++)
                            {
                                xyz3 = vertices[facetVertex1[i]];
                                xyz = vertices[facetVertex2[i]];
                                xyz2 = vertices[facetVertex3[i]];
                                // Both edges start at the first corner and are cut to float
                                // precision before the cross product.
                                float x = (float) (xyz.X - xyz3.X);
                                float y = (float) (xyz.Y - xyz3.Y);
                                float z = (float) (xyz.Z - xyz3.Z);
                                float single5 = (float) (xyz2.X - xyz3.X);
                                float single6 = (float) (xyz2.Y - xyz3.Y);
                                float single7 = (float) (xyz2.Z - xyz3.Z);
                                xyz = new XYZ(x, y, z);
                                xyz2 = new XYZ(single5, single6, single7);
                                // The three components give the cross product of the first edge
                                // with the second. Example: corners (0,0,0), (1,0,0) and (0,1,0)
                                // give edges (1,0,0) and (0,1,0), and so the normal (0,0,1).
                                float single8 = (float) ((xyz2.Z*xyz.Y) - (xyz2.Y*xyz.Z));
                                float single9 = (float) ((xyz2.X*xyz.Z) - (xyz2.Z*xyz.X));
                                float single10 = (float) ((xyz2.Y*xyz.X) - (xyz2.X*xyz.Y));
                                xyz3 = new XYZ(single8, single9, single10);
                                xyz3.Normalize();
                                // Normal slots start out null, so the first triangle to touch a
                                // corner adds to XYZ.Zero.
                                vertexNormals[facetVertex1[i]] = (vertexNormals[facetVertex1[i]] ?? XYZ.Zero) + xyz3;
                                vertexNormals[facetVertex2[i]] = (vertexNormals[facetVertex2[i]] ?? XYZ.Zero) + xyz3;
                                vertexNormals[facetVertex3[i]] = (vertexNormals[facetVertex3[i]] ?? XYZ.Zero) + xyz3;
                            }

                            // The shift waits until the normals are summed, because vertexNormals
                            // is indexed by the local indices.
                            for (i = 0; i < facetVertex1.Count; i++)
                            {
                                facetVertex1[i] = facetVertex1[i] + vertexOffset;
                                facetVertex2[i] = facetVertex2[i] + vertexOffset;
                                facetVertex3[i] = facetVertex3[i] + vertexOffset;
                            }

                            vertexOffset += vertices.Count;
                            num5 = vertices.Count;
                            // A vertex that no triangle uses takes the first normal found, so
                            // that no entry is left null.
                            XYZ xyz4 = vertexNormals.Find(n => n != null);
                            for (num2 = 0; num2 < num5; num2++)
                            {
                                if (vertexNormals[num2] == null)
                                    vertexNormals[num2] = xyz4;
                            }

                            Transform identity = Transform.Identity;
                            // Points and normals get one entry per vertex in the same order, so a
                            // shifted facet index picks out both a position and its normal.
                            points.AddRange(OfPoints(vertices, identity));
                            normals.AddRange(OfPoints(vertexNormals, identity));

                            // The three facet lists grow together, so the i-th entries of facetV1,
                            // facetV2 and facetV3 form one triangle.
                            facetV1.AddRange(facetVertex1);
                            facetV2.AddRange(facetVertex2);
                            facetV3.AddRange(facetVertex3);
                            for (i = 0; i < vertices.Count; i++)
                            {
                                vertices.RemoveAt(i);
                            }

                            for (i = 0; i < vertexNormals.Count; i++)
                            {
                                vertexNormals.RemoveAt(i);
                            }

                            for (i = 0; i < facetVertex1.Count; i++)
                            {
                                facetVertex1.RemoveAt(i);
                                facetVertex2.RemoveAt(i);
                                facetVertex3.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }

        // This runs once, after all meshes, so it also covers normals added by earlier calls.
        normalizeNormals(normals);
    }
}
