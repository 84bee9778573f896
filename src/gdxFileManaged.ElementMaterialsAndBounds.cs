/*
 * Builds the material table and bounding boxes used when exporting Revit elements. AddMaterial
 * appends one entry per distinct material or view override to a set of parallel lists: name,
 * color, shininess, transparency, raw and fixed texture paths, and KD, KS and KA vectors.
 * getAdditonalMaterialIndex resolves the same override order (element, then view filters, then
 * category, then the element's material) and returns the position of the matching entry plus one.
 * AddMaterial must therefore have run for a material before its index is asked for. getBB merges
 * triangulated solid faces and meshes into one axis-aligned box written through pointers.
 * checkAdditionalMaterial and isAbsent are small lookups over face materials and integer lists.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using GraphicsCommon;
using GraphicsExporter;
using Level = Autodesk.Revit.DB.Level;
using Material = Autodesk.Revit.DB.Material;
using Region = Autodesk.Revit.DB.Region;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;

public partial class gdxFileManaged : IDisposable

{
    /// <summary>
    /// Returns the material of the first face, across all solids of the element, whose material
    /// differs from at least one of the element's material ids, or null if no face qualifies. For
    /// example, with element materials {A} and faces A, A, B it returns B. With materials {A, B}
    /// the first face already differs from one of them, so that face's material is returned.
    /// </summary>
    public ElementId checkAdditionalMaterial(Element revitElement, ElementId defaultMaterial2)
    {
        ElementId selectedExceptionElementId = null;
        ICollection<ElementId> allElementMaterials;
        // Passing false leaves out materials that were applied by painting, so only the element's
        // own materials are compared.
        allElementMaterials = revitElement.GetMaterialIds(false);
        bool checkIndex = false;
        List<Solid> allSolid = Get_Element_Solids(revitElement);
        for (int i = 0; i < allSolid.Count(); i++)
        {
            foreach (Face iFace in allSolid[i].Faces)
            {
                foreach (ElementId m in allElementMaterials)
                {
                    // A single mismatch is enough to flag the face. The face is not checked
                    // against every material, so the test means "differs from some material", not
                    // "differs from all".
                    if (m.IntegerValue != iFace.MaterialElementId.IntegerValue)
                    {
                        checkIndex = true;
                        break;
                    }
                }
                if (checkIndex == true)
                {
                    selectedExceptionElementId = iFace.MaterialElementId;
                    break;
                }
            }
            // Leaving the outer loop here keeps the first flagged face. When the element has no
            // solids, no faces or no materials, nothing is flagged and null is returned.
            if (checkIndex == true)
            {
                break;
            }
        }

        return selectedExceptionElementId;
    }
    /// <summary>
    /// Computes the element's axis-aligned bounding box from its geometry and writes it through the
    /// six pointers. The parameter order is minX, maxX, minY, minZ, maxY, maxZ, and callers must
    /// pass addresses in that order. If the element yields no vertices at all, none of the pointers
    /// is written and the caller's values stay as they were.
    /// </summary>
    unsafe public void getBB(Element element,
           double* minX,
           double* maxX,
           double* minY,
           double* minZ,
           double* maxY,
           double* maxZ)
    {
        List<Mesh> allMesh = new List<Mesh>();
        List<Solid> geomSolid = new List<Solid>();
        // getGeometry fills both lists. Solids are triangulated face by face below, while meshes
        // already carry vertices and are read directly.
        getGeometry(element, geomSolid, allMesh);
        bool initSet = false;
        if (geomSolid.Count > 0)
        {
            for (int i = 0; i < geomSolid.Count; ++i)
            {
                foreach (Face face in geomSolid[i].Faces)
                {
                    // Faces are triangulated at the level set in geometryLevelOfDetaials. A face
                    // that gives no mesh adds nothing to the box.
                    Mesh meshData = face.Triangulate(geometryLevelOfDetaials);
                    if (meshData != null)
                    {
                        for (int vertex = 0; vertex < meshData.Vertices.Count; ++vertex)
                        {
                            // The first vertex seen seeds all six bounds, and later vertices only
                            // widen them. For example, vertices (1,5,2) and (3,0,4) give min
                            // (1,0,2) and max (3,5,4).
                            if (!initSet)
                            {
                                initSet = true;
                                *minX = meshData.Vertices[vertex].X;
                                *minY = meshData.Vertices[vertex].Y;
                                *minZ = meshData.Vertices[vertex].Z;
                                *maxX = meshData.Vertices[vertex].X;
                                *maxY = meshData.Vertices[vertex].Y;
                                *maxZ = meshData.Vertices[vertex].Z;
                            }
                            else
                            {
                                if (meshData.Vertices[vertex].X < *minX)
                                {
                                    *minX = meshData.Vertices[vertex].X;
                                }
                                if (meshData.Vertices[vertex].Y < *minY)
                                {
                                    *minY = meshData.Vertices[vertex].Y;
                                }
                                if (meshData.Vertices[vertex].Z < *minZ)
                                {
                                    *minZ = meshData.Vertices[vertex].Z;
                                }
                                if (meshData.Vertices[vertex].X > *maxX)
                                {
                                    *maxX = meshData.Vertices[vertex].X;
                                }
                                if (meshData.Vertices[vertex].Y > *maxY)
                                {
                                    *maxY = meshData.Vertices[vertex].Y;
                                }
                                if (meshData.Vertices[vertex].Z > *maxZ)
                                {
                                    *maxZ = meshData.Vertices[vertex].Z;
                                }
                            }
                        }
                    }
                }
            }
        }
        // initSet is shared with the solid loop, so mesh vertices widen the same box instead of
        // starting a new one. The box is seeded here only when no solid produced a vertex.
        if (allMesh.Count > 0)
        {
            for (int i = 0; i < allMesh.Count; ++i)
            {
                for (int vertex = 0; vertex < allMesh[i].Vertices.Count; ++vertex)
                {
                    if (!initSet)
                    {
                        initSet = true;
                        *minX = allMesh[i].Vertices[vertex].X;
                        *minY = allMesh[i].Vertices[vertex].Y;
                        *minZ = allMesh[i].Vertices[vertex].Z;
                        *maxX = allMesh[i].Vertices[vertex].X;
                        *maxY = allMesh[i].Vertices[vertex].Y;
                        *maxZ = allMesh[i].Vertices[vertex].Z;
                    }
                    else
                    {
                        if (allMesh[i].Vertices[vertex].X < *minX)
                        {
                            *minX = allMesh[i].Vertices[vertex].X;
                        }
                        if (allMesh[i].Vertices[vertex].Y < *minY)
                        {
                            *minY = allMesh[i].Vertices[vertex].Y;
                        }
                        if (allMesh[i].Vertices[vertex].Z < *minZ)
                        {
                            *minZ = allMesh[i].Vertices[vertex].Z;
                        }
                        if (allMesh[i].Vertices[vertex].X > *maxX)
                        {
                            *maxX = allMesh[i].Vertices[vertex].X;
                        }
                        if (allMesh[i].Vertices[vertex].Y > *maxY)
                        {
                            *maxY = allMesh[i].Vertices[vertex].Y;
                        }
                        if (allMesh[i].Vertices[vertex].Z > *maxZ)
                        {
                            *maxZ = allMesh[i].Vertices[vertex].Z;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends one material entry for the element unless an equal entry already exists. Under
    /// "Colors By View" a view override with a fill pattern becomes the entry, named by its source
    /// code. Otherwise the element's material becomes the entry, named by the material. Every path
    /// that appends adds exactly one item to each parallel list, so an index into one list
    /// addresses the same material in all of them.
    /// </summary>
    public void AddMaterial(ElementId defaultMaterial, Element element, ExportOptions option, View3D view_Color, Autodesk.Revit.DB.Document doc)
    {
        double shininess = default;
        double transparency = default;

        string materialFullName = null;
        XYZ gKA = null;
        Material material;
        XYZ value = null;
        string overrideMethod = null;
        Autodesk.Revit.DB.Visual.AssetSet assets = null;
        OverrideGraphicSettings elemOverrideSettings = null;
        Autodesk.Revit.DB.Visual.Asset renderingAsset3;
        OverrideGraphicSettings filterOverrideSettingsX = null;
        string modPathX;
        string modName2X;
        string[] miLinesX;
        string modPathY;
        string modName2Y;
        string[] miLinesY;
        var filterX2 = false;

        Autodesk.Revit.DB.ElementId catId;
        OverrideGraphicSettings cateGoryOverrideSetting = null;
        Material additionMaterial;
        XYZ value2;
        Autodesk.Revit.DB.Visual.Asset shaderAsset3;


        // Only this option looks at view overrides. With any other option, or when no override
        // below has a fill pattern, control falls through to the plain material code further down.
        if (option.ColorsOption == "Colors By View")
        {
            // get overridden graphic settings (if any)
            elemOverrideSettings = view_Color.GetElementOverrides(element.Id);

            material = (Material)doc.GetElement(defaultMaterial);
            // An id of -1 means no projection fill pattern is set, and an override counts only
            // when a pattern is set. An element override takes precedence, so filters and
            // categories are not checked in that case.
            if (elemOverrideSettings.ProjectionFillPatternId.IntegerValue != -1)
            {
                // Color channels run from 0 to 255 and are scaled to 0..1. For example, (255, 128,
                // 0) becomes (1, about 0.502, 0).
                value = new XYZ(elemOverrideSettings.ProjectionFillColor.Red, elemOverrideSettings.ProjectionFillColor.Green, elemOverrideSettings.ProjectionFillColor.Blue);
                value = value.Divide(255);

                // Transparency is stored as 0..100, so 50 becomes 0.5. Shininess comes from the
                // element's material scaled the same way, or is 2 when the material id resolves to
                // no Material.
                transparency = elemOverrideSettings.Transparency / 100.0;
                overrideMethod = "OV-E";
                if (material != null)
                    shininess = material.Shininess / 100.0;
                else
                    shininess = 2;
            }
            else
            {
                // View filters belong to the project document, also for elements of a link (as in
                // meshOverRide).
                FilteredElementCollector collectorX = new FilteredElementCollector(ActiveDocNow ? doc : MainDocumentOfProject);
                collectorX.OfClass(typeof(ParameterFilterElement));

                filterX2 = false;
                using (IEnumerator<Element> enumeratorX = collectorX.GetEnumerator())
                {
                    while (enumeratorX.MoveNext())
                    {
                        Element e = enumeratorX.Current;

                        var filterValid = false;
                        var filterX = e as Autodesk.Revit.DB.ParameterFilterElement;
                        // A filter only contributes if it is applied to this view and its category
                        // list includes the element's category.
                        var isFilterApplied = view_Color.IsFilterApplied(filterX.Id);
                        if (isFilterApplied)
                        {
                            ICollection<ElementId> catGoRy = new List<ElementId>();

                            catGoRy = filterX.GetCategories();
                            var validCate = ContainsCategory(element.Category.Id, catGoRy);
                            if (validCate)
                            {
                                IList<Autodesk.Revit.DB.FilterRule> filterX1 = new List<Autodesk.Revit.DB.FilterRule>();


                                filterX1 = filterX.GetRules();
                                // A filter with no rules counts as matching. Otherwise every rule
                                // must pass; the first that fails ends the loop.
                                filterValid = ((filterX1.Count != 0) ? false : true);
                                using (var enum2 = filterX1.GetEnumerator())
                                {
                                    while (enum2.MoveNext())
                                    {
                                        filterValid = enum2.Current.ElementPasses(element);
                                        if (!filterValid) break;
                                    }
                                }

                                if (filterValid == true)
                                {
                                    // The loop does not stop on a match. A later applied filter
                                    // that passes and has a fill pattern overwrites the earlier
                                    // one, so the last such filter in collector order decides the
                                    // color.
                                    OverrideGraphicSettings filterOverrides = view_Color.GetFilterOverrides(filterX.Id);
                                    if (filterOverrides.ProjectionFillPatternId.IntegerValue != -1)
                                    {
                                        filterOverrideSettingsX = filterOverrides;
                                        filterX2 = true;
                                        value = new XYZ(filterOverrideSettingsX.ProjectionFillColor.Red, filterOverrideSettingsX.ProjectionFillColor.Green, filterOverrideSettingsX.ProjectionFillColor.Blue);
                                        value = value.Divide(255);

                                        transparency = filterOverrideSettingsX.Transparency / 100.0;
                                        overrideMethod = "OV-F";
                                        if (material != null)
                                            shininess = material.Shininess / 100.0;
                                        else
                                            shininess = 2;
                                    }
                                }
                            }
                        }
                    }
                }
                // The category override is used only when no filter supplied a fill-pattern
                // override.
                if (!filterX2)
                {
                    catId = element.Category.Id;
                    cateGoryOverrideSetting = view_Color.GetCategoryOverrides(catId);
                    if (cateGoryOverrideSetting.ProjectionFillPatternId.IntegerValue != -1)
                    {
                        value = new XYZ(cateGoryOverrideSetting.ProjectionFillColor.Red, cateGoryOverrideSetting.ProjectionFillColor.Green, cateGoryOverrideSetting.ProjectionFillColor.Blue);
                        value = value.Divide(255);

                        transparency = cateGoryOverrideSetting.Transparency / 100.0;
                        overrideMethod = "OV-C";
                        if (material != null)
                            shininess = material.Shininess / 100.0;
                        else
                            shininess = 2;
                    }
                }
            }
            // overrideMethod is set only when some override had a fill pattern. The matching
            // settings are checked against existing entries, and on a match nothing is appended.
            if (overrideMethod != null)
            {
                if (overrideMethod == "OV-E")
                {
                    if (overRideMaterialExist(elemOverrideSettings, doc, shininess, transparency))
                    {
                        return;
                    }
                }
                else if (overrideMethod == "OV-F")
                {
                    if (overRideMaterialExist(filterOverrideSettingsX, doc, shininess, transparency))
                    {
                        return;
                    }
                }
                else if (overrideMethod == "OV-C")
                {
                    if (overRideMaterialExist(cateGoryOverrideSetting, doc, shininess, transparency))
                    {
                        return;
                    }
                }

                // The name stored is the code "OV-E", "OV-F" or "OV-C", not a material name.
                // Entries from overrides are therefore told apart by color, shininess and
                // transparency, not by name.
                allMaterialsColor.Add(value);
                allMaterialsName.Add(overrideMethod);
                allMaterialsShininess.Add(shininess);
                allMaterialsTransparency.Add(transparency);

                // Textures and KD/KS/KA come from the appearance asset of the element's own
                // material even when the color comes from an override. Without such an asset,
                // empty entries are still added so the lists stay aligned.
                Autodesk.Revit.DB.AppearanceAssetElement appearanceAssetElemX = material == null ? null : doc.GetElement(material.AppearanceAssetId) as Autodesk.Revit.DB.AppearanceAssetElement;
                if (appearanceAssetElemX != null)
                {
                    renderingAsset3 = appearanceAssetElemX.GetRenderingAsset();
                    // A rendering asset with no properties is replaced by the first application
                    // appearance asset with the same name. If none matches, the empty asset is
                    // kept. The library list is fetched at most once per call.
                    if (renderingAsset3.Size == 0)
                    {
                        if (assets == null)
                            assets = doc.Application.get_Assets(Autodesk.Revit.DB.Visual.AssetType.Appearance); ;
                        foreach (Autodesk.Revit.DB.Visual.Asset asset in assets)
                        {
                            if (asset.Name == renderingAsset3.Name)
                            {
                                renderingAsset3 = asset;
                                break;
                            }
                        }
                    }

                    List<string> paths = new List<string>();
                    // RawTextureImagePaths receives the shortened paths built here, while
                    // TextureImagePaths receives whatever GetFixedTexturePath makes of the full
                    // paths.
                    var filePaths = GetTextureFullPaths(renderingAsset3);
                    foreach (var path in filePaths)
                    {
                        var mpath = path;
                        // An absolute drive path such as "C:\..." is cut down to the part that
                        // starts at optional digits followed by "\Mats". Any other path without
                        // that pattern is cut to its file name.
                        if (Regex.IsMatch(mpath, @"^[A-Za-z]:(\\|/)") && Regex.IsMatch(mpath, @"\d*\\Mats.+$"))
                        {
                            // For example, "C:\lib\1\Mats\Wood\oak.png" becomes
                            // "1\Mats\Wood\oak.png", and "D:/tex/oak.png" becomes "oak.png". A
                            // relative "tex\Mats\oak.png" matches the pattern and so is kept
                            // whole.
                            mpath = Regex.Match(mpath, @"\d*\\Mats.+$").Value;
                        }
                        else if (!Regex.IsMatch(mpath, @"\d*\\Mats.+$"))
                        {
                            mpath = Path.GetFileName(mpath);
                        }
                        paths.Add(mpath);
                    }
                    RawTextureImagePaths.Add(paths);
                    TextureImagePaths.Add(GetFixedTexturePath(filePaths));
                    // The "localname" property names a file that Get_MiPath locates. Its lines are
                    // parsed for the diffuse, specular and ambient values. When no path is found,
                    // an empty line array is parsed instead.
                    if (hasAssetProperty(renderingAsset3, "localname"))
                    {

                        modName2X = ((Autodesk.Revit.DB.Visual.AssetPropertyString)getAssetProperty(renderingAsset3, "localname")).Value;
                        modPathX = Get_MiPath(modName2X);
                        if (modPathX == null)
                        {
                            miLinesX = new string[]{
                                        };
                        }
                        else
                            miLinesX = System.IO.File.ReadAllLines(modPathX);

                        allMaterialsKD.Add(CastK(GetDiffuse_Mi(miLinesX)));
                        allMaterialsKS.Add(CastK(GetSpecular_Mi(miLinesX)));
                        allMaterialsKA.Add(CastK(GetAmbient_Mi(miLinesX)));
                    }
                    else
                    {
                        // Without a "localname" property the three vectors are zero, which keeps
                        // KD, KS and KA the same length as the other lists.
                        XYZ emptyPoint = new XYZ();
                        allMaterialsKD.Add(emptyPoint);
                        allMaterialsKS.Add(emptyPoint);
                        allMaterialsKA.Add(emptyPoint);
                    }
                }
                else
                {
                    XYZ emptyPoint = new XYZ();
                    List<string> emptyString = new List<string>();
                    TextureImagePaths.Add(emptyString);
                    RawTextureImagePaths.Add(emptyString);
                    allMaterialsKD.Add(emptyPoint);
                    allMaterialsKS.Add(emptyPoint);
                    allMaterialsKA.Add(emptyPoint);
                }
                // Returning here keeps the element's plain material from also being appended after
                // an override entry was handled.
                return;
            }
        }

        // The id must refer to a Material, since the cast and the name lookup rely on it.
        additionMaterial = (Material)doc.GetElement(defaultMaterial);
        materialFullName = additionMaterial.Name;
        // Plain materials are deduplicated by name, so a second element with the same material
        // adds nothing.
        if (materialNameExist(materialFullName))
        {
            return;
        }

        allMaterialsName.Add(materialFullName);
        Color avgColor1 = additionMaterial.Color;
        // The material color is scaled from 0..255 to 0..1, the same way as override colors above.
        // Shininess and transparency are divided by 100 below.
        value2 = new XYZ(avgColor1.Red, avgColor1.Green, avgColor1.Blue);
        allMaterialsColor.Add(value2.Divide(255));

        allMaterialsShininess.Add(additionMaterial.Shininess / 100.0);
        allMaterialsTransparency.Add(additionMaterial.Transparency / 100.0);

        // The texture and KD/KS/KA steps repeat the override branch, and the empty-asset lookup
        // reuses any library list already fetched in this call.
        Autodesk.Revit.DB.AppearanceAssetElement appearanceAssetElemX1 = doc.GetElement(additionMaterial.AppearanceAssetId) as Autodesk.Revit.DB.AppearanceAssetElement;
        if (appearanceAssetElemX1 != null)
        {
            shaderAsset3 = appearanceAssetElemX1.GetRenderingAsset();
            if (shaderAsset3.Size == 0)
            {
                if (assets == null)
                    assets = doc.Application.get_Assets(Autodesk.Revit.DB.Visual.AssetType.Appearance); ;
                foreach (Autodesk.Revit.DB.Visual.Asset asset in assets)
                {
                    if (asset.Name == shaderAsset3.Name)
                    {
                        shaderAsset3 = asset;
                        break;
                    }
                }
            }

            List<string> paths = new List<string>();

            var filePaths = GetTextureFullPaths(shaderAsset3);
            foreach (var path in filePaths)
            {
                var mpath = path;
                // Paths are shortened under the same rule as in the override branch.
                if (Regex.IsMatch(mpath, @"^[A-Za-z]:(\\|/)") && Regex.IsMatch(mpath, @"\d*\\Mats.+$"))
                {
                    mpath = Regex.Match(mpath, @"\d*\\Mats.+$").Value;
                }
                else if (!Regex.IsMatch(mpath, @"\d*\\Mats.+$"))
                {
                    mpath = Path.GetFileName(mpath);
                }
                paths.Add(mpath);
            }
            RawTextureImagePaths.Add(paths);
            TextureImagePaths.Add(GetFixedTexturePath(filePaths));
            if (hasAssetProperty(shaderAsset3, "localname"))
            {

                modName2Y = ((Autodesk.Revit.DB.Visual.AssetPropertyString)(getAssetProperty(shaderAsset3, "localname"))).Value;
                modPathY = Get_MiPath(modName2Y);
                if (modPathY == null)
                {
                    miLinesY = new string[]{
                                };
                }
                else
                    miLinesY = System.IO.File.ReadAllLines(modPathY);

                allMaterialsKD.Add(CastK(GetDiffuse_Mi(miLinesY)));
                allMaterialsKS.Add(CastK(GetSpecular_Mi(miLinesY)));
                allMaterialsKA.Add(CastK(GetAmbient_Mi(miLinesY)));
            }
            else
            {
                XYZ emptyPoint = new XYZ();
                allMaterialsKD.Add(emptyPoint);
                allMaterialsKS.Add(emptyPoint);
                allMaterialsKA.Add(emptyPoint);
            }
        }
        else
        {
            // The same zero vector fills KD, KS and KA, and empty path lists fill both texture
            // lists, so this entry still has an item in every list.
            gKA = new XYZ();
            List<string> emptyString = new List<string>();
            TextureImagePaths.Add(emptyString);
            RawTextureImagePaths.Add(emptyString);
            allMaterialsKD.Add(gKA);
            allMaterialsKS.Add(gKA);
            allMaterialsKA.Add(gKA);
        }
    }

    /// <summary>
    /// Finds the entry that AddMaterial created for this element and returns its position plus one.
    /// The override choice follows AddMaterial's order: element, then the last matching applied
    /// filter, then category, then the element's material. The result is 0 when the material id is
    /// negative or does not resolve to a material.
    /// </summary>
    public int getAdditonalMaterialIndex(Element element, Autodesk.Revit.DB.Document doc, ExportOptions option, View3D view_Color, ElementId defaultMaterial)
    {
        int returnValue = 0;
        double value = default;
        Material materialX;

        string overrideMethod = null;
        OverrideGraphicSettings elemOverrideSetting = null;
        OverrideGraphicSettings filterOverrideSetting = null;
        OverrideGraphicSettings categoryOverrideSetting = null;
        ElementId catId;

        Material material;
        if (option.ColorsOption == "Colors By View")
        {
            // get overridden graphic settings (if any)
            elemOverrideSetting = view_Color.GetElementOverrides(element.Id);

            material = (Material)(doc.GetElement(defaultMaterial));



            if (elemOverrideSetting.ProjectionFillPatternId.IntegerValue != -1)
            {
                // if the element is overridden, no need to check the filter and category override settings
                value = elemOverrideSetting.Transparency / 100.0;
                // Only transparency is kept here because the override lookup below matches on the
                // settings and this value.
                overrideMethod = "OV-E";
            }
            else
            {
                // not overriden directly, either by a category or a filter
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(ParameterFilterElement));
                bool filter = false;
                using (IEnumerator<Element> enumerator = collector.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Element e = enumerator.Current;

                        var filterValid = false;
                        var filter1 = e as Autodesk.Revit.DB.ParameterFilterElement;
                        var isFilterApplied = view_Color.IsFilterApplied(filter1.Id);
                        if (isFilterApplied)
                        {
                            ICollection<ElementId> catGoRy = new List<ElementId>();

                            catGoRy = filter1.GetCategories();
                            var validCate = ContainsCategory(element.Category.Id, catGoRy);
                            if (validCate)
                            {
                                IList<Autodesk.Revit.DB.FilterRule> filter2 = new List<Autodesk.Revit.DB.FilterRule>();


                                filter2 = filter1.GetRules();
                                // Same rule as in AddMaterial: no rules means a match, otherwise
                                // every rule must pass.
                                filterValid = ((filter2.Count != 0) ? false : true);
                                using (IEnumerator<Autodesk.Revit.DB.FilterRule> enumFilterRule2 = filter2.GetEnumerator())
                                {
                                    while (enumFilterRule2.MoveNext())
                                    {
                                        filterValid = enumFilterRule2.Current.ElementPasses(element);
                                        if (!filterValid) break;
                                    }
                                }

                                if (filterValid == true)
                                {
                                    // As in AddMaterial, a later passing filter with a fill
                                    // pattern overwrites an earlier one, so the last one in
                                    // collector order is used.
                                    OverrideGraphicSettings filterOverrides = view_Color.GetFilterOverrides(filter1.Id);
                                    if (filterOverrides.ProjectionFillPatternId.IntegerValue != -1)
                                    {
                                        filterOverrideSetting = filterOverrides;
                                        filter = true;
                                        value = filterOverrideSetting.Transparency / 100.0;
                                        overrideMethod = "OV-F";
                                    }
                                }
                            }
                        }
                    }
                }
                if (!filter)
                {
                    catId = element.Category.Id;
                    categoryOverrideSetting = view_Color.GetCategoryOverrides(catId);
                    if (categoryOverrideSetting.ProjectionFillPatternId.IntegerValue != -1)
                    {
                        value = categoryOverrideSetting.Transparency / 100.0;
                        overrideMethod = "OV-C";
                    }
                }
            }
            // The +1 shifts positions so that entry p is returned as p + 1, which leaves 0 for the
            // branches below that find no material.
            if (overrideMethod == "OV-E")
            {
                returnValue = getOverRideMaterialExist(elemOverrideSetting, doc, value) + 1;
            }
            else if (overrideMethod == "OV-F")
            {
                returnValue = getOverRideMaterialExist(filterOverrideSetting, doc, value) + 1;
            }
            else if (overrideMethod == "OV-C")
            {
                returnValue = getOverRideMaterialExist(categoryOverrideSetting, doc, value) + 1;
            }
            else if (material != null && defaultMaterial.IntegerValue >= 0)
            {
                returnValue = getMaterialNameExist(material.Name) + 1;
            }
            else
            {
                returnValue = 0;
            }
        }
        else
        {
            // Outside "Colors By View", any element found for the id is cast to Material and
            // looked up by name.
            Element materialElement = doc.GetElement(defaultMaterial);
            if (materialElement != null)
            {
                materialX = (Material)materialElement;
                returnValue = getMaterialNameExist(materialX.Name) + 1;
            }
            else
            {
                returnValue = 0;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Returns false as soon as index is found in mat and true otherwise, including for an empty
    /// list. The check is a linear scan, so its cost grows with the list length.
    /// </summary>
    public bool isAbsent(List<int> mat, int index)
    {
        int i = 0;
        if(0 < mat.Count)
        {
            do
            {
                if(mat[i] == index)
                    return false;
                i++;
            }
            while(i < mat.Count);
        }
        return true;
    }

}
