/// <summary>
/// Frees the native scenegraph file of sgFileMgdFile: Module1.DeleteFile with bit 1 set releases
/// the scene it still holds and then the file itself.
/// </summary>
internal static class NativeModule
{
    internal static unsafe void Delete(scenegraph.File* file)
    {
        Module1.DeleteFile(file, 1);
    }
}

namespace scenegraph
{
    public partial struct File
    {
        /// <summary>
        /// Releases the scene the file holds and clears the pointer, so deleting the file
        /// afterwards frees only the file.
        /// </summary>
        public unsafe void unrefAll()
        {
            fixed (File* self = &this)
            {
                Module1.DestroyFile(self);
                Module1.DetachScene(self);
            }
        }
    }
}
