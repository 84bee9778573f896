namespace GraphicsExporter
{
    /// <summary>
    /// The first five follow the order of the dialog's format list (see GetFileType).
    /// </summary>
    public enum FileTypes
    {
        EngineeringSystem_GDX,
        WaveFront_OBJ,
        Collada,
        Stereolithography,
        Stanford_Polygon_Library,
        EngineeringSystem_ASCII,
        Industry_Foundation_Classes
    }
}
