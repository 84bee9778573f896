// Native (C++) types of the product's unmanaged half, as the decompiled code names them. The
// managed code only ever holds pointers to them and reads their memory through casts, so each is
// an empty struct. The unmanaged code behind them is not part of this build.

// Module1.cs has no using directives and names these unqualified; they are the same types as the
// qualified std/glm names of Module1.CategoriesAndGlue.cs.
global using CdNode = std.CdNode;
global using DfHandle = std.DfHandle;
global using CfHandle = glm.CfHandle;
global using NativeBlock07 = std.NativeBlock07;
global using NativeBlock12 = std.NativeBlock12;
global using MeshBuffer = std.MeshBuffer;

/// <summary>
/// Being empty, each of these has a C# sizeof of 1, so a typed pointer to one steps a single byte
/// on ++ or indexing. Reaching native fields means casting to byte* or another type and adding the
/// offset.
/// </summary>
public struct _iobuf { }
public struct GffItem { }
// In the global namespace so that it does not clash with Autodesk.Revit.DB.ViewSet.
public struct ViewSet { }

namespace std
{
    public struct _Ignore { }
    public struct _Iterator_base0 { }
    public struct _Iterator_base12 { }
    public struct CdAllocator { }
    public struct CdAllocatorChecked { }
    /// <summary>
    /// This is the target of the global CdNode alias, so renaming or moving it means changing that
    /// alias line too. The same holds for DfHandle, MeshBuffer, NativeBlock07, NativeBlock12 and
    /// glm.CfHandle.
    /// </summary>
    public struct CdNode { }
    public struct CfAllocator { }
    public struct CfAllocatorChecked { }
    public struct CharAllocator { }
    public struct CharPtrAllocator { }
    public struct CsTraits { }
    public struct CuTraits { }
    public struct CvTraits { }
    public struct CxTraits { }
    public struct DfHandle { }
    public struct EhPointer { }
    public struct EjHolder { }
    public struct HeadRef { }
    public struct IjAllocator { }
    public struct IjAllocatorChecked { }
    public struct JcAllocator { }
    public struct JdNode { }
    public struct JeAllocator { }
    public struct JfNode { }
    public struct JlTag { }
    public struct JnNode { }
    public struct JoHandle { }
    public struct JrNode { }
    public struct JsHandle { }
    public struct LnAllocator { }
    public struct LpComparable { }
    public struct MeshBuffer { }
    public struct MmAllocator { }
    public struct NativeAnchor { }
    public struct NativeBlock { }
    public struct NativeBlock01 { }
    public struct NativeBlock03 { }
    public struct NativeBlock04 { }
    public struct NativeBlock05 { }
    public struct NativeBlock06 { }
    public struct NativeBlock07 { }
    public struct NativeBlock08 { }
    public struct NativeBlock09 { }
    public struct NativeBlock10 { }
    public struct NativeBlock11 { }
    public struct NativeBlock12 { }
    public struct NativeBlock13 { }
    public struct NativeCell { }
    public struct NativeCodeSource { }
    public struct NativeCollateBase { }
    public struct NativeCollateSource { }
    public struct NativeCursor { }
    public struct NativeFacetSource { }
    public struct NativeHandle { }
    public struct NativeHandleBase { }
    public struct NativeHandleSource { }
    public struct NativeKey { }
    public struct NativeLabel { }
    public struct NativeLocaleSource { }
    public struct NativeNumPutSource { }
    public struct NativeOwnedBlockKv { }
    public struct NativeOwnedBlockKw { }
    public struct NativeOwnedBlockKx { }
    public struct NativeOwnedBlockKy { }
    public struct NativeOwnedBlockKz { }
    public struct NativeOwnedBlockLa { }
    public struct NativeOwnedBlockLb { }
    public struct NativeOwnedBlockLc { }
    public struct NativeOwnedBlockLd { }
    public struct NativeOwnedBlockLe { }
    public struct NativeOwnedBlockLf { }
    public struct NativeOwnedBlockLg { }
    public struct NativeOwnedBlockLh { }
    public struct NativeOwnedBlockLi { }
    public struct NativeOwnedBlockLj { }
    public struct NativeOwnedBlockLk { }
    public struct NativeOwnedBlockLl { }
    public struct NativeOwnedBlockLm { }
    public struct NativePair { }
    public struct NativeRef { }
    public struct NativeRefBase { }
    public struct NativeSlot { }
    public struct NativeSpanBase { }
    public struct NativeString { }
    public struct NativeViewSource { }
    /// <summary>
    /// std.error_category and std.error_code are distinct types from boost.system.error_category
    /// and boost.system.error_code. A pointer to one converts to the other only through an explicit
    /// cast.
    /// </summary>
    public struct error_category { }
    public struct error_code { }
    public struct error_condition { }
    public struct exception { }
    public struct exception_ptr { }
    public struct fz { }
    public struct codecvt { }
    public struct gz { }
    public struct overflow_error { }
    public struct runtime_error { }
    public struct system_error { }

    /// <summary>
    /// failure is nested, so it is named std.ios_base.failure.
    /// </summary>
    public struct ios_base
    {
        public struct failure { }
    }
}

namespace boost
{
    public struct bad_weak_ptr { }
    public struct FilesystemErrorSource { }
}

namespace boost.detail
{
    public struct shared_count { }
}

namespace boost.system
{
    public struct error_category { }
    public struct error_code { }
}

namespace boost.exception_detail
{
    public struct error_info_container { }
    public struct ExceptionInfoHandle { }
}

namespace boost.filesystem
{
    /// <summary>
    /// FilesystemErrorImpl is nested, so it is named
    /// boost.filesystem.filesystem_error.FilesystemErrorImpl; the same holds for path.iterator.
    /// </summary>
    public struct filesystem_error
    {
        public struct FilesystemErrorImpl { }
    }

    public struct path
    {
        public struct iterator { }
    }
}

namespace msclr.interop.details
{
    public struct DetailsBuffer { }
    public struct DetailsBytes { }
}

namespace glm
{
    public struct CfHandle { }
    public struct CkHandle { }
}

namespace es
{
    public struct gdxFile { }
    public struct gdxParameterDefinition { }
    public struct Grids { }
    public struct TextureData { }
}

namespace esys.gff
{
    /// <summary>
    /// The @ escapes file, a contextual keyword for file-local types since C# 11. This empty type
    /// is distinct from dorbevel.gff.@file, which carries the content handle.
    /// </summary>
    public struct @file { }
}

namespace scenegraph
{
    /// <summary>
    /// scenegraph.File is declared partial just below and gains unrefAll from its other
    /// declaration. Having no fields, it is still reached only through pointers.
    /// </summary>
    public struct Child { }
    public struct Face { }
    public partial struct File { }
    public struct Mesh { }
    public struct Scene { }
}

namespace Custom
{
    /// <summary>
    /// ManagedFile.Formats.cs imports Custom, so Vector3D is in scope there by its short name.
    /// </summary>
    public struct Vector3D { }
}

// GraphicsCommon and WindowsFormsControlLibrary1 are the namespaces of the product's other
// assemblies that gdxFileManaged.ElementMaterialsAndBounds.cs and
// gdxFileManaged.MeshMaterialsAndViewOverrides.cs import; nothing from them is used.
namespace GraphicsCommon
{
    /// <summary>
    /// A namespace exists only when something is declared in it, so this one member lets a using
    /// directive for the namespace compile. Being internal keeps it out of the assembly's public
    /// types.
    /// </summary>
    internal struct Placeholder { }
}

namespace WindowsFormsControlLibrary1
{
    internal struct Placeholder { }
}
