// Assimp's types (assimp/scene.h, mesh.h, material.h, types.h) as the decompiled code names them.
// The ones the export fills (aiScene, aiMesh, aiFace, aiNode, aiMaterial, aiMaterialProperty,
// aiString, aiVector3D) have the layout of Assimp 5.2.5 (ai_real = float), field offsets as the
// headers give them on LP64 (arm64 and x86-64 alike). Pointers to types the export leaves empty
// are void*.
using System.Runtime.InteropServices;

/// <summary>
/// Explicit offsets with a fixed Size make this view cover the same bytes as the native struct: an
/// 8-byte pointer and two uints give 8 + 4 + 4 = 16. A wrong Size or offset would shift every field
/// read through an aiMaterial* and every step through an array of them.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct aiMaterial
{
    /// <summary>
    /// Points to an array of mNumProperties property pointers. In Assimp, mNumAllocated is that
    /// array's capacity, so mNumProperties may not exceed it.
    /// </summary>
    [FieldOffset(0)] public aiMaterialProperty** mProperties;
    [FieldOffset(8)] public uint mNumProperties;
    [FieldOffset(12)] public uint mNumAllocated;
}

/// <summary>
/// The offsets trace as follows: aiString mKey takes 0 to 1027, the three uints sit at 1028, 1032
/// and 1036, and the 4-byte enum sits at 1040. Four padding bytes then put the pointer mData
/// 8-aligned at 1048, and it ends at 1056.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 1056)]
public unsafe struct aiMaterialProperty
{
    [FieldOffset(0)] public aiString mKey;
    [FieldOffset(1028)] public uint mSemantic;
    [FieldOffset(1032)] public uint mIndex;
    [FieldOffset(1036)] public uint mDataLength;
    /// <summary>
    /// A C# enum is int-backed by default, so this field takes 4 bytes, as the C enum does.
    /// </summary>
    [FieldOffset(1040)] public aiPropertyTypeInfo mType;
    /// <summary>
    /// Holds mDataLength bytes whose meaning mType gives.
    /// </summary>
    [FieldOffset(1048)] public sbyte* mData;
}

// MAXLEN is 1024; data holds length bytes and a terminating zero.
[StructLayout(LayoutKind.Explicit, Size = 1028)]
public unsafe struct aiString
{
    [FieldOffset(0)] public uint length;
    [FieldOffset(4)] public fixed byte data[1024];
}

[StructLayout(LayoutKind.Explicit, Size = 1168)]
public unsafe struct aiScene
{
    [FieldOffset(0)] public uint mFlags;
    [FieldOffset(8)] public aiNode* mRootNode;
    [FieldOffset(16)] public uint mNumMeshes;
    [FieldOffset(24)] public aiMesh** mMeshes;
    [FieldOffset(32)] public uint mNumMaterials;
    [FieldOffset(40)] public aiMaterial** mMaterials;
    [FieldOffset(48)] public uint mNumAnimations;
    [FieldOffset(56)] public void** mAnimations;
    [FieldOffset(64)] public uint mNumTextures;
    [FieldOffset(72)] public void** mTextures;
    [FieldOffset(80)] public uint mNumLights;
    [FieldOffset(88)] public void** mLights;
    [FieldOffset(96)] public uint mNumCameras;
    [FieldOffset(104)] public void** mCameras;
    [FieldOffset(112)] public void* mMetaData;
    [FieldOffset(120)] public aiString mName;
    [FieldOffset(1160)] public void* mPrivate;
}

public struct aiVertexWeight { }

[StructLayout(LayoutKind.Explicit, Size = 1320)]
public unsafe struct aiMesh
{
    [FieldOffset(0)] public uint mPrimitiveTypes;
    [FieldOffset(4)] public uint mNumVertices;
    [FieldOffset(8)] public uint mNumFaces;
    [FieldOffset(16)] public aiVector3D* mVertices;
    [FieldOffset(24)] public aiVector3D* mNormals;
    [FieldOffset(32)] public aiVector3D* mTangents;
    [FieldOffset(40)] public aiVector3D* mBitangents;
    // aiColor4D* mColors[AI_MAX_NUMBER_OF_COLOR_SETS = 8]
    [FieldOffset(48)] public fixed long mColors[8];
    // aiVector3D* mTextureCoords[AI_MAX_NUMBER_OF_TEXTURECOORDS = 8]
    [FieldOffset(112)] public fixed long mTextureCoords[8];
    /// <summary>
    /// A fixed buffer cannot hold pointers, so mColors and mTextureCoords keep their 8 native
    /// pointers each as longs, which must be cast to pointers to be followed. 48 + 8x8 = 112 and
    /// 112 + 8x8 = 176 place them, and these 8 uints fill 176 to 207.
    /// </summary>
    [FieldOffset(176)] public fixed uint mNumUVComponents[8];
    [FieldOffset(208)] public aiFace* mFaces;
    [FieldOffset(216)] public uint mNumBones;
    [FieldOffset(224)] public void** mBones;
    /// <summary>
    /// Index into aiScene.mMaterials.
    /// </summary>
    [FieldOffset(232)] public uint mMaterialIndex;
    /// <summary>
    /// mName runs from 236 to 1263, so mNumAnimMeshes starts at 1264.
    /// </summary>
    [FieldOffset(236)] public aiString mName;
    [FieldOffset(1264)] public uint mNumAnimMeshes;
    [FieldOffset(1272)] public void** mAnimMeshes;
    [FieldOffset(1280)] public uint mMethod;
    // aiAABB: mMin, mMax
    [FieldOffset(1284)] public fixed float mAABB[6];
    /// <summary>
    /// The AABB's 6 floats end at 1284 + 24 = 1308. Four padding bytes bring this pointer to 1312,
    /// and 1312 + 8 gives the Size 1320.
    /// </summary>
    [FieldOffset(1312)] public aiString** mTextureCoordsNames;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct aiFace
{
    [FieldOffset(0)] public uint mNumIndices;
    /// <summary>
    /// Four padding bytes after mNumIndices make this pointer 8-aligned. It points to mNumIndices
    /// vertex indices.
    /// </summary>
    [FieldOffset(8)] public uint* mIndices;
}

[StructLayout(LayoutKind.Explicit, Size = 1144)]
public unsafe struct aiNode
{
    [FieldOffset(0)] public aiString mName;
    // aiMatrix4x4, row-major a1..a4, b1..b4, c1..c4, d1..d4
    [FieldOffset(1028)] public fixed float mTransformation[16];
    /// <summary>
    /// The 16 floats of mTransformation fill 1028 to 1091, and padding up to 1096 aligns this
    /// pointer.
    /// </summary>
    [FieldOffset(1096)] public aiNode* mParent;
    [FieldOffset(1104)] public uint mNumChildren;
    [FieldOffset(1112)] public aiNode** mChildren;
    [FieldOffset(1120)] public uint mNumMeshes;
    /// <summary>
    /// Indices into aiScene.mMeshes, mNumMeshes of them.
    /// </summary>
    [FieldOffset(1128)] public uint* mMeshes;
    [FieldOffset(1136)] public void* mMetaData;
}

/// <summary>
/// Three sequential floats give 12 bytes, the stride for stepping through mVertices and mNormals.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct aiVector3D
{
    public float x;
    public float y;
    public float z;
}

[StructLayout(LayoutKind.Sequential)]
public struct aiColor3D
{
    public float r;
    public float g;
    public float b;
}

public enum aiReturn
{
    aiReturn_SUCCESS = 0,
    aiReturn_FAILURE = -1,
    aiReturn_OUTOFMEMORY = -3
}

public enum aiPropertyTypeInfo
{
    aiPTI_Float = 1,
    aiPTI_Double = 2,
    aiPTI_String = 3,
    aiPTI_Integer = 4,
    aiPTI_Buffer = 5
}
