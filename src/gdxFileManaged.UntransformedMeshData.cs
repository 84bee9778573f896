/*
 * Flattens an element's solid faces and free meshes into one combined triangle list: vertex,
 * normal and UV lists, plus three parallel lists of vertex indices with one entry per triangle.
 * The caller's lists are appended to, so every triangle index is shifted by the number of points
 * already present. geometryName selects the solid pass, the mesh pass or both, and each pass skips
 * faces or meshes whose material id doesn't fit the colour option. Solid faces are triangulated at
 * a detail level looked up from the element's category and type, normals are either analytic or
 * summed from triangles, and normalizeNormals finishes the whole normals list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;

using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using System.Windows.Forms;

using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections;
using MessageBox = System.Windows.Forms.MessageBox;

  public partial class gdxFileManaged : IDisposable
  {
    /// <summary>
    /// 收集可Native化的Mesh数据
    /// </summary>
    /// <param name="revitElement">关联的图元</param>
    /// <param name="solids">实体图元</param>
    /// <param name="points">【输出】</param>
    /// <param name="facetV1">【输出】</param>
    /// <param name="facetV2">【输出】</param>
    /// <param name="facetV3">【输出】</param>
    /// <param name="normals">【输出】</param>
    /// <param name="UVs">【输出】</param>
    /// <param name="meshs">非实体图元</param>
    public void get_aiMeshData(Element revitElement,
                              List<Solid> solids,
                              List<XYZ> points,
                              List<int> facetV1, List<int> facetV2, List<int> facetV3,
                              List<XYZ> normals,
                              List<UV> UVs,
                              GraphicsExporter.ExportOptions option,
                              int materialIndex,
                              ElementId defaultMaterial,
                              [MarshalAs(UnmanagedType.U1)]bool overRide,
                              int faceMaterial,
                              List<int> UVIndex,
                              List<Mesh> meshs,
                              string geometryName)
    {
      List<ElementId> materialids = revitElement.GetMaterialIds(false).ToList<ElementId>();  //图元上的所有材质

      // Only "solid" and "all" run this pass; for any other geometryName the solids list is never
      // read.
      if (geometryName == "solid" || geometryName == "all")
      {
        int faceCount = 0;
        // The offset starts at the caller's current point count, so indices written here follow
        // any points appended before this call.
        int vertexOffset = points.Count;

        // These arrays live outside the face loop, but each triangulated face allocates fresh
        // ones, so arrays already appended to the output lists are not overwritten by later faces.
        XYZ[] verticesf = null;
        XYZ[] normalsf = null;
        UV[] UVsf = null;
        int[] facetV1f = null;
        int[] facetV2f = null;
        int[] facetV3f = null;

        if (solids.Count > 0)
        {
          for (int l = 0; l < solids.Count; l++)
          {
            foreach (Face face in solids[l].Faces)
            {
              double d = -1;
              d = geometryLevelOfDetaials;
              // Under "Colors By View" without overRide, a faceMaterial of -1 keeps only faces
              // with a negative material id, and any other value keeps only faces with exactly
              // that id: faceMaterial 12 drops a face whose material is 7. "Colors By Material"
              // applies the same test with materialIndex, whatever overRide is. Any other option
              // keeps every face.
              if ((option.ColorsOption == "Colors By View") && (!overRide) && (faceMaterial != -1) && (faceMaterial != face.MaterialElementId.IntegerValue))
              {
                continue;
              }
              if ((option.ColorsOption == "Colors By View") && (!overRide) && (faceMaterial == -1) && (face.MaterialElementId.IntegerValue >= 0))
              {
                continue;
              }
              if ((option.ColorsOption == "Colors By Material") && (materialIndex >= 0) && (materialIndex != face.MaterialElementId.IntegerValue))
              {
                continue;
              }
              if ((option.ColorsOption == "Colors By Material") && (materialIndex <= -1) && (face.MaterialElementId.IntegerValue >= 0))
              {
                continue;
              }

              // Both names are read again for each face, and they are used only when
              // defaultGeometry is false.
              string typeName = revitElement.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.AsValueString();
              // This built-in parameter is the category. Its display string, together
              // with the type name, is what getLOD_value turns into a detail level.
              string categoryName = revitElement.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM)?.AsValueString();

              Mesh meshf;
              if (defaultGeometry)
              {
                // Triangulate() with no argument leaves the level of detail to Revit's default.
                meshf = face.Triangulate();
              }
              else
              {
                int m_lod = getLOD_value(categoryName, typeName);
                // getLOD_value is expected on a 0..10 scale, and anything outside it falls back to
                // 0, the coarsest level. A value of 7 gives d = 0.7 for Triangulate; 15 gives 0.
                if(m_lod > 10 || m_lod < 0)
                {
                  m_lod = 0;
                }
                d = m_lod / 10.0;
                meshf = face.Triangulate(d);
              }
              


              List<UV> uvList = new List<UV>();
              List<XYZ> xyzList = new List<XYZ>();

              XYZ normal = null;
              if (meshf != null)
              {
                // One slot per mesh vertex for positions, normals and UVs, and one per triangle
                // for each index array.
                verticesf = new XYZ[meshf.Vertices.Count];    // arrays for each mesh
                normalsf = new XYZ[meshf.Vertices.Count];
                UVsf = new UV[meshf.Vertices.Count];
                facetV1f = new int[meshf.NumTriangles];
                facetV2f = new int[meshf.NumTriangles];
                facetV3f = new int[meshf.NumTriangles];

                // The face type is matched by its full runtime type name, so only these exact
                // Revit face classes take the cylindrical or planar paths; all other faces take
                // the general path.
                if (face.GetType().ToString() == "Autodesk.Revit.DB.CylindricalFace")
                {
                  CylindricalFace cylindricalface = (CylindricalFace)face;
                  for(int cyim = 0; cyim < meshf.Vertices.Count; cyim++)
                  {
                    verticesf[cyim] = meshf.Vertices[cyim];

                    XYZ cyxyz = meshf.Vertices[cyim];
                    // Each vertex takes the cylinder's normal at its own face parameters: its angle
                    // (radians) about the face's origin and its height above it.
                    XYZ normalcy = face.ComputeNormal
                          (new UV(Math.Atan2(cyxyz.Y - cylindricalface.Origin.Y, cyxyz.X - cylindricalface.Origin.X), cyxyz.Z - cylindricalface.Origin.Z));
                    normalsf[cyim] = normalcy.Normalize();
                    double height = cyxyz.Z;
                    // The UV stored for a cylinder vertex is its angle in degrees about the world
                    // Z axis, from its world X and Y, together with its world Z height. A vertex
                    // at (0, 2, 5) gives roughly U = 90 and V = 5.
                    double angle = Math.Atan2(cyxyz.Y, cyxyz.X) * 180 / 3.14159265;
                    UV uvcy = new UV(angle, height);
                    UVsf[cyim] = uvcy;
                  }
                }
                else
                {
                  bool isPlanarFace = false;
                  if (face.GetType().ToString() == "Autodesk.Revit.DB.PlanarFace")
                  {
                    PlanarFace planarface = (PlanarFace)face;
                    isPlanarFace = true;
                    // A plane has the same normal at every parameter, so a single evaluation
                    // serves all of the face's vertices.
                    normal = face.ComputeNormal
                          (new UV(planarface.Origin.X, planarface.Origin.Y));
                    normal = normal.Normalize();
                  
                  }
                  // Only planar faces get their normal here. Other face types start at zero and
                  // sum their triangles' normals in the triangle pass further down.
                  for (int j = 0; j < meshf.Vertices.Count; j++)    // rebuild component arrays
                  {
                    verticesf[j] = meshf.Vertices[j];
                    if (face.GetType().ToString() == "Autodesk.Revit.DB.PlanarFace")
                    {
                      normalsf[j] = normal;
                    }
                    else
                    {
                      normalsf[j] = XYZ.Zero;
                    }

                  }

                  double area = face.Area;

                  // Every edge of every loop is tessellated twice: once in 3D model space and once
                  // in the face's UV space. Both lists are filled edge by edge, so the points from
                  // one edge sit in the same order in each list.
                  foreach (EdgeArray eg in face.EdgeLoops)
                  {
                    foreach (Edge ge in eg)
                    {
                      Curve curve = ge.AsCurve();
                      XYZ Xstart = curve.GetEndPoint(0);
                      XYZ Xend = curve.GetEndPoint(1);


                      #region xyzPoint
                      //以下为xyzList获得边界点U，V的代码块：可以一起获得
                      //因为向xyzList添加数据，后面的向uvList添加数据能一一对应保持顺序一致
                      //或者，先获得u，然后获得对应的v点，添加到各自的列表里也能保证顺序对应
                      IList<XYZ> Xlist = ge.Tessellate();
                      xyzList.AddRange(Xlist);
                      #endregion


                      IEnumerator<UV> it = ge.TessellateOnFace(face).GetEnumerator();
                      while (it.MoveNext())
                      {
                        UV uv = it.Current;
                        // Each UV passes through RoundPoint before it is stored.
                        UV uvTemp = RoundPoint(uv);
                        uvList.Add(uvTemp);
                      }
                    }
                  }
                  // getVerticesPoints receives the mesh vertices along with the paired boundary
                  // points and UVs. Its result replaces the UV array allocated above as this
                  // face's UVs.
                  UVsf = getVerticesPoints(verticesf, xyzList, uvList);
                  for (int i = 0; i < uvList.Count; i++)
                  {
                    uvList.RemoveAt(i);
                    xyzList.RemoveAt(i);
                  }
                }

                #region 获取每个小面的顶点（法）向量
                // The triangle corner indices come back as uint and are cast to int. At this point
                // they are still local to this face's mesh, from 0 to Vertices.Count - 1.
                for (int f = 0; f < meshf.NumTriangles; f++)
                {
                  MeshTriangle gf = meshf.get_Triangle(f);
                  uint v1 = gf.get_Index(0);
                  uint v2 = gf.get_Index(1);
                  uint v3 = gf.get_Index(2);
                  facetV1f[f] = (int)v1;      // first triangle vertex indice
                  facetV2f[f] = (int)v2;      // second triangle vertex indice
                  facetV3f[f] = (int)v3;      // third triangle vertex indice
                }

                faceCount += meshf.NumTriangles;

                // Only faces that are neither cylindrical nor planar get normals from their
                // triangles; those two types already have analytic normals set above.
                if (face.GetType().ToString() != "Autodesk.Revit.DB.CylindricalFace"
                    && face.GetType().ToString() != "Autodesk.Revit.DB.PlanarFace")
                {
                  for (int n = 0; n < meshf.NumTriangles; n++)//三角面数量
                  {
                    XYZ v1 = verticesf[facetV1f[n]];
                    XYZ p2 = verticesf[facetV2f[n]];
                    XYZ p3 = verticesf[facetV3f[n]];

                    float p2p1X = (float)(p2.X - v1.X);
                    float p2p1Y = (float)(p2.Y - v1.Y);
                    float p2p1Z = (float)(p2.Z - v1.Z);

                    float p3p1X = (float)(p3.X - v1.X);
                    float p3p1Y = (float)(p3.Y - v1.Y);
                    float p3p1Z = (float)(p3.Z - v1.Z);


                    XYZ v1p2 = new XYZ(p2p1X, p2p1Y, p2p1Z);
                    XYZ v1p3 = new XYZ(p3p1X, p3p1Y, p3p1Z);

                    // The components form the cross product (p2 - p1) × (p3 - p1), each rounded
                    // through float. For p1 = (0,0,0), p2 = (1,0,0) and p3 = (0,1,0), the result
                    // is n = (0, 0, 1), so a counter-clockwise triangle points toward +Z.
                    float n1 = (float)(v1p3.Z * v1p2.Y - v1p3.Y * v1p2.Z);
                    float n2 = (float)(v1p3.X * v1p2.Z - v1p3.Z * v1p2.X);
                    float n3 = (float)(v1p3.Y * v1p2.X - v1p3.X * v1p2.Y);


                    XYZ normal2 = new XYZ(n1, n2, n3);

                    normal2.Normalize();
                    // Each triangle adds its normal (its length weighs it by the triangle's area)
                    // to its own three vertices; normalizeNormals makes the sums unit length.
                    normalsf[facetV1f[n]] = normalsf[facetV1f[n]] + normal2;
                    normalsf[facetV2f[n]] = normalsf[facetV2f[n]] + normal2;
                    normalsf[facetV3f[n]] = normalsf[facetV3f[n]] + normal2;
                  }
                }
                #endregion




                //point、normal添加到整个大mesh
                for (int k = 0; k < meshf.NumTriangles; k++)
                {
                  // Indices are shifted by the number of points already in the list (earlier faces
                  // included), so they address the combined vertex list rather than the single
                  // face.
                  facetV1f[k] = facetV1f[k] + vertexOffset;
                  // Worked case: with 10 points already in the list and a 4-vertex face, triangle
                  // (0,1,2) becomes (10,11,12).
                  facetV2f[k] = facetV2f[k] + vertexOffset;
                  facetV3f[k] = facetV3f[k] + vertexOffset;
                }
                // The offset advances by this face's vertex count, to 14 in the example above,
                // ready for the next face.
                vertexOffset += meshf.Vertices.Count;
              }



              Transform totalT = Transform.Identity;
              bool xyzMesh = false;
              bool uvMesh = false;
              // Per-vertex arrays (points, normals, UVs) and per-triangle arrays (facetV1..3) are
              // appended together, from this face's arrays; a face that fails to triangulate adds
              // nothing.
              if (meshf != null)
              {
                // All six arrays belong to the same face, so the index entries appended here
                // address the positions appended on the same step.
                points.AddRange(verticesf);                   // add geometry namd create collective mesh
                normals.AddRange(normalsf);
                facetV1.AddRange(facetV1f);
                facetV2.AddRange(facetV2f);
                facetV3.AddRange(facetV3f);
                UVs.AddRange(UVsf);
              }
            }
          }
        }
      }

      // "mesh", "all" and "meshNoTexture" all run this pass, and nothing below treats them
      // differently.
      if ((geometryName == "mesh") || (geometryName == "all") || (geometryName == "meshNoTexture"))
      {
        if (meshs.Count > 0)
        {
          // The mesh index offset starts after the points already in the list, the solid pass's
          // too.
          int vertexOffset = points.Count;
          for (int i = 0; i < meshs.Count; i++)
          {
            // This material filter is identical to the per-face filter above, keyed on the mesh's
            // own MaterialElementId.
            int MaterialElementIdInt = meshs[i].MaterialElementId.IntegerValue;
            if ((option.ColorsOption == "Colors By View") && (!overRide) && (faceMaterial != -1) && (faceMaterial != MaterialElementIdInt))//能获得材质的元素
            {
              continue;
            }
            if ((option.ColorsOption == "Colors By View") && (!overRide) && (faceMaterial == -1) && (MaterialElementIdInt >= 0))//获得不了的元素
            {
              continue;
            }
            if ((option.ColorsOption == "Colors By Material") && (materialIndex >= 0) && (materialIndex != MaterialElementIdInt))
            {
              continue;
            }
            if ((option.ColorsOption == "Colors By Material") && (materialIndex <= -1) && (MaterialElementIdInt >= 0))
            {
              continue;
            }
            // Meshes build positions, normals and indices but no UV array. Every normal starts at
            // zero and is built only from triangle sums.
            XYZ[] verticesMesh = new XYZ[meshs[i].Vertices.Count];    // arrays for each mesh
            XYZ[] normalsMesh = new XYZ[meshs[i].Vertices.Count];
            int[] facetV1Mesh = new int[meshs[i].NumTriangles];
            int[] facetV2Mesh = new int[meshs[i].NumTriangles];
            int[] facetV3Mesh = new int[meshs[i].NumTriangles];
            for (int j = 0; j < meshs[i].Vertices.Count; j++)    // rebuild component arrays
            {
              verticesMesh[j] = meshs[i].Vertices[j];
              normalsMesh[j] = XYZ.Zero;
            }
            for (int k = 0; k < meshs[i].NumTriangles; k++)
            {
              MeshTriangle g2 = meshs[i].get_Triangle(k);
              uint v4 = g2.get_Index(0);
              uint v5 = g2.get_Index(1);
              uint v6 = g2.get_Index(2);
              facetV1Mesh[k] = (int)v4;      // first triangle vertex indice
              facetV2Mesh[k] = (int)v5;      // second triangle vertex indice
              facetV3Mesh[k] = (int)v6;      // third triangle vertex indice
            }

            #region 获取每个小面的顶点（法）向量
            for (int m = 0; m < meshs[i].NumTriangles; m++)
            {

              // This is the same cross product as for solid faces: (p2 - p1) × (p3 - p1), with
              // float-rounded components.
              XYZ v1 = verticesMesh[facetV1Mesh[m]];
              XYZ p2 = verticesMesh[facetV2Mesh[m]];
              XYZ p3 = verticesMesh[facetV3Mesh[m]];

              float p2p1X = (float)(p2.X - v1.X);
              float p2p1Y = (float)(p2.Y - v1.Y);
              float p2p1Z = (float)(p2.Z - v1.Z);

              float p3p1X = (float)(p3.X - v1.X);
              float p3p1Y = (float)(p3.Y - v1.Y);
              float p3p1Z = (float)(p3.Z - v1.Z);


              XYZ v1p2 = new XYZ(p2p1X, p2p1Y, p2p1Z);
              XYZ v1p3 = new XYZ(p3p1X, p3p1Y, p3p1Z);

              float n1 = (float)(v1p3.Z * v1p2.Y - v1p3.Y * v1p2.Z);
              float n2 = (float)(v1p3.X * v1p2.Z - v1p3.Z * v1p2.X);
              float n3 = (float)(v1p3.Y * v1p2.X - v1p3.X * v1p2.Y);


              XYZ normal2 = new XYZ(n1, n2, n3);

              normal2.Normalize();
              // Each triangle adds its normal to its own three vertices, as for solid faces.
              normalsMesh[facetV1Mesh[m]] = normalsMesh[facetV1Mesh[m]] + normal2;
              normalsMesh[facetV2Mesh[m]] = normalsMesh[facetV2Mesh[m]] + normal2;
              normalsMesh[facetV3Mesh[m]] = normalsMesh[facetV3Mesh[m]] + normal2;
            }



            #endregion



            for (int k = 0; k < meshs[i].NumTriangles; k++)
            {
              // Indices are shifted by vertexOffset, the number of points in the list before this mesh.
              facetV1Mesh[k] = facetV1Mesh[k] + vertexOffset;
              facetV2Mesh[k] = facetV2Mesh[k] + vertexOffset;
              facetV3Mesh[k] = facetV3Mesh[k] + vertexOffset;
            }
            // The offset moves past this mesh's vertices, so the next kept mesh's indices start
            // right after them. Skipped meshes never advance it.
            vertexOffset += meshs[i].Vertices.Count;
            Transform totalT = Transform.Identity;
            if (verticesMesh != null)
            {
              // These appends follow the same order as the solid pass, so positions and normals
              // stay aligned with the index lists.
              points.AddRange(verticesMesh);                   // add geometry namd create collective mesh
              normals.AddRange(normalsMesh);
              facetV1.AddRange(facetV1Mesh);
              facetV2.AddRange(facetV2Mesh);
              facetV3.AddRange(facetV3Mesh);
            }
          }
        }
      }
      // This runs over the entire normals list, including entries the caller appended before this
      // call, so each summed vertex normal ends up unit length.
      normalizeNormals(normals);
    }

  }
