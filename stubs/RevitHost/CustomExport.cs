// Stand-in for the Revit host: the calling command of the add-in's custom-exporter path. It walks
// the model's {3D} view with CustomExporter and GraphicsExporter.ExportContext, writes a .gdx, a
// .txt and an .obj through ExportFile, and reads the .gdx and .txt back with ManagedFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using GraphicsExporter;

namespace RevitHost
{
    public static class CustomExport
    {
        public static unsafe int Run(string modelFile, string outputFolder)
        {
            Document document;
            try
            {
                document = ModelReader.Read(modelFile);
            }
            catch (ModelFormatException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            View3D view = (View3D)document.ActiveView;
            ExportContext context = new ExportContext(document, view, view, view);
            context.Options = new ExportOptions { ColorsOption = "Colors By Material", LinksOption = "Ignore revit links", IncludeImages = true };
            context.linkedDocs = new List<Document>();
            new CustomExporter(document, context).Export(view);
            context.PopulateMaterial();

            Directory.CreateDirectory(outputFolder);
            string name = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(modelFile));
            Write(context, name + ".gdx", FileTypes.EngineeringSystem_GDX);
            Write(context, name + ".txt", FileTypes.EngineeringSystem_ASCII);
            Write(context, name + ".obj", FileTypes.Industry_Foundation_Classes);

            ManagedFile file = new ManagedFile();
            Print(name + ".gdx", file.Open(name + ".gdx")->Content);
            Print(name + ".txt", file.Read_Ascii(name + ".txt")->Content);
            return 0;
        }

        private static void Write(ExportContext context, string fileName, FileTypes fileType)
        {
            context.Options.FileName = fileName;
            context.Options.FileType = fileType;
            context.ExportFile();
            Console.WriteLine("wrote " + fileName);
        }

        private static void Print(string fileName, ManagedFile read)
        {
            Console.WriteLine("read " + fileName + ": " + read.Elements.Count + " elements, " +
                read.Elements.Sum(e => e.Topologies.Sum(t => t.Points.Count)) + " points, " +
                read.Materials.Count + " materials (" + string.Join(", ", read.Materials.Select(m => m.Name)) + ")");
        }
    }
}
