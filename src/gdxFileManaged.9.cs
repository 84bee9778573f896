using System;
using System.Runtime.InteropServices;
using System.Security;
using System.IO;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows;
using Autodesk.Revit.DB.Visual;
using System.Security.Cryptography;
using System.Collections.Generic;

public partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Every branch appends exactly one entry to each of the texture path and KD/KS/KA lists, so
    /// the lists stay aligned by material index.
    /// </summary>
    public unsafe void addTexture(Material rvtMat, Document doc)
    {
        if (doc.GetElement(rvtMat.AppearanceAssetId) is AppearanceAssetElement rvtAttr)
        {
            Asset renderAssetLocal = rvtAttr.GetRenderingAsset();

            // An empty rendering asset is replaced by the library appearance asset of the same
            // name. If none matches, the empty asset is used as is.
            if (renderAssetLocal.Size == 0)
            {
                var assets = doc.Application.get_Assets(AssetType.Appearance);

                foreach (Asset a in assets)
                {
                    if (a.Name == renderAssetLocal.Name)
                    {
                        renderAssetLocal = a;
                        break;
                    }
                }
            }

            List<string> rawTexNames = new List<string>();
            string[] texPaths = GetTextureFullPaths(renderAssetLocal);

            for (int i = 0; i < texPaths.Length; i++)
            {
                string fullPath = texPaths[i];

                // An absolute drive path is cut to the part starting at any digits just before
                // "\Mats". For example, "C:\lib\1\Mats\a.png" becomes "1\Mats\a.png".
                if (Regex.IsMatch(fullPath, "^[A-Za-z]:(\\\\|/)"))
                {
                    fullPath = Regex.Match(fullPath, "\\d*\\\\Mats.+$").Value;
                }
                else if (!(Regex.IsMatch(fullPath, "\\d*\\\\Mats.+$")))
                {
                    fullPath = Path.GetFileName(fullPath);
                }

                rawTexNames.Add(fullPath);
            }

            RawTextureImagePaths.Add(rawTexNames);
            TextureImagePaths.Add(GetFixedTexturePath(texPaths));

            if (hasAssetProperty(renderAssetLocal, "localname"))
            {
                string textAssetProperty = ((AssetPropertyString)getAssetProperty(renderAssetLocal, "localname")).Value;

                string MiPath = Get_MiPath(textAssetProperty);

                string[] MiLines;

                // With no Mi file, the factors are read from an empty line set rather than
                // skipped, so the three lists still receive one entry each.
                if (MiPath == null)
                {
                    MiLines = new string[0];
                }
                else
                {
                    MiLines = File.ReadAllLines(MiPath);
                }

                allMaterialsKD.Add(CastK(GetDiffuse_Mi(MiLines)));
                allMaterialsKS.Add(CastK(GetSpecular_Mi(MiLines)));
                allMaterialsKA.Add(CastK(GetAmbient_Mi(MiLines)));
            }
            else
            {
                // Without a "localname" property, all three factors default to a zero vector.
                XYZ localXYZ = new XYZ();
                allMaterialsKD.Add(localXYZ);
                allMaterialsKS.Add(localXYZ);
                allMaterialsKA.Add(localXYZ);
            }
        }
        else
        {
            XYZ rvtXYZ = new XYZ();
            // The same list instance goes into both path lists, so a change made through one shows
            // in the other.
            List<string> strings = new List<string>();
            TextureImagePaths.Add(strings);
            RawTextureImagePaths.Add(strings);
            allMaterialsKD.Add(rvtXYZ);
            allMaterialsKS.Add(rvtXYZ);
            allMaterialsKA.Add(rvtXYZ);
        }
    }

    public void publishMaterialWithoutTexture(Element rvtElement, Document doc, List<Solid> solids)
    {
        for (int i = 0; i < solids.Count; i++)
        {
            foreach (Face face in solids[i].Faces)
            {
                ElementId materialElementId = face.MaterialElementId;

                // A negative id means the face carries no material, and it is skipped.
                if (face.MaterialElementId.IntegerValue >= 0)
                {
                    Material rvtMat = (Material)doc.GetElement(materialElementId);
                    string name = rvtMat.Name;

                    // Materials are de-duplicated by name, so each name is recorded only once
                    // however many faces share it.
                    if (!materialNameExist(name))
                    {
                        allMaterialsName.Add(name);
                        // Shininess and transparency are scaled by 1/100, so a transparency of 40
                        // is stored as 0.4.
                        allMaterialsShininess.Add(rvtMat.Shininess / 100.0);
                        allMaterialsTransparency.Add(rvtMat.Transparency / 100.0);

                        Autodesk.Revit.DB.Color color = rvtMat.Color;
                        XYZ xyz = new XYZ(color.Red, color.Green, color.Blue);
                        // The 0–255 colour channels are scaled to 0–1, so (255, 128, 0) becomes
                        // (1, 0.502, 0).
                        allMaterialsColor.Add(xyz.Divide(255.0));
                        XYZ localXYZ = new XYZ();

                        List<string> strings = new List<string>();

                        TextureImagePaths.Add(strings);
                        RawTextureImagePaths.Add(strings);

                        allMaterialsKD.Add(localXYZ);
                        allMaterialsKS.Add(localXYZ);
                        allMaterialsKA.Add(localXYZ);
                    }
                }
            }
        }
    }

    public void publishElementMaterialWithoutTexture(Element rvtElement, Document doc, List<Mesh> meshz)
    {
        for (int i = 0; i < meshz.Count; i++)
        {
            ElementId materialElementId = meshz[i].MaterialElementId;

            // A negative id means the mesh has no material. Otherwise this follows the same rules
            // as the face-based method above.
            if (meshz[i].MaterialElementId.IntegerValue >= 0)
            {
                Material rvtMat = (Material)doc.GetElement(materialElementId);
                string name = rvtMat.Name;

                if (!materialNameExist(name))
                {
                    allMaterialsName.Add(name);
                    allMaterialsShininess.Add(rvtMat.Shininess / 100.0);
                    allMaterialsTransparency.Add(rvtMat.Transparency / 100.0);

                    Autodesk.Revit.DB.Color color = rvtMat.Color;
                    XYZ xyz = new XYZ(color.Red, color.Green, color.Blue);
                    allMaterialsColor.Add(xyz.Divide(255.0));
                    XYZ localXYZ = new XYZ();

                    List<string> strings = new List<string>();

                    TextureImagePaths.Add(strings);
                    RawTextureImagePaths.Add(strings);

                    allMaterialsKD.Add(localXYZ);
                    allMaterialsKS.Add(localXYZ);
                    allMaterialsKA.Add(localXYZ);
                }
            }
        }
    }

    public unsafe es.gdxFile* getFile()
    {
        return this.m_file;

    }

    private unsafe aiScene** get_scene()
    {
        // This reinterprets the file handle as a scene pointer.
        return (aiScene**)m_file;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // The release runs only on an explicit Dispose, not from a finalizer.
        if (disposing)
        {
            ixj();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Cleanup has already happened, so finalization is suppressed.
        GC.SuppressFinalize(this);
    }
}
