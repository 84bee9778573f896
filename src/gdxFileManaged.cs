/*
 * Exports the Revit model to a scene file. It collects the placed elements of the host document
 * and of its loaded links into one list with an index range per document. It reads each element's
 * solids and meshes, splits them into one part per material, moves and normalises the points, and
 * hands them to the native scene writer. exportModel drives the whole run: it sets exportOptions,
 * elementsView, the progress bar and the log, fills AllElements, startElement, endElement,
 * viewedLinkDocument and exportedLinkInstances, and only then calls writeModelFile once per output
 * file. Most state is shared through public and static fields rather than parameters, so these
 * calls must keep that order.
 */
using Autodesk.Revit.DB;
using DataExchangeKitAddin;
using es;
using GraphicsExporter;
using std;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

public unsafe partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Percent of the current stage, passed with gProcess to progressBar.changBar; writeModelFile
    /// sets gProcess to 2, 3 and 4 for reading, placing and writing.
    /// </summary>
    public int gPercent = 0;
    public int gProcess = 0;
    public progressPercentBar progressBar;
    /// <summary>
    /// Unmanaged block sized for a single scene pointer, allocated in the constructor with
    /// AllocHGlobal.
    /// </summary>
    gdxFile* m_file;
    CxTraits* m_temp_meshes_list;
    MeshBuffer* m_temp_meshes;
    aiMaterial** m_materials;
    UInt32 m_num_materials;
    public int materialsCount = 0;
    public int meshCounters = 0;
    /// <summary>
    /// Static, so every instance shares it; the constructor resets it to false and exportModel sets
    /// it from its logOption argument.
    /// </summary>
    public static Boolean LogOption = false;

    public Dictionary<int, Element> elementDictionary;
    public SortedList<int, Element> element_ID_List;
    public List<int> elementID;
    public List<List<int>> ElementMeshsIndex;
    public List<List<int>> elementsID_Tree;
    /// <summary>
    /// Set only for "Shared Coordinates"; writeModelFile applies it to points and normals only when
    /// the output is not normalised.
    /// </summary>
    public Transform basePointTransform;
    public Transform doorTransform;
    public Transform surveyTransform;
    public List<SortedList<int, Element>> elementsID_List;
    public List<List<int>> elementsIDs;
    public List<string> finalTypes;
    public CsTraits* globalGDXParameterDefinition;
    public ViewSet* modelViews;
    public CuTraits* model_Grids;
    public CvTraits* modelLevels;
    public List<bool> parametricTypes;
    public MeshBuffer* m_final_meshes;
    public CxTraits* m_final_meshes_list;
    public SortedList<int, int> elementInRoot;
    public SortedList<int, int> printedVertices;
    public SortedList<int, string> printedMaterials;
    public List<Element> tempLinkElement;
    public List<Transform> tempTransform;
    public List<int> LinkInsaElementID;
    public string editFamilyException = "";
    public TextureData* tempTex;

    public List<int> rootIndex;
    public static Document threadDoc;

    public int additionMeshCounter = 0;
    public int meshCounter = 0;
    public int percentIncrementer = 1;
    public Transform instanceTransform;
    public bool ElementHasMultipleMaterial = false;
    public bool hasElementOveride = false;
    public bool hasCategoryOveride = false;
    public bool hasFilterOveride = false;
    public double modelVolume = 0;
    /// <summary>
    /// Volume threshold for skipping small elements: modelVolume times option.boundingBoxValue /
    /// 100, e.g. 1000 and 5 give 50.
    /// </summary>
    public double volumeCompare = 0;
    public int countPoint = 0;
    public SortedList<int, int> trianglesNum;
    public XYZ modelCOG;
    /// <summary>
    /// Slot 0 holds the min corner and slot 1 the max corner of the host and its links, as written
    /// by setLinkInstanceCOG.
    /// </summary>
    public XYZ[] modelBoundingBox;
    /// <summary>
    /// Flat list of elements of every exported document; startElement and endElement give each
    /// document's inclusive slice of it.
    /// </summary>
    public List<Element> AllElements;
    public List<Material> allRevitMaterials;
    public List<Material> allMaterials;
    public List<Material> RevitMaterialsWithoutTexture;

    public List<int> allMaterialsID;
    /// <summary>
    /// The name, colour, shininess and transparency lists are appended together in writeModelFile,
    /// so their entry i describes the same material; they are cleared at the start of every file.
    /// </summary>
    public List<string> allMaterialsName;
    public List<XYZ> allMaterialsColor;
    public List<XYZ> allMaterialsKD;
    public List<XYZ> allMaterialsKS;
    public List<XYZ> allMaterialsKA;

    /// <summary>
    /// Second material table, read after the allMaterials lists; writeModelFile clears it with the
    /// first one.
    /// </summary>
    public List<string> allMatName;
    public List<XYZ> allMatColor;
    public List<XYZ> allMatKD;
    public List<XYZ> allMatKS;
    public List<XYZ> allMatKA;
    public List<double> allMatShininess;
    public List<double> allMatTransparency;
    public List<bool> iSValid_RevitMaterial;
    public List<int> allMaterialsOriginalID;
    public List<double> allMaterialsShininess;
    public List<double> allMaterialsTransparency;
    public List<List<string>> RawTextureImagePaths;
    public List<List<string>> TextureImagePaths;
    public NativeBlock08*[] materialsIndex;
    public bool* usedMaterial;
    public aiNode* root;
    public View3D colorView;
    public Document exportedDocument;
    /// <summary>
    /// Every link instance in the host whose document is loaded, rebuilt by each setLinkInstances
    /// call.
    /// </summary>
    public List<RevitLinkInstance> LinkInstances;
    /// <summary>
    /// Entry k - 1 is the instance whose document is viewedLinkDocument[k]; its transform places
    /// link geometry in the host.
    /// </summary>
    public List<RevitLinkInstance> exportedLinkInstances;
    public List<List<Element>> MergedElements;
    public List<Element> secondElements;
    public SortedList<int, List<Parameter>> comparedParameters;

    /// <summary>
    /// Keyed by element id; search_MatchedParameters reads the stored length values from here.
    /// </summary>
    public SortedList<int, SortedList<int, double>> comparedParamerValues;
    public List<Element> oneElements;
    public List<Document> matDocument;
    /// <summary>
    /// Slot 0 is always the host; a document loaded by several instances appears once per instance.
    /// </summary>
    public List<Document> viewedLinkDocument;
    /// <summary>
    /// startElement[k] and endElement[k] bound document k inside AllElements; an empty document has
    /// end = start - 1, so loops over it run zero times.
    /// </summary>
    public List<int> startElement;
    public List<int> endElement;

    public bool ExportElements;
    public string dataToLog;
    public double elapsed_secs;
    public int end;
    public int begin;
    public LogFile logFile;
    public int totalVerticesOfmodel;
    public int totalTriangles;

    /// <summary>
    /// Static; non-null only in "Elements in View" mode, where it limits host collection and is the
    /// view the geometry options read through.
    /// </summary>
    public static View3D elementsView;
    public static Boolean defaultGeometry;
    public Enum currentDetails;
    public bool ActiveDocNow;
    public Document MainDocumentOfProject;
    /// <summary>
    /// Category names keyed for lookup; only ContainsKey is used, so the Boolean values are not
    /// read here.
    /// </summary>
    public SortedList<string, Boolean> selectedCategories;
    public GraphicsExporter.ExportOptions exportOptions;
    public SortedList<string, SortedList<string, Boolean>> familiesFilter;
    public string fileOptionMode;
    /// <summary>
    /// lodValue / 10, passed to Face.Triangulate, e.g. a lodValue of 5 gives 0.5.
    /// </summary>
    public double geometryLevelOfDetaials;
    public UserOptions optionFile;
    public List<int> materialsOverRideIndex;
    public int meshReducer;

    /// <summary>
    /// Allocates the native file, whose first slot holds the scene once it is written (see
    /// get_scene), and creates the tables the export steps fill.
    /// </summary>
    public gdxFileManaged()
    {
        // AllocHGlobal does not clear the memory it returns, so the scene slot is set to null
        // next, before anything reads it.
        m_file = (gdxFile*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(aiScene*));
        *get_scene() = null;
        // Resetting this static flag turns logging off for every instance until exportModel sets
        // it again.
        LogOption = false;
        // Only the material tables and the compared-values map are created here; the element lists
        // and ranges are created by setLinkInstanceCOG and exportModel, so those must run before
        // writeModelFile.
        comparedParamerValues = new SortedList<int, SortedList<int, double>>();
        allRevitMaterials = new List<Material>();
        RevitMaterialsWithoutTexture = new List<Material>();
        matDocument = new List<Document>();
        allMaterialsOriginalID = new List<int>();
        allMaterialsName = new List<string>();
        allMaterialsColor = new List<XYZ>();
        allMaterialsShininess = new List<double>();
        allMaterialsTransparency = new List<double>();
        allMaterialsKD = new List<XYZ>();
        allMaterialsKS = new List<XYZ>();
        allMaterialsKA = new List<XYZ>();
        TextureImagePaths = new List<List<string>>();
        RawTextureImagePaths = new List<List<string>>();
        allMatName = new List<string>();
        allMatColor = new List<XYZ>();
        allMatShininess = new List<double>();
        allMatTransparency = new List<double>();
        allMatKD = new List<XYZ>();
        allMatKS = new List<XYZ>();
        allMatKA = new List<XYZ>();
    }

    /// <summary>
    /// True when the id resolves to an element in doc; GetElement returns null for an id the
    /// document lacks.
    /// </summary>
    public Boolean elementExists(Document doc, int id)
    {

        return doc.GetElement(new ElementId(id)) != null ? true : false;
    }
    /// <summary>
    /// Only links visible in the given view are collected, and unloaded links, whose document is
    /// null, are left out. LinkInstances is always replaced, not appended to.
    /// </summary>
    public void setLinkInstances(Document linkedDoc, View3D viewName)
    {
        LinkInstances = new List<RevitLinkInstance>();
        RevitLinkInstance tempRevitLink;
        // Scoping the collector to the view's id keeps only instances visible in that view.
        FilteredElementCollector totalLinkElements = new FilteredElementCollector(linkedDoc, viewName.Id);

        totalLinkElements.OfClass(typeof(RevitLinkInstance));
        foreach(Element ele in totalLinkElements)
        {
            tempRevitLink =(RevitLinkInstance) ele;
            // GetLinkDocument returns null for an unloaded link, which would have no elements to
            // collect.
            if(tempRevitLink.GetLinkDocument() != null)
                LinkInstances.Add(tempRevitLink);
        }
    }
    /// <summary>
    /// Same as the view overload but over the whole document, so hidden link instances are included
    /// too.
    /// </summary>
    public void setLinkInstances(Document linkedDoc)
    {
        LinkInstances = new List<RevitLinkInstance>();
        RevitLinkInstance tempRevitLink;
        FilteredElementCollector totalLinkElements = new FilteredElementCollector(linkedDoc);

        totalLinkElements.OfClass(typeof(RevitLinkInstance));
        foreach(Element ele in totalLinkElements)
        {
            tempRevitLink =(RevitLinkInstance) ele;
            if(tempRevitLink.GetLinkDocument() != null)
                LinkInstances.Add(tempRevitLink);
        }
    }

    /// <summary>
    /// Reads geometry as seen in the static elementsView, which must be set before the call. Top-level
    /// geometry starts from the identity transform.
    /// </summary>
    public void getGeometry(Element rvtElement, List<Solid> Solids, List<Mesh> meshz, List<Transform> solidTransform, List<Transform> meshTransform)
    {
        Options geom_Options = new Options();
        // Geometry is returned as that view shows it, so hidden elements and view-specific detail
        // follow the view.
        geom_Options.View = elementsView;
        geom_Options.ComputeReferences = true;

        // Invisible helper geometry is left out so that it never becomes triangles.
        geom_Options.IncludeNonVisibleObjects = false;
        GeometryElement geomElem = rvtElement.get_Geometry(geom_Options);
        if (geomElem != null)
        {
            // Identity is the starting frame; nested instances compose their own transforms onto
            // it inside setGeometry.
            Transform t = Transform.Identity;
            // Retrieve the geometry.
            setGeometry(geomElem, Solids, meshz, solidTransform, meshTransform, t);
        }
    }

    /// <summary>
    /// Same reading without the transforms: geometry inside instances stays in the coordinates of
    /// its symbol, which keeps the size of an element but not its place.
    /// </summary>
    public void getGeometry(Element rvtElement, List<Solid> Solids, List<Mesh> meshz)
    {
        Options geom_Options = new Options();
        geom_Options.View = elementsView;
        geom_Options.ComputeReferences = true;
        geom_Options.IncludeNonVisibleObjects = false;
        GeometryElement geomElem = rvtElement.get_Geometry(geom_Options);
        if (geomElem != null)
            setGeometry(geomElem, Solids, meshz);
    }

    /// <summary>
    /// Only the solids are returned; meshes are read into a list that is thrown away.
    /// </summary>
    public List<Solid> Get_Element_Solids(Element rvtElement)
    {
        List<Solid> solids = new List<Solid>();
        getGeometry(rvtElement, solids, new List<Mesh>());
        return solids;
    }

    /// <summary>
    /// Linear search for an exact, case-sensitive match; on success the first matching position
    /// goes to *index, and on failure *index is left as it was. E.g. ["A","B","B"] and "B" give
    /// true with *index = 1.
    /// </summary>
    public Boolean checkTypeExist(List<string> finalTypes, string type, int* index)
    {
        int i = 0;
        if (i < finalTypes.Count)
        {
            do
            {
                if (finalTypes[i] == type)
                {
                    *index = i;
                    return true;
                }
                i++;
            } while (i < finalTypes.Count);
        }
        return false;
    }

    /// <summary>
    /// Adds the triangle count of every solid face and mesh to *triangleNumbers, recursing into
    /// instance symbol geometry with the same counter. Counting stops once the total exceeds
    /// maxTriangleNum, so the final value can overshoot by the last amount added: with a limit of
    /// 100, counts 60 and 50 leave 110.
    /// </summary>
    public void getTriangleGeometry(GeometryElement geometryElement, int* triangleNumbers, int maxTriangleNum)
    {


        foreach (GeometryObject geometryObject in geometryElement)
        {
            // Checked before each object, so a break inside the face loop or a nested call still
            // ends the outer loop at its next object.
            if (*triangleNumbers > maxTriangleNum)
            {

                break;
            }
            // Kinds are told apart by runtime type name, so subclasses with other names are not
            // counted.
            if (geometryObject.GetType().Name == "Solid")
            {
                Solid geometrySolid = geometryObject as Solid;

                if (geometrySolid.Faces.Size > 0)
                {


                    foreach (Face geometryFace in geometrySolid.Faces)
                    {
                        // Each face is triangulated at the export's level of detail, so the count
                        // matches what the mesh export would produce.
                        Mesh mesh = geometryFace.Triangulate(geometryLevelOfDetaials);

                        if (mesh != null)
                        {
                            *triangleNumbers += mesh.NumTriangles;
                            if (*triangleNumbers > maxTriangleNum)
                            {
                                break;

                            }
                        }
                    }

                }
            }
            else if (geometryObject.GetType().Name == "Mesh")
            {
                Mesh geometryMesh = geometryObject as Mesh;

                if (geometryMesh.NumTriangles > 0)
                {

                    *triangleNumbers += geometryMesh.NumTriangles;
                    if (*triangleNumbers > maxTriangleNum)
                    {
                        break;
                    }
                }
            }
            else if (geometryObject.GetType().Name == "GeometryInstance")
            {
                GeometryInstance geometryInstanceElement = geometryObject as GeometryInstance;
                GeometryElement geo_Element = geometryInstanceElement.SymbolGeometry;
                // Symbol geometry is counted untransformed; only the number of triangles matters
                // here.
                getTriangleGeometry(geo_Element, triangleNumbers, maxTriangleNum);
            }

        }

    }

    /// <summary>
    /// The placed elements of doc in the exported categories (FilterCollectorCategory), in document
    /// order, that have geometry and are left for export: for the project document by
    /// selectedCategories when it is set, and by the category and family choices of UserOptions
    /// (checkExport). For the exported document itself in "Elements in View" mode (elementsView set) only
    /// the elements shown in elementsView are taken.
    /// </summary>
    public List<Element> collectElements(Document doc)
    {
        List<Element> elements = new List<Element>();
        FilteredElementCollector collector;
        // The view restriction applies to the host only; link documents are always collected
        // whole.
        if (elementsView != null && doc == MainDocumentOfProject)
            collector = new FilteredElementCollector(doc, elementsView.Id);
        else
            collector = new FilteredElementCollector(doc);
        foreach (Element e in FilterCollectorCategory(collector))
        {
            string category = e.Category.Name;
            // The type's display value serves as the family key used by checkExport.
            string family = e.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString();
            // selectedCategories lists the project's ticked categories; a link's other categories
            // are left to checkExport.
            if (selectedCategories != null && doc == MainDocumentOfProject && !selectedCategories.ContainsKey(category))
                continue;
            // Checked twice: once at category level with an empty family, then for the element's
            // own type, and both must allow it.
            if (!checkExport(category, "") || !checkExport(category, family))
                continue;
            // Elements without a model bounding box are dropped, so later code can read
            // get_BoundingBox(null) from any collected element.
            if (e.get_BoundingBox((View)null) == null)
                continue;
            elements.Add(e);
        }
        return elements;
    }

    /// <summary>
    /// Concatenates the elements of the main document and of every loaded link into AllElements. It
    /// records each document's inclusive index range in startElement and endElement, with slot 0
    /// for the main document. It returns the mean of the element centres and writes the overall min
    /// and max corners into modelLinkBoundingBox[0] and [1]. With view_Elements only the links
    /// shown in that view are taken. AllElements and viewedLinkDocument are emptied again before
    /// it returns.
    /// </summary>
    public XYZ setLinkInstanceCOG(Document mainDocument, XYZ[] modelLinkBoundingBox, View3D view_Elements, SortedList<string,Boolean> categoriesList)
    {
        selectedCategories = categoriesList;
        startElement = new List<int>();
        endElement = new List<int>();
        exportedLinkInstances = new List<RevitLinkInstance>();
        viewedLinkDocument = new List<Document>();
        AllElements = new List<Element>();
        if (view_Elements != null)
            setLinkInstances(mainDocument, view_Elements);
        else
            setLinkInstances(mainDocument);
        // Slot 0 of the ranges and of viewedLinkDocument is the host.
        startElement.Add(0);
        viewedLinkDocument.Add(mainDocument);

        List<Element> eleColl;
        int linkElementCount;
        XYZ maxPoint;
        XYZ minPoint;
        List<XYZ> pointCollection;
        double maxX = 0, minX = 0, maxY = 0, minY = 0, maxZ = 0, minZ = 0;
        int endOfLink;
        int rootDocNumbers;
        XYZ modelCenter, temp_Center;
        XYZ boundsStarted = null;
        Transform linkInstceTransform;
        modelCenter = new XYZ(0,0,0);
        pointCollection = new List<XYZ>();
        int eleCounter = 0;
        eleColl = collectElements(mainDocument);
        rootDocNumbers = eleColl.Count;
        // An empty host gives lastElement = -1, an empty range [0, -1].
        int lastElement = rootDocNumbers - 1;
        endElement.Add(lastElement);
        endOfLink = lastElement;
        AllElements.AddRange(eleColl);

        int linkIndex;
        for (linkIndex = 0; linkIndex < LinkInstances.Count; linkIndex++)
        {
            // setLinkInstances already dropped unloaded links, so every instance is kept and the
            // range order matches exportedLinkInstances.
            if (LinkInstances[linkIndex].GetLinkDocument() != null)
            {
                exportedLinkInstances.Add(LinkInstances[linkIndex]);

                viewedLinkDocument.Add(LinkInstances[linkIndex].GetLinkDocument());
                eleColl = collectElements(LinkInstances[linkIndex].GetLinkDocument());
                linkElementCount = eleColl.Count();

                AllElements.AddRange(eleColl);
                // Ranges follow on from each other: a host of 10 elements gives [0, 9], a link of
                // 5 gives [10, 14], and an empty link after it gives [15, 14].
                startElement.Add(endOfLink + 1);
                endElement.Add(endOfLink + linkElementCount);
                endOfLink = endOfLink + linkElementCount;
            }
        }

        int elementCounter;
        int currentEleRoot = 0;
        for (elementCounter = 0; elementCounter < AllElements.Count; elementCounter++)
        {
            // Moves on past every range the index has left, an empty link's included, so link
            // ranges must stay in the same order as exportedLinkInstances.
            while (elementCounter < startElement[currentEleRoot] || elementCounter > endElement[currentEleRoot])
            {
                currentEleRoot++;
            }
            // A box is read with a null view, which gives the element's model extents.
            BoundingBoxXYZ boundBox = AllElements[elementCounter].get_BoundingBox((View)null);

            if (boundBox != null)
            {

                maxPoint = boundBox.Max;
                minPoint = boundBox.Min;

                // Link boxes are in the link's own coordinates, so both corners are carried into
                // the host frame by the instance transform.
                if (currentEleRoot != 0)
                {

                    linkInstceTransform = exportedLinkInstances[currentEleRoot-1].GetTransform();
                    maxPoint = linkInstceTransform.OfPoint(maxPoint);
                    minPoint = linkInstceTransform.OfPoint(minPoint);
                }

                // The first box seeds min and max from its max corner; the min corner is then
                // folded in below like every other point.
                if (boundsStarted == null)
                {
                    maxX = maxPoint.X; maxY = maxPoint.Y; maxZ = maxPoint.Z;

                    minX = maxPoint.X; minY = maxPoint.Y; minZ = maxPoint.Z;
                    boundsStarted = new XYZ(0, 0, 0);
                }
                else
                {
                    // Since min never exceeds max, a value below min cannot also be above max,
                    // which is why else-if is enough.
                    if (maxPoint.X < minX)
                        minX = maxPoint.X;
                    else if (maxPoint.X > maxX)
                        maxX = maxPoint.X;
                    if (maxPoint.Y < minY)
                        minY = maxPoint.Y;
                    else if (maxPoint.Y > maxY)
                        maxY = maxPoint.Y;
                    if (maxPoint.Z < minZ)
                        minZ = maxPoint.Z;
                    else if (maxPoint.Z > maxZ)
                        maxZ = maxPoint.Z;
                }

                if (minPoint.X < minX)
                    minX = minPoint.X;
                else if (minPoint.X > maxX)
                    maxX = minPoint.X;
                if (minPoint.Y < minY)
                    minY = minPoint.Y;
                else if (minPoint.Y > maxY)
                    maxY = minPoint.Y;
                if (minPoint.Z < minZ)
                    minZ = minPoint.Z;
                else if (minPoint.Z > maxZ)
                    maxZ = minPoint.Z;

                pointCollection.Add(maxPoint);
                pointCollection.Add(minPoint);


                double m = CalcScale2(pointCollection);
                // Running mean of the element centres, host and links alike.
                temp_Center = CalcCenterOfGravity2(pointCollection, m);
                // Incremental mean: mean_n = mean_(n-1) + (c - mean_(n-1)) / n, with n =
                // elementCounter + 1. E.g. centres 2 and 4 give 0 + 2 / 1 = 2, then 2 + 2 / 2 = 3.
                modelCenter = modelCenter + temp_Center.Subtract(modelCenter) / (elementCounter + 1);
                pointCollection.Clear();

            }
        }

        // With no element boxes at all, both corners stay at the origin.
        modelLinkBoundingBox[0] = new XYZ(minX, minY, minZ);
        modelLinkBoundingBox[1] = new XYZ(maxX, maxY, maxZ);
        int removeElementCount1;
        int removeElementCount2;
        removeElementCount2 = 0;
        // The counter never moves, so index 0 is removed until the list is empty.
        if (0 < AllElements.Count)
        {
            do
            {
                AllElements.RemoveAt(removeElementCount2);
            }
            while (removeElementCount2 < AllElements.Count);
        }

        eleCounter = 0;
        // eleColl is whichever document was collected last, the last link or the host.
        if (0 < eleColl.Count)
        {
            do
            {
                eleColl.RemoveAt(eleCounter);
            }
            while (eleCounter < eleColl.Count);
        }


        removeElementCount1 = 0;
        if (0 < viewedLinkDocument.Count)
        {
            do
            {
                viewedLinkDocument.RemoveAt(removeElementCount1);
            }
            while (removeElementCount1 < viewedLinkDocument.Count);
        }
        // The emptied lists are rebuilt by exportModel before writeModelFile reads them.
        return modelCenter;

    }

    /// <summary>
    /// The min.Y - min.Y, min.X - min.X and min.Z - min.Z terms are zero, so each side depends on a
    /// single axis difference and the result is the box volume; e.g. min (0,0,0) and max (2,3,4)
    /// give 2 * 3 * 4 = 24.
    /// </summary>
    public double getModelVolume(XYZ min, XYZ max)
    {
        double width = Math.Sqrt(Module1.PowerDouble(min.Y - min.Y, 2) + Module1.PowerDouble(max.X - min.X, 2) + Module1.PowerDouble(min.Z - min.Z, 2));
        double depth = Math.Sqrt(Module1.PowerDouble(max.Y - min.Y, 2) + Module1.PowerDouble(min.X - min.X, 2) + Module1.PowerDouble(min.Z - min.Z, 2));
        double height = Math.Sqrt(Module1.PowerDouble(max.Z - min.Z, 2) + (Module1.PowerDouble(min.Y - min.Y, 2) + Module1.PowerDouble(min.X - min.X, 2)));
        return height * (depth * width);
    }
    /// <summary>
    /// Keeps the ranges contiguous after one element of range index is removed from the flat list:
    /// that range's end and every later range's start and end drop by one. E.g. [0, 9], [10, 14]
    /// with index 0 become [0, 8], [9, 13].
    /// </summary>
    public void shrinkRange(int index, List<int> startElement, List<int> endElement)
    {
        endElement[index] = endElement[index] - 1;
        if (index < startElement.Count - 1)
        {
            int ij = index + 1;
            if (ij < startElement.Count)
            {
                do
                {

                    startElement[ij] = startElement[ij] - 1;
                    endElement[ij] = endElement[ij] - 1;
                    ij += 1;
                } while (ij < startElement.Count);
            }
        }
    }

    /// <summary>
    /// Linear search by integer id; the first element with that id is returned and its position
    /// goes to *index, otherwise null is returned and *index is untouched.
    /// </summary>
    public Element getElement(List<Element> AllElements, int elementID, int* index)
    {
        int i = 0;
        if (i < AllElements.Count)
        {
            do
            {
                if (AllElements[i].Id.IntegerValue == elementID)
                {
                    *index = i;
                    return AllElements[i];
                }
                i += 1;
            } while (i < AllElements.Count);
        }
        return null;
    }

    /// <summary>
    /// True when both lists have the same length and every parameter of the first has one in the
    /// second with the same name and display value, in any order. Matches are not consumed, so one
    /// entry of the second list can match several of the first. Two empty lists give true.
    /// </summary>
    public Boolean checkMatchedPara(List<Parameter> lenPara, List<Parameter> secondLenParam)
    {
        int i;
        int j = 0;
        string paraValue;
        string paraName;
        if (lenPara.Count != secondLenParam.Count)
            return false;


        if (0 < lenPara.Count)
        {
            do
            {
                paraValue = lenPara[j].AsValueString();
                paraName = lenPara[j].Definition.Name;
                i = 0;
                if (0 < secondLenParam.Count)
                {

                    do
                    {
                        string paraValue1 = secondLenParam[i].AsValueString();
                        string paraName1 = secondLenParam[i].Definition.Name;
                        if (paraValue1 == paraValue && paraName1 == paraName) {

                            break;
                        }
                        i += 1;
                    } while (i < secondLenParam.Count);
                    j += 1;
                }

                // The inner loop reaches Count only when no break happened, so this parameter had
                // no match.
                if (i == secondLenParam.Count) {
                    return false;
                }

            } while (j < lenPara.Count);
        }
        return true;
    }

    /// <summary>
    /// Opens the family document of the instance, inspects its dimensions and closes it unsaved. A
    /// labelled dimension whose numeric label has no formula only sets checkFormula and is
    /// skipped. Any other dimension sets findDim, and the parameters of its label are appended to
    /// Parameters.
    /// </summary>
    public Boolean isParametricFamily(Element element, Document doc, List<string> Parameters)
    {
        string exceptionString;

        FamilyInstance famInst = null;
        Document famDoc = null;
        bool findDim = false;
        bool checkFormula = false;
        ElementCategoryFilter filter = null;
        FilteredElementCollector collector = null;
        FilteredElementCollector collectorResult = null;
        Dimension oneElement = null;

        IEnumerator iterator1 = null;
        Parameter element_P = null;
        try
        {

            // A non-instance element makes the cast throw; the catch then leaves both flags false,
            // so the method returns true.
            famInst = (FamilyInstance)element;
            // EditFamily opens a separate family document, which the finally block closes without
            // saving on every path.
            famDoc = doc.EditFamily(famInst.Symbol.Family);
            filter = new ElementCategoryFilter(BuiltInCategory.OST_Dimensions);
            collector = new FilteredElementCollector(famDoc);
            collector = collector.WhereElementIsNotElementType();
            collectorResult = collector.WherePasses(filter);

            foreach (Element item in collectorResult)
            {
                oneElement = (Dimension)item;
                // A dimension named "Parameter" whose label is a number without formula only marks
                // checkFormula; every other dimension reaches findDim.
                if (oneElement.Name == "Parameter" && oneElement.FamilyLabel != null && !oneElement.FamilyLabel.IsDeterminedByFormula)
                {
                    if (oneElement.FamilyLabel.StorageType == StorageType.Double || oneElement.FamilyLabel.StorageType == StorageType.Integer)
                    {
                        checkFormula = true;
                        continue;
                    }
                }
                findDim = true;
                if (oneElement.Name == "Parameter")
                {
                    if (oneElement.FamilyLabel != null)
                    {
                        ParameterSet elementPS1 = oneElement.FamilyLabel.AssociatedParameters;
                        iterator1 = elementPS1.GetEnumerator();
                        while (iterator1.MoveNext())
                        {
                            element_P = (Parameter)iterator1.Current;
                            // Names are appended as found, so the same name can be added more than
                            // once.
                            Parameters.Add(element_P.Definition.Name);
                        }
                    }
                }


            }

        }
        catch (Exception ex)
        {
            // Exceptions are always swallowed. They are recorded only when LogOption is set, and
            // then logFile must be non-null.
            if (LogOption == true)
            {
                exceptionString = logFile.removeComma(ex.ToString());
                editFamilyException = exceptionString;
            }
        }
        finally
        {
            if (famDoc != null)
                famDoc.Close(false);
        }
        // False only when such numeric labels were found and no other dimension was; no dimensions
        // at all give true, and any other dimension gives true through findDim.
        if ((findDim == false) && (checkFormula == true))
            return false;
        else if ((findDim == false) && (checkFormula == false))
            return true;
        else
            return findDim;
    }

    /// <summary>
    /// Exact, case-sensitive membership test by linear search; an empty list gives false.
    /// </summary>
    public Boolean checkName(string name, List<string> tempParameters)
    {
        int i = 0;
        if (i < tempParameters.Count)
        {
            do
            {
                if (name == tempParameters[i])
                {
                    return true;
                }
                i += 1;
            } while (i < tempParameters.Count);
        }
        return false;
    }




    //for finding the the element which has the same set of parameters 
    public Boolean search_MatchedParameters(List<int> tempList, SortedList<int, double> LengthParameters, int* index)
    {
        // Each element id in tempList is looked up in comparedParamerValues and compared with
        // checkMatchedParameters; the first match writes its element id, not its position, to
        // *index.
        int i;
        i = 0;
        if (0 < tempList.Count)
        {
            do
            {
                SortedList<int, double> indexValues = new SortedList<int, double>();
                comparedParamerValues.TryGetValue(tempList[i], out indexValues);
                if (checkMatchedParameters(LengthParameters, indexValues) == true) {
                    *index = tempList[i];
                    return true;
                }
                i += 1;
            } while (i < tempList.Count);
        }
        return false;
    }

    /// <summary>
    /// Same search over the keys of a SortedList, so ids are tried in ascending order and the
    /// smallest matching id wins.
    /// </summary>
    public Boolean search_MatchedParameters(SortedList<int, Element> tempList, SortedList<int, double> LengthParameters, int* index)
    {
        int i;
        i = 0;
        if (0 < tempList.Count)
        {
            do
            {
                SortedList<int, double> indexValues = new SortedList<int, double>();
                comparedParamerValues.TryGetValue(tempList.Keys[i], out indexValues);

                if (checkMatchedParameters(LengthParameters, indexValues) == true)
                {
                    *index = tempList.Keys[i];
                    return true;
                }
                i += 1;
            } while (i < tempList.Count);
        }
        return false;
    }

    //For finding the elements with the similar parameters in terms of same values 
    public Boolean checkMatchedParameters(SortedList<int, double> first, SortedList<int, double> second)
    {

        if (first.Count != second.Count)
            return false;
        int i = 0;
        if (0 < first.Count)
        {
            do
            {
                if (first.Values[i] != second.Values[i])
                {
                    return false;
                }
                i += 1;
            } while (i < first.Count);
        }

        return true;
    }

    /// <summary>
    /// Builds a transform from the project base point's parameters. It returns null when the
    /// document has no base point, and the last one found when it has several.
    /// </summary>
    public Transform getDocBasePointTransformation(Document doc)
    {
        Transform transformedBP = null;
        ElementCategoryFilter categoryF = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint);

        foreach (Element e in new FilteredElementCollector(doc).WherePasses(categoryF).ToElements())
        {
            transformedBP = Transform.Identity;
            double elevationBP = e.GetParameters("N/S")[0].AsDouble();
            double northBP = e.GetParameters("E/W")[0].AsDouble();
            double eastBP = e.GetParameters("Elev")[0].AsDouble();
            double angleBP = e.GetParameters("Angle to True North")[0].AsDouble();
            // The point is (E/W, N/S, Elev) read in that order, whatever the local variable names
            // say.
            XYZ origin_BP = new XYZ(northBP, elevationBP, eastBP);
            transformedBP.Origin = origin_BP;
            XYZ BasisZ_Ax = new XYZ(0, 0, 1);
            transformedBP.BasisZ = BasisZ_Ax;
            // BasisX = (cos a, -sin a, 0) and BasisY = (sin a, cos a, 0) turn the plane about Z by
            // -a; e.g. a = pi/2 gives BasisX (0, -1, 0) and BasisY (1, 0, 0).
            XYZ BasisX_Ax = new XYZ(Math.Cos(angleBP), Math.Sin(angleBP) * -1, 0);
            transformedBP.BasisX = BasisX_Ax;
            XYZ BasisY_Ax = new XYZ(Math.Sin(angleBP), Math.Cos(angleBP), 0);
            transformedBP.BasisY = BasisY_Ax;

        }

        return transformedBP;
    }

    /// <summary>
    /// Returns the stored value for a category key or a category-and-family key, or -1 when none
    /// matches. Split on the characters of "###" breaks at each '#' and keeps the empty fields
    /// between them.
    /// </summary>
    public int getLOD_value(string category, string family)
    {
        string[] spliting;
        char[] split;
        int i;
        string final;

        if (family == "")
        {
            i = 0;
            if (0 < UserOptions.CategoriesFamiliesList.Count)
            {
                string k;
                do
                {
                    k = UserOptions.CategoriesFamiliesList.Keys[i];
                    if (UserOptions.CategoriesFamiliesList.Keys[i].Substring(0, 3) == "###")
                    {

                        char[] x = "###".ToCharArray();
                        String[] y = UserOptions.CategoriesFamiliesList.Keys[i].Split(x);
                        // A key "###Walls" splits into "", "", "", "Walls", so field 3 holds the
                        // category.
                        if (y[3] == category)
                        {
                            return UserOptions.CategoriesFamiliesList[k];
                        }
                    }
                    i++;
                } while (i < UserOptions.CategoriesFamiliesList.Count);
            }
        }
        // Also reached when family is empty and no category key matched; the family search then
        // compares against an empty family.
        i = 0;
        if (0 < UserOptions.CategoriesFamiliesList.Count)
        {
            do
            {
                final = UserOptions.CategoriesFamiliesList.Keys[i];
                if (UserOptions.CategoriesFamiliesList.Keys[i].Substring(0, 3) != "###")
                {
                    split = "###".ToCharArray();
                    spliting = UserOptions.CategoriesFamiliesList.Keys[i].Split(split);
                    // A key "cat###x###fam" splits into "cat", "", "", "x", "", "", "fam", so
                    // field 0 is the category and field 6 the family.
                    if (spliting[0] == category && spliting[6] == family)
                    {
                        return UserOptions.CategoriesFamiliesList[final];
                    }

                }
                i += 1;
            } while (i < UserOptions.CategoriesFamiliesList.Count);
        }
        return -1;
    }

    /// <summary>
    /// The export the command runs with what the dialog holds. It collects the elements of the
    /// host and of its links, takes the model's bounding box and centre, and writes
    /// option.FileName (see writeModelFile). With "Export links as seperated gdx files" each link
    /// document is also written on its own, in its own coordinates, and with "Export All Instances
    /// as seperated gdx file" each link instance, placed in the host; these files sit beside
    /// option.FileName as name_linkTitle.ext and name_linkTitle_n.ext.
    /// </summary>
    public void exportModel(Document doc, GraphicsExporter.ExportOptions option, View3D viewElements, View3D viewColor, int lodValue, Boolean defaultGeometryMode, SortedList<string, Boolean> categoriesList, Boolean logOption)
    {
        // The bar is shown before any work, and the finally block closes it whatever happens.
        progressBar = new progressPercentBar();
        progressBar.Show();
        gPercent = 0;
        gProcess = 0;
        progressBar.changBar(gPercent, gProcess);

        LogOption = logOption;
        if (LogOption == true)
            logFile = new LogFile(Module1.setLogfilePath(option.FileName));
        try
        {
            exportOptions = option;
            exportedDocument = doc;
            MainDocumentOfProject = doc;
            ActiveDocNow = true;
            // Being static, elementsView also drives collectElements and getGeometry for the whole
            // run; it is null in every other mode.
            elementsView = option.All_Elements == "Elements in View" ? viewElements : null;
            colorView = viewColor;
            defaultGeometry = defaultGeometryMode;
            // E.g. a lodValue of 5 gives a triangulation level of 0.5.
            geometryLevelOfDetaials = lodValue / 10.0;
            selectedCategories = categoriesList;

            // Links in the main file, or one file per link instance in the host's frame, are
            // normalised with the box of the host and all its links.
            if (option.LinksOption == "Merge with existing model" || option.LinksOption == "Export All Instances as seperated gdx file")
            {
                modelBoundingBox = new XYZ[2];
                modelCOG = setLinkInstanceCOG(doc, modelBoundingBox, elementsView, categoriesList);
            }
            // setLinkInstanceCOG may already have filled LinkInstances; it is rebuilt here so that
            // every mode starts from the same list.
            if (elementsView != null)
                setLinkInstances(doc, elementsView);
            else
                setLinkInstances(doc);

            // Document k's elements are AllElements[startElement[k]..endElement[k]]; k = 0 is the
            // host, k > 0 the link exportedLinkInstances[k - 1].
            AllElements = new List<Element>();
            startElement = new List<int>();
            endElement = new List<int>();
            exportedLinkInstances = new List<RevitLinkInstance>();
            viewedLinkDocument = new List<Document>();
            // k runs to LinkInstances.Count inclusive, since slot 0 is the host; "Ignore revit
            // links" stops after the host.
            for (int k = 0; k <= LinkInstances.Count; k++)
            {
                if (k > 0 && option.LinksOption == "Ignore revit links")
                    break;
                Document linkDoc = k == 0 ? doc : LinkInstances[k - 1].GetLinkDocument();
                List<Element> eleColl = collectElements(linkDoc);
                startElement.Add(AllElements.Count);
                AllElements.AddRange(eleColl);
                endElement.Add(AllElements.Count - 1);
                viewedLinkDocument.Add(linkDoc);
                if (k > 0)
                    exportedLinkInstances.Add(LinkInstances[k - 1]);
            }
            basePointTransform = null;
            if (option.ElementCoordinates == "Shared Coordinates")
                basePointTransform = getDocBasePointTransformation(doc);

            List<int> fileDocuments = new List<int>();
            fileDocuments.Add(0);
            // The merge writes one file with every document and returns, so it takes no separate
            // normalisation and no per-link files.
            if (option.LinksOption == "Merge with existing model")
            {
                for (int k = 1; k < viewedLinkDocument.Count; k++)
                    fileDocuments.Add(k);
                writeModelFile(fileDocuments, true, option.FileName);
                return;
            }
            // Only the host's range is passed; each link written on its own gets its own call
            // below.
            if (option.LinksOption != "Export All Instances as seperated gdx file")
                normalizeAllElementsPoints(AllElements.GetRange(0, endElement[0] + 1), option, viewColor, doc);
            // Only the host, document 0, goes into this file; placeLinks has no effect for it.
            writeModelFile(fileDocuments, true, option.FileName);

            string folder = System.IO.Path.GetDirectoryName(option.FileName);
            string name = System.IO.Path.GetFileNameWithoutExtension(option.FileName);
            for (int k = 1; k < viewedLinkDocument.Count; k++)
            {
                Document linkDoc = viewedLinkDocument[k];
                List<int> linkDocument = new List<int>();
                linkDocument.Add(k);
                // A document loaded by several instances appears several times in
                // viewedLinkDocument; only its first appearance is written, so each linked
                // document gets one file.
                if (option.LinksOption == "Export links as seperated gdx files" && viewedLinkDocument.IndexOf(linkDoc) == k)
                {
                    normalizeAllElementsPoints(AllElements.GetRange(startElement[k], endElement[k] - startElement[k] + 1), option, viewColor, linkDoc);
                    // placeLinks is false, so the link keeps its own coordinates; e.g.
                    // C:\out\model.gdx with link "Site" gives C:\out\model_Site.gdx.
                    writeModelFile(linkDocument, false, System.IO.Path.Combine(folder, name + "_" + linkDoc.Title + "." + option.Extension));
                }
                else if (option.LinksOption == "Export All Instances as seperated gdx file")
                {
                    // The document index keeps instances of one link apart: model_Site_1.gdx,
                    // model_Site_2.gdx.
                    writeModelFile(linkDocument, true, System.IO.Path.Combine(folder, name + "_" + linkDoc.Title + "_" + k + "." + option.Extension));
                }
            }
        }
        finally
        {
            // Runs even when an export step throws, so the log is flushed and the bar closed on
            // every path.
            if (logFile != null)
            {
                logFile.Dispose();
                logFile = null;
            }
            progressBar.Close();
        }
    }

    /// <summary>
    /// Appends the box from min to max as get_aiMeshData appends faces: six faces of four corners
    /// with the face's outward normal, two triangles each.
    /// </summary>
    public void getBoxMesh(XYZ min, XYZ max, List<XYZ> points, List<XYZ> normals, List<int> facetV1, List<int> facetV2, List<int> facetV3)
    {
        // Corner k takes x, y and z from max where bit 0, 1 and 2 of k are set; each face lists its
        // corners counter-clockwise seen from outside.
        int[][] faces = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 1, 3, 7, 5 }, new[] { 0, 4, 6, 2 } };
        // Normal f belongs to faces[f]: -Z, +Z, -Y, +Y, +X, -X.
        XYZ[] faceNormals = { new XYZ(0, 0, -1), new XYZ(0, 0, 1), new XYZ(0, -1, 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0), new XYZ(-1, 0, 0) };
        for (int f = 0; f < faces.Length; f++)
        {
            // count is the index of the face's first corner, so the triangles refer to the points
            // just added.
            int count = points.Count;
            foreach (int k in faces[f])
            {
                points.Add(new XYZ((k & 1) == 0 ? min.X : max.X, (k & 2) == 0 ? min.Y : max.Y, (k & 4) == 0 ? min.Z : max.Z));
                normals.Add(faceNormals[f]);
            }
            // Fan split of the quad into (0, 1, 2) and (0, 2, 3); the full box adds 24 points and
            // 12 triangles.
            facetV1.Add(count);
            facetV2.Add(count + 1);
            facetV3.Add(count + 2);
            facetV1.Add(count);
            facetV2.Add(count + 2);
            facetV3.Add(count + 3);
        }
    }

    /// <summary>
    /// Writes one file from the elements of the given documents (indices into viewedLinkDocument),
    /// with link geometry moved by its instance transform when placeLinks. Progress code 2 reads
    /// each element's geometry, one part per material; code 3 places and normalises the parts; code
    /// 4 writes the scene. Materials are table entries (allMaterials*, then allMat*): entry i is
    /// material i + 1, and 0 is the material of faces that have none.
    /// </summary>
    public void writeModelFile(List<int> documents, Boolean placeLinks, string fileName)
    {
        // Reads the options stored by exportModel, so exportModel must have set them first.
        GraphicsExporter.ExportOptions option = exportOptions;
        // Tables are cleared per file, so material entries are numbered afresh in each file.
        allMaterialsName.Clear();
        allMaterialsColor.Clear();
        allMaterialsShininess.Clear();
        allMaterialsTransparency.Clear();
        allMaterialsKD.Clear();
        allMaterialsKS.Clear();
        allMaterialsKA.Clear();
        TextureImagePaths.Clear();
        RawTextureImagePaths.Clear();
        allMatName.Clear();
        allMatColor.Clear();
        allMatShininess.Clear();
        allMatTransparency.Clear();
        allMatKD.Clear();
        allMatKS.Clear();
        allMatKA.Clear();
        if (option.boundingBoxConverter == true)
        {
            // modelBoundingBox must already hold both corners; setLinkInstanceCOG writes them.
            modelVolume = getModelVolume(modelBoundingBox[0], modelBoundingBox[1]);
            volumeCompare = modelVolume * option.boundingBoxValue / 100.0;
        }

        List<List<XYZ>> meshPoints = new List<List<XYZ>>();
        List<List<XYZ>> meshNormals = new List<List<XYZ>>();
        List<List<UV>> meshUVs = new List<List<UV>>();
        List<List<int>> meshFacets1 = new List<List<int>>();
        List<List<int>> meshFacets2 = new List<List<int>>();
        List<List<int>> meshFacets3 = new List<List<int>>();
        List<int> meshMaterial = new List<int>();
        List<int> meshDocument = new List<int>();
        List<string> meshName = new List<string>();

        int elementCount = 0;
        int elementNumber = 0;
        // Each range adds end - start + 1, which is 0 for an empty document.
        foreach (int k in documents)
            elementCount += endElement[k] - startElement[k] + 1;
        gProcess = 2;
        foreach (int k in documents)
        {
            Document linkDoc = viewedLinkDocument[k];
            // True only while the host is being read.
            ActiveDocNow = k == 0;
            // Entries added for earlier documents come first, so this document's materials start
            // at this offset.
            int materialOffset = allMaterialsName.Count;
            if (option.ColorsOption == "Colors By Material")
            {
                // Every material of the document is a table entry, so that a face's material is
                // entry materialOffset + getRevitMaterialIndex(id).
                allRevitMaterials = getRevitMaterials(linkDoc);
                RevitMaterialsWithoutTexture = new List<Material>();
                foreach (Material material in allRevitMaterials)
                {
                    allMaterialsName.Add(material.Name);
                    // Colour channels 0 to 255 become 0 to 1, e.g. Red 255 gives 1.0; shininess
                    // and transparency go from percent to fractions.
                    allMaterialsColor.Add(new XYZ(material.Color.Red, material.Color.Green, material.Color.Blue).Divide(255.0));
                    allMaterialsShininess.Add(material.Shininess / 100.0);
                    allMaterialsTransparency.Add(material.Transparency / 100.0);
                    addTexture(material, linkDoc);
                }
            }
            for (int i = startElement[k]; i <= endElement[k]; i++)
            {
                elementNumber++;
                // Integer percent over all documents of the file, e.g. the 3rd of 12 elements
                // gives 25; with no elements the loop never runs, so there is no division by zero.
                gPercent = elementNumber * 100 / elementCount;
                progressBar.changBar(gPercent, gProcess);

                Element e = AllElements[i];
                List<Solid> solids = new List<Solid>();
                List<Mesh> meshz = new List<Mesh>();
                List<Transform> solidTransform = new List<Transform>();
                List<Transform> meshTransform = new List<Transform>();
                getGeometry(e, solids, meshz, solidTransform, meshTransform);
                if (option.boundingBoxConverter == true)
                {
                    double minX = 0, maxX = 0, minY = 0, minZ = 0, maxY = 0, maxZ = 0;
                    getBB(e, &minX, &maxX, &minY, &minZ, &maxY, &maxZ);
                    // "Ignore Element: volume < N % of model volume. triangle numbers > M"
                    if (getModelVolume(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ)) < volumeCompare && checkTriangleNum(solids, meshz, option.triangleNUM))
                        continue;
                }

                // One part per material: the geometry it is read from, the Revit material id its
                // faces carry (-1: none) and its table entry.
                List<string> partGeometry = new List<string>();
                List<int> partRevitMaterial = new List<int>();
                List<int> partMaterial = new List<int>();
                Boolean overRide = false;
                // InvalidElementId has an IntegerValue of -1, so the >= 0 test below fails when
                // the element lists no material.
                ElementId defaultMaterial = ElementId.InvalidElementId;
                if (option.ColorsOption == "Colors By View")
                {
                    // GetMaterialIds(false) leaves out painted materials; the first remaining id
                    // becomes the default.
                    ICollection<ElementId> materialIds = e.GetMaterialIds(false);
                    if (materialIds.Count > 0)
                        defaultMaterial = materialIds.First();
                    // Before the override's material is in the table, meshOverRide gives 1 when an
                    // override applies and 0 when none does.
                    int overRideIndex = meshOverRide(e, linkDoc, colorView, "");
                    if (overRideIndex > 0 || defaultMaterial.IntegerValue >= 0)
                        AddMaterial(defaultMaterial, e, option, colorView, linkDoc);
                    if (overRideIndex > 0)
                    {
                        overRide = true;
                        // Queried again after AddMaterial, so the result now names the override's
                        // table entry.
                        overRideIndex = meshOverRide(e, linkDoc, colorView, "");
                        // With an override, solids and meshes each form one part in the override
                        // material, whatever their own materials are.
                        partGeometry.Add("solid");
                        partRevitMaterial.Add(-1);
                        partMaterial.Add(overRideIndex);
                        partGeometry.Add("mesh");
                        partRevitMaterial.Add(-1);
                        partMaterial.Add(overRideIndex);
                    }
                    else
                    {
                        publishMaterialWithoutTexture(e, linkDoc, solids);
                        publishElementMaterial(e, linkDoc, meshz);
                        List<int> solidMaterials = new List<int>();
                        List<int> solidIndices = meshNotOverRideSolid(e, linkDoc, solidMaterials, solids);
                        for (int j = 0; j < solidIndices.Count; j++)
                        {
                            partGeometry.Add("solid");
                            partRevitMaterial.Add(solidMaterials[j]);
                            // Negative indices fall back to entry 0, the material of faces that
                            // have none.
                            partMaterial.Add(Math.Max(solidIndices[j], 0));
                        }
                        List<int> meshMaterials = new List<int>();
                        List<int> meshIndices = meshNotOverRideMeshz(e, linkDoc, meshMaterials, meshz);
                        for (int j = 0; j < meshIndices.Count; j++)
                        {
                            partGeometry.Add("mesh");
                            partRevitMaterial.Add(meshMaterials[j]);
                            partMaterial.Add(Math.Max(meshIndices[j], 0));
                        }
                    }
                }
                else
                {
                    // Any ColorsOption other than "Colors By View" lands here and uses the table
                    // built above.
                    List<int> solidMaterials = get_solidMaterials(solids);
                    for (int j = 0; j < solidMaterials.Count; j++)
                    {
                        partGeometry.Add("solid");
                        partRevitMaterial.Add(solidMaterials[j]);
                        // E.g. with materialOffset 12 and getRevitMaterialIndex 3 the part gets
                        // entry 15; ids below 0 get entry 0.
                        partMaterial.Add(solidMaterials[j] < 0 ? 0 : materialOffset + getRevitMaterialIndex(solidMaterials[j]));
                    }
                    if (meshz.Count > 0)
                    {
                        List<int> noTextureMaterial = new List<int>();
                        List<int> noTxturMatID = new List<int>();
                        List<int> meshMaterials = get_meshzMaterials(meshz, linkDoc, noTextureMaterial, noTxturMatID);
                        // Ids returned through noTxturMatID are added only if missing, so each
                        // material forms at most one mesh part.
                        foreach (int id in noTxturMatID)
                            if (!meshMaterials.Contains(id))
                                meshMaterials.Add(id);
                        for (int j = 0; j < meshMaterials.Count; j++)
                        {
                            partGeometry.Add("mesh");
                            partRevitMaterial.Add(meshMaterials[j]);
                            partMaterial.Add(meshMaterials[j] < 0 ? 0 : materialOffset + getRevitMaterialIndex(meshMaterials[j]));
                        }
                    }
                }

                // A family set to "Bounding Box" in the filtering window is one part: its box, in
                // the material of its first part.
                if (partGeometry.Count > 0 && BBoxFamilyCheck(e.Category.Name, e.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString()))
                {
                    // Only the first part is kept, together with its material entries at index 0.
                    partGeometry.RemoveRange(1, partGeometry.Count - 1);
                    partGeometry[0] = "box";
                }

                for (int j = 0; j < partGeometry.Count; j++)
                {
                    List<XYZ> points = new List<XYZ>();
                    List<XYZ> normals = new List<XYZ>();
                    List<UV> UVs = new List<UV>();
                    List<int> facetV1 = new List<int>();
                    List<int> facetV2 = new List<int>();
                    List<int> facetV3 = new List<int>();
                    if (partGeometry[j] == "box")
                    {
                        // collectElements dropped elements without a box, so this box is present
                        // for every element here.
                        BoundingBoxXYZ box = e.get_BoundingBox((View)null);
                        getBoxMesh(box.Min, box.Max, points, normals, facetV1, facetV2, facetV3);
                    }
                    else
                        get_aiMeshData(e, solids, points, facetV1, facetV2, facetV3, normals, UVs, option, partRevitMaterial[j], defaultMaterial, overRide, partMaterial[j], partRevitMaterial[j], new List<int>(), meshz, partGeometry[j], solidTransform, meshTransform);
                    // Parts that produced no triangles are dropped, so the mesh lists stay
                    // parallel and only non-empty meshes reach the scene.
                    if (facetV1.Count == 0)
                        continue;
                    meshPoints.Add(points);
                    meshNormals.Add(normals);
                    meshUVs.Add(UVs);
                    meshFacets1.Add(facetV1);
                    meshFacets2.Add(facetV2);
                    meshFacets3.Add(facetV3);
                    meshMaterial.Add(partMaterial[j]);
                    meshDocument.Add(k);
                    // Host meshes are named by element id, e.g. "1234"; link meshes carry the
                    // title and document index, e.g. "Site_2:1234".
                    meshName.Add((k > 0 ? linkDoc.Title + "_" + k + ":" : "") + e.Id.IntegerValue);
                }
            }
        }

        gProcess = 3;
        // The scene is created with the final mesh count before any addMesh call.
        createScene(meshPoints.Count);
        for (int m = 0; m < meshPoints.Count; m++)
        {
            gPercent = (m + 1) * 100 / meshPoints.Count;
            progressBar.changBar(gPercent, gProcess);
            // Normals turn with the points (the basis of the transform, not its origin).
            List<XYZ> points = meshPoints[m];
            List<XYZ> normals = meshNormals[m];
            // Link instance transforms apply only when placeLinks is set; with it cleared a link
            // stays in its own frame.
            if (meshDocument[m] > 0 && placeLinks == true)
            {
                Transform linkTransform = exportedLinkInstances[meshDocument[m] - 1].GetTransform();
                points = new List<XYZ>(OfPoints(points, linkTransform));
                normals = normals.ConvertAll(n => linkTransform.OfVector(n));
            }
            // Normalisation takes precedence, so basePointTransform is used only when the output
            // is not normalised; normalisation changes the points and leaves the normals as they
            // are.
            if (option.IsNormalized == true)
                normalizeElementPoints(points);
            else if (basePointTransform != null)
            {
                points = new List<XYZ>(OfPoints(points, basePointTransform));
                normals = normals.ConvertAll(n => basePointTransform.OfVector(n));
            }
            // Mesh m keeps the table entry and name recorded for it while reading.
            addMesh(points, normals, meshUVs[m], meshFacets1[m], meshFacets2[m], meshFacets3[m], meshMaterial[m], meshName[m]);
        }

        gProcess = 4;
        // Stage 4 starts at 0 and is set to 100 once writeScene returns.
        gPercent = 0;
        progressBar.changBar(gPercent, gProcess);
        writeScene(fileName, option);
        progressBar.changBar(100, gProcess);
        if (LogOption == true)
        {
            // One comma-separated line per file; commas are removed from the file name so that it
            // stays a single field.
            dataToLog = "File:," + logFile.removeComma(fileName) + ",Elements:," + elementCount + ",Meshes:," + meshCounter + ",Vertices:," + totalVerticesOfmodel + ",Triangles:," + totalTriangles + ",";
            logFile.addToLog(dataToLog);
            logFile.logEndLine();
        }
    }

}
