// The custom-exporter path (job 6): the stand-in's CustomExporter drives ExportContext, ExportFile
// writes through ManagedFile, and ManagedFile reads the file back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using GraphicsExporter;
using RevitHost;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace GraphicsExporter.Tests
{
    public class ExportContextTests : IDisposable
    {
        // Three boxes of 6 faces x 4 points; Brick, Concrete, and "DM" for the one without material.
        private const string Model =
            "Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n" +
            "Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;10,8,0\n" +
            "Generic Models;Plinth;;;5,5,0;7,7,1\n";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ExportContextTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Export_to_gdx_then_Open_gives_back_the_models_elements_points_and_materials()
        {
            ManagedFile read = ExportAndOpen(ReadModel());

            Assert.Equal(3, read.Elements.Count);
            Assert.Equal(3 * 24, read.Elements.Sum(e => e.Topologies.Sum(t => t.Points.Count)));
            Assert.Equal(new[] { "Brick", "Concrete", "DM" }, read.Materials.Select(m => m.Name));
        }

        [Fact]
        public unsafe void What_is_written_as_text_is_read_back()
        {
            ManagedFile written = Export(ReadModel()).GetManagedFile();
            string path = Path.Combine(folder, "model.txt");
            written.Write_Ascii(path, false, true);
            ManagedFile read = new ManagedFile().Read_Ascii(path)->Content;

            Assert.Equal(Content(written), Content(read));
        }

        [Fact]
        public unsafe void Normalised_output_spans_1_around_the_origin()
        {
            string path = Path.Combine(folder, "model.txt");
            Export(ReadModel()).GetManagedFile().Write_Ascii(path, true, true);
            ManagedFile file = new ManagedFile();
            List<XYZ> points = file.Read_Ascii(path)->Content.Elements.SelectMany(e => e.Topologies.SelectMany(t => t.Points)).ToList();

            double span = Math.Max(Math.Max(points.Max(p => p.X) - points.Min(p => p.X), points.Max(p => p.Y) - points.Min(p => p.Y)),
                                   points.Max(p => p.Z) - points.Min(p => p.Z));
            Assert.Equal(1, span, 9);
            Assert.Equal(0, points.Average(p => p.X), 9);
            Assert.Equal(0, points.Average(p => p.Y), 9);
            Assert.Equal(0, points.Average(p => p.Z), 9);
        }

        [Fact]
        public void A_single_material_element_is_one_topology_a_multi_material_element_one_per_face()
        {
            Document document = new Document(new Application(), Path.Combine(folder, "materials.rvt"));
            View3D view = new View3D();
            document.AddElement(view);
            document.ActiveView = view;
            ElementId brick = Material.Create(document, "Brick");
            ElementId glass = Material.Create(document, "Glass");
            AddBoxes(document, brick);
            AddBoxes(document, brick, glass);

            ManagedFile read = ExportAndOpen(document);

            Assert.Equal(new[] { "Brick" }, read.Elements[0].Topologies.Select(t => t.MaterialName));
            Assert.Equal(24, read.Elements[0].Topologies[0].Points.Count);
            Assert.Equal(12, read.Elements[1].Topologies.Count);
            Assert.Equal(new[] { "Brick", "Glass" }, read.Elements[1].Topologies.Select(t => t.MaterialName).Distinct());
        }

        [Fact]
        public void ExportFile_writes_nothing_for_a_type_it_does_not_handle()
        {
            ExportContext context = Export(ReadModel());
            string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            context.Options.FileType = FileTypes.WaveFront_OBJ;
            context.Options.FileName = Path.Combine(output, "model.obj");

            context.ExportFile();

            Assert.Empty(Directory.GetFiles(output));
        }

        private Document ReadModel()
        {
            string path = Path.Combine(folder, "model-file.txt");
            File.WriteAllText(path, Model);
            return ModelReader.Read(path);
        }

        // As the calling command does: walk the active 3D view, then fill in the materials.
        private static ExportContext Export(Document document)
        {
            View3D view = (View3D)document.ActiveView;
            ExportContext context = new ExportContext(document, view, view, view);
            context.Options = new ExportOptions { ColorsOption = "Colors By Material", LinksOption = "Ignore revit links", IncludeImages = true };
            context.linkedDocs = new List<Document>();
            new CustomExporter(document, context).Export(view);
            context.PopulateMaterial();
            return context;
        }

        private unsafe ManagedFile ExportAndOpen(Document document)
        {
            ExportContext context = Export(document);
            context.Options.FileType = FileTypes.EngineeringSystem_GDX;
            context.Options.FileName = Path.Combine(folder, "model.gdx");
            context.ExportFile();
            ManagedFile file = new ManagedFile();
            return file.Open(context.Options.FileName)->Content;
        }

        // One element made of one box per material, stacked.
        private static void AddBoxes(Document document, params ElementId[] materials)
        {
            Element element = new Element();
            element.Category = Category.GetCategory(document, BuiltInCategory.OST_Walls);
            for (int i = 0; i < materials.Length; i++)
                element.GeometryObjects.Add(Solid.CreateBox(new XYZ(0, 0, i), new XYZ(1, 1, i + 1), materials[i]));
            document.AddElement(element);
        }

        private static List<string> Content(ManagedFile file)
        {
            List<string> lines = file.Materials.Select(m => m.Name + " " + m.Id + " " + m.Color + " " + m.Shininess + " " + m.Transparency).ToList();
            foreach (Custom.Element element in file.Elements)
                foreach (Custom.PolymeshTopology t in element.Topologies)
                    lines.Add(element.Id + " " + t.MaterialName + " " + string.Join(" ", t.Points) + " " + string.Join(" ", t.Normals) + " " +
                              string.Join(" ", t.UVs) + " " + string.Join(" ", t.Facets.Select(f => f.V1 + "," + f.V2 + "," + f.V3)));
            return lines;
        }
    }
}
