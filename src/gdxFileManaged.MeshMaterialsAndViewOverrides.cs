/*
 * Builds material tables from the materials on an element's meshes and solids, and maps elements
 * to material numbers for export. publishElementMaterial fills two sets of parallel lists in the
 * partial class's shared state. Materials without texture paths go to the allMaterials lists under
 * their plain names. Textured materials go to the allMat lists under their name plus "mesh".
 * meshNotOverRideSolid and meshNotOverRideMeshz turn those names back into numbers, with textured
 * numbers placed after allMaterialsName.Count and -1 for anything without a material. meshOverRide
 * follows the view's graphic overrides instead, checking element, then filter, then category
 * overrides, and returns getOverRideMaterialExist's value plus one, or 0 when no override sets a
 * fill pattern.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WindowsFormsControlLibrary1;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Visual = Autodesk.Revit.DB.Visual;

public partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Registers each distinct material found on the meshes once, choosing the list set by
    /// hasTexture. In either branch, every list of that set gets exactly one Add per new material,
    /// so index i in each list refers to the same material. Adding to one list without the others
    /// would shift every later material out of step with its name.
    /// </summary>
    public void publishElementMaterial(Element rvtElement, Document doc, List<Mesh> meshz)
    {
        // Meshes are processed in list order, so the first mesh that uses a new material fixes
        // that material's position in the lists.
        for (int j = 0; j < meshz.Count; j++)
        {
            ElementId materialElementId = meshz[j].MaterialElementId;
            // A negative id, including the invalid element id -1, means the mesh has no material,
            // so nothing is recorded for it.
            if (meshz[j].MaterialElementId.IntegerValue >= 0)
            {
                Material material = doc.GetElement(materialElementId) as Material;
                string name = (doc.GetElement(materialElementId) as Material).Name;

                // The texture test decides which list set the material belongs to, and therefore
                // which name check and which name form apply.
                bool texture = hasTexture(material, doc);
                if (!texture)
                {
                    // The name check keeps a material shared by several meshes, or by elements
                    // handled in earlier calls, from being added twice; the lists grow only for
                    // new names.
                    if (!materialNameExist(name))
                    {
                        Visual.AssetSet assetSet = null;
                        allMaterialsName.Add(name);
                        // Shininess and transparency are divided by 100, so a transparency of 40
                        // is stored as 0.4 and a shininess of 50 as 0.5.
                        allMaterialsShininess.Add(material.Shininess / 100.0);
                        allMaterialsTransparency.Add(material.Transparency / 100.0);
                        Autodesk.Revit.DB.Color colorD = material.Color;

                        // The 0–255 channel values become a 0–1 vector, so red 255, green 128,
                        // blue 0 is stored as (1.0, about 0.502, 0.0).
                        XYZ colorXYZ = new XYZ(colorD.Red, colorD.Green, colorD.Blue);
                        allMaterialsColor.Add(colorXYZ.Divide(255.0));
                        // The appearance asset element can be absent; the null test below then
                        // sends the material to the branch that records empty paths and zero
                        // coefficients.
                        AppearanceAssetElement appearanceAssetElement = doc.GetElement(material.AppearanceAssetId) as AppearanceAssetElement;
                        Visual.Asset asset;
                        if (appearanceAssetElement != null)// yani metariali tegshiji asseti bh bolsn
                        {
                            asset = appearanceAssetElement.GetRenderingAsset();
                            // A rendering asset with no properties is replaced by the first asset
                            // of the same name in the application's appearance asset set, so its
                            // properties can be read; when no name matches, the empty asset is
                            // kept.
                            if (asset.Size == 0)
                            {
                                if (assetSet == null)
                                {
                                    assetSet = doc.Application.get_Assets(Visual.AssetType.Appearance);
                                }
                                IEnumerator enumerator = assetSet.GetEnumerator();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        Visual.Asset asset2 = (Visual.Asset)enumerator.Current;
                                        if (asset2.Name == asset.Name)
                                        {
                                            asset = asset2;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    // The enumerator is disposed only when it implements
                                    // IDisposable, which is what a foreach loop would do.
                                    IDisposable disposable = enumerator as IDisposable;
                                    if (disposable != null)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                            }
                            // An empty texture-path entry is added to both path lists, so they
                            // stay index-aligned with allMaterialsName even though no paths are
                            // collected here.
                            List<string> value = new List<string>();
                            TextureImagePaths.Add(value);
                            RawTextureImagePaths.Add(value);

                            // The asset's "localname" string is the key Get_MiPath uses to find a
                            // definition file. The diffuse, specular and ambient values are then
                            // parsed from that file's lines and converted by CastK.
                            if (hasAssetProperty(asset, "localname"))
                            {
                                string uuid = (getAssetProperty(asset, "localname") as Visual.AssetPropertyString).Value;
                                string filepathMi = Get_MiPath(uuid);
                                string[] filelineMi;

                                // A null path is treated as an empty file, so the three parsers
                                // receive no lines instead of File.ReadAllLines being called with
                                // null, which would throw.
                                if (filepathMi == null)
                                    filelineMi = new string[0];
                                else
                                    filelineMi = System.IO.File.ReadAllLines(filepathMi);
                                // KD, KS and KA each get one entry in this fixed order, keeping
                                // all three lists aligned with the name list.
                                allMaterialsKD.Add(CastK(GetDiffuse_Mi(filelineMi)));

                                allMaterialsKS.Add(CastK(GetSpecular_Mi(filelineMi)));

                                allMaterialsKA.Add(CastK(GetAmbient_Mi(filelineMi)));
                            }
                            else
                            {
                                // Without a "localname" property the coefficient lists get zero
                                // vectors, so the material still takes exactly one slot in each
                                // list.
                                XYZ zero = new XYZ();
                                allMaterialsKD.Add(zero);
                                allMaterialsKS.Add(zero);
                                allMaterialsKA.Add(zero);
                            }
                        }
                        else
                        {
                            // A material with no appearance asset element still gets an empty path
                            // entry and zero coefficients, so every list in the set grows by one
                            // together.
                            XYZ zero = new XYZ();
                            List<string> item = new List<string>();
                            TextureImagePaths.Add(item);
                            RawTextureImagePaths.Add(item);
                            allMaterialsKD.Add(zero);
                            allMaterialsKS.Add(zero);
                            allMaterialsKA.Add(zero);
                        }
                    }
                }
                else
                {
                    // The suffix keeps textured materials under separate names: "Brick" is stored
                    // and looked up as "Brickmesh" by meshMaterialNameExist and
                    // getMeshMaterialNameExist.
                    name = name + "mesh";
                    if (!meshMaterialNameExist(name))
                    {
                        Visual.AssetSet assetSet = null;
                        allMatName.Add(name);
                        allMatShininess.Add(material.Shininess / 100.0);
                        allMatTransparency.Add(material.Transparency / 100.0);
                        Autodesk.Revit.DB.Color colorD = material.Color;

                        XYZ colorXYZ = new XYZ(colorD.Red, colorD.Green, colorD.Blue);
                        allMatColor.Add(colorXYZ.Divide(255.0));
                        AppearanceAssetElement appearanceAssetElement = doc.GetElement(material.AppearanceAssetId) as AppearanceAssetElement;
                        Visual.Asset asset;
                        if (appearanceAssetElement != null)// yani metariali tegshiji asseti bh bolsn
                        {
                            asset = appearanceAssetElement.GetRenderingAsset();
                            // This is the same library lookup as in the untextured branch: an
                            // empty asset is swapped for the first same-named asset in the
                            // application's set.
                            if (asset.Size == 0)
                            {
                                if (assetSet == null)
                                {
                                    assetSet = doc.Application.get_Assets(Visual.AssetType.Appearance);
                                }
                                IEnumerator enumerator = assetSet.GetEnumerator();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        Visual.Asset asset2 = (Visual.Asset)enumerator.Current;
                                        if (asset2.Name == asset.Name)
                                        {
                                            asset = asset2;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    IDisposable disposable = enumerator as IDisposable;
                                    if (disposable != null)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                            }
                            // Textured materials take their coefficients from the same "localname"
                            // file lookup; this branch adds only to the allMat lists.
                            if (hasAssetProperty(asset, "localname"))
                            {
                                string uuid = (getAssetProperty(asset, "localname") as Visual.AssetPropertyString).Value;
                                string filepathMi = Get_MiPath(uuid);
                                string[] filelineMi;

                                if (filepathMi == null)
                                    filelineMi = new string[0];
                                else
                                    filelineMi = System.IO.File.ReadAllLines(filepathMi);
                                allMatKD.Add(CastK(GetDiffuse_Mi(filelineMi)));
                                allMatKS.Add(CastK(GetSpecular_Mi(filelineMi)));
                                allMatKA.Add(CastK(GetAmbient_Mi(filelineMi)));
                            }
                            else
                            {
                                XYZ zero = new XYZ();
                                allMatKD.Add(zero);
                                allMatKS.Add(zero);
                                allMatKA.Add(zero);
                            }
                        }
                        else
                        {
                            XYZ zero = new XYZ();
                            allMatKD.Add(zero);
                            allMatKS.Add(zero);
                            allMatKA.Add(zero);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs a linear, case-sensitive search of the textured material names. Callers pass the
    /// name with "mesh" already appended.
    /// </summary>
    public bool meshMaterialNameExist(string materialName)
    {
        for (int i = 0; i < allMatName.Count; i++)
        {
            if (allMatName[i] == materialName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves the material's rendering asset as publishElementMaterial does, replacing an empty
    /// asset with a same-named one from the application's appearance set, then asks
    /// GetTextureFullPaths for its texture files. A material without an appearance asset element is
    /// reported as untextured.
    /// </summary>
    public bool hasTexture(Material rvtMaterial, Document doc)
    {
        Visual.AssetSet assetSet = null;
        AppearanceAssetElement appearanceAssetElement = doc.GetElement(rvtMaterial.AppearanceAssetId) as AppearanceAssetElement;
        if (appearanceAssetElement != null)
        {
            Visual.Asset asset = appearanceAssetElement.GetRenderingAsset();
            if (asset.Size == 0)
            {
                if (assetSet == null)
                {
                    assetSet = doc.Application.get_Assets(Visual.AssetType.Appearance);
                }
                IEnumerator enumerator = assetSet.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Visual.Asset asset2 = (Visual.Asset)enumerator.Current;
                        if (asset2.Name == asset.Name)
                        {
                            asset = asset2;
                            break;
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            // Only whether the array is non-empty matters here; the paths themselves are not kept.
            string[] textureFullPaths = GetTextureFullPaths(asset);

            if (textureFullPaths.Length > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the material number for an element drawn with view_Color's graphic overrides. An
    /// override counts only when its projection fill pattern id is not -1, the invalid element id.
    /// The element's own override is checked first. Failing that, each filter applied to the view
    /// whose categories include the element's and whose rules the element passes is checked.
    /// Category overrides are used only when no such filter sets a pattern. The winning settings
    /// and their transparency, scaled to 0–1, go to getOverRideMaterialExist.
    /// </summary>
    public int meshOverRide(Element rvtElement, Document activeDoc, View3D view_Color, Document Doc, string printedName)
    {
        double transp = 1;

        int type = 0;
        OverrideGraphicSettings Appr = new OverrideGraphicSettings();
        OverrideGraphicSettings overrd = null;
        int resultMatId = 0;


        // GetMaterialIds(false) leaves out paint materials. Elements without materials take the
        // result directly inside each check, while elements with materials record the winning kind
        // in type and resolve it at the end; the precedence is the same on both paths.
        if (rvtElement.GetMaterialIds(false).Count == 0)
        {
            OverrideGraphicSettings ovrd2 = view_Color.GetElementOverrides(rvtElement.Id);
            // This test means the element's own override sets a fill pattern; its transparency of,
            // for example, 30 is passed on as 0.3.
            if (ovrd2.ProjectionFillPatternId.IntegerValue != -1)
            {

                double transp2 = (ovrd2.Transparency / 100.0);
                // Every override result is getOverRideMaterialExist's value plus one, while the
                // no-override case leaves resultMatId at its starting 0.
                resultMatId = (getOverRideMaterialExist(ovrd2, Doc, transp2) + 1);
            }
            else
            {
                // Filter elements are collected from activeDoc, whether each applies and what it
                // overrides are read from view_Color, and the material lookup uses Doc.
                FilteredElementCollector filters = new FilteredElementCollector(activeDoc);
                System.Type type2 = typeof(ParameterFilterElement);
                filters.OfClass(type2);
                bool filterOverride = false;

                using (IEnumerator<Element> enumerator = filters.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Element current = enumerator.Current;
                        bool rvtEltmatches = false;
                        ParameterFilterElement filterElem = (ParameterFilterElement)current;
                        bool filterIsApplied = view_Color.IsFilterApplied(filterElem.Id);
                        // A filter is considered only if the view applies it and its categories
                        // include the element's category.
                        if (filterIsApplied)
                        {

                            ICollection<ElementId> categories = filterElem.GetCategories();
                            bool isCatExist = ContainsCategory(rvtElement.Category.Id, categories);
                            if (isCatExist)
                            {

                                IList<FilterRule> rules = filterElem.GetRules();
                                bool flag7;
                                // A filter with no rules matches every element of its categories.
                                // With rules, the flag starts false and is then set by each rule
                                // in turn.
                                if (rules.Count != 0)
                                {
                                    flag7 = rvtEltmatches;
                                }
                                else
                                {
                                    flag7 = true;
                                }
                                rvtEltmatches = flag7;
                                IEnumerator<FilterRule> enumerator3 = rules.GetEnumerator();
                                try
                                {


                                    // The filter matches only when every rule passes; the first
                                    // rule that fails ends the loop.
                                    while (enumerator3.MoveNext())
                                    {
                                        rvtEltmatches = enumerator3.Current.ElementPasses(rvtElement);
                                        if (!rvtEltmatches) break;
                                    }
                                }
                                finally
                                {
                                    IDisposable disposable = enumerator3 as IDisposable;
                                    if (disposable != null)
                                    {

                                        disposable.Dispose();
                                    }
                                }
                                // The outer loop does not stop at a match, so when several applied
                                // filters match and set a fill pattern, the last one in collector
                                // order decides resultMatId.
                                if (rvtEltmatches)
                                {

                                    OverrideGraphicSettings ovrd3 = view_Color.GetFilterOverrides(filterElem.Id);
                                    if (ovrd3.ProjectionFillPatternId.IntegerValue != -1)
                                    {

                                        filterOverride = true;
                                        double transp3 = (ovrd3.Transparency / 100.0);
                                        resultMatId = (getOverRideMaterialExist(ovrd3, Doc, transp3) + 1);

                                    }
                                }
                            }
                        }
                    }
                }
                // Category overrides are a fallback only when no matching filter set a fill
                // pattern; a matching filter without a pattern does not block them.
                if (!filterOverride)
                {

                    ElementId catid = rvtElement.Category.Id;
                    OverrideGraphicSettings ovrd4 = view_Color.GetCategoryOverrides(catid);
                    if (ovrd4.ProjectionFillPatternId.IntegerValue != -1)
                    {
                        double transp4 = (ovrd4.Transparency / 100.0);

                        resultMatId = (getOverRideMaterialExist(ovrd4, Doc, transp4) + 1);

                    }
                }
            }
        }
        else
        {
            // For elements with materials, each check stores its settings and transparency and
            // sets type to 1 for the element override, 3 for a filter or 2 for the category. The
            // material lookup then runs once, after all checks.
            OverrideGraphicSettings ovrd = view_Color.GetElementOverrides(rvtElement.Id);
            if (ovrd.ProjectionFillPatternId.IntegerValue != -1)
            {

                XYZ transpClr = new XYZ(ovrd.ProjectionFillColor.Red, ovrd.ProjectionFillColor.Green, ovrd.ProjectionFillColor.Blue);
                transpClr = transpClr.Divide(255.0);
                // transp stays 1 unless a check sets it; for example, a Transparency of 75 becomes
                // 0.75.
                transp = (ovrd.Transparency / 100.0);

                type = 1;
            }
            else
            {

                FilteredElementCollector filters = new FilteredElementCollector(activeDoc);
                System.Type type2 = typeof(ParameterFilterElement);
                filters.OfClass(type2);
                bool filterOverride = false;

                using (IEnumerator<Element> enumerator = filters.GetEnumerator())
                {


                    while (enumerator.MoveNext())
                    {

                        Element current = enumerator.Current;
                        bool matches = false;
                        ParameterFilterElement filterElem = (ParameterFilterElement)current;
                        bool filterIsApplied = view_Color.IsFilterApplied(filterElem.Id);
                        if (filterIsApplied)
                        {

                            ICollection<ElementId> categories = filterElem.GetCategories();
                            bool isCatExist = ContainsCategory(rvtElement.Category.Id, categories);
                            if (isCatExist)
                            {
                                IList<FilterRule> rules = filterElem.GetRules();
                                bool flag7;
                                if (rules.Count != 0)
                                {
                                    flag7 = matches;
                                }
                                else
                                {
                                    flag7 = true;
                                }
                                matches = flag7;
                                IEnumerator<FilterRule> enumerator3 = rules.GetEnumerator();
                                try
                                {

                                    while (enumerator3.MoveNext())
                                    {

                                        matches = enumerator3.Current.ElementPasses(rvtElement);
                                        if (!matches) break;
                                    }
                                }
                                finally
                                {
                                    IDisposable disposable = enumerator3 as IDisposable;
                                    if (disposable != null)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                                if (matches)
                                {
                                    OverrideGraphicSettings filterOverrides = view_Color.GetFilterOverrides(filterElem.Id);
                                    if (filterOverrides.ProjectionFillPatternId.IntegerValue != -1)
                                    {

                                        // overrd is overwritten by each later matching filter that
                                        // sets a pattern, so the last one in collector order wins,
                                        // as in the branch above.
                                        overrd = filterOverrides;
                                        filterOverride = true;
                                        XYZ transpClr = new XYZ(overrd.ProjectionFillColor.Red, overrd.ProjectionFillColor.Green, overrd.ProjectionFillColor.Blue);
                                        transpClr = transpClr.Divide(255.0);
                                        transp = (overrd.Transparency / 100.0);

                                        type = 3;
                                    }
                                }
                            }
                        }
                    }
                }
                // type 2 is set only when no filter produced type 3, so a category override never
                // replaces a filter override.
                if (!filterOverride)
                {

                    ElementId catid = rvtElement.Category.Id;
                    Appr = view_Color.GetCategoryOverrides(catid);
                    if (Appr.ProjectionFillPatternId.IntegerValue != -1)
                    {

                        XYZ transpClr = new XYZ(Appr.ProjectionFillColor.Red, Appr.ProjectionFillColor.Green, Appr.ProjectionFillColor.Blue);
                        transpClr = transpClr.Divide(255.0);
                        transp = (Appr.Transparency / 100.0);

                        type = 2;
                    }
                }
            }

            // type still 0 means no check found a fill pattern; none of these calls runs and the
            // method returns 0.
            if (type == 1)
            {
                resultMatId = (getOverRideMaterialExist(ovrd, Doc, transp) + 1);
            }
            else
            {
                if (type == 3)
                {
                    resultMatId = (getOverRideMaterialExist(overrd, Doc, transp) + 1);
                }
                else
                {
                    if (type == 2)
                    {
                        resultMatId = (getOverRideMaterialExist(Appr, Doc, transp) + 1);
                    }
                }
            }
        }
        return resultMatId;
    }
    /// <summary>
    /// Follows the same precedence and returns the same numbering as the overload above. Filter
    /// elements come from Doc when ActiveDocNow is true and from MainDocumentOfProject otherwise.
    /// Doc is used for the material lookup in every case.
    /// </summary>
    public int meshOverRide(Element rvtElement, Document Doc, View3D view_Color, string printedName)
    {

        double transp = 1;

        int type = 0;
        OverrideGraphicSettings Appr = new OverrideGraphicSettings();
        OverrideGraphicSettings overrd = null;
        int resultMatId = 0;


        // As above, elements without non-paint materials resolve each override on the spot instead
        // of through type.
        if (rvtElement.GetMaterialIds(false).Count == 0)
        {
            OverrideGraphicSettings ovrd2 = view_Color.GetElementOverrides(rvtElement.Id);
            // An element override with a fill pattern ends the search at once; filters and
            // categories are not looked at.
            if (ovrd2.ProjectionFillPatternId.IntegerValue != -1)
            {

                double transp2 = (ovrd2.Transparency / 100.0);
                resultMatId = (getOverRideMaterialExist(ovrd2, Doc, transp2) + 1);
            }
            else
            {
                FilteredElementCollector filters = null;

                // The chosen document only supplies the filter elements; whether a filter applies
                // and what it overrides still comes from view_Color.
                if (ActiveDocNow == true) { filters = new FilteredElementCollector(Doc); }
                else { filters = new FilteredElementCollector(MainDocumentOfProject); }
                System.Type type2 = typeof(ParameterFilterElement);
                filters.OfClass(type2);
                bool filterOverride = false;

                using (IEnumerator<Element> enumerator = filters.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Element current = enumerator.Current;
                        bool rvtEltmatches = false;
                        ParameterFilterElement filterElem = (ParameterFilterElement)current;
                        bool filterIsApplied = view_Color.IsFilterApplied(filterElem.Id);
                        if (filterIsApplied)
                        {

                            ICollection<ElementId> categories = filterElem.GetCategories();
                            bool isCatExist = ContainsCategory(rvtElement.Category.Id, categories);
                            if (isCatExist)
                            {

                                IList<FilterRule> rules = filterElem.GetRules();
                                bool flag7;
                                // No rules means the filter matches every element of its
                                // categories; otherwise the rule loop below sets the flag.
                                if (rules.Count != 0)
                                {
                                    flag7 = rvtEltmatches;
                                }
                                else
                                {
                                    flag7 = true;
                                }
                                rvtEltmatches = flag7;
                                IEnumerator<FilterRule> enumerator3 = rules.GetEnumerator();
                                try
                                {


                                    // Each rule result overwrites the flag, and the first failing
                                    // rule stops the loop with the flag false.
                                    while (enumerator3.MoveNext())
                                    {
                                        rvtEltmatches = enumerator3.Current.ElementPasses(rvtElement);
                                        if (!rvtEltmatches) break;
                                    }
                                }
                                finally
                                {
                                    IDisposable disposable = enumerator3 as IDisposable;
                                    if (disposable != null)
                                    {

                                        disposable.Dispose();
                                    }
                                }
                                // Matching filters keep overwriting resultMatId, so the last
                                // matching filter with a fill pattern in collector order decides.
                                if (rvtEltmatches)
                                {

                                    OverrideGraphicSettings ovrd3 = view_Color.GetFilterOverrides(filterElem.Id);
                                    if (ovrd3.ProjectionFillPatternId.IntegerValue != -1)
                                    {

                                        filterOverride = true;
                                        double transp3 = (ovrd3.Transparency / 100.0);
                                        resultMatId = (getOverRideMaterialExist(ovrd3, Doc, transp3) + 1);

                                    }
                                }
                            }
                        }
                    }
                }
                // The category override is consulted only if no matching filter set a fill
                // pattern.
                if (!filterOverride)
                {

                    ElementId catid = rvtElement.Category.Id;
                    OverrideGraphicSettings ovrd4 = view_Color.GetCategoryOverrides(catid);
                    if (ovrd4.ProjectionFillPatternId.IntegerValue != -1)
                    {
                        double transp4 = (ovrd4.Transparency / 100.0);

                        resultMatId = (getOverRideMaterialExist(ovrd4, Doc, transp4) + 1);

                    }
                }
            }
        }
        else
        {
            // The element override is tested first. A fill pattern here sets type 1 and skips the
            // filter and category checks entirely.
            OverrideGraphicSettings ovrd = view_Color.GetElementOverrides(rvtElement.Id);
            if (ovrd.ProjectionFillPatternId.IntegerValue != -1)
            {

                XYZ transpClr = new XYZ(ovrd.ProjectionFillColor.Red, ovrd.ProjectionFillColor.Green, ovrd.ProjectionFillColor.Blue);
                transpClr = transpClr.Divide(255.0);
                // Transparency is scaled from the 0–100 override value to 0–1; 20 becomes 0.2.
                transp = (ovrd.Transparency / 100.0);

                type = 1;
            }
            else
            {

                FilteredElementCollector filters = null;
                if (ActiveDocNow == true) { filters = new FilteredElementCollector(Doc); }
                else { filters = new FilteredElementCollector(MainDocumentOfProject); }
                System.Type type2 = typeof(ParameterFilterElement);
                filters.OfClass(type2);
                bool filterOverride = false;

                using (IEnumerator<Element> enumerator = filters.GetEnumerator())
                {


                    while (enumerator.MoveNext())
                    {

                        Element current = enumerator.Current;
                        // The match flag is reset for each filter, so one filter's result never
                        // carries over to the next.
                        bool matches = false;
                        ParameterFilterElement filterElem = (ParameterFilterElement)current;
                        bool filterIsApplied = view_Color.IsFilterApplied(filterElem.Id);
                        if (filterIsApplied)
                        {

                            ICollection<ElementId> categories = filterElem.GetCategories();
                            bool isCatExist = ContainsCategory(rvtElement.Category.Id, categories);
                            if (isCatExist)
                            {
                                IList<FilterRule> rules = filterElem.GetRules();
                                bool flag7;
                                if (rules.Count != 0)
                                {
                                    flag7 = matches;
                                }
                                else
                                {
                                    flag7 = true;
                                }
                                matches = flag7;
                                IEnumerator<FilterRule> enumerator3 = rules.GetEnumerator();
                                try
                                {

                                    while (enumerator3.MoveNext())
                                    {

                                        matches = enumerator3.Current.ElementPasses(rvtElement);
                                        if (!matches) break;
                                    }
                                }
                                finally
                                {
                                    IDisposable disposable = enumerator3 as IDisposable;
                                    if (disposable != null)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                                if (matches)
                                {
                                    OverrideGraphicSettings filterOverrides = view_Color.GetFilterOverrides(filterElem.Id);
                                    if (filterOverrides.ProjectionFillPatternId.IntegerValue != -1)
                                    {

                                        // Keeping the latest matching filter's settings means the
                                        // last match in collector order is the one passed on as
                                        // type 3.
                                        overrd = filterOverrides;
                                        filterOverride = true;
                                        XYZ transpClr = new XYZ(overrd.ProjectionFillColor.Red, overrd.ProjectionFillColor.Green, overrd.ProjectionFillColor.Blue);
                                        transpClr = transpClr.Divide(255.0);
                                        transp = (overrd.Transparency / 100.0);

                                        type = 3;
                                    }
                                }
                            }
                        }
                    }
                }
                // A category override sets type 2 only when no filter produced type 3.
                if (!filterOverride)
                {

                    ElementId catid = rvtElement.Category.Id;
                    Appr = view_Color.GetCategoryOverrides(catid);
                    if (Appr.ProjectionFillPatternId.IntegerValue != -1)
                    {

                        XYZ transpClr = new XYZ(Appr.ProjectionFillColor.Red, Appr.ProjectionFillColor.Green, Appr.ProjectionFillColor.Blue);
                        transpClr = transpClr.Divide(255.0);
                        transp = (Appr.Transparency / 100.0);

                        type = 2;
                    }
                }
            }

            // Only one of the three lookups runs, chosen by type; type 0 leaves resultMatId at 0.
            if (type == 1)
            {
                resultMatId = (getOverRideMaterialExist(ovrd, Doc, transp) + 1);
            }
            else
            {
                if (type == 3)
                {
                    resultMatId = (getOverRideMaterialExist(overrd, Doc, transp) + 1);
                }
                else
                {
                    if (type == 2)
                    {
                        resultMatId = (getOverRideMaterialExist(Appr, Doc, transp) + 1);
                    }
                }
            }
        }
        return resultMatId;
    }

    /// <summary>
    /// Lists the distinct materials on the faces of the given solids. Material numbers go into the
    /// returned list and, in the same order, the raw Revit material id values are appended to the
    /// caller's materials list. A face material's number is getMaterialNameExist for its name plus
    /// one. All faces without a material together add one -1 to both lists at the end. An empty
    /// solids list returns an empty list and leaves materials unchanged.
    /// </summary>
    public List<int> meshNotOverRideSolid(Element rvtElement, Document Doc, List<int> materials, List<Solid> solids)
    {

        List<int> matIds = new List<int>();
        int k;
        int usedMaterialId;
        int solidIndex;
        bool matExist;
        bool nullMaterial = false;
        if (solids.Count > 0)
        {
            for (solidIndex = 0; solidIndex < solids.Count; solidIndex++)
            {
                IEnumerator enumerator = solids[solidIndex].Faces.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Face face = (Face)enumerator.Current;
                        // A face with a negative material id only sets nullMaterial; it adds
                        // nothing until the single -1 pair after the loop.
                        if (face.MaterialElementId.IntegerValue >= 0)
                        {
                            matExist = false;
                            Material material = (Material)Doc.GetElement(face.MaterialElementId);
                            usedMaterialId = getMaterialNameExist(material.Name);
                            usedMaterialId = usedMaterialId + 1;
                            k = 0;

                            // Duplicates are detected by material number rather than Revit id: a
                            // face whose material name resolves to a number already in matIds is
                            // skipped.
                            while (k < matIds.Count)
                            {
                                if (matIds[k] == usedMaterialId)
                                {
                                    matExist = true;
                                }
                                k = k + 1;
                            }
                            // Both lists are appended together, so position i in materials,
                            // counted from where this call began, pairs with position i in matIds.
                            if (!matExist)
                            {
                                materials.Add(face.MaterialElementId.IntegerValue);
                                matIds.Add(usedMaterialId);
                            }
                        }
                        else
                        {
                            nullMaterial = true;
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            // The -1 pair is appended once, after every solid has been scanned, so a material-less
            // entry always comes last in both lists.
            if (nullMaterial == true)
            {
                materials.Add(-1);
                matIds.Add(-1);
            }
        }
        return matIds;
    }
    /// <summary>
    /// Works like meshNotOverRideSolid but for meshes, numbering textured materials separately.
    /// Untextured materials get getMaterialNameExist plus one. Textured ones, looked up under their
    /// name plus "mesh", get their allMat index plus allMaterialsName.Count plus one, which places
    /// them after the untextured numbers. Returned numbers and the ids appended to materialsREVIT
    /// stay in step, and one -1 pair at the end stands for every mesh without a material.
    /// </summary>
    public List<int> meshNotOverRideMeshz(Element rvtElement, Document Doc, List<int> materialsREVIT, List<Mesh> Meshz)
    {
        List<int> matIds = new List<int>();
        int k;
        bool matExist;
        int meshMaterialId;
        Material material;
        int usedMaterialId;
        bool nullMaterial = false;
        if (Meshz.Count > 0)
        {
            for (int meshIndex = 0; meshIndex < Meshz.Count; meshIndex++)
            {
                if (Meshz[meshIndex].MaterialElementId.IntegerValue >= 0)
                {
                    matExist = false;
                    material = (Material)Doc.GetElement(Meshz[meshIndex].MaterialElementId);
                    // hasTexture is evaluated again, so the material is numbered from the same
                    // table publishElementMaterial put it into.
                    if (!hasTexture(material, Doc))
                    {
                        // The plus one matches the shift used by meshNotOverRideSolid, so the same
                        // untextured material gets the same number from meshes and from solids.
                        usedMaterialId = getMaterialNameExist(material.Name) + 1;
                        for (k = 0; k < matIds.Count; k++)
                        {
                            if (matIds[k] == usedMaterialId)
                            {
                                matExist = true;
                            }
                        }
                        if (!matExist)
                        {
                            materialsREVIT.Add(Meshz[meshIndex].MaterialElementId.IntegerValue);
                            matIds.Add(usedMaterialId);
                        }
                    }
                    else
                    {
                        string mtname = material.Name + "mesh";
                        meshMaterialId = getMeshMaterialNameExist(mtname);
                        // Example: with 5 untextured names, a textured material at allMat index 2
                        // gets 2 + 5 + 1 = 8, so textured numbers always follow the untextured
                        // count.
                        meshMaterialId = meshMaterialId + allMaterialsName.Count + 1;
                        for (k = 0; k < matIds.Count; k++)
                        {
                            if (matIds[k] == meshMaterialId)
                            {
                                matExist = true;
                            }
                        }
                        // Repeated textured materials are skipped by number, as in the untextured
                        // branch.
                        if (!matExist)
                        {
                            materialsREVIT.Add(Meshz[meshIndex].MaterialElementId.IntegerValue);
                            matIds.Add(meshMaterialId);
                        }
                    }
                }
                else
                {
                    nullMaterial = true;
                }
            }
            // The -1 pair is added once, after every mesh, however many meshes lack a material.
            if (nullMaterial == true)
            {
                materialsREVIT.Add(-1);
                matIds.Add(-1);
            }
        }
        return matIds;
    }

    /// <summary>
    /// Returns the index of the first exact match in allMatName, or 0 when no name matches.
    /// </summary>
    public int getMeshMaterialNameExist(string materialName)
    {
        for (int i = 0; i < allMatName.Count; i++)
        {
            if (allMatName[i] == materialName)
            {
                return i;
            }
        }
        return 0;
    }
}
