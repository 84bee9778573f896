internal partial class Module1
{
    /// <summary>
    /// Binds the aiString overload of aiMaterial::AddProperty by its mangled C++ name, with the
    /// material passed first as the this pointer. The float and aiColor3D overloads of
    /// AddMaterialProperty below do not use this entry. They go through AddBinaryProperty with a
    /// computed byte size.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZN10aiMaterial11AddPropertyEPK8aiStringPKcjj")]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged |
                                                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe aiReturn AddMaterialProperty(aiMaterial* material, aiString* value, sbyte* key, uint type, uint index);

    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="free", SetLastError=true)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged	)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void delete(void* pointer);

    /// <summary>
    /// The char overload writes into a CdNode. The three-argument wrapper further down fills the
    /// codecvt argument from itz(), so callers pass only the range from..fromEnd and the target.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged |
                                                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ConvertPathString(char* from, char* fromEnd, CdNode* to, std.codecvt* codecvt);

    /// <summary>
    /// The sbyte overload writes into a DfHandle. Its three-argument wrapper also takes the codecvt
    /// argument from itz().
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged |
                                                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ConvertPathString(sbyte* from, sbyte* fromEnd, DfHandle* to, std.codecvt* codecvt);

    // C library. operator new and delete of the native side are malloc and free, so a block from
    // @new or malloc is released by delete or free.
    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="memmove")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* memmove(void* _Dst, void* _Src, ulong _Size);

    /// <summary>
    /// fgetc returns the next byte as a value 0..255 widened to int, or -1 at end of file or on
    /// error. ReadByte depends on that single -1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="fgetc")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int fgetc(_iobuf* _File);

    /// <summary>
    /// fputc returns the byte written, as an unsigned value, or -1 on failure. WriteByte tests only
    /// for -1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="fputc")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int fputc(int _Ch, _iobuf* _File);

    /// <summary>
    /// ungetc pushes one byte back so the next fgetc returns it. It returns -1 if the push fails,
    /// which UnreadByte turns into false.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="ungetc")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int ungetc(int _Ch, _iobuf* _File);

    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="malloc")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* @new(ulong size);

    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="malloc")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void* malloc(ulong size);

    /// <summary>
    /// Under the C standard, free of a null pointer does nothing. delete above reaches the same
    /// function.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="free")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void free(void* pointer);

    /// <summary>
    /// GetWideCharLength calls this with a null output buffer and a size of zero. In that mode it
    /// returns the number of UTF-16 units the input would need and writes nothing.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="MultiByteToWideChar")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe int MultiByteToWideChar(uint CodePage, uint dwFlags, sbyte* lpMultiByteStr, int cbMultiByte, char* lpWideCharStr, int cchWideChar);

    // Assimp: the C API and the exported aiMaterial/aiScene members (this pointer first).
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="aiGetMaterialString")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe aiReturn aiGetMaterialString(aiMaterial* pMat, sbyte* pKey, uint type, uint index, aiString* pOut);

    /// <summary>
    /// The two string parameters use default marshaling, so each is passed as a null-terminated
    /// ANSI copy for the length of the call. On a failing aiReturn, the message can be read through
    /// aiGetErrorString.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="aiExportScene")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe aiReturn aiExportScene(aiScene* pScene, string pFormatId, string pFileName, uint pPreprocessing);

    /// <summary>
    /// Declared as IntPtr instead of string so the marshaler does not try to free the returned
    /// buffer. Marshal.PtrToStringAnsi turns it into a managed string.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="aiGetErrorString")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern System.IntPtr aiGetErrorString();

    /// <summary>
    /// Binds the mangled aiMaterial::AddBinaryProperty. pSizeInBytes counts bytes and pType tags
    /// the element type. The float and aiColor3D overloads of AddMaterialProperty compute the size
    /// before calling it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZN10aiMaterial17AddBinaryPropertyEPKvjPKcjj18aiPropertyTypeInfo")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe aiReturn AddBinaryProperty(aiMaterial* self, void* pInput, uint pSizeInBytes, sbyte* pKey, uint type, uint index, aiPropertyTypeInfo pType);

    /// <summary>
    /// D1 is the complete-object destructor. It runs on the scene but does not release the aiScene
    /// block itself, which DeleteAiScene frees separately when flag bit 0 is set.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libassimp.so.5", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZN7aiSceneD1Ev")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void DestroyAiScene(aiScene* self);

    // C++ runtime.
    [System.Runtime.InteropServices.DllImport("libstdc++.so.6", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZNSt15__exception_ptr13exception_ptrC1ERKS0_")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void __ExceptionPtrCopy(std.exception_ptr* self, std.exception_ptr* _Rhs);

    /// <summary>
    /// D2 is the base-object destructor of std::exception. Every Destroy*Error wrapper below casts
    /// its exception to std::exception and ends here, leaving the exception's memory allocated.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libstdc++.so.6", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZNSt9exceptionD2Ev")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void DestroyException(std.exception* self);

    /// <summary>
    /// Raises a native std::bad_alloc through the C++ runtime.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libstdc++.so.6", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl,
                                              EntryPoint="_ZSt17__throw_bad_allocv")]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ThrowBadAlloc();

    // Inline Assimp, boost and standard-library code and the project's own native code were compiled
    // into the native part of the original GraphicsExporter.dll; no library exports them and this
    // build does not rebuild them. Only glue that nothing calls uses them.
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ffz(aiString* self, CdNode* str);

    /// <summary>
    /// Both InitPosixCategory and InitErrnoCategory read itx, so posix_category and errno_ecat end
    /// up holding the same pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe boost.system.error_category* itx();

    /// <summary>
    /// Only InitNativeCategory reads ity.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe boost.system.error_category* ity();

    /// <summary>
    /// Both three-argument ConvertPathString wrappers call itz again on every conversion to get
    /// their codecvt argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.codecvt* itz();

    /// <summary>
    /// Returns a one-byte bool. CheckPath calls it with a null error_code pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool iua(boost.filesystem.path* p, boost.system.error_code* ec);

    /// <summary>
    /// ReleaseSharedCount passes the counter address as a ulong and calls this only when that
    /// address is nonzero.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fje(ulong countedBase);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gfp(boost.exception_detail.ExceptionInfoHandle* self, boost.exception_detail.error_info_container* c);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void ftn(std.CdNode* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Built, ulong _Newsize);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fth(std.CdNode* self, std.CdNode* _Right);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.CdNode* ftj(std.CdNode* self, std.CdNode* _Right, ulong _Roff, ulong _Count);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.CdNode* fti(std.CdNode* self, std.CdNode* _Right, ulong _Roff, ulong _Count);

    /// <summary>
    /// DestroyPath and DestroyPathIterator call fua, each with _Built true and _Newsize 0, after
    /// casting their object to DfHandle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fua(std.DfHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Built, ulong _Newsize);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe std.DfHandle* ftx(std.DfHandle* self, std.DfHandle* _Right, ulong _Roff, ulong _Count);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fuk(std.NativeBlock10* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fup(std.NativeBlock11* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fut(std.NativeBlock01* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fvd(std.NativeBlock07* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fvk(std.NativeBlock06* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fvr(std.NativeBlock05* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fvy(std.NativeBlock03* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fwf(std.NativeBlock04* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fwv(std.NativeBlock09* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fwk(std.NativeBlock09* self, std.NativeBlock09* _Right);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gly(std.NativeHandleBase* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gmh(std.NativeRefBase* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gmn(std.NativeSpanBase* self);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gdc(std.NativeBlock08* self);

    /// <summary>
    /// AppendVector reaches flt after reinterpreting an esys.gff.file pointer as a NativeBlock07 at
    /// the same address.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void flt(std.NativeBlock07* self, glm.CfHandle* _Val);

    /// <summary>
    /// gcd is the step DeleteNativeBlock12 runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gcd(std.NativeBlock12* self);

    /// <summary>
    /// gdq is the step DeleteMeshBuffer runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void gdq(std.MeshBuffer* self);

    /// <summary>
    /// fcp is the step DeleteGffFile runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fcp(esys.gff.file* self);

    /// <summary>
    /// fgu is the step DeleteGdxFile runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fgu(es.gdxFile* self);

    /// <summary>
    /// fdn is the first call in both ConstructMesh overloads and in AssignMesh.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fdn(scenegraph.Mesh* self);

    /// <summary>
    /// fdo is only called right after fdn on the same self pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fdo(scenegraph.Mesh* self, scenegraph.Mesh* other);

    /// <summary>
    /// fdh is the step DeleteMesh runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fdh(scenegraph.Mesh* self);

    /// <summary>
    /// ConstructChild calls feq on self and returns self.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void feq(scenegraph.Child* self);

    /// <summary>
    /// fek is the step DeleteChild runs before the optional free.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fek(scenegraph.Child* self);

    /// <summary>
    /// AddChild forwards to jvf unchanged.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void jvf(scenegraph.Child* self, scenegraph.Child* child);

    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe scenegraph.Scene* fev(scenegraph.Scene* self, scenegraph.Scene* other);

    /// <summary>
    /// ConstructScene calls fff on self and returns self.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void fff(scenegraph.Scene* self);

    /// <summary>
    /// few runs on a Scene just before its block is freed in DestroyFile, SetScene and DeleteScene.
    /// In DeleteScene the free depends on flag bit 0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void few(scenegraph.Scene* self);

    /// <summary>
    /// AddMesh forwards to jvg unchanged.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GraphicsExporter.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static extern unsafe void jvg(scenegraph.Scene* self, scenegraph.Mesh* mesh);

    /// <summary>
    /// Each of these three statics stays null until its Init method below has run.
    /// </summary>
    internal static unsafe boost.system.error_category* posix_category;
    /// <summary>
    /// Filled from itx like posix_category, so CategoriesEqual-style pointer comparison treats the
    /// two as the same category.
    /// </summary>
    internal static unsafe boost.system.error_category* errno_ecat;
    internal static unsafe boost.system.error_category* native_ecat;

    internal static double abs(double _X)
    {
        return System.Math.Abs(_X);
    }

    /// <summary>
    /// The int exponent widens to double before Math.Pow. For example, pow(2.0, -2) gives 0.25 and
    /// pow(0.0, -1) gives positive infinity.
    /// </summary>
    internal static double pow(double _X, int _Y)
    {
        return PowerDouble(_X, _Y);
    }

    internal static double PowerDouble(double _X, int _Y)
    {
        return System.Math.Pow(_X, _Y);
    }

    /// <summary>
    /// _N counts UTF-16 units, not bytes, and is doubled because each char is two bytes, so _N = 3
    /// moves 6 bytes. memmove allows the ranges to overlap, and _S1 is returned.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
    {
        return (char*)(memmove(_S1, _S2, (_N * 2)));
    }

    /// <summary>
    /// 1.17549435E-38f is the smallest positive normalized float. It is much larger than
    /// float.Epsilon, which in .NET is the smallest subnormal value.
    /// </summary>
    internal static float FloatMin()
    {
        return 1.17549435E-38f;
    }

    internal static float FloatMax()
    {
        return System.Single.MaxValue;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        // Runs the exception_ptr copy-constructor entry in place on self, then returns self so the
        // assignment can be chained.
        __ExceptionPtrCopy(self, _Rhs);
        return (self);
    }

    /// <summary>
    /// Placement form: allocates nothing and returns _Where, so a Construct* wrapper can run on
    /// storage the caller already holds. The two-argument delete below likewise releases nothing.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* place)
    {
    }

    internal static unsafe char* MoveWideChars(char* _First1, char* _First2, ulong _Count)
    {
        // A zero count returns _First1 without calling memmove. Otherwise the count is in UTF-16
        // units and scaled to bytes, so _Count = 4 moves 8 bytes, and overlapping ranges are
        // allowed.
        return ((_Count == 0) ? _First1 : ((char*)(memmove(_First1, _First2, (_Count * 2)))));
    }

    internal static unsafe void AssignWideChar(char* _Left, char* _Right)
    {
        *_Left = *_Right;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool WideCharsEqual(char* _Left, char* _Right)
    {
        return (*_Left == *_Right);
    }

    internal static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        // Same rule as MoveWideChars, but the count is already in bytes, so _Count = 4 moves 4
        // bytes. Zero returns _First1 untouched.
        return ((_Count == 0) ? _First1 : ((sbyte*)(memmove(_First1, _First2, _Count))));
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CharsEqual(sbyte* _Left, sbyte* _Right)
    {
        return (*_Left == *_Right);
    }

    internal static unsafe sbyte IntToChar(int* _Meta)
    {
        // Keeps only the low 8 bits as a signed byte. For example, 65 gives 65, 255 gives -1 and
        // 256 gives 0.
        return ((sbyte)(*_Meta));
    }

    internal static unsafe int CharToInt(sbyte* _Ch)
    {
        // The cast goes through byte, so the result is always 0..255. The sbyte -1 yields 255,
        // never the -1 that Eof returns, so a real 0xFF byte is not taken for end of stream.
        return (byte)(*_Ch);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IntTypesEqual(int* _Left, int* _Right)
    {
        return (*_Left == *_Right);
    }

    internal static unsafe int NotEof(int* _Meta)
    {
        int value;
        // Maps the end-of-stream value -1 to 0 and returns any other value unchanged, so 65 stays
        // 65. The result therefore never equals Eof().
        return (((value = *_Meta) == -1) ? 0 : value);
    }

    internal static int Eof()
    {
        return -1;
    }

    internal static unsafe void AdoptIterator(std._Iterator_base0* self, void* parent)
    {
    }

    internal static unsafe void ReleaseIterator(std._Iterator_base12* self)
    {
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe std.fz* AssignFz(std.fz* self, std.fz* other)
    {
        return (self);
    }

    internal static unsafe void DestroyRuntimeError(std.runtime_error* self)
    {
        // Each Destroy*Error wrapper casts its exception to std::exception and runs only the D2
        // destructor. The memory holding the exception is not released here.
        DestroyException((std.exception*)(self));
    }

    internal static unsafe void DestroyOverflowError(std.overflow_error* self)
    {
        DestroyException((std.exception*)(self));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CategoriesEqual(std.error_category* self, std.error_category* _Right)
    {
        // Compares addresses, so two categories are equal only when both pointers name the same
        // object, whatever their contents.
        return (self == _Right);
    }

    internal static unsafe int ErrorCodeValue(std.error_code* self)
    {
        // Reads the first int of the error_code as its value. ErrorConditionValue and
        // BoostErrorCodeValue read offset 0 the same way.
        return *(int*)(self);
    }

    internal static unsafe int ErrorConditionValue(std.error_condition* self)
    {
        return *(int*)(self);
    }

    internal static unsafe void DestroySystemError(std.system_error* self)
    {
        DestroyException((std.exception*)(self));
    }

    internal static unsafe void DestroyIosFailure(std.ios_base.failure* self)
    {
        DestroyException((std.exception*)(self));
    }

    /// <summary>
    /// Stores ind in the first 8 bytes of the item as a signed long. Values above long.MaxValue
    /// come out negative, so 2^63 is stored as long.MinValue.
    /// </summary>
    internal static unsafe void SetItemIndex(GffItem* self, ulong ind)
    {
        *(long*)(self) = ((long)(ind));
    }

    internal static unsafe void AppendVector(esys.gff.file* self, CfHandle* vec)
    {
        // Reinterprets the gff file pointer as a NativeBlock07 at the same address and passes vec
        // through to flt.
        flt((NativeBlock07*)(self), vec);
    }

    /// <summary>
    /// Does nothing, and DeleteFace below likewise only frees the block.
    /// </summary>
    internal static unsafe void DestroyFace(scenegraph.Face* self)
    {
    }

    internal static unsafe scenegraph.Mesh* AssignMesh(scenegraph.Mesh* self, scenegraph.Mesh* other)
    {
        // AssignMesh and the two-argument ConstructMesh make the same two calls in the same order,
        // fdn on self and then fdo with the other mesh. Neither checks whether self and other are
        // the same pointer.
        fdn(self);
        fdo(self, other);
        return (self);
    }

    internal static unsafe scenegraph.Mesh* ConstructMesh(scenegraph.Mesh* self)
    {
        fdn(self);
        return (self);
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe scenegraph.Mesh* ConstructMesh(scenegraph.Mesh* self, scenegraph.Mesh* mesh)
    {
        fdn(self);
        fdo(self, mesh);
        return (self);
    }

    internal static unsafe scenegraph.Child* ConstructChild(scenegraph.Child* self)
    {
        feq(self);
        return (self);
    }

    internal static unsafe void AddChild(scenegraph.Child* self, scenegraph.Child* child)
    {
        jvf(self, child);
    }

    internal static unsafe scenegraph.Scene* CloneScene(scenegraph.Scene* self, scenegraph.Scene* other)
    {
        // 72 bytes is the block size used for a Scene wherever one is created here. Because the
        // block comes from malloc, it may be null, in which case fev is skipped and null is
        // returned.
        scenegraph.Scene* scene = (scenegraph.Scene*)(@new(72));
        bool constructed = false;
        scenegraph.Scene* result;

        try
        {
            // If fev throws, constructed stays false and the finally block frees the block before
            // the exception continues. On success, the caller owns the returned scene and must
            // release it with DeleteScene or hand it to a File.
            result = (scene == null) ? null : fev(scene, other);
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(scene);
            }
        }

        return result;
    }

    internal static unsafe scenegraph.Scene* ConstructScene(scenegraph.Scene* self)
    {
        fff(self);
        return (self);
    }

    internal static unsafe void AddMesh(scenegraph.Scene* self, scenegraph.Mesh* mesh)
    {
        jvg(self, mesh);
    }

    /// <summary>
    /// Always runs fek, then frees the block only when bit 0 of flags is set. flags = 1 destroys
    /// and frees; flags = 0 destroys in place and leaves the memory to its owner. The same address
    /// is returned either way, even after it has been freed.
    /// </summary>
    internal static unsafe void* DeleteChild(scenegraph.Child* self, uint flags)
    {
        fek(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }
        return (self);
    }

    /// <summary>
    /// A File is one 8-byte slot holding a Scene pointer or 0. The default constructor writes 0,
    /// meaning the file holds no scene.
    /// </summary>
    internal static unsafe scenegraph.File* ConstructFile(scenegraph.File* self)
    {
        *(long*)(self) = 0;
        return (self);
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe scenegraph.File* ConstructFile(scenegraph.File* self, scenegraph.File* file)
    {
        *(long*)(self) = 0;
        // Reads the source file's slot. A null slot leaves the new file empty and allocates
        // nothing.
        scenegraph.Scene* source = (scenegraph.Scene*)(*(long*)(file));
        if (source != null)
        {
            // The copy is built only when the source file holds a scene, and the new file holds it.
            // A throwing construction frees the 72-byte block in finally.
            scenegraph.Scene* scene = (scenegraph.Scene*)(@new(72));
            bool constructed = false;

            try
            {
                // If @new returned null, fev is skipped, constructed still becomes true, and the
                // slot is then written with that null, so the new file ends up empty.
                if (scene != null)
                {
                    fev(scene, source);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(scene);
                }
            }
            *(long*)(self) = (long)(scene);
        }

        return (self);
    }

    internal static unsafe void DestroyFile(scenegraph.File* self)
    {
        scenegraph.Scene* scene;
        // Destroys the held scene with few and frees its block. An empty slot does nothing. The
        // slot keeps the freed address afterwards.
        if (((scene = (scenegraph.Scene*)((*(long*)(self)))) != null))
        {
            few(scene);
            delete(scene);
        }
    }

    internal static unsafe scenegraph.Scene* GetScene(scenegraph.File* self)
    {
        // Returns the held pointer without giving up ownership. The file still frees that scene in
        // DestroyFile, DeleteFile or the next SetScene.
        return ((scenegraph.Scene*)(*(long*)(self)));
    }

    internal static unsafe void SetScene(scenegraph.File* self, scenegraph.Scene* scene)
    {
        scenegraph.Scene* current;
        // The current scene is destroyed and freed before the new pointer is stored, and the file
        // then owns scene. Passing the pointer the file already holds frees it and stores the
        // freed address.
        if (((current = (scenegraph.Scene*)((*(long*)(self)))) != null))
        {
            few(current);
            delete(current);
        }

        *(long*)(self) = ((long)(scene));
    }

    /// <summary>
    /// Clears the slot without freeing anything. Whoever obtained the pointer through GetScene then
    /// has to release it, for example with DeleteScene and flags 1.
    /// </summary>
    internal static unsafe void DetachScene(scenegraph.File* self)
    {
        *(long*)(self) = 0;
    }

    internal static unsafe void* DeleteScene(scenegraph.Scene* self, uint flags)
    {
        // Same flag rule as DeleteChild: few always runs, and the block is freed only on bit 0.
        few(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReadByte(sbyte* _Byte, _iobuf* _File)
    {
        int value;
        // A -1 from fgetc returns false and leaves *_Byte untouched. Any other value is narrowed
        // into *_Byte, and comparing *_Byte with itself is always true. So byte 0xFF is stored as
        // -1 and the call returns true.
        return (((value = fgetc(_File)) == -1) ? false : ((*_Byte = ((sbyte)(value))) == *_Byte));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool WriteByte(sbyte _Byte, _iobuf* _File)
    {
        // The sbyte widens with its sign, so a -1 byte is passed as -1. fputc writes its low 8
        // bits as 0xFF and returns 255, and only a -1 result counts as failure.
        return !((fputc(_Byte, _File) == -1));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool UnreadByte(sbyte* _Byte, _iobuf* _File)
    {
        // The cast to byte turns sbyte -1 into 255 before ungetc. Pushing back a 0xFF byte is
        // therefore not taken as pushing end of file, which ungetc refuses.
        return !((ungetc((byte)(*_Byte), _File) == -1));
    }

    internal static unsafe aiString* ConstructAiString(aiString* self, CdNode* pString)
    {
        ffz(self, pString);
        return (self);
    }

    internal static unsafe aiVertexWeight* ConstructVertexWeight(aiVertexWeight* self)
    {
        return (self);
    }

    internal static unsafe aiReturn GetMaterialString(aiMaterial* self, sbyte* pKey, uint type, uint idx, aiString* pOut)
    {
        // Member-style wrapper: self becomes pMat and the other arguments keep their order and
        // values.
        return aiGetMaterialString(self, pKey, type, idx, pOut);
    }

    internal static unsafe aiReturn AddMaterialProperty(aiMaterial* self, float* pInput, uint pNumValues, sbyte* pKey, uint type,
                                        uint index)
    {
        // The size is four bytes per float, so pNumValues = 3 gives 12 bytes. The multiplication
        // is done in uint and, in an unchecked context, wraps past uint.MaxValue.
        return AddBinaryProperty(self, pInput, ((uint)((pNumValues * 4))), pKey, type, index, aiPropertyTypeInfo.aiPTI_Float);
    }

    internal static unsafe aiReturn AddMaterialProperty(aiMaterial* self, aiColor3D* pInput, uint pNumValues, sbyte* pKey, uint type,
                                        uint index)
    {
        // Each aiColor3D is three floats, 12 bytes, and is stored tagged as float data. Two colors
        // give 24 bytes.
        return AddBinaryProperty(self, pInput, ((uint)((pNumValues * 12))), pKey, type, index, aiPropertyTypeInfo.aiPTI_Float);
    }

    internal static unsafe void* DeleteAiScene(aiScene* self, uint flags)
    {
        // The complete destructor runs first. The block itself goes to free only on bit 0, so an
        // aiScene passed with flags 1 must have come from malloc or @new.
        DestroyAiScene(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe void* DeleteNativeBlock12(NativeBlock12* self, uint flags)
    {
        // gcd always runs, and the NativeBlock12 is freed only when flags has bit 0 set.
        gcd(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe ulong GetWideCharLength(sbyte* _str, ulong _count)
    {
        // Checked first because the count is narrowed to int for MultiByteToWideChar. A larger
        // value would otherwise turn into a wrong or negative length.
        if ((_count > int.MaxValue))
        {
            throw new System.ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }

        ulong length;
        // A null output buffer with size 0 asks only for the needed length in UTF-16 units, and no
        // characters are written.
        int converted = MultiByteToWideChar(3, 0, _str, (int)(_count), null, 0);
        // A result of 0 counts as failure only when there was input. An empty input legitimately
        // needs 0 units.
        if ((((length = ((ulong)(converted))) == 0) && (_count != 0)))
        {
            throw new System.ArgumentException(
                "Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings.");
        }

        // One unit is added for a terminating null. Five ASCII bytes give 5 + 1 = 6, and _count =
        // 0 gives 1.
        return (length + 1);
    }

    internal static unsafe void DestroyVector3D(Custom.Vector3D* self)
    {
    }

    internal static unsafe void* DeleteGffFile(esys.gff.file* self, uint flags)
    {
        // fcp always runs, and the gff file is freed only when flags has bit 0 set.
        fcp(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe void* DeleteFile(scenegraph.File* self, uint flags)
    {
        // DestroyFile first releases the held scene, if any. The 8-byte File itself is freed only
        // on bit 0.
        DestroyFile(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe void* DeleteFace(scenegraph.Face* self, uint flags)
    {
        // No destructor step runs, so flags = 0 makes this a no-op that just returns self.
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe void* DeleteMesh(scenegraph.Mesh* self, uint flags)
    {
        // fdh always runs, and the mesh is freed only when flags has bit 0 set.
        fdh(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool AreEqual(System.IComparable _Left, System.IComparable _Right)
    {
        // CompareTo is called on _Left, so a null _Left throws NullReferenceException. Whether a
        // null or differently typed _Right is accepted depends on that type's CompareTo.
        return ((_Left.CompareTo(_Right) == 0));
    }

    internal static unsafe void* DeleteMeshBuffer(MeshBuffer* self, uint flags)
    {
        // gdq always runs, and the MeshBuffer is freed only when flags has bit 0 set.
        gdq(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe void* DeleteGdxFile(es.gdxFile* self, uint flags)
    {
        // fgu always runs, and the gdx file is freed only when flags has bit 0 set.
        fgu(self);
        if (((flags & 1) != 0))
        {
            delete(self);
        }

        return (self);
    }

    internal static unsafe std._Ignore* ConstructIgnore(std._Ignore* self)
    {
        return (self);
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe std.gz* AssignGz(std.gz* self, std.gz* other)
    {
        return (self);
    }

    internal static unsafe void InitPosixCategory()
    {
        posix_category = itx();
    }

    internal static unsafe void InitErrnoCategory()
    {
        errno_ecat = itx();
    }

    internal static unsafe void InitNativeCategory()
    {
        native_ecat = ity();
    }

    internal static unsafe int BoostErrorCodeValue(boost.system.error_code* self)
    {
        return *(int*)(self);
    }

    internal static unsafe void ReleaseSharedCount(boost.detail.shared_count* self)
    {
        // The first 8 bytes hold the counter's address. A shared_count with 0 there makes this a
        // no-op, so fje is never called with zero.
        ulong counter = (ulong)((*(long*)(self)));
        if ((counter != 0))
        {
            fje(counter);
        }
    }

    internal static unsafe void DestroyBadWeakPtr(boost.bad_weak_ptr* self)
    {
        DestroyException((std.exception*)(self));
    }

    internal static unsafe void DestroyPath(boost.filesystem.path* self)
    {
        // Paths and path iterators are both cast to DfHandle and passed to fua with true and 0, in
        // the same way.
        fua((DfHandle*)(self), true, 0);
    }

    internal static unsafe void DestroyPathIterator(boost.filesystem.path.iterator* self)
    {
        fua((DfHandle*)(self), true, 0);
    }

    internal static unsafe void ConvertPathString(sbyte* from, sbyte* from_end, DfHandle* to)
    {
        ConvertPathString(from, from_end, to, itz());
    }

    internal static unsafe void ConvertPathString(char* from, char* from_end, CdNode* to)
    {
        ConvertPathString(from, from_end, to, itz());
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CheckPath(boost.filesystem.path* p)
    {
        // The default of a pointer type is null, so iua is given no error_code object to fill.
        return iua(p, default(boost.system.error_code*));
    }

    /// <summary>
    /// Collects the open documents that are loaded as Revit links of doc. A match needs each
    /// document's PathName to equal the link type's absolute external path in user-visible form, as
    /// an exact, case-sensitive string comparison.
    /// </summary>
    internal static global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Document> GetLinkedDocuments(global::Autodesk.Revit.DB.DocumentSet docs, global::Autodesk.Revit.DB.Document doc)
    {
        // Collect all RevitLinkTypes in the document.
        global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Element> allRevitLinks = new global::Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(global::Autodesk.Revit.DB.RevitLinkType)).ToElements();
        // No link types yields null rather than an empty list. Link types that match no open
        // document yield an empty list, so callers have to handle both results.
        if (0 >= allRevitLinks.Count)
        {
            return null;
        }
        global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Document> linkedDocument = new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Document>();
        // Work grows with the number of link types times the number of documents times the list
        // length. A document referenced by several link types is still added only once.
        foreach (global::Autodesk.Revit.DB.RevitLinkType rlt in allRevitLinks)
        {
            foreach (global::Autodesk.Revit.DB.Document d in docs)
            {
                if (d.PathName == global::Autodesk.Revit.DB.ModelPathUtils.ConvertModelPathToUserVisiblePath(rlt.GetExternalFileReference().
                                                                                                         GetAbsolutePath()))
                {
                    // The inner scan stops at the first entry that is the same object as d, so
                    // matchFound is true exactly when d is already in the list.
                    bool matchFound = false;
                    foreach (global::Autodesk.Revit.DB.Document ld in linkedDocument)
                    {
                        matchFound = object.ReferenceEquals(ld, d);
                        if (true == matchFound)
                        {
                            break;
                        }
                    }
                    if (false == matchFound)
                    {
                        linkedDocument.Add(d);
                    }
                }
            }
        }
        return linkedDocument;
    }

    /// <summary>
    /// Same matching as the two-argument overload, but the collector only sees link types visible
    /// in the view whose Id viewName supplies.
    /// </summary>
    internal static global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Document> GetLinkedDocuments(global::Autodesk.Revit.DB.DocumentSet docs, global::Autodesk.Revit.DB.Document doc, global::Autodesk.Revit.DB.View3D viewName)
    {
        // Collect all RevitLinkTypes in the given view.
        global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Element> allRevitLinks =
                new global::Autodesk.Revit.DB.FilteredElementCollector(doc, viewName.Id).
                    OfClass(typeof(global::Autodesk.Revit.DB.RevitLinkType)).ToElements();
        // As above, no link types in the view gives null, while unmatched link types give an empty
        // list.
        if (0 >= allRevitLinks.Count)
        {
            return null;
        }
        global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Document> linkedDocument = new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Document>();
        foreach (global::Autodesk.Revit.DB.RevitLinkType rlt in allRevitLinks)
        {
            foreach (global::Autodesk.Revit.DB.Document d in docs)
            {
                if (d.PathName == global::Autodesk.Revit.DB.ModelPathUtils.ConvertModelPathToUserVisiblePath(rlt.GetExternalFileReference().
                                                                                                         GetAbsolutePath()))
                {
                    bool matchFound = false;
                    foreach (global::Autodesk.Revit.DB.Document ld in linkedDocument)
                    {
                        matchFound = object.ReferenceEquals(ld, d);
                        if (true == matchFound)
                        {
                            break;
                        }
                    }
                    if (false == matchFound)
                    {
                        linkedDocument.Add(d);
                    }
                }
            }
        }
        return linkedDocument;
    }

    /// <summary>
    /// Counts the link instances in MainDoc whose Name equals Doc_Link.Title exactly. The list is
    /// filled only so that its Count can be returned.
    /// </summary>
    internal static int GetLinkInstances_Count(global::Autodesk.Revit.DB.Document Doc_Link, global::Autodesk.Revit.DB.Document MainDoc)
    {
        global::System.Collections.Generic.List<global::Autodesk.Revit.DB.RevitLinkInstance> LinkInstances =
                new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.RevitLinkInstance>();
        global::Autodesk.Revit.DB.FilteredElementCollector col = new global::Autodesk.Revit.DB.FilteredElementCollector(MainDoc);


        col = col.OfClass(typeof(global::Autodesk.Revit.DB.RevitLinkInstance));
        foreach (global::Autodesk.Revit.DB.RevitLinkInstance linkInstance in col)
        {
            if (linkInstance.Name == Doc_Link.Title)
            {
                LinkInstances.Add(linkInstance);
            }
        }
        return LinkInstances.Count;
    }

    internal static global::Autodesk.Revit.DB.View3D GetValid3DView(global::Autodesk.Revit.DB.FilteredElementCollector filteredCol3d)
    {
        global::Autodesk.Revit.DB.View3D view = null;
        // Returns the first view that is not a template. If every element is a template, the last
        // one seen is returned; an empty collector returns null. Each element is cast to View3D,
        // so any other element type throws InvalidCastException.
        foreach (global::Autodesk.Revit.DB.Element el in filteredCol3d)
        {
            view = (global::Autodesk.Revit.DB.View3D)el;
            if (!view.IsTemplate)
            {
                break;
            }
        }
        return view;
    }

    internal static global::System.Collections.Generic.List<string> getDocumentCategoriesNames(global::Autodesk.Revit.DB.Document doc)
    {
        // Builds a new list of 79 fixed English category names, in this order, on every call, so
        // callers may change the returned list without affecting later calls.
        global::System.Collections.Generic.List<string> categoryName = new global::System.Collections.Generic.List<string>();
        categoryName.Add("Air Terminals");
        categoryName.Add("Areas");
        categoryName.Add("Assemblies");
        categoryName.Add("Cable Tray Fittings");
        categoryName.Add("Cable Trays");
        categoryName.Add("Casework");
        categoryName.Add("Ceilings");
        categoryName.Add("Columns");
        categoryName.Add("Communication Devices");
        categoryName.Add("Conduit Fittings");
        categoryName.Add("Conduits");
        categoryName.Add("Curtain Systems");
        categoryName.Add("Curtain Grids");
        categoryName.Add("Curtain Panels");
        categoryName.Add("Curtain Wall Mullions");
        categoryName.Add("Data Devices");
        categoryName.Add("Doors");
        categoryName.Add("Duct Accessories");
        categoryName.Add("Duct Fittings");
        categoryName.Add("Duct Insulations");
        categoryName.Add("Duct Linings");
        categoryName.Add("Ducts");
        categoryName.Add("Electrical Equipment");
        categoryName.Add("Electrical Fixtures");
        categoryName.Add("Entourage");
        categoryName.Add("Fire Alarm Devices");
        categoryName.Add("Flex Ducts");
        categoryName.Add("Flex Pipes");
        categoryName.Add("Floors");
        categoryName.Add("Slab Edge");
        categoryName.Add("Interior Edges");
        categoryName.Add("Furniture");
        categoryName.Add("Furniture Systems");
        categoryName.Add("Generic Models");
        categoryName.Add("Lighting Devices");
        categoryName.Add("Lighting Fixtures");
        categoryName.Add("Mass");
        categoryName.Add("Mechanical Equipment");
        categoryName.Add("Nurse Call Devices");
        categoryName.Add("Parts");
        categoryName.Add("Pipe Accessories");
        categoryName.Add("Pipe Fittings");
        categoryName.Add("Pipe Insulations");
        categoryName.Add("Pipes");
        categoryName.Add("Planting");
        categoryName.Add("Plumbing Fixtures");
        categoryName.Add("Railings");
        categoryName.Add("Ramps");
        categoryName.Add("Roads");
        categoryName.Add("Roofs");
        categoryName.Add("Security Devices");
        categoryName.Add("Shaft Openings");
        categoryName.Add("Site");
        categoryName.Add("Spaces");
        categoryName.Add("Specialty Equipment");
        categoryName.Add("Sprinklers");
        categoryName.Add("Stairs");
        categoryName.Add("Structural Area Reinforcement");
        categoryName.Add("Structural Columns");
        categoryName.Add("Structural Connections");
        categoryName.Add("Structural Fabric Areas");
        categoryName.Add("Structural Fabric Reinforcement");
        categoryName.Add("Structural Foundations");
        categoryName.Add("Structural Framing");
        categoryName.Add("Structural Path Reinforcement");
        categoryName.Add("Structural Rebar");
        categoryName.Add("Structural Stiffeners");
        categoryName.Add("Telephone Devices");
        categoryName.Add("Topography");
        categoryName.Add("Walls");
        categoryName.Add("Windows");
        categoryName.Add("Cornices");
        categoryName.Add("Fascia");
        categoryName.Add("Gutter");
        categoryName.Add("Roof Soffit");
        categoryName.Add("Parking");
        categoryName.Add("Rooms");
        categoryName.Add("Levels");
        categoryName.Add("Grids");
        return categoryName;
    }

    internal static string setLogfilePath(string fileName)
    {
        int dotIndex;
        int length = fileName.Length;
        string logPath = "";

        // Everything from the last dot on is cut and LOG.txt is appended, so model.rvt gives
        // modelLOG.txt and a.b.ifc gives a.bLOG.txt. With no dot at all, dotIndex is -1 and Remove
        // throws ArgumentOutOfRangeException.
        dotIndex = fileName.LastIndexOf(".");
        fileName = fileName.Remove(dotIndex, (length - dotIndex));

        logPath = (fileName + "LOG.txt");
        return logPath;
    }

    /// <summary>
    /// Destructor of the gff file record of ManagedFile: frees the handle to the content read
    /// back. The record's own memory is freed afterwards by delete.
    /// </summary>
    internal static unsafe void DestroyGffFile(dorbevel.gff.file* self)
    {
        // FromIntPtr rebuilds the GCHandle from the stored IntPtr, and Free releases it so the
        // runtime can reclaim the content. A content value of zero makes FromIntPtr throw
        // InvalidOperationException.
        System.Runtime.InteropServices.GCHandle.FromIntPtr(self->content).Free();
    }
}
