/*
 * Gathers material data from Revit elements into parallel lists, then builds an Assimp scene in
 * unmanaged memory and exports it. addTexture appends one entry to each texture-path list and to
 * the Kd, Ks and Ka lists; the two publish methods append one entry to every material list for
 * each new material name. The scene pointer lives in the first pointer-sized slot of m_file. Calls
 * run in order: createScene, addMesh once per mesh, then writeScene, which adds the materials and
 * a root node and calls aiExportScene. Every block comes from newNative (AllocHGlobal), and
 * deleteScene releases the whole tree with FreeHGlobal.
 */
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
    /// Each call appends exactly one entry to RawTextureImagePaths, TextureImagePaths,
    /// allMaterialsKD, allMaterialsKS and allMaterialsKA in every branch, so these lists keep the
    /// same index per material.
    /// </summary>
    public unsafe void addTexture(Material rvtMat, Document doc)
    {
        if (doc.GetElement(rvtMat.AppearanceAssetId) is AppearanceAssetElement rvtAttr)
        {
            Asset renderAssetLocal = rvtAttr.GetRenderingAsset();

            // A rendering asset with no properties is replaced by the first application appearance
            // asset that has the same name; if no name matches, the empty asset is kept.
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

                // An absolute path (with or without a drive) is cut to the part starting at any
                // digits just before "\Mats". For example, "C:\lib\1\Mats\a.png" becomes
                // "1\Mats\a.png". Any other path without "\Mats" is cut to its file name.
                if (Regex.IsMatch(fullPath, "^([A-Za-z]:)?(\\\\|/)") && Regex.IsMatch(fullPath, "\\d*\\\\Mats.+$"))
                {
                    fullPath = Regex.Match(fullPath, "\\d*\\\\Mats.+$").Value;
                }
                else if (!(Regex.IsMatch(fullPath, "\\d*\\\\Mats.+$")))
                {
                    // Backslashes become the platform separator first so GetFileName splits on
                    // them; for example "lib\a.png" gives "a.png".
                    fullPath = Path.GetFileName(fullPath.Replace('\\', Path.DirectorySeparatorChar));
                }

                // A relative path that already contains "\Mats" matches neither branch and is kept
                // whole.
                rawTexNames.Add(fullPath);
            }

            // The cut names serve the relative-path option in createMaterial; the fixed full paths
            // in TextureImagePaths serve the full-path option.
            RawTextureImagePaths.Add(rawTexNames);
            TextureImagePaths.Add(GetFixedTexturePath(texPaths));

            if (hasAssetProperty(renderAssetLocal, "localname"))
            {
                string textAssetProperty = ((AssetPropertyString)getAssetProperty(renderAssetLocal, "localname")).Value;

                string MiPath = Get_MiPath(textAssetProperty);

                string[] MiLines;

                // With no appearance file, the Kd/Ks/Ka readers get an empty line array instead of
                // a file's lines.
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
                // All-zero Kd marks "no appearance colour": createMaterial keeps the element
                // colour when Kd is zero in all three parts.
                XYZ localXYZ = new XYZ();
                allMaterialsKD.Add(localXYZ);
                allMaterialsKS.Add(localXYZ);
                allMaterialsKA.Add(localXYZ);
            }
        }
        else
        {
            XYZ rvtXYZ = new XYZ();
            List<string> strings = new List<string>();
            // Both path lists receive the same empty list object, so they stay in step for this
            // material.
            TextureImagePaths.Add(strings);
            RawTextureImagePaths.Add(strings);
            allMaterialsKD.Add(rvtXYZ);
            allMaterialsKS.Add(rvtXYZ);
            allMaterialsKA.Add(rvtXYZ);
        }
    }

    public void publishMaterialWithoutTexture(Element rvtElement, Document doc, List<Solid> solids)
    {
        // Faces whose material id is negative carry no material and are skipped.
        for (int i = 0; i < solids.Count; i++)
        {
            foreach (Face face in solids[i].Faces)
            {
                ElementId materialElementId = face.MaterialElementId;

                if (face.MaterialElementId.IntegerValue >= 0)
                {
                    Material rvtMat = (Material)doc.GetElement(materialElementId);
                    string name = rvtMat.Name;

                    // Only the first face that uses a material name adds entries, and it appends
                    // one to every parallel list at once, so index i refers to the same material
                    // in all of them.
                    if (!materialNameExist(name))
                    {
                        allMaterialsName.Add(name);
                        // Shininess and transparency go from the 0 to 100 scale to 0 to 1; for
                        // example a transparency of 40 gives 0.4, which createMaterial writes as
                        // opacity 0.6.
                        allMaterialsShininess.Add(rvtMat.Shininess / 100.0);
                        allMaterialsTransparency.Add(rvtMat.Transparency / 100.0);

                        Autodesk.Revit.DB.Color color = rvtMat.Color;
                        XYZ xyz = new XYZ(color.Red, color.Green, color.Blue);
                        // Colour bytes are scaled to 0 to 1; for example (255, 128, 0) becomes (1,
                        // 0.502, 0).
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

    /// <summary>
    /// Same as publishMaterialWithoutTexture, except that each mesh carries a single material id
    /// instead of one per face.
    /// </summary>
    public void publishElementMaterialWithoutTexture(Element rvtElement, Document doc, List<Mesh> meshz)
    {
        for (int i = 0; i < meshz.Count; i++)
        {
            ElementId materialElementId = meshz[i].MaterialElementId;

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
        // Reads m_file as a pointer to an aiScene pointer, so its first slot holds the current
        // scene.
        return (aiScene**)m_file;
    }

    /// <summary>
    /// A zeroed native block; everything the scene holds is such a block, released by deleteScene.
    /// </summary>
    private static unsafe void* newNative(long size)
    {
        // A request for zero bytes still gets a one-byte block that can be freed. Zeroing matters
        // because deleteScene relies on null pointers and zero counts in fields never set, such as
        // mMaterials, mRootNode and mTextureCoords.
        byte* block = (byte*)Marshal.AllocHGlobal(new IntPtr(Math.Max(size, 1)));
        for (long i = 0; i < size; i++)
            block[i] = 0;
        return block;
    }

    private static unsafe void setString(aiString* target, string value)
    {
        byte[] text = System.Text.Encoding.UTF8.GetBytes(value);
        // The text is cut to 1023 bytes so that the terminating zero at data[length] fits; a
        // 2000-byte name keeps bytes 0 to 1022 and gets a zero at 1023.
        int length = Math.Min(text.Length, 1023);
        target->length = (uint)length;
        for (int i = 0; i < length; i++)
            target->data[i] = text[i];
        target->data[length] = 0;
    }

    /// <summary>
    /// Starts the scene of the next file in the file's first slot, with room for meshCount meshes
    /// (m_final_meshes); the scene of an earlier file is released first.
    /// </summary>
    private unsafe void createScene(int meshCount)
    {
        deleteScene();
        aiScene* scene = (aiScene*)newNative(sizeof(aiScene));
        // addMesh writes at index mNumMeshes without checking a bound, so no more than meshCount
        // meshes may be added to this scene.
        m_final_meshes = (MeshBuffer*)newNative(meshCount * sizeof(aiMesh*));
        scene->mMeshes = (aiMesh**)m_final_meshes;
        *get_scene() = scene;
        // The counters describe only the current scene and grow in addMesh.
        meshCounter = 0;
        totalVerticesOfmodel = 0;
        totalTriangles = 0;
    }

    /// <summary>
    /// Adds one triangle mesh with table material materialIndex; UVs are written when there is one
    /// per point (solid faces).
    /// </summary>
    private unsafe void addMesh(List<XYZ> points, List<XYZ> normals, List<UV> UVs, List<int> facetV1, List<int> facetV2, List<int> facetV3, int materialIndex, string name)
    {
        aiScene* scene = *get_scene();
        aiMesh* mesh = (aiMesh*)newNative(sizeof(aiMesh));
        // The new mesh takes the next free slot and mNumMeshes grows by one.
        scene->mMeshes[scene->mNumMeshes] = mesh;
        scene->mNumMeshes++;
        meshCounter = (int)scene->mNumMeshes;

        // aiPrimitiveType_TRIANGLE
        mesh->mPrimitiveTypes = 4;
        // normals is read at every point index and facetV2 and facetV3 at every facetV1 index, so
        // each must be at least as long as its partner; facet entries are zero-based indices into
        // points.
        mesh->mNumVertices = (uint)points.Count;
        mesh->mNumFaces = (uint)facetV1.Count;
        mesh->mMaterialIndex = (uint)materialIndex;
        setString(&mesh->mName, name);
        mesh->mVertices = (aiVector3D*)newNative(points.Count * sizeof(aiVector3D));
        mesh->mNormals = (aiVector3D*)newNative(points.Count * sizeof(aiVector3D));
        for (int i = 0; i < points.Count; i++)
        {
            mesh->mVertices[i].x = (float)points[i].X;
            mesh->mVertices[i].y = (float)points[i].Y;
            mesh->mVertices[i].z = (float)points[i].Z;
            mesh->mNormals[i].x = (float)normals[i].X;
            mesh->mNormals[i].y = (float)normals[i].Y;
            mesh->mNormals[i].z = (float)normals[i].Z;
        }
        // A list of UVs that is empty or of another length writes no coordinates, and
        // mTextureCoords[0] stays 0, which deleteScene checks before freeing.
        if (UVs.Count == points.Count)
        {
            aiVector3D* textureCoords = (aiVector3D*)newNative(points.Count * sizeof(aiVector3D));
            for (int i = 0; i < points.Count; i++)
            {
                textureCoords[i].x = (float)UVs[i].U;
                textureCoords[i].y = (float)UVs[i].V;
            }
            // The coordinate block is stored as a raw address in the long-typed slot, with channel
            // 0 using two components (U, V).
            mesh->mTextureCoords[0] = (long)textureCoords;
            mesh->mNumUVComponents[0] = 2;
        }
        // The faces share one index block, held by the first face.
        mesh->mFaces = (aiFace*)newNative(facetV1.Count * sizeof(aiFace));
        // Face i points at indices + 3i; for example face 2 uses indices[6], [7] and [8].
        // deleteScene frees the block through mFaces[0].mIndices.
        uint* indices = (uint*)newNative(facetV1.Count * 3 * sizeof(uint));
        for (int i = 0; i < facetV1.Count; i++)
        {
            indices[3 * i] = (uint)facetV1[i];
            indices[3 * i + 1] = (uint)facetV2[i];
            indices[3 * i + 2] = (uint)facetV3[i];
            mesh->mFaces[i].mNumIndices = 3;
            mesh->mFaces[i].mIndices = indices + 3 * i;
        }
        totalVerticesOfmodel += points.Count;
        totalTriangles += facetV1.Count;
    }

    /// <summary>
    /// Completes the scene (the materials its meshes use, in table order, and a root node holding
    /// every mesh) and writes it with Assimp in the format of the file type: gdx is Assimp's binary
    /// scene (assbin).
    /// </summary>
    private unsafe void writeScene(string fileName, GraphicsExporter.ExportOptions option)
    {
        aiScene* scene = *get_scene();
        // Table entry 0 is "no material", entries 1 to N are allMaterialsName and the rest are
        // allMatName; with 3 and 2 names tableCount is 6. Every mesh material index must be below
        // this.
        int tableCount = allMaterialsName.Count + allMatName.Count + 1;
        // One zeroed byte per table entry serves as a used flag.
        usedMaterial = (bool*)newNative(tableCount);
        for (uint i = 0; i < scene->mNumMeshes; i++)
            usedMaterial[scene->mMeshes[i]->mMaterialIndex] = true;
        int[] sceneMaterial = new int[tableCount];
        m_num_materials = 0;
        for (int m = 0; m < tableCount; m++)
            if (usedMaterial[m])
                m_num_materials++;
        m_materials = (aiMaterial**)newNative(m_num_materials * sizeof(aiMaterial*));
        scene->mMaterials = m_materials;
        List<string> names = new List<string>();
        for (int m = 0; m < tableCount; m++)
        {
            if (!usedMaterial[m])
                continue;
            // sceneMaterial maps table entries to compact scene indices; if entries 0, 2 and 5 are
            // used they become 0, 1 and 2.
            sceneMaterial[m] = (int)scene->mNumMaterials;
            // The shared names list lets createMaterial spot repeated names across all materials
            // of this scene.
            scene->mMaterials[scene->mNumMaterials] = createMaterial(m, option, names);
            scene->mNumMaterials++;
        }
        Marshal.FreeHGlobal((IntPtr)usedMaterial);
        usedMaterial = null;
        for (uint i = 0; i < scene->mNumMeshes; i++)
            scene->mMeshes[i]->mMaterialIndex = (uint)sceneMaterial[scene->mMeshes[i]->mMaterialIndex];

        root = (aiNode*)newNative(sizeof(aiNode));
        setString(&root->mName, "root");
        // Elements 0, 5, 10 and 15 are the diagonal of the row-major 4×4 matrix, making it the
        // identity.
        root->mTransformation[0] = 1;
        root->mTransformation[5] = 1;
        root->mTransformation[10] = 1;
        root->mTransformation[15] = 1;
        root->mNumMeshes = scene->mNumMeshes;
        // The root node lists each mesh index from 0 to mNumMeshes − 1, so all meshes hang under
        // one node.
        root->mMeshes = (uint*)newNative(scene->mNumMeshes * sizeof(uint));
        for (uint i = 0; i < scene->mNumMeshes; i++)
            root->mMeshes[i] = i;
        scene->mRootNode = root;

        // The file extension serves as the Assimp export id, except that gdx maps to assbin and
        // dae to collada.
        string formatId = option.Extension;
        if (option.Extension == "gdx")
            formatId = "assbin";
        else if (option.Extension == "dae")
            formatId = "collada";
        // Export runs with no preprocessing flags; the scene stays in m_file afterwards and is
        // released by the next createScene or by disposal.
        if (Module1.aiExportScene(scene, formatId, fileName, 0) != aiReturn.aiReturn_SUCCESS)
            throw new Exception("Assimp could not write " + fileName + ": " + Marshal.PtrToStringAnsi(Module1.aiGetErrorString()));
    }

    /// <summary>
    /// Scene material for table entry m (0: faces without a material): name, colour (diffuse),
    /// Ks and Ka, shininess, opacity (1 - transparency) and, with "Include Texture", its texture
    /// paths, relative or full as the option asks. With "Colors By Material" the diffuse colour is
    /// the Kd of the material's appearance file when it has one. Obj and dae keep one material per
    /// name, so a name already in names (an override kind, a material of a link) gets the entry
    /// number.
    /// </summary>
    private unsafe aiMaterial* createMaterial(int m, GraphicsExporter.ExportOptions option, List<string> names)
    {
        // These defaults are used as they are for entry 0: name "NO-M", grey 0.5 diffuse, zero Ks
        // and Ka, zero shininess and full opacity.
        string name = "NO-M";
        XYZ color = new XYZ(0.5, 0.5, 0.5);
        XYZ KS = XYZ.Zero;
        XYZ KA = XYZ.Zero;
        double shininess = 0;
        double transparency = 0;
        List<string> textures = new List<string>();
        if (m > 0 && m <= allMaterialsName.Count)
        {
            int i = m - 1;
            name = allMaterialsName[i];
            color = allMaterialsColor[i];
            KS = allMaterialsKS[i];
            KA = allMaterialsKA[i];
            shininess = allMaterialsShininess[i];
            transparency = allMaterialsTransparency[i];
            // The appearance Kd replaces the colour only when at least one of its parts is
            // non-zero.
            if (option.ColorsOption == "Colors By Material" && (allMaterialsKD[i].X != 0 || allMaterialsKD[i].Y != 0 || allMaterialsKD[i].Z != 0))
                color = allMaterialsKD[i];
            if (option.IncludeImages == true)
                textures = option.IsRelativeTexturePath ? RawTextureImagePaths[i] : TextureImagePaths[i];
        }
        else if (m > allMaterialsName.Count)
        {
            // Entries after the first N index the allMat lists from 0; with N = 3, m = 5 gives i =
            // 1. These entries carry no textures and no Kd.
            int i = m - allMaterialsName.Count - 1;
            name = allMatName[i];
            color = allMatColor[i];
            KS = allMatKS[i];
            KA = allMatKA[i];
            shininess = allMatShininess[i];
            transparency = allMatTransparency[i];
        }
        // A repeated name gets the table number; for example a second "Brick" at entry 4 becomes
        // "Brick_4".
        if (names.Contains(name))
            name = name + "_" + m;
        names.Add(name);

        aiMaterial* material = (aiMaterial*)newNative(sizeof(aiMaterial));
        // Six fixed properties plus one per texture is exactly the number of setMaterialProperty
        // calls below, which fill the array without a bound check.
        material->mNumAllocated = (uint)(6 + textures.Count);
        material->mProperties = (aiMaterialProperty**)newNative(material->mNumAllocated * sizeof(aiMaterialProperty*));
        setMaterialProperty(material, "?mat.name", 0, 0, name);
        setMaterialProperty(material, "$clr.diffuse", (float)color.X, (float)color.Y, (float)color.Z);
        setMaterialProperty(material, "$clr.specular", (float)KS.X, (float)KS.Y, (float)KS.Z);
        setMaterialProperty(material, "$clr.ambient", (float)KA.X, (float)KA.Y, (float)KA.Z);
        setMaterialProperty(material, "$mat.shininess", (float)shininess);
        setMaterialProperty(material, "$mat.opacity", (float)(1 - transparency));
        // aiTextureType_DIFFUSE, one index per path
        for (int t = 0; t < textures.Count; t++)
            setMaterialProperty(material, "$tex.file", 1, (uint)t, textures[t]);
        return material;
    }

    /// <summary>
    /// Appends a float property (aiPTI_Float) to the material's property list.
    /// </summary>
    private static unsafe void setMaterialProperty(aiMaterial* material, string key, params float[] values)
    {
        // The floats are copied raw; three values give 12 bytes, one value gives 4.
        byte[] data = new byte[values.Length * sizeof(float)];
        Buffer.BlockCopy(values, 0, data, 0, data.Length);
        setMaterialProperty(material, key, 0, 0, aiPropertyTypeInfo.aiPTI_Float, data);
    }

    /// <summary>
    /// Appends a string property (aiPTI_String: its length, its bytes and a zero, as aiString
    /// starts).
    /// </summary>
    private static unsafe void setMaterialProperty(aiMaterial* material, string key, uint semantic, uint index, string value)
    {
        byte[] text = System.Text.Encoding.UTF8.GetBytes(value);
        // The buffer holds a 4-byte length in machine byte order, the UTF-8 bytes and a zero left
        // by array creation; "abc" gives 8 bytes.
        byte[] data = new byte[text.Length + 5];
        BitConverter.GetBytes((uint)text.Length).CopyTo(data, 0);
        text.CopyTo(data, 4);
        setMaterialProperty(material, key, semantic, index, aiPropertyTypeInfo.aiPTI_String, data);
    }

    private static unsafe void setMaterialProperty(aiMaterial* material, string key, uint semantic, uint index, aiPropertyTypeInfo type, byte[] data)
    {
        // The key is stored as an aiString, and the data is copied into its own native block,
        // which deleteScene frees together with the property.
        aiMaterialProperty* property = (aiMaterialProperty*)newNative(sizeof(aiMaterialProperty));
        setString(&property->mKey, key);
        property->mSemantic = semantic;
        property->mIndex = index;
        property->mDataLength = (uint)data.Length;
        property->mType = type;
        property->mData = (sbyte*)newNative(data.Length);
        Marshal.Copy(data, 0, (IntPtr)property->mData, data.Length);
        material->mProperties[material->mNumProperties] = property;
        material->mNumProperties++;
    }

    /// <summary>
    /// Releases the scene in the file's first slot and everything it holds.
    /// </summary>
    private unsafe void deleteScene()
    {
        aiScene* scene = *get_scene();
        // With no scene in the slot there is nothing to release, so calling this twice is
        // harmless.
        if (scene == null)
            return;
        for (uint i = 0; i < scene->mNumMeshes; i++)
        {
            aiMesh* mesh = scene->mMeshes[i];
            Marshal.FreeHGlobal((IntPtr)mesh->mVertices);
            Marshal.FreeHGlobal((IntPtr)mesh->mNormals);
            // Texture coordinates exist only for meshes given one UV per point.
            if (mesh->mTextureCoords[0] != 0)
                Marshal.FreeHGlobal(new IntPtr(mesh->mTextureCoords[0]));
            // This frees the single index block shared by all faces, reached through the first
            // face.
            Marshal.FreeHGlobal((IntPtr)mesh->mFaces[0].mIndices);
            Marshal.FreeHGlobal((IntPtr)mesh->mFaces);
            Marshal.FreeHGlobal((IntPtr)mesh);
        }
        Marshal.FreeHGlobal((IntPtr)scene->mMeshes);
        // mMaterials and mRootNode are set only by writeScene, so a scene that was never written
        // still has them null from newNative.
        if (scene->mMaterials != null)
        {
            for (uint i = 0; i < scene->mNumMaterials; i++)
            {
                aiMaterial* material = scene->mMaterials[i];
                for (uint p = 0; p < material->mNumProperties; p++)
                {
                    Marshal.FreeHGlobal((IntPtr)material->mProperties[p]->mData);
                    Marshal.FreeHGlobal((IntPtr)material->mProperties[p]);
                }
                Marshal.FreeHGlobal((IntPtr)material->mProperties);
                Marshal.FreeHGlobal((IntPtr)material);
            }
            Marshal.FreeHGlobal((IntPtr)scene->mMaterials);
        }
        if (scene->mRootNode != null)
        {
            Marshal.FreeHGlobal((IntPtr)scene->mRootNode->mMeshes);
            Marshal.FreeHGlobal((IntPtr)scene->mRootNode);
        }
        Marshal.FreeHGlobal((IntPtr)scene);
        *get_scene() = null;
        // These fields point into the freed blocks and are cleared so they no longer point into
        // freed memory.
        m_final_meshes = null;
        m_materials = null;
        m_num_materials = 0;
        root = null;
        meshCounter = 0;
    }

    /// <summary>
    /// Frees what the export allocated: the scene and the native file.
    /// </summary>
    private unsafe void releaseNative()
    {
        if (m_file != null)
        {
            // The scene goes first because get_scene reads through m_file; m_file is then set to
            // null so a second release does nothing.
            deleteScene();
            Marshal.FreeHGlobal((IntPtr)m_file);
            m_file = null;
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Native memory is released only on an explicit Dispose.
        if (disposing)
        {
            releaseNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Dispose has already released the native memory, so finalization is skipped.
        GC.SuppressFinalize(this);
    }
}
