using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace GraphicsExporter
{
    public partial class ExportContext : IExportContext
    {
        /// <summary>
        /// Ends the walk. The caller then runs PopulateMaterial and ExportFile.
        /// </summary>
        public virtual void Finish()
        {
        }

        /// <summary>
        /// Hands ManagedFile what the export collected: every element, each nested one listed
        /// after its parent, and the materials.
        /// </summary>
        public ManagedFile GetManagedFile()
        {
            ManagedFile file = new ManagedFile();
            file.Elements = new List<Custom.Element>();
            AddElements(Elements, file.Elements);
            file.Materials = Materials;
            return file;
        }

        private static void AddElements(IList<Custom.Element> elements, IList<Custom.Element> to)
        {
            foreach (Custom.Element element in elements)
            {
                to.Add(element);
                AddElements(element.NestedElms, to);
            }
        }
    }
}
