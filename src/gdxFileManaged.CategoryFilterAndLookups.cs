/*
 * Collects Revit model data for export and answers lookup questions about materials, transforms,
 * categories and texture assets. FilterCollectorCategory narrows an element collector to a fixed
 * set of model categories, and getRevitMaterials gathers the document's materials without repeats.
 * Several lookups scan parallel lists held by the class: allMaterialsName, allMaterialsColor,
 * allMaterialsTransparency and allMaterialsShininess are read with the same index i, so entry i of
 * each list must describe the same material. Colour lookups compare a 0–255 override fill colour
 * against stored colours after dividing it by 255. The asset helpers work together:
 * GetTextureFullPaths finds connected texture assets with textureAssetTest and reads their bitmap
 * path through getAssetProperty.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;

    public partial class gdxFileManaged : IDisposable
    {

        /// <summary>
        /// Combines one ElementCategoryFilter per listed category into a single LogicalOrFilter, so
        /// an element passes if it belongs to any listed category. A few categories are given as
        /// integers cast to BuiltInCategory rather than as named members.
        /// </summary>
        public FilteredElementCollector FilterCollectorCategory(FilteredElementCollector Collector)
        {

            // Order in this list has no effect on the result, because the filters are OR-combined;
            // a category listed twice matches the same elements as one listed once.
            var filterList = new List<ElementFilter>();

            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000947)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_CommunicationDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DataDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_FireAlarmDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_NurseCallDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_SecurityDevices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_TelephoneDevices));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000079)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_EdgeSlab));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Cornices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Fascia));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Gutter));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_RoofSoffit));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalEquipment));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalFixtures));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Conduit));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTray));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2009524)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Site));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Areas));

            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderDucts));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctInsulations));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctLinings));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeInsulations));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderPipes));

            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Curtain_Systems));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Doors));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Furniture));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_FurnitureSystems));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Parking));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000175)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StairsRailing));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000905)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ramps));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Stairs));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000946)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000919)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000123)));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Windows));

            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Topography));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Planting));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Rooms));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Casework));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_SpecialityEquipment));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Entourage));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingFixtures));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlumbingFixtures));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructConnections));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralStiffener));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Reveals));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Cornices));
            filterList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roads));

            // LogicalOrFilter takes the whole list at once, so adding a category only needs one
            // more Add call above.
            LogicalOrFilter cFilter = new LogicalOrFilter(filterList);

            Collector = Collector.WherePasses(cFilter);
            // Drops type elements (family and system types) so only placed instances of the chosen
            // categories remain.
            Collector = Collector.WhereElementIsNotElementType();

            return Collector;
        }

        /// <summary>
        /// Returns every Material element in Doc, keeping the first one seen for each Id. The
        /// repeat check is a linear scan of the list built so far, so the cost grows with the
        /// square of the material count.
        /// </summary>
        public List<Material> getRevitMaterials(Document Doc)
        {
            var revitMaterials = new List<Material>();

            FilteredElementCollector materials = new FilteredElementCollector(Doc).OfClass(typeof(Material)) as FilteredElementCollector;
            foreach (Material m in materials)
            {
                var found = false;
                for (var i = 0; i < revitMaterials.Count; i++)
                {
                    // Ids are compared by IntegerValue, so two ElementId objects with the same
                    // number count as the same material.
                    if (m.Id.IntegerValue == revitMaterials[i].Id.IntegerValue)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    revitMaterials.Add(m);
                }
            }

            return revitMaterials;
        }

        /// <summary>
        /// Replaces each vector in place with its unit-length form; the caller's list is changed
        /// and nothing new is returned. For example, (3,0,4) becomes (0.6,0,0.8).
        /// </summary>
        public void normalizeNormals(List<XYZ> normals)
        {
            for (var i = 0; i < normals.Count; i++)
            {
                normals[i] = normals[i].Normalize();
            }
        }


        /// <summary>
        /// Linear search by exact, case-sensitive property name; an asset with Size 0 gives false.
        /// </summary>
        public bool hasAssetProperty(Asset asset, string name)
        {
            for (int i = 0; i < asset.Size; i++)
            {

                if (asset[i].Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the full transform, rotation and scale included, through Transform.OfPoint.
        /// </summary>
        public XYZ OfPoint(XYZ xyz, Transform CurrentTranform)
        {

            return CurrentTranform.OfPoint(xyz);
        }


        /// <summary>
        /// Shifts each point by the Origin of the link transform when link is true and by the
        /// Origin of the element transform when family is true. Only the origins are added, so the
        /// points are translated but not rotated or scaled. For example, point (1,2,3) with link
        /// origin (10,0,0) and element origin (0,5,0), both flags true, becomes (11,7,3). The input
        /// list is not changed; a new list in the same order is returned.
        /// </summary>
        public IList<XYZ> OfPoints(IList<XYZ> points, Transform elementTransform, Transform CurrentTranform2, bool family, bool link)
        {

            // first need to apply any transform associated with the current element
            double xC, yC, zC;
            var ptsTransformed = new List<XYZ>();
            foreach (XYZ ptT in points)
            {
                xC = ptT.X;
                yC = ptT.Y;
                zC = ptT.Z;

                // CurrentTranform2 is read only when link is true, so it is not touched otherwise.
                if (link == true)
                {
                    xC = CurrentTranform2.Origin.X + xC;
                    yC = CurrentTranform2.Origin.Y + yC;
                    zC = CurrentTranform2.Origin.Z + zC;
                }

                // elementTransform is read only when family is true; the two shifts are plain
                // additions, so their order does not change the result.
                if (family == true)
                {
                    xC = elementTransform.Origin.X + xC;
                    yC = elementTransform.Origin.Y + yC;
                    zC = elementTransform.Origin.Z + zC;
                }

                XYZ pt2 = new XYZ(xC, yC, zC);
                ptsTransformed.Add(pt2);
            }

            return ptsTransformed;
        }





        /// <summary>
        /// Builds a new list by applying the full transform to each point in order, leaving the
        /// input list unchanged.
        /// </summary>
        public IList<XYZ> OfPoints(IList<XYZ> points, Transform CurrentTranform)
        {
            var ptsTransformed = new List<XYZ>();
            foreach (XYZ ptT in points)
            {
                ptsTransformed.Add(CurrentTranform.OfPoint(ptT));
            }
            return ptsTransformed;
        }



        /// <summary>
        /// Linear search of allMaterialsOriginalID for an exact integer match.
        /// </summary>
        public bool MaterialExist(int idMat)
        {
            for (var i = 0; i < allMaterialsOriginalID.Count; i++)
            {
                if (allMaterialsOriginalID[i] == idMat)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by IntegerValue rather than by object identity, so a freshly built ElementId
        /// with the same number is found. An empty collection gives false.
        /// </summary>
        public bool ContainsCategory(ElementId cat_id, ICollection<ElementId> all_cat)
        {
            foreach (ElementId current_id in all_cat)
            {
                if (cat_id.IntegerValue == current_id.IntegerValue)
                {
                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// Copies the byte channels as they are, so the result stays on a 0–255 scale; pure red
        /// gives (255,0,0). The override lookups below divide by 255 before comparing.
        /// </summary>
        public XYZ CastMaterialColor(Color color)
        {

            return new XYZ(color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// True when a stored material has the same colour, transparency and shininess as the
        /// override's projection fill colour. Returns false at once when no colours are stored.
        /// </summary>
        public bool overRideMaterialExist(OverrideGraphicSettings overRideGSittings, Document currentDoc, double shiny, double transp)
        {
            if (allMaterialsColor.Count == 0)
            {
                return false;
            }
            var currentTest = new XYZ(overRideGSittings.ProjectionFillColor.Red, overRideGSittings.ProjectionFillColor.Green, overRideGSittings.ProjectionFillColor.Blue);
            // Moves the fill colour to a 0–1 scale to match the stored colours; (255,128,0)
            // becomes (1, 0.50196…, 0).
            currentTest = currentTest.Divide(255);

            for (var i = 0; i < allMaterialsColor.Count; i++)
            {
                // All five values are compared with exact double equality, so the stored colour
                // must have been produced by the same divide-by-255 arithmetic to match.
                if ((currentTest.X == allMaterialsColor[i].X) &&
                   (currentTest.Y == allMaterialsColor[i].Y) &&
                   (currentTest.Z == allMaterialsColor[i].Z) && (transp == allMaterialsTransparency[i]) && (shiny == allMaterialsShininess[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first stored material whose colour and transparency match the override fill
        /// colour, ignoring shininess. The loop stops at that first match either way; its index is
        /// returned only when its name is one of the five listed names, otherwise the result stays
        /// 0. With no colour match the result is also 0.
        /// </summary>
        public int getOverRideMaterialExist(OverrideGraphicSettings overRideGSittings, Document currentDoc, double transp)
        {
            var currentTest = new XYZ(overRideGSittings.ProjectionFillColor.Red, overRideGSittings.ProjectionFillColor.Green, overRideGSittings.ProjectionFillColor.Blue);
            currentTest = currentTest.Divide(255);
            var currentIndex = 0;
            for (var i = 0; i < allMaterialsColor.Count; i++)
            {
                if ((currentTest.X == allMaterialsColor[i].X) &&
                   (currentTest.Y == allMaterialsColor[i].Y) &&
                   (currentTest.Z == allMaterialsColor[i].Z && (transp == allMaterialsTransparency[i])))
                {
                        // Only these exact, case-sensitive names let the matching index through.
                        if ((allMaterialsName[i] == "NO=M") || (allMaterialsName[i] == "NO-M2") || (allMaterialsName[i] == "OV-C") || (allMaterialsName[i] == "OV-E") || (allMaterialsName[i] == "OV-F")) {
                            currentIndex = i;
                        }
                        break;
                }
            }
            return currentIndex;
        }

        /// <summary>
        /// Returns the index of the first stored material named "overRided Material" whose colour
        /// and transparency match the override fill colour, or -1 when none does.
        /// </summary>
        public int checkOverRideExist(OverrideGraphicSettings overRideGSittings, Document currentDoc, double transp)
        {
            var currentTest = new XYZ(overRideGSittings.ProjectionFillColor.Red, overRideGSittings.ProjectionFillColor.Green, overRideGSittings.ProjectionFillColor.Blue);
            currentTest = currentTest.Divide(255);

            for (var i = 0; i < allMaterialsColor.Count; i++)
            {
                // The name test runs first, so colour and transparency are only compared for
                // entries with that exact name.
                if ((allMaterialsName[i] == "overRided Material") &&
                    (currentTest.X == allMaterialsColor[i].X) &&
                   (currentTest.Y == allMaterialsColor[i].Y) &&
                   (currentTest.Z == allMaterialsColor[i].Z) && (transp == allMaterialsTransparency[i]))
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Writes the index of the first exact name match through index and returns true; on a miss
        /// it returns false and leaves *index as it was. Calling it needs an unsafe context and a
        /// pointer to a writable int.
        /// </summary>
        public unsafe bool materialNameExist(string materialName, int* index)
        {
            for (var i = 0; i < allMaterialsName.Count; i++)
            {
                if (allMaterialsName[i] == materialName)
                {
                    *index = i;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same exact, case-sensitive name search as the pointer form, reporting only whether a
        /// match exists.
        /// </summary>
        public bool materialNameExist(string materialName)
        {
            for (var i = 0; i < allMaterialsName.Count; i++)
            {
                if (allMaterialsName[i] == materialName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first exact name match; with no match the loop ends and 0 is
        /// returned.
        /// </summary>
        public int getMaterialNameExist(string materialName)
        {
            for (var i = 0; i < allMaterialsName.Count; i++)
            {
                if ((allMaterialsName[i] == materialName))
                {
                    return i;
                }
            }
            return 0;
        }



        /// <summary>
        /// True only when the asset holds a non-empty unifiedbitmap_Bitmap path. Properties are
        /// read in order: an assettype property other than "texture" stops the scan and gives
        /// false, but a bitmap property reached before any assettype property decides the result by
        /// itself. A null asset gives false.
        /// </summary>
        public bool textureAssetTest(Asset asset)
        {
            if (null != asset)
            {
                AssetProperty aProperty;

                for (int i = 0; i < asset.Size; i++)
                {
                    aProperty = asset[i];

                    if (aProperty.Name == "assettype")
                    {
                        // The assettype property is cast to AssetPropertyString directly, so its
                        // value is read as a string.
                        if (((AssetPropertyString)aProperty).Value != "texture")
                        {
                            // "not a texture asset"
                            break;
                        }
                    }
                    else if (aProperty.Name == "unifiedbitmap_Bitmap")
                    {
                        // texture file path for this asset

                        AssetPropertyString assetPropBitmap = (Autodesk.Revit.DB.Visual.AssetPropertyString)aProperty;
                        // Both an empty string and null count as having no texture path.
                        return ((assetPropBitmap.Value != "") && (assetPropBitmap.Value != null));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first property whose name matches exactly, or null when none does; callers
        /// that cast the result must handle the null case.
        /// </summary>
        public AssetProperty getAssetProperty(Asset asset, string name)
        {
            for (int i = 0; i < asset.Size; i++)
            {

                if (asset[i].Name == name)
                {
                    return asset[i];
                }
            }
            return null;
        }

        /// <summary>
        /// For each property with connected properties, only the first connected one is checked;
        /// when it is an Asset that passes textureAssetTest, its bitmap path is read and added. An
        /// asset with no textured connections gives an empty array.
        /// </summary>
        public string[] GetTextureFullPaths(Asset asset)
        {
            var data_of_texture = new List<string>();
            int count = asset.Size;
            for (int i = 0; i < count; ++i)
            {
                var prop = asset[i];
                if (prop.NumberOfConnectedProperties > 0)
                {
                    var layer = prop.GetConnectedProperty(0);
                    // GetType is compared exactly with typeof(Asset), so an object of a class
                    // derived from Asset would not pass.
                    if (layer.GetType() == typeof(Asset))
                    {
                        Asset connectedAsset = (Asset)layer;
                        if (textureAssetTest(connectedAsset))
                        {

                            // Safe to use without a null check here, because textureAssetTest has
                            // just found a non-empty unifiedbitmap_Bitmap property on this asset.
                            var vpath = ((AssetPropertyString)getAssetProperty(connectedAsset, "unifiedbitmap_Bitmap"));
                            // One bitmap value can hold several paths separated by '|'; forward
                            // slashes are turned into backslashes first, so "a/b.png|c/d.png"
                            // yields "a\b.png" and "c\d.png".
                            data_of_texture.AddRange(vpath.Value.Replace("/", "\\").Split('|'));
                        }
                    }
                }
            }

            return data_of_texture.ToArray();
        }

        /// <summary>
        /// Returns the tail of the path starting at the first Mats folder, including any digits
        /// just before it; when there is no match the result is an empty string.
        /// </summary>
        public string GetRelativePath(string abs)
        {
            // Case-sensitive; for "C:\Lib\1\Mats\x.png" the earliest match starts at "1", giving
            // "1\Mats\x.png". The pattern needs at least one character after "Mats".
            Regex regex = new Regex(@"\d*\\Mats.+$");
            Match match = regex.Match(abs);
            return match.Value;
        }

    }


