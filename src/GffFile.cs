using System;
using System.Runtime.InteropServices;

namespace dorbevel.gff
{
    /// <summary>
    /// The native gff file record that ManagedFile.Open and ManagedFile.Read_Ascii return and keep
    /// in unmanaged_file. It is allocated with Module1.@new and holds a handle to the ManagedFile
    /// with the elements and materials read back; Module1.DestroyGffFile frees the handle,
    /// Module1.delete the record.
    /// </summary>
    public struct @file
    {
        public IntPtr content;

        public ManagedFile Content
        {
            get { return (ManagedFile)GCHandle.FromIntPtr(content).Target; }
        }
    }
}
