// The custom-exporter path (job 6): the stand-in's CustomExporter drives ExportContext, ExportFile
// writes through ManagedFile, and ManagedFile reads the file back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using GraphicsExporter;
using RevitHost;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace GraphicsExporter.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own random folder from the
    /// constructor and loses it, with every file written inside, in Dispose.
    /// </summary>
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
            // The plinth has no material, so it falls to the default entry DM, which comes after
            // the two named materials.
            Assert.Equal(new[] { "Brick", "Concrete", "DM" }, read.Materials.Select(m => m.Name));
        }

        [Fact]
        public unsafe void What_is_written_as_text_is_read_back()
        {
            ManagedFile written = Export(ReadModel()).GetManagedFile();
            string path = Path.Combine(folder, "model.txt");
            // The first flag is false here, while the normalising test passes true to rescale the
            // points. So the coordinates are written as exported and must come back unchanged.
            written.Write_Ascii(path, false, true);
            // Read_Ascii returns a pointer, which is why the method is unsafe; the result is
            // reached through its Content.
            ManagedFile read = new ManagedFile().Read_Ascii(path)->Content;

            // Content flattens materials and topologies into strings in order. The two files
            // compare equal only when names, ids, colours, points, normals, UVs and facets all
            // match in the same order.
            Assert.Equal(Content(written), Content(read));
        }

        [Fact]
        public unsafe void Normalised_output_spans_1_around_the_origin()
        {
            string path = Path.Combine(folder, "model.txt");
            Export(ReadModel()).GetManagedFile().Write_Ascii(path, true, true);
            ManagedFile file = new ManagedFile();
            List<XYZ> points = file.Read_Ascii(path)->Content.Elements.SelectMany(e => e.Topologies.SelectMany(t => t.Points)).ToList();

            // The largest extent over the three axes must be 1, not each extent. Here x spans
            // 0..10, y 0..8 and z -1..3, so x sets the scale and y and z keep their proportions
            // below 1.
            double span = Math.Max(Math.Max(points.Max(p => p.X) - points.Min(p => p.X), points.Max(p => p.Y) - points.Min(p => p.Y)),
                                   points.Max(p => p.Z) - points.Min(p => p.Z));
            Assert.Equal(1, span, 9);
            // The centre checked is the mean of all points, not the middle of the bounding box:
            // each coordinate must average to 0.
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
            // This element stacks a Brick box under a Glass box, two solids of 6 faces each. That
            // gives the 12 single-face topologies asserted below.
            AddBoxes(document, brick, glass);

            ManagedFile read = ExportAndOpen(document);

            Assert.Equal(new[] { "Brick" }, read.Elements[0].Topologies.Select(t => t.MaterialName));
            // All six faces of the one-material box merge into one topology of 6 x 4 = 24 points.
            Assert.Equal(24, read.Elements[0].Topologies[0].Points.Count);
            Assert.Equal(12, read.Elements[1].Topologies.Count);
            Assert.Equal(new[] { "Brick", "Glass" }, read.Elements[1].Topologies.Select(t => t.MaterialName).Distinct());
        }

        [Fact]
        public void ExportFile_writes_nothing_for_a_type_it_does_not_handle()
        {
            ExportContext context = Export(ReadModel());
            string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            // Only FileType and FileName change from the export just run. With WaveFront_OBJ the
            // output folder must stay empty.
            context.Options.FileType = FileTypes.WaveFront_OBJ;
            context.Options.FileName = Path.Combine(output, "model.obj");

            context.ExportFile();

            Assert.Empty(Directory.GetFiles(output));
        }

        [Fact]
        public void Normals_under_a_translating_transform_keep_their_direction()
        {
            Document document = NewDocument("instance.rvt");
            Element element = new Element();
            element.Category = Category.GetCategory(document, BuiltInCategory.OST_GenericModel);
            element.GeometryObjects.Add(new GeometryInstance(new[] { Solid.CreateBox(XYZ.Zero, new XYZ(1, 2, 3), ElementId.InvalidElementId) },
                                                             Transform.CreateTranslation(new XYZ(10, 10, 0))));
            document.AddElement(element);
            // A pure translation of (10,10,0). Applied to points it moves them, but the normal
            // (0,0,1) must come out unchanged rather than shifted to (10,10,1).
            Custom.Transformations moved = new Custom.Transformations();
            moved.Push(Transform.CreateTranslation(new XYZ(10, 10, 0)));
            Custom.MyPolyMesh mesh = new Custom.MyPolyMesh();
            mesh.Points.Add(XYZ.Zero);
            mesh.Normals.Add(new XYZ(0, 0, 1));

            List<XYZ> normals = ExportAndOpen(document).Elements.SelectMany(e => e.Topologies.SelectMany(t => t.Normals)).ToList();

            Assert.Equal(24, normals.Count);
            // Box faces are axis-aligned, so a unit normal has one component of ±1 and the others
            // 0, and the absolute components sum to exactly 1. A normal moved by the translation
            // would fail this; for example, (10,10,1) sums to 21.
            Assert.All(normals, n => Assert.Equal(1, Math.Abs(n.X) + Math.Abs(n.Y) + Math.Abs(n.Z), 9));
            Assert.Equal("(0, 0, 1)", Custom.PolymeshTopology.Cast_Talvavia(mesh, 1, moved, "m").Normals.Single().ToString());
        }

        // A mesh-only element has no solid, so it is not exported, wherever it comes in the walk.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void An_element_without_a_solid_adds_nothing_to_the_others(bool meshFirst)
        {
            Document document = NewDocument("mesh.rvt");
            ElementId brick = Material.Create(document, "Brick");
            Element meshOnly = new Element();
            meshOnly.Category = Category.GetCategory(document, BuiltInCategory.OST_GenericModel);
            // Triangulating one face of a box gives a mesh, so this element's only geometry is a
            // mesh and it has no solid.
            meshOnly.GeometryObjects.Add(Solid.CreateBox(XYZ.Zero, new XYZ(1, 1, 1), brick).Faces.Cast<Face>().First().Triangulate());
            if (meshFirst)
                document.AddElement(meshOnly);
            AddBoxes(document, brick);
            if (!meshFirst)
                document.AddElement(meshOnly);

            ManagedFile read = ExportAndOpen(document);

            // In all there is one topology of 24 points, from the box. The mesh adds neither a
            // topology nor points, whether it comes before or after the box.
            Assert.Equal(new[] { 24 }, read.Elements.SelectMany(e => e.Topologies.Select(t => t.Points.Count)));
        }

        // Parts with one normal per facet, or none, are padded to one normal per point.
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(0)]
        public void Merged_parts_keep_one_normal_per_point(int normals)
        {
            List<Custom.PolymeshTopology> parts = new List<Custom.PolymeshTopology>();
            for (int p = 0; p < 2; p++)
            {
                Custom.PolymeshTopology part = new Custom.PolymeshTopology();
                part.Points = new List<XYZ> { XYZ.Zero, new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) };
                // The first part has one normal per point. The second has the count under test,
                // for example 1 normal for its 4 points, which Merge must pad to 4, giving 4 + 4 =
                // 8.
                part.Normals = Enumerable.Repeat(new XYZ(0, 0, 1), p == 0 ? 4 : normals).ToList();
                part.UVs = new List<UV>();
                part.Facets = new List<Custom.PolymeshFacet>();
                parts.Add(part);
            }

            Custom.PolymeshTopology merged = Custom.PolymeshTopology.Merge(parts, 1, new Custom.Transformations(), "m", 2);

            Assert.Equal(8, merged.Normals.Count);
        }

        // The grey default entry "DM" follows a textured material; the document is saved or not.
        [Theory]
        [InlineData("textures.rvt")]
        [InlineData("")]
        public void A_material_without_a_source_takes_nothing_from_the_one_before(string pathName)
        {
            // With an empty path the document has no file of its own. Brick must still get its
            // texture, and DM must still get none.
            Document document = new Document(new Application(), pathName == "" ? "" : Path.Combine(folder, pathName));
            View3D view = new View3D();
            document.AddElement(view);
            document.ActiveView = view;
            ElementId brick = Material.Create(document, "Brick");
            // A bitmap asset nested under the material's generic_diffuse property, which holds the
            // image name brick.png.
            Asset texture = new Asset("bitmap", new AssetProperty[] { new AssetPropertyString("assettype", "texture"), new AssetPropertyString("unifiedbitmap_Bitmap", "brick.png") });
            Asset asset = new Asset("Brick", new[] { new AssetProperty("generic_diffuse", texture) });
            ((Material)document.GetElement(brick)).AppearanceAssetId = document.AddElement(new AppearanceAssetElement(asset));
            AddBoxes(document, brick);
            AddBoxes(document, ElementId.InvalidElementId);

            IList<Custom.Material> materials = Export(document).GetManagedFile().Materials;

            Assert.Equal(new[] { "Brick", "DM" }, materials.Select(m => m.Name));
            Assert.Equal(new[] { "brick.png" }, materials[0].RawTextureImagePaths);
            // DM comes right after Brick, so an empty list here shows the texture paths are not
            // carried over from the entry before.
            Assert.Empty(materials[1].RawTextureImagePaths);
        }

        // A view filter colours an element only when the element passes every rule.
        [Theory]
        [InlineData(true, true, "OV-0")]
        [InlineData(false, true, "Brick")]
        [InlineData(true, false, "Brick")]
        public void A_view_filter_needs_all_its_rules_to_pass(bool first, bool second, string material)
        {
            Document document = NewDocument("filter.rvt");
            AddBoxes(document, Material.Create(document, "Brick"));
            // The override needs a fill pattern id as well as a colour, as ModelReader's category
            // overrides do; a bare element serves as the pattern.
            Element pattern = new Element();
            document.AddElement(pattern);
            ParameterFilterElement filter = new ParameterFilterElement(new[] { new ElementId(BuiltInCategory.OST_Walls) }, new List<FilterRule> { new Rule(first), new Rule(second) });
            document.AddElement(filter);
            ((View3D)document.ActiveView).SetFilterOverrides(filter.Id, new OverrideGraphicSettings().SetProjectionFillColor(new Color(0, 0, 255)).SetProjectionFillPatternId(pattern.Id));

            // When both rules pass, the wall takes the override colour as a material named OV-0 in
            // place of Brick. If either rule fails, it keeps Brick.
            Assert.Equal(new[] { material }, Export(document, "Colors By View").GetManagedFile().Materials.Select(m => m.Name));
        }

        // The specular colour of a material definition: inline, or in a named control, on any locale.
        [Theory]
        [InlineData("en-US", "\"viewport_specular\" 0.5 0.25 1", "")]
        [InlineData("de-DE", "\"viewport_specular\" 0.5 0.25 1", "")]
        [InlineData("en-US", "\"viewport_specular\" = \"m.specular_color\"", "control \"specular_color\" \"color\" 0.5 0.25 1")]
        [InlineData("en-US", "\"viewport_specular\" = \"m.specular_color2\"", "control \"specular_color2\" \"color\" 0.5 0.25 1")]
        public void The_specular_colour_is_read_from_a_material_definition(string culture, string line, string control)
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, so the de-DE case checks that 0.5 is
            // read the same whatever the current culture.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                // The control line is empty in the inline cases. In the other cases
                // viewport_specular refers to m.specular_color or m.specular_color2, and the
                // values must come from the control of that name. The second name shows the lookup
                // follows the reference rather than one fixed name.
                Assert.Equal(new[] { 0.5f, 0.25f, 1f }, new ExportContext().GetSpecular_Mi(new[] { "declare", line, control, "end" }));
            }
            finally
            {
                // Restored even when the assertion fails, so later tests run under the culture
                // they started with.
                CultureInfo.CurrentCulture = before;
            }
        }

        // Normalising points that all coincide, or none at all.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public unsafe void Normalising_a_model_without_extent_gives_points_at_the_origin(bool point)
        {
            Document document = NewDocument("point.rvt");
            Element element = new Element();
            element.Category = Category.GetCategory(document, BuiltInCategory.OST_Walls);
            if (point)
                element.GeometryObjects.Add(Solid.CreateBox(new XYZ(5, 5, 5), new XYZ(5, 5, 5), ElementId.InvalidElementId));
            document.AddElement(element);
            string path = Path.Combine(folder, "model.txt");
            Export(document).GetManagedFile().Write_Ascii(path, true, true);
            ManagedFile file = new ManagedFile();
            List<XYZ> points = file.Read_Ascii(path)->Content.Elements.SelectMany(e => e.Topologies.SelectMany(t => t.Points)).ToList();

            Assert.Equal(point ? 24 : 0, points.Count);
            Assert.All(points, p => Assert.Equal("(0, 0, 0)", p.ToString()));
        }

        /// <summary>
        /// Gives the document what ModelReader gives each document, an active 3D view, since Export
        /// casts ActiveView to View3D.
        /// </summary>
        private Document NewDocument(string name)
        {
            Document document = new Document(new Application(), Path.Combine(folder, name));
            View3D view = new View3D();
            document.AddElement(view);
            document.ActiveView = view;
            return document;
        }

        /// <summary>
        /// A filter rule whose answer is fixed when it is constructed, so a test can choose which
        /// rules pass.
        /// </summary>
        private class Rule : FilterRule
        {
            private readonly bool passes;

            public Rule(bool passes) { this.passes = passes; }

            public override bool ElementPasses(Element element) => passes;
        }

        /// <summary>
        /// Goes through ModelReader as the host does, rewriting the file in this test's own folder
        /// on each call.
        /// </summary>
        private Document ReadModel()
        {
            string path = Path.Combine(folder, "model-file.txt");
            File.WriteAllText(path, Model);
            return ModelReader.Read(path);
        }

        // As the calling command does: walk the active 3D view, then fill in the materials.
        private static ExportContext Export(Document document, string colors = "Colors By Material")
        {
            View3D view = (View3D)document.ActiveView;
            ExportContext context = new ExportContext(document, view, view, view);
            context.Options = new ExportOptions { ColorsOption = colors, LinksOption = "Ignore revit links", IncludeImages = true };
            context.linkedDocs = new List<Document>();
            new CustomExporter(document, context).Export(view);
            context.PopulateMaterial();
            return context;
        }

        /// <summary>
        /// Writes the export as GDX into the test folder and reads it back with Open. The
        /// assertions therefore see what the file holds, not what the exporter kept in memory.
        /// </summary>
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

        /// <summary>
        /// One line per material and one per topology, in order, built from each value's ToString.
        /// </summary>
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
