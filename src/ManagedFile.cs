/*
 * ManagedFile wraps a pointer to a native gff file and offers dialog-driven entry points for
 * reading and writing it. Each parameterless method shows a Windows Forms open or save dialog with
 * a single file-type filter. When the user does not confirm with OK, it returns false or a null
 * pointer. Otherwise it passes the chosen path to the overload of the same name that takes a file
 * name, and the write paths also pass the static IsNormalized and IncludeImgs flags. Releasing the
 * native file goes through ReleaseUnmanagedFile, which destroys it, frees it and clears the field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Custom;

public partial class ManagedFile
{
    /// <summary>
    /// Owned by this instance; null means there is nothing to release.
    /// </summary>
    private unsafe dorbevel.gff.file* unmanaged_file;
    /// <summary>
    /// Static, so one setting applies to every instance; both flags start true and are read at the
    /// moment each dialog-based write runs.
    /// </summary>
    public static bool IsNormalized = true;
    public static bool IncludeImgs = true;

    /// <summary>
    /// //write out the file gff
    /// </summary>
    /// <returns></returns>
    public bool Save()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "Graphical File Format (*.gff) | *.gff";
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }
        string fileName = saveFileDialog.FileName;
        return this.Save(fileName, ManagedFile.IsNormalized, ManagedFile.IncludeImgs);
    }

    public bool Write()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "Graphical File Format (*.gff) | *.gff";
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }
        string fileName = saveFileDialog.FileName;
        return this.Write(fileName, ManagedFile.IsNormalized, ManagedFile.IncludeImgs);
    }
        public unsafe dorbevel.gff.file* Open()
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = "Graphical File Format (*.gff) | *.gff";
        if (openFileDialog.ShowDialog() != DialogResult.OK)
        {
            // A cancelled dialog yields a null pointer, so callers must check it before
            // dereferencing.
            return null;
        }
        string fileName = openFileDialog.FileName;
        return this.Open(fileName);
    }

    public unsafe dorbevel.gff.file* Read_Ascii()
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = "Engineering Systems Ascii (*.txt) | *.txt";
        if (openFileDialog.ShowDialog() != DialogResult.OK)
        {
            return null;
        }
        string fileName = openFileDialog.FileName;
        return this.Read_Ascii(fileName);
    }

        public bool Write_Obj()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "Wavefront .obj (*.obj) | *.obj";
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }
        string fileName = saveFileDialog.FileName;
        return this.Write_Obj(fileName, ManagedFile.IsNormalized, ManagedFile.IncludeImgs);
    }

        public bool Write_Ascii()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "Engineering Systems Ascii .txt (*.txt) | *.txt";
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }
        string fileName = saveFileDialog.FileName;
        return this.Write_Ascii(fileName, ManagedFile.IsNormalized, ManagedFile.IncludeImgs);
    }
    public unsafe dorbevel.gff.file* get_file()
    {
        // The pointer stays owned by this instance; after ReleaseUnmanagedFile deletes it, a copy
        // returned here no longer points to a live file.
        return this.unmanaged_file;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // The native file is released on both paths: an explicit Dispose and the finalizer.
        this.ReleaseUnmanagedFile();
    }


    private unsafe void ReleaseUnmanagedFile()
    {
        dorbevel.gff.file* file = this.unmanaged_file;
        if (file == null)
        {
            return;
        }
        // Module1.DestroyGffFile runs on the file before its memory is deleted, so this order must be
        // kept; the pointer is cleared so a second release frees nothing.
        Module1.DestroyGffFile(file);
        Module1.delete(file);
        this.unmanaged_file = null;
    }
}
