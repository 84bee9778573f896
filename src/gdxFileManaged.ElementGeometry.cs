/*
 * Decides from the user's option keys whether a category or family is exported, and walks Revit
 * element geometry to find or gather solids and meshes. Geometry is read through GeometryElement
 * objects whose GeometryInstance items are opened through SymbolGeometry, either to a fixed depth
 * (is_Solid, is_Mesh) or recursively (setGeometry, hasGeometry, collectGeometry,
 * getInstanceSolids). GetPoints and getUVs then turn a list of solids into triangulated vertices
 * or deduplicated edge points in face parameter space. The methods share the class fields
 * UserOptions, elementsView, exportedDocument and geometryLevelOfDetaials, and smaller helpers
 * handle zoom extents, rounding and name cleanup.
 */
using Autodesk.Revit.DB;
using DataExchangeKitAddin;
using System;
using System.Collections.Generic;

public partial class gdxFileManaged : IDisposable
{
    #region Functions
    /// <summary>
    /// Scans the keys of UserOptions.CategoriesFamiliesList and returns at the first key that
    /// matches. Keys starting with "###" are category entries and other keys are family entries. If
    /// no key matches, the element is exported.
    /// </summary>
    public bool checkExport(string category, string family)
    {
        int index;
        string[] famSplit;
        string[] Splitted;
        char[] Seperator;
        // With no family name, the category-level entries are tried first. If none matches,
        // control falls through to the family loop below.
        if (family == "")
        {
            for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
            {
                // Every key must have at least three characters, because Substring(0, 3) throws on
                // a shorter string.
                if (UserOptions.CategoriesFamiliesList.Keys[index].Substring(0, 3) == "###")
                {
                    Seperator = new char[3] { '#', '#', '#' };
                    // Split treats each '#' as its own separator, so every "###" yields two empty
                    // strings. For example, "###Walls###TF" splits to ["", "", "", "Walls", "",
                    // "", "TF"], which puts the category at index 3 and the flag at index 6.
                    Splitted = UserOptions.CategoriesFamiliesList.Keys[index].Split(Seperator);
                    if (Splitted[3] == category)
                    {
                        // A flag of "TT" or "TF" means export. Any other flag ends the search with
                        // false, even if a later key would also match.
                        if (Splitted[6] == "TT" || Splitted[6] == "TF")
                            return true;
                        else
                            return false;
                    }
                }
            }
        }
        // Family entries are matched on both category and family name. A key must hold at least
        // ten split parts, or indexing famSplit[9] throws.
        for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
        {
            if (UserOptions.CategoriesFamiliesList.Keys[index].Substring(0, 3) != "###")
            {
                Seperator = new char[3] { '#', '#', '#' };
                famSplit = UserOptions.CategoriesFamiliesList.Keys[index].Split(Seperator);
                // For example, "Doors###X###Single###TT" splits into parts with "Doors" at 0, "X"
                // at 3, "Single" at 6 and "TT" at 9.
                if (famSplit[0] == category && famSplit[6] == family)
                {
                    if (famSplit[9] == "TT" || famSplit[9] == "TF")
                        return true;
                    else
                        return false;
                }
            }
        }
        // An element with no matching entry defaults to being exported.
        return true;
    }
    /// <summary>
    /// Narrows the given collector to grid chain instances, with element types excluded. The same
    /// collector object is filtered in place and returned to the caller.
    /// </summary>
    public FilteredElementCollector FilterCollectorCategory2(FilteredElementCollector Collector)
    {
        List<ElementFilter> filters = new List<ElementFilter>();
        filters.Add(new ElementCategoryFilter(new ElementId(BuiltInCategory.OST_GridChains)));
        LogicalOrFilter categoryFilter = new LogicalOrFilter(filters);
        Collector.WherePasses(categoryFilter);
        Collector.WhereElementIsNotElementType();
        return Collector;
    }
    /// <summary>
    /// Swaps every comma for a space, so the length stays the same. For example, "Wall,Basic"
    /// becomes "Wall Basic".
    /// </summary>
    public string removeCommafromName(string name)
    {
        return name.Replace(",", " ");
    }
    /// <summary>
    /// Writes four half-extents of the box spanned by p1 and p2, each measured from its centre C.
    /// Each value is a square root over Module1.PowerDouble(component, 2) of an offset vector. The
    /// caller must pass four valid writable pointers.
    /// </summary>
    public unsafe void setZoomValues(XYZ p1, XYZ p2, double* zoom_top, double* zoom_bottom, double* zoom_right, double* zoom_left)
    {
        // C is the box centre, and each B point below is the midpoint of one face. Only one
        // component of each B − C offset is non-zero.
        XYZ C = new XYZ((p1.X + p2.X) * 0.5, (p1.Y + p2.Y) * 0.5, (p1.Z + p2.Z) * 0.5);
        XYZ A1 = new XYZ(p1.X, p1.Y, p2.Z);
        XYZ B1 = new XYZ((A1.X + p2.X) * 0.5, (A1.Y + p2.Y) * 0.5, (A1.Z + p2.Z) * 0.5);
        // B1 − C is (0, 0, (p2.Z − p1.Z) / 2). For p1 = (0, 0, 0) and p2 = (4, 2, 6), C is (2, 1,
        // 3), B1 is (2, 1, 6) and the offset is (0, 0, 3).
        double X1 = B1.X - C.X;
        double X2 = Module1.PowerDouble(X1, 2);
        double Y1 = B1.Y - C.Y;
        double Y2 = Module1.PowerDouble(Y1, 2);
        double Z1 = B1.Z - C.Z;
        *zoom_top = Math.Sqrt(Module1.PowerDouble(Z1, 2) + (Y2 + X2));
        // B2 is the midpoint of (p2.X, p2.Y, p1.Z) and p1, so B2 − C is (0, 0, (p1.Z − p2.Z) / 2).
        // It mirrors zoom_top, giving 3 in the example.
        XYZ A2 = new XYZ(p2.X, p2.Y, p1.Z);
        XYZ B2 = new XYZ((A2.X + p1.X) * 0.5, (A2.Y + p1.Y) * 0.5, (A2.Z + p1.Z) * 0.5);
        double X4 = B2.X - C.X;
        double X5 = Module1.PowerDouble(X4, 2);
        double Y4 = B2.Y - C.Y;
        double Y5 = Module1.PowerDouble(Y4, 2);
        double Z4 = B2.Z - C.Z;
        *zoom_bottom = Math.Sqrt(Module1.PowerDouble(Z4, 2) + (Y5 + X5));
        // B3 − C is ((p1.X − p2.X) / 2, 0, 0). With the example points, B3 is (0, 1, 3) and the
        // offset is (−2, 0, 0), so the left value comes from the X span and not Y.
        XYZ A3 = new XYZ(p1.X, p2.Y, p2.Z);
        XYZ B3 = new XYZ((A3.X + p1.X) * 0.5, (A3.Y + p1.Y) * 0.5, (A3.Z + p1.Z) * 0.5);
        double X7 = B3.X - C.X;
        double X8 = Module1.PowerDouble(X7, 2);
        double Y7 = B3.Y - C.Y;
        double Y8 = Module1.PowerDouble(Y7, 2);
        double Z7 = B3.Z - C.Z;
        *zoom_left = Math.Sqrt(Module1.PowerDouble(Z7, 2) + (Y8 + X8));
        // B4 − C is ((p2.X − p1.X) / 2, 0, 0). With the example points, B4 is (4, 1, 3) and the
        // offset is (2, 0, 0).
        XYZ A4 = new XYZ(p2.X, p1.Y, p1.Z);
        XYZ B4 = new XYZ((A4.X + p2.X) * 0.5, (A4.Y + p2.Y) * 0.5, (A4.Z + p2.Z) * 0.5);
        double X10 = B4.X - C.X;
        double X11 = Module1.PowerDouble(X10, 2);
        double Y10 = B4.Y - C.Y;
        double Y11 = Module1.PowerDouble(Y10, 2);
        double Z10 = B4.Z - C.Z;
        *zoom_right = Math.Sqrt(Module1.PowerDouble(Z10, 2) + (Y11 + X11));
    }

    /// <summary>
    /// Snaps each coordinate within 0.0001 of zero to exactly 0 and leaves the others unchanged.
    /// For example, (0.00005, 1.2) becomes (0, 1.2), so near-zero values from tessellation compare
    /// alike in getUVs.
    /// </summary>
    public Autodesk.Revit.DB.UV RoundPoint(Autodesk.Revit.DB.UV point)
    {

        double u = point.U;
        double V = point.V;
        if (Math.Abs(point.U) < 0.0001)
            u = 0;
        if (Math.Abs(point.V) < 0.0001)
            V = 0;
        return new Autodesk.Revit.DB.UV(u, V);
    }
    /// <summary>
    /// Does a linear scan using Revit's tolerance-based IsAlmostEqualTo, so near-equal points count
    /// as present. An empty list gives false.
    /// </summary>
    public bool Is_UV_Exists(IList<Autodesk.Revit.DB.UV> UVs, Autodesk.Revit.DB.UV _uv)
    {
        int index = 0;
        while (index < UVs.Count)
        {
            if (_uv.IsAlmostEqualTo(UVs[index]))
                return true;
            ++index;
        }
        return false;
    }
    /// <summary>
    /// Unlike Is_UV_Exists, this uses exact floating-point equality on all three coordinates, so
    /// points that differ in the last bit count as different.
    /// </summary>
    public bool isXYZ_Exists(List<XYZ> points, XYZ point)
    {
        int index = 0;
        while (index < points.Count)
        {
            if (points[index].X == point.X && points[index].Y == point.Y && points[index].Z == point.Z)
                return true;
            ++index;
        }
        return false;
    }

    /// <summary>
    /// The input must be a Solid or a GeometryInstance, because anything else is cast to
    /// GeometryInstance. A solid with no faces yields an empty list. Inside an instance, objects
    /// that are neither solids nor instances (curves, meshes) are skipped.
    /// </summary>
    public List<Solid> getInstanceSolids(GeometryObject elementGeometry)
    {
        List<Solid> solids = new List<Solid>();
        // The exact runtime type is compared, so only objects whose type is exactly Solid take
        // this branch.
        if (elementGeometry.GetType() == typeof(Solid))
        {
            Solid solid = (Solid)elementGeometry;
            if (solid.Faces.Size > 0)
            {
                solids.Add(solid);
                return solids;
            }
            return solids;
        }
        bool hasGeometryInstance = false;
        // Nested instances are flattened by recursion to any depth. Solids are gathered in the
        // order they are met, and the instance transforms are not applied.
        foreach (GeometryObject geomObj in ((GeometryInstance)elementGeometry).SymbolGeometry)
        {
            if (geomObj.GetType() == typeof(GeometryInstance))
            {
                hasGeometryInstance = true;
                solids.AddRange(getInstanceSolids(geomObj));
            }
            else
            {
                if (geomObj.GetType() == typeof(Solid))
                {
                    Solid solid = (Solid)geomObj;
                    if (solid.Faces.Size > 0)
                    {
                        solids.Add(solid);
                        continue;
                    }
                }
                if (!hasGeometryInstance && geomObj.GetType() == typeof(Solid))
                    solids.AddRange(getInstanceSolids(geomObj));
            }
        }
        return solids;

    }

    /// <summary>
    /// Triangulates every face of every solid at geometryLevelOfDetaials and appends all mesh
    /// vertices. Vertices shared by neighbouring faces are kept once per face, because no duplicate
    /// check is made here.
    /// </summary>
    public List<XYZ> GetPoints(List<Solid> solids)
    {
        int Index;
        Autodesk.Revit.DB.Mesh mesh;
        List<XYZ> points = new List<XYZ>();
        for (int SIndex = 0; SIndex < solids.Count; SIndex++)
        {
            foreach (var face in solids[SIndex].Faces)
            {
                // A face whose triangulation returns null adds no points and is skipped.
                mesh = ((Face)face).Triangulate(geometryLevelOfDetaials);
                if (mesh != null)
                {
                    for (Index = 0; Index < mesh.Vertices.Count; Index++)
                        points.Add(mesh.Vertices[Index]);
                }
            }
        }
        return points;
    }

    /// <summary>
    /// Gathers points along the edges of each face in that face's own UV parameter space. Points
    /// from different faces share one list even though each face has its own parameter space.
    /// </summary>
    public IList<Autodesk.Revit.DB.UV> getUVs(List<Solid> solids)
    {
        List<Autodesk.Revit.DB.UV> uvs = new List<Autodesk.Revit.DB.UV>();
        for (int SIndex = 0; SIndex < solids.Count; SIndex++)
        {
            foreach (Face face in solids[SIndex].Faces)
            {
                // The triangulation result is used only as a gate. Faces that fail to triangulate
                // are left out, and the mesh is then discarded.
                if (face.Triangulate(geometryLevelOfDetaials) != null)
                {
                    foreach (EdgeArray edgeLoop in face.EdgeLoops)
                    {
                        foreach (Edge edge in edgeLoop)
                        {
                            // Each tessellated edge point is rounded near zero and then added only
                            // if no tolerance-equal point exists yet. This makes the total cost
                            // grow with the square of the number of points.
                            foreach (Autodesk.Revit.DB.UV uv in edge.TessellateOnFace(face))
                            {
                                Autodesk.Revit.DB.UV point = RoundPoint(uv);
                                if (!Is_UV_Exists(uvs, point))
                                {
                                    uvs.Add(point);
                                }
                            }
                        }
                    }
                }
            }
        }
        return uvs;
    }
    /// <summary>
    /// Probes the element's geometry, as seen in the view elementsView with hidden objects excluded, up to
    /// four levels deep. It only reports whether some solid with faces exists. Each break leaves
    /// only its own loop, so outer levels keep scanning.
    /// </summary>
    public bool is_Solid(Element E)
    {

        List<Solid> solids = new List<Solid>();
        GeometryObject geomObj;
        GeometryObject sgeom;
        GeometryObject sgeo;
        // Geometry is taken as shown in elementsView. Objects hidden in that view are left out, so
        // an element can report no solid in one view and a solid in another.
        Options geom = new Options();
        geom.View = elementsView;
        geom.ComputeReferences = true;
        geom.IncludeNonVisibleObjects = false;
        Solid solid;
        GeometryObject item;
        Solid solid4;
        Solid solid3;
        Solid solid2;
        GeometryElement geomElem = E.get_Geometry(geom);
        if (geomElem != null)
        {
            foreach (GeometryObject geomObj2 in geomElem)
            {
                geomObj = geomObj2;
                // A faceless solid here fails the instance check as well, so it is ignored and
                // scanning goes on with the next top-level object.
                if (geomObj.GetType() == typeof(Solid))
                {
                    solid2 = (Solid)geomObj;
                    if (solid2.Faces.Size > 0)
                    {
                        solids.Add(solid2);
                        break;
                    }
                }
                // Only exact GeometryInstance objects are opened. Curves, meshes and other objects
                // at any level are skipped.
                if (geomObj.GetType() == typeof(GeometryInstance))
                {
                    using (IEnumerator<GeometryObject> enumerator = ((GeometryInstance)geomObj).SymbolGeometry.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            sgeom = enumerator.Current;
                            if (sgeom.GetType() == typeof(Solid))
                            {
                                solid3 = (Solid)sgeom;
                                if (solid3.Faces.Size > 0)
                                {
                                    solids.Add(solid3);
                                    break;
                                }
                            }
                            if (sgeom.GetType() == typeof(GeometryInstance))
                            {
                                using (IEnumerator<GeometryObject> enumerator2 = ((GeometryInstance)sgeom).SymbolGeometry.GetEnumerator())
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        sgeo = enumerator2.Current;
                                        if (sgeo.GetType() == typeof(Solid))
                                        {
                                            solid4 = (Solid)sgeo;
                                            if (solid4.Faces.Size > 0)
                                            {
                                                solids.Add(solid4);
                                                break;
                                            }
                                        }
                                        if (sgeo.GetType() == typeof(GeometryInstance))
                                        {
                                            using (IEnumerator<GeometryObject> enumerator3 = ((GeometryInstance)sgeo).SymbolGeometry.GetEnumerator())
                                            {
                                                while (enumerator3.MoveNext())
                                                {
                                                    item = enumerator3.Current;
                                                    if (item.GetType() == typeof(Solid))
                                                    {
                                                        solid = (Solid)item;
                                                        if (solid.Faces.Size > 0)
                                                        {
                                                            solids.Add(solid);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                        continue;
                    }
                }
            }
        }
        return solids.Count > 0;
    }
    /// <summary>
    /// Does the same four-level probe as is_Solid, but for meshes with at least one triangle. Types
    /// are matched by their simple name string, not by typeof.
    /// </summary>
    public bool is_Mesh(Element E)
    {
        GeometryObject geomObj;
        List<Autodesk.Revit.DB.Mesh> mesh = new List<Autodesk.Revit.DB.Mesh>();
        GeometryObject sgeo;
        GeometryObject sgeom;
        Options opts = new Options();
        opts.View = elementsView;
        opts.ComputeReferences = true;
        opts.IncludeNonVisibleObjects = false;
        Autodesk.Revit.DB.Mesh mesh2;
        GeometryObject geomObj3;
        Autodesk.Revit.DB.Mesh mesh5;
        Autodesk.Revit.DB.Mesh mesh4;
        Autodesk.Revit.DB.Mesh mesh3;
        Autodesk.Revit.DB.Mesh mesh6;
        Autodesk.Revit.DB.Mesh mesh7;
        GeometryElement geomElem = E.get_Geometry(opts);
        if (geomElem != null)
        {
            foreach (GeometryObject geomObj2 in geomElem)
            {
                geomObj = geomObj2;
                // A top-level mesh with triangles ends the whole scan at once. An empty mesh moves
                // on to the next top-level object.
                if (geomObj.GetType().Name == "GeometryInstance" || geomObj.GetType().Name == "Mesh")
                {
                    if (geomObj.GetType().Name == "Mesh")
                    {
                        mesh5 = (Autodesk.Revit.DB.Mesh)geomObj;
                        if (mesh5.NumTriangles <= 0)
                        {
                            continue;
                        }
                        mesh.Add(mesh5);
                        break;
                    }
                    using (IEnumerator<GeometryObject> enumerator = ((GeometryInstance)geomObj).SymbolGeometry.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            sgeom = enumerator.Current;
                            // A mesh with triangles breaks out of this level. An empty mesh falls
                            // through to the next check, whose Name test is also true, and there
                            // it takes the continue.
                            if (sgeom.GetType().Name == "Mesh")
                            {
                                mesh4 = (Autodesk.Revit.DB.Mesh)sgeom;
                                if (mesh4.NumTriangles > 0)
                                {
                                    mesh.Add(mesh4);
                                    break;
                                }
                            }
                            // The second and third levels repeat the same mesh test so that the
                            // code can reach the GeometryInstance branch. At the fourth level only
                            // meshes are checked, and deeper instances are ignored.
                            if (sgeom.GetType().Name == "GeometryInstance" || sgeom.GetType().Name == "Mesh")
                            {
                                if (sgeom.GetType().Name == "Mesh")
                                {
                                    mesh3 = (Autodesk.Revit.DB.Mesh)sgeom;
                                    if (mesh3.NumTriangles <= 0)
                                    {
                                        continue;
                                    }
                                    mesh.Add(mesh3);
                                    break;
                                }
                                using (IEnumerator<GeometryObject> enumerator2 = ((GeometryInstance)sgeom).SymbolGeometry.GetEnumerator())
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        geomObj3 = enumerator2.Current;
                                        if (geomObj3.GetType().Name == "Mesh")
                                        {
                                            mesh2 = (Autodesk.Revit.DB.Mesh)geomObj3;
                                            if (mesh2.NumTriangles > 0)
                                            {
                                                mesh.Add(mesh2);
                                                break;
                                            }
                                        }
                                        if (geomObj3.GetType().Name == "GeometryInstance" || geomObj3.GetType().Name == "Mesh")
                                        {
                                            if (geomObj3.GetType().Name == "Mesh")
                                            {
                                                mesh6 = (Autodesk.Revit.DB.Mesh)geomObj3;
                                                if (mesh6.NumTriangles <= 0)
                                                {
                                                    continue;
                                                }
                                                mesh.Add(mesh6);
                                                break;
                                            }
                                            using (IEnumerator<GeometryObject> enumerator3 = ((GeometryInstance)geomObj3).SymbolGeometry.GetEnumerator())
                                            {
                                                while (enumerator3.MoveNext())
                                                {
                                                    sgeo = enumerator3.Current;
                                                    if (sgeo.GetType().Name == "Mesh")
                                                    {
                                                        mesh7 = (Autodesk.Revit.DB.Mesh)sgeo;
                                                        if (mesh7.NumTriangles > 0)
                                                        {
                                                            mesh.Add(mesh7);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                        continue;
                    }
                }
            }
        }
        // True when any level reached held a non-empty mesh. A null geometry element gives false.
        return mesh.Count > 0;
    }

    /// <summary>
    /// Each item added to Solids or meshz gets a transform appended at the same index in
    /// solidTransform or meshTransform, so each pair of lists must stay the same length. Items
    /// nested inside an instance are paired with that instance's Transform composed with the
    /// transforms of the instances that enclose it.
    /// </summary>
    public void setGeometry(GeometryElement geometryElement, List<Solid> Solids, List<Autodesk.Revit.DB.Mesh> meshz, List<Transform> solidTransform, List<Transform> meshTransform, Transform tempTransform)
    {
        foreach (GeometryObject geomObj in geometryElement)
        {
            if (geomObj.GetType().Name == "Solid")
            {
                Solid solid = (Solid)geomObj;
                if (solid.Faces.Size > 0)
                {
                    Solids.Add(solid);
                    solidTransform.Add(tempTransform);
                }
            }
            else if (geomObj.GetType().Name == "Mesh")
            {
                Autodesk.Revit.DB.Mesh mesh = (Autodesk.Revit.DB.Mesh)geomObj;
                if (mesh.NumTriangles > 0)
                {
                    meshz.Add(mesh);
                    meshTransform.Add(tempTransform);
                }
            }
            else if (geomObj.GetType().Name == "GeometryInstance")
            {
                GeometryInstance instance = (GeometryInstance)geomObj;
                // The parent transform is multiplied by the child's transform, so applying
                // TransformMat to a point applies the inner instance first and then the outer
                // ones. The transform passed in the first call applies to top-level items.
                Transform TransformMat = tempTransform.Multiply(instance.Transform);
                GeometryElement symbolGeometry = instance.SymbolGeometry;
                // Recursion has no depth limit. Stored items keep their symbol coordinates, so
                // their paired transform must be applied to place them.
                setGeometry(symbolGeometry, Solids, meshz, solidTransform, meshTransform, TransformMat);
            }
        }
    }

    /// <summary>
    /// Gathers the same solids and meshes as the overload with transforms, but no transform is
    /// kept. Items from instances are therefore stored in their symbol coordinates.
    /// </summary>
    public void setGeometry(GeometryElement geometryElement, List<Solid> Solids, List<Autodesk.Revit.DB.Mesh> meshz)
    {
        foreach (GeometryObject geomObj in geometryElement)
        {
            if (geomObj.GetType().Name == "Solid")
            {
                Solid solid = (Solid)geomObj;
                if (solid.Faces.Size > 0)
                {
                    // The style is looked up in exportedDocument. A null result means no style applies, and
                    // the item is kept.
                    GraphicsStyle graphicsStyle = (GraphicsStyle)exportedDocument.GetElement(geomObj.GraphicsStyleId);
                    if (graphicsStyle != null)
                    {
                        string graphicsStyleCategoryName = graphicsStyle.GraphicsStyleCategory.Name;
                        // Items whose graphics style category is named exactly "Light Source" are
                        // dropped, and any other style name keeps them.
                        if (graphicsStyleCategoryName != "Light Source")
                            Solids.Add(solid);
                    }
                    else
                        Solids.Add(solid);
                }
            }
            else if (geomObj.GetType().Name == "Mesh")
            {
                Autodesk.Revit.DB.Mesh mesh = (Autodesk.Revit.DB.Mesh)geomObj;
                if (mesh.NumTriangles > 0)
                {
                    GraphicsStyle graphicsStyle = (GraphicsStyle)exportedDocument.GetElement(geomObj.GraphicsStyleId);
                    if (graphicsStyle != null)
                    {
                        string graphicsStyleCategoryName = graphicsStyle.GraphicsStyleCategory.Name;
                        if (graphicsStyleCategoryName != "Light Source")
                            meshz.Add(mesh);
                    }
                    else
                        meshz.Add(mesh);
                }
            }
            else if (geomObj.GetType().Name == "GeometryInstance")
            {
                GraphicsStyle graphicsStyle = (GraphicsStyle)exportedDocument.GetElement(geomObj.GraphicsStyleId);
                if (graphicsStyle != null)
                {
                    string graphicsStyleCategoryName = graphicsStyle.GraphicsStyleCategory.Name;
                }
                // Instances are always descended into, whatever their graphics style, so the
                // light-source filter applies only to the solids and meshes themselves.
                GeometryInstance instance = (GeometryInstance)geomObj;
                GeometryElement symbolGeometry = instance.SymbolGeometry;
                setGeometry(symbolGeometry, Solids, meshz);
            }
        }
    }


    /// <summary>
    /// Recursively tests for any solid with faces or any mesh with triangles. An empty geometry
    /// element gives false.
    /// </summary>
    public bool hasGeometry(GeometryElement geometryElement, List<Solid> Solids, List<Autodesk.Revit.DB.Mesh> meshz)
    {
        bool returnValue = false;
        foreach (GeometryObject geomObj in geometryElement)
        {
            // A hit at this level breaks the loop, so the objects after it are never examined.
            if (geomObj.GetType().Name == "Solid")
            {
                if (((Solid)geomObj).Faces.Size > 0)
                {
                    returnValue = true;
                    break;
                }
            }
            if (geomObj.GetType().Name == "Mesh")
            {
                if (((Autodesk.Revit.DB.Mesh)geomObj).NumTriangles > 0)
                {
                    returnValue = true;
                    break;
                }
            }
            if (geomObj.GetType().Name == "GeometryInstance")
            {
                GeometryElement symbolGeometry = ((GeometryInstance)geomObj).SymbolGeometry;
                // A hit inside the instance keeps returnValue true, and scanning continues with
                // the next object.
                returnValue |= hasGeometry(symbolGeometry, Solids, meshz);
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Handles a single geometry object. Solids with faces and meshes with triangles are appended
    /// in the order they are met, and instances are flattened depth first.
    /// </summary>
    public void collectGeometry(Element rvtElement, GeometryObject geomObj, List<Solid> Solids, List<Autodesk.Revit.DB.Mesh> meshz)
    {
        if (geomObj.GetType().Name == "Solid")
        {
            Solid solid = (Solid)geomObj;
            if (solid.Faces.Size > 0)
            {
                Solids.Add(solid);
            }
        }
        else if (geomObj.GetType().Name == "Mesh")
        {
            Autodesk.Revit.DB.Mesh mesh = (Autodesk.Revit.DB.Mesh)geomObj;
            if (mesh.NumTriangles > 0)
            {
                meshz.Add(mesh);
            }
        }
        else if (geomObj.GetType().Name == "GeometryInstance")
        {
            // Nothing is filtered by graphics style and no transform is applied, so nested items
            // stay in symbol coordinates.
            foreach (GeometryObject geomInstance in ((GeometryInstance)geomObj).SymbolGeometry)
            {
                collectGeometry(rvtElement, geomInstance, Solids, meshz);
            }
        }
    }
    #endregion
}
