using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

public partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Appends the matching meshes of one element to the shared output lists and then normalizes
    /// every normal in them; the lists are only appended to, so several elements can be gathered
    /// into the same lists.
    /// </summary>
    public void get_aiMeshzData(Element revitElement,
        List<Mesh> meshs, List<XYZ> points, List<int> facetV1, List<int> facetV2,
        List<int> facetV3, List<XYZ> normals, List<UV> UVs,
        GraphicsExporter.ExportOptions option, bool maltipleMaterial, int materialIndex,
        ElementId defaultMaterial,
        bool overRide, int aiMaterialIndex, int faceMaterial, List<int> UVIndex)
    {
        List<int> list;
        List<XYZ> vertices;
        int num;
        int num2;
        int item;
        XYZ xyz;
        XYZ xyz2;
        XYZ xyz3;
        int num5;
        List<int> list3;
        // Running count of vertices already in points, from earlier calls and earlier meshes in
        // this call, used to shift each mesh's local triangle indices. Example: if points is empty
        // and the first kept mesh has 8 vertices, index 0 of the second becomes 8.
        int num6 = points.Count;
        for (num = 0; num < meshs.Count; num++)
        {
            int integerValue = meshs[num].MaterialElementId.IntegerValue;
            // Under "Colors By View", unless overridden, a mesh is kept only if no face material
            // is given or its material id equals faceMaterial.
            if ((option.ColorsOption != "Colors By View") || overRide ||
                (faceMaterial == -1) || (faceMaterial == integerValue))
            {
                // Under "Colors By View", unless overridden, when faceMaterial is -1 only meshes
                // with a negative material id pass.
                if ((option.ColorsOption != "Colors By View") || overRide ||
                    (faceMaterial != -1) || (integerValue < 0))
                {
                    // Under "Colors By Material", a non-negative materialIndex keeps only meshes
                    // whose material id equals it.
                    if ((option.ColorsOption != "Colors By Material") ||
                        (materialIndex < 0) || (materialIndex == integerValue))
                    {
                        // Under "Colors By Material", a negative materialIndex keeps only meshes
                        // with a negative material id.
                        if ((option.ColorsOption != "Colors By Material") ||
                            (materialIndex > -1) || (integerValue < 0))
                        {
                            vertices = new List<XYZ>();
                            list = new List<int>();
                            var list2 = new List<int>();
                            list3 = new List<int>();
                            // One normal slot per vertex.
                            var list5 = new List<XYZ>(new XYZ[meshs[num].Vertices.Count]);
                            for (item = 0; item < meshs[num].Vertices.Count; item++)
                            {
                                vertices.Add(meshs[num].Vertices[item]);
                            }

                            for (item = 0; item < meshs[num].NumTriangles; item++)
                            {
                                MeshTriangle triangle = meshs[num].get_Triangle(item);
                                list.Add((int) triangle.get_Index(0));
                                list2.Add((int) triangle.get_Index(1));
                                list3.Add((int) triangle.get_Index(2));
                            }

                            // One normal per triangle, from the cross product of the two edges
                            // leaving the first corner, so the winding order of the corners sets
                            // its direction. It is added to the triangle's three corners (its
                            // length weighs it by the triangle's area); normalizeNormals makes the
                            // sums unit length.
                            for (item = 0; item < list.Count; item++)
                            {
                                xyz3 = vertices[list[item]];
                                xyz = vertices[list2[item]];
                                xyz2 = vertices[list3[item]];
                                float x = (float) (xyz.X - xyz3.X);
                                float y = (float) (xyz.Y - xyz3.Y);
                                float z = (float) (xyz.Z - xyz3.Z);
                                float single5 = (float) (xyz2.X - xyz3.X);
                                float single6 = (float) (xyz2.Y - xyz3.Y);
                                float single7 = (float) (xyz2.Z - xyz3.Z);
                                xyz = new XYZ(x, y, z);
                                xyz2 = new XYZ(single5, single6, single7);
                                float single8 = (float) ((xyz2.Z*xyz.Y) - (xyz2.Y*xyz.Z));
                                float single9 = (float) ((xyz2.X*xyz.Z) - (xyz2.Z*xyz.X));
                                float single10 = (float) ((xyz2.Y*xyz.X) - (xyz2.X*xyz.Y));
                                xyz3 = new XYZ(single8, single9, single10);
                                xyz3.Normalize();
                                list5[list[item]] = (list5[list[item]] ?? XYZ.Zero) + xyz3;
                                list5[list2[item]] = (list5[list2[item]] ?? XYZ.Zero) + xyz3;
                                list5[list3[item]] = (list5[list3[item]] ?? XYZ.Zero) + xyz3;
                            }

                            // Runs after the normals are built, because those read the vertices
                            // through the local indices.
                            for (item = 0; item < list.Count; item++)
                            {
                                list[item] = list[item] + num6;
                                list2[item] = list2[item] + num6;
                                list3[item] = list3[item] + num6;
                            }

                            // The offset grows by every vertex of this mesh, not only by those the
                            // triangles use.
                            num6 += vertices.Count;
                            num5 = vertices.Count;
                            // A vertex that no triangle uses takes the first normal found, so
                            // that no entry is left null.
                            XYZ xyz4 = list5.Find(n => n != null);
                            for (num2 = 0; num2 < num5; num2++)
                            {
                                if (list5[num2] == null)
                                    list5[num2] = xyz4;
                            }

                            Transform identity = Transform.Identity;
                            points.AddRange(OfPoints(vertices, identity));
                            normals.AddRange(OfPoints(list5, identity));

                            facetV1.AddRange(list);
                            facetV2.AddRange(list2);
                            facetV3.AddRange(list3);
                            for (item = 0; item < vertices.Count; item++)
                            {
                                vertices.RemoveAt(item);
                            }

                            for (item = 0; item < list5.Count; item++)
                            {
                                list5.RemoveAt(item);
                            }

                            for (item = 0; item < list.Count; item++)
                            {
                                list.RemoveAt(item);
                                list2.RemoveAt(item);
                                list3.RemoveAt(item);
                            }
                        }
                    }
                }
            }
        }

        // Runs once, after every mesh of the element has been appended.
        normalizeNormals(normals);
    }
}
