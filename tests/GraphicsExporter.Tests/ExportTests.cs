// The export (job 2) and every choice of the export dialog and of the filtering window (job 3): the
// command runs on a stand-in document read from a model text, the test plays the user in the
// export dialog (and sets what the filtering window sets), and Assimp reads the written files back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using DataExchangeKitAddin;
using GraphicsExporter;
using RevitHost;
using Xunit;

namespace GraphicsExporter.Tests
{
    /// <summary>
    /// Every test runs on a fresh instance, so each gets its own temporary folder from the
    /// constructor, and Dispose removes it with everything written there. The class is unsafe
    /// because Assimp's imported scene is walked through native pointers (aiScene, aiMesh,
    /// aiVector3D) rather than copied into managed objects.
    /// </summary>
    public unsafe class ExportTests : IDisposable
    {
        // Three boxes (12 triangles, 24 corners with their own normals each) of three materials.
        private const string Model =
            "Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n" +
            "Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;10,8,0\n" +
            "Doors;Single-Flush;Oak;150,111,51;4,-0.1,0;5,0.6,2\n";

        /// <summary>
        /// Assimp merges vertices only when their position and their normal both match. A box's 8
        /// corners each meet 3 faces with different normals, so a box reads back as 24 vertices,
        /// not 8.
        /// </summary>
        private const uint aiProcess_JoinIdenticalVertices = 0x2;

        /// <summary>
        /// Import asserts that the returned scene is not null before walking it. Every scene it
        /// returns must be handed back to aiReleaseImport.
        /// </summary>
        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern aiScene* aiImportFile(string file, uint flags);

        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern void aiReleaseImport(aiScene* scene);

        /// <summary>
        /// Import passes a buffer of four floats (red, green, blue, alpha) and reads only the first
        /// three. The key selects the material colour, for example "$clr.diffuse". Type and index
        /// stay 0 because no texture slot is asked for.
        /// </summary>
        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern aiReturn aiGetMaterialColor(aiMaterial* material, string key, uint type, uint index, float* color);

        /// <summary>
        /// Random folder under the temp path that holds model.txt, link.txt, texture and .mi files
        /// and every exported file. The links test lists the *.obj files in it, so nothing else may
        /// write .obj files here.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ExportTests()
        {
            // Created before any test body runs, because Read and Export write into it straight
            // away.
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive delete, so exports, linked models and texture folders all go with the
            // folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void The_obj_file_holds_the_models_boxes_in_their_material_colours()
        {
            // Default dialog choices with format index 1, whose .mtl file the texture tests read
            // beside the exported file.
            Imported file = Import(Export(Read(Model)));

            // 3 boxes of 12 triangles each give 36 faces.
            Assert.Equal(3 * 12, file.Faces);
            // 3 boxes × 24 joined vertices = 72.
            Assert.Equal(3 * 24, file.Vertices);
            // Import sorts the colours as strings: 128/255 = 0.502, 150/255 = 0.588 and 180/255 =
            // 0.706, so concrete, oak, brick is the expected order.
            Assert.Equal(new[] { Colour(128, 128, 128), Colour(150, 111, 51), Colour(180, 60, 40) }, file.Colours);
        }

        // The column's side (36 facets of 10 degrees by default), as a face of its solid or as a mesh of that
        // face: every corner's normal points away from the axis, within a quarter facet (for the
        // mesh, the mean of the triangles around the corner is a sixth of a facet off).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void The_normals_of_a_cylinders_side_point_away_from_its_axis(bool mesh)
        {
            // An empty model, so the column is the only element with geometry.
            Document document = Read("");
            AddColumn(document);
            // GeometryObjects is changed in place, so replacing its first entry changes what the
            // export reads for this element.
            IList<GeometryObject> geometry = Named(document, "Column").GeometryObjects;
            if (mesh)
                geometry[0] = ((Solid)geometry[0]).Faces.Cast<Face>().First().Triangulate();

            // Normalize stays off so the exported coordinates keep the axis at x 2, y 10 that the
            // check below uses.
            string path = Export(document, dialog => Find<CheckBox>(dialog, "cbNormalize").Checked = false);

            // π/72 is 2.5 degrees, a quarter of a 10-degree facet.
            Assert.Equal(0, NormalsNotAwayFromTheAxis(path, 2, 10, Math.PI / 72));
        }

        // Two elements (no category) gathered ("all", by either gathering) into the same lists:
        // each a box's faces, then a mesh (a face of another box). Every triangle points at its own
        // corners, so each point is used.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Solids_and_meshes_gathered_into_the_same_lists_keep_their_own_corners(bool dataExchangeKit)
        {
            // The first face of a unit box at z 2..3, triangulated: 4 corners and 2 triangles.
            Mesh mesh = Solid.CreateBox(new XYZ(0, 0, 2), new XYZ(1, 1, 3), ElementId.InvalidElementId).Faces.Cast<Face>().First().Triangulate();
            // A unit box at the origin adds 24 points, 4 for each of its 6 faces.
            List<Solid> solids = new List<Solid> { Solid.CreateBox(XYZ.Zero, new XYZ(1, 1, 1), ElementId.InvalidElementId) };
            List<XYZ> points = new List<XYZ>(), normals = new List<XYZ>();
            List<int> facetV1 = new List<int>(), facetV2 = new List<int>(), facetV3 = new List<int>();
            ExportOptions option = new ExportOptions { ColorsOption = "Colors By Material" };
            // Static switch read by the gathering class, set before the instance is built. Other
            // tests set it too, so each test sets it itself.
            gdxFileManaged.defaultGeometry = true;
            // Calling the gathering twice with the same lists plays two elements. The second
            // call's indices are correct only if they are offset past the 28 points the first call
            // left in the lists.
            using (gdxFileManaged gdx = new gdxFileManaged())
                for (int i = 0; i < 2; i++)
                    if (dataExchangeKit)
                        gdx.get_aiMeshData(new Element(), solids, points, facetV1, facetV2, facetV3, normals, new List<UV>(), option, -1,
                                           ElementId.InvalidElementId, false, -1, new List<int>(), new List<Mesh> { mesh }, "all");
                    else
                        gdx.get_aiMeshData(new Element(), solids, points, facetV1, facetV2, facetV3, normals, new List<UV>(), option, -1,
                                           ElementId.InvalidElementId, false, 0, -1, new List<int>(), new List<Mesh> { mesh }, "all",
                                           new List<Transform> { Transform.Identity }, new List<Transform> { Transform.Identity });

            // Each call adds the box's 24 points and the mesh's 4: 2 × 28 = 56.
            Assert.Equal(2 * (24 + 4), points.Count);
            // The distinct indices of all three corner lists must be exactly 0..55. An index that
            // is missing or out of range, such as one not offset on the second call, makes the
            // sequences differ.
            Assert.Equal(Enumerable.Range(0, points.Count), facetV1.Concat(facetV2).Concat(facetV3).Distinct().OrderBy(i => i));
        }

        // The DataExchangeKit gathering of the column's side (a mesh of 36 facets), as a face of its
        // solid or as that mesh, gives normals as the export does (see the test above).
        [Theory]
        [InlineData("solid")]
        [InlineData("mesh")]
        public void Gathered_the_normals_of_a_cylinders_side_point_away_from_its_axis(string geometryName)
        {
            // Radius 1, height 5, axis upright through (2, 10), as in AddColumn.
            Solid column = Solid.CreateCylinder(new XYZ(2, 10, 0), 1, 5, ElementId.InvalidElementId);
            List<XYZ> points = new List<XYZ>(), normals = new List<XYZ>();
            gdxFileManaged.defaultGeometry = true;
            using (gdxFileManaged gdx = new gdxFileManaged())
                gdx.get_aiMeshData(new Element(), new List<Solid> { column }, points, new List<int>(), new List<int>(), new List<int>(), normals, new List<UV>(),
                                   new ExportOptions { ColorsOption = "Colors By Material" }, -1, ElementId.InvalidElementId, false, -1, new List<int>(),
                                   new List<Mesh> { column.Faces.Cast<Face>().First().Triangulate() }, geometryName);

            // Without this, an empty result would pass the check below with a count of 0.
            Assert.NotEmpty(points);
            // points and normals are parallel lists, so normals[i] belongs to points[i].
            Assert.Equal(0, Enumerable.Range(0, points.Count).Count(i => NotAwayFromTheAxis(points[i], normals[i], 2, 10, Math.PI / 72)));
        }

        // The vertices of the file's meshes whose normal is not away from the axis (below).
        private static int NormalsNotAwayFromTheAxis(string path, double x, double y, double angle)
        {
            // Joined vertices again, so every distinct position and normal pair is checked once.
            aiScene* scene = aiImportFile(path, aiProcess_JoinIdenticalVertices);
            int wrong = 0;
            // The side and both ends can land in separate meshes. Every mesh is checked, and the
            // ends drop out in NotAwayFromTheAxis.
            for (int i = 0; i < scene->mNumMeshes; i++)
            {
                aiMesh* mesh = scene->mMeshes[i];
                for (int v = 0; v < mesh->mNumVertices; v++)
                {
                    // The normal is read at the vertex's own index, so the file must carry vertex
                    // normals.
                    aiVector3D p = mesh->mVertices[v], n = mesh->mNormals[v];
                    if (NotAwayFromTheAxis(new XYZ(p.x, p.y, p.z), new XYZ(n.x, n.y, n.z), x, y, angle))
                        wrong++;
                }
            }
            aiReleaseImport(scene);
            return wrong;
        }

        // Whether the normal at p is about level (the side, not the ends) and further than the
        // angle from the direction from the upright axis through (x, y) to p.
        private static bool NotAwayFromTheAxis(XYZ p, XYZ n, double x, double y, double angle)
        {
            // The horizontal offset from the axis to p.
            double dx = p.X - x, dy = p.Y - y;
            // Normals with |Z| at 0.5 or more belong to the ends and are never counted. For a unit
            // normal, the dot product over the radial length is the cosine of its turn from the
            // outward radius. A radial normal gives 1, which is not below cos 2.5° ≈ 0.99905, so
            // it passes. An inward normal gives −1 and is counted. A point on the axis divides by
            // zero, gives NaN, and is not counted.
            return Math.Abs(n.Z) < 0.5 && (n.X * dx + n.Y * dy) / Math.Sqrt(dx * dx + dy * dy) < Math.Cos(angle);
        }

        [Theory]
        [InlineData(0, "ASSIMP.binary-dump.")]
        [InlineData(2, "<COLLADA")]
        [InlineData(3, "solid")]
        [InlineData(4, "ply")]
        public void Each_file_type_is_written_in_its_format(int format, string mark)
        {
            // The format is the index in cbExtensions, and Export builds the file name from the
            // extension that type has.
            string path = Export(Read(Model), null, format);

            // The marks are the headers of Assimp's binary dump, a COLLADA document, ASCII STL and
            // PLY. ReadAllText finds them even in a binary file because the header is plain ASCII.
            Assert.Contains(mark, File.ReadAllText(path));
            // Whatever the format, Assimp reads back the same 36 triangles.
            Assert.Equal(3 * 12, Import(path).Faces);
        }

        [Fact]
        public void An_empty_model_gives_a_file_without_geometry()
        {
            // No element at all, yet the command must succeed and still write a file.
            string path = Export(Read(""));

            Assert.True(File.Exists(path));
            // Import only asserts that the scene is not null, so an empty but readable file
            // passes.
            Assert.Equal(0, Import(path).Faces);
        }

        // A family instance at (10,0,0) whose symbol places a box through an instance at (0,20,0).
        [Fact]
        public void Nested_instances_are_placed_by_the_transforms_of_all_their_enclosing_instances()
        {
            Document document = Read("");
            // Doors category with type "Single-Flush", so it is gathered as a family instance.
            Element family = new Element { Category = Category.GetCategory(document, BuiltInCategory.OST_Doors), TypeName = "Single-Flush" };
            // The inner instance moves its box 20 in y; the outer one moves everything 10 in x.
            GeometryInstance inner = new GeometryInstance(new[] { Solid.CreateBox(XYZ.Zero, new XYZ(1, 2, 3), ElementId.InvalidElementId) },
                                                          Transform.CreateTranslation(new XYZ(0, 20, 0)));
            family.GeometryObjects.Add(new GeometryInstance(new[] { inner }, Transform.CreateTranslation(new XYZ(10, 0, 0))));
            document.AddElement(family);

            // Without normalizing, the box must land at (10, 20, 0)–(11, 22, 3), which needs both
            // translations applied.
            Imported file = Import(Export(document, dialog => Find<CheckBox>(dialog, "cbNormalize").Checked = false));

            // Boxes are rounded to 3 decimals and printed in the invariant culture, so whole
            // numbers print without decimals.
            Assert.Equal(new[] { "10 20 0 11 22 3" }, file.Boxes);
        }

        // An earlier element's mesh (a box's bottom face) is in the lists already; then the column
        // of AddColumn and that mesh are gathered into them by the export class: from solids and
        // meshes with their transforms (a shift by 5 in x), from both without, and from meshes (the
        // column's side triangulated). The family's detail is 5: a side of 2 x 36 triangles, ends
        // of 14 each.
        [Theory]
        [InlineData("with transforms", 2 + 2 * 36 + 28 + 2)]
        [InlineData("all", 2 + 2 * 36 + 28 + 2)]
        [InlineData("meshes", 2 + 2 * 36)]
        public void Gathered_geometry_keeps_its_detail_its_points_in_triangles_and_its_normals_on_their_faces(string way, int triangles)
        {
            Document document = Read("");
            // Its category and name match the family key below, so its level of detail is read
            // from that key.
            Element column = new Element { Category = Category.GetCategory(document, BuiltInCategory.OST_GenericModel), Name = "Column", TypeName = "Column" };
            Solid cylinder = Solid.CreateCylinder(new XYZ(2, 10, 0), 1, 5, ElementId.InvalidElementId);
            List<Solid> solids = new List<Solid> { cylinder };
            List<Mesh> meshes = new List<Mesh> { Solid.CreateBox(XYZ.Zero, new XYZ(1, 1, 1), ElementId.InvalidElementId).Faces.Cast<Face>().First().Triangulate() };
            List<Transform> shift = new List<Transform> { Transform.CreateTranslation(new XYZ(5, 0, 0)) };
            List<XYZ> points = new List<XYZ>(), normals = new List<XYZ>();
            List<int> f1 = new List<int>(), f2 = new List<int>(), f3 = new List<int>();
            ExportOptions option = new ExportOptions();
            // Off, so the family's level (5) decides the triangulation, not the default.
            gdxFileManaged.defaultGeometry = false;
            // Static list replaced whole. The keys are used as they stand: one for the category
            // and one for the Column family, both at level 5.
            UserOptions.CategoriesFamiliesList = new SortedList<string, int> { { "###Generic Models###TF", 5 }, { "Generic Models###TF###Column###TF", 5 } };

            using (gdxFileManaged gdx = new gdxFileManaged())
            {
                // The earlier element: the box's bottom face, 2 triangles and 4 points already in
                // the lists before the column.
                gdx.get_aiMeshzData(column, meshes, points, f1, f2, f3, normals, new List<UV>(), option, false, -1, ElementId.InvalidElementId, false, 0, -1, new List<int>());
                // Three ways of gathering. "with transforms" passes the shift for both solids and
                // meshes, "all" passes solids and meshes without transforms, and the last gathers
                // only the column's triangulated side.
                if (way == "with transforms")
                    gdx.get_aiMeshData(column, solids, points, f1, f2, f3, normals, new List<UV>(), 0, null, -1, ElementId.InvalidElementId, -1, option, false, 0, -1, meshes, "all", shift, shift);
                else if (way == "all")
                    gdx.get_aiMeshData(column, solids, points, f1, f2, f3, normals, new List<UV>(), 0, null, -1, ElementId.InvalidElementId, -1, option, false, 0, -1, meshes, "all");
                else
                    gdx.get_aiMeshzData(column, new List<Mesh> { cylinder.Faces.Cast<Face>().First().Triangulate() }, points, f1, f2, f3, normals, new List<UV>(), option, false, -1, ElementId.InvalidElementId, false, 0, -1, new List<int>());

                // Each triangle adds one entry to each of f1, f2 and f3. With solids: 2 + 72
                // (side) + 28 (two ends of 14) + 2 (meshes passed again) = 104. With the side mesh
                // only: 2 + 72 = 74.
                Assert.Equal(triangles, f1.Count);
                // The number of distinct indices equals the number of points, so every point
                // gathered is a corner of some triangle.
                Assert.Equal(points.Count, f1.Concat(f2).Concat(f3).Distinct().Count());
                for (int t = 0; t < f1.Count; t++)
                {
                    // Recomputed from the stored corners, so it reflects the positions after any
                    // shift.
                    XYZ face = gdx.getTriangleNormal(points[f1[t]], points[f2[t]], points[f3[t]]);
                    // The triangle normal must be unit length to 6 decimal places.
                    Assert.Equal(1, Dot(face, face), 6);
                    // A dot product above 0.9 keeps each corner's normal within about 25.8 degrees
                    // of its triangle. A smoothed side normal is only a few degrees off its facet,
                    // while a normal from another face or one left unshifted would fail.
                    Assert.All(new[] { f1[t], f2[t], f3[t] }, corner => Assert.True(Dot(normals[corner], face) > 0.9, "normal " + normals[corner] + " on face " + face));
                }
            }
        }

        // An instance whose symbol holds a mesh before two boxes, beside an instance of nothing.
        [Fact]
        public void Instance_symbols_are_read_past_meshes_and_empty_instances()
        {
            Solid box = Solid.CreateBox(XYZ.Zero, new XYZ(1, 1, 1), ElementId.InvalidElementId);
            // The symbol lists a mesh first, then two solid boxes.
            GeometryInstance symbol = new GeometryInstance(new GeometryObject[] { box.Faces.Cast<Face>().First().Triangulate(), box,
                                                                                  Solid.CreateBox(new XYZ(2, 0, 0), new XYZ(3, 1, 1), ElementId.InvalidElementId) }, Transform.Identity);
            // An instance of no geometry objects.
            GeometryInstance empty = new GeometryInstance(new GeometryObject[0], Transform.Identity);

            using (gdxFileManaged gdx = new gdxFileManaged())
            {
                // The mesh is passed over, and the count of 2 is the two boxes.
                Assert.Equal(2, gdx.getInstanceSolids(symbol).Count);
                // Reading the nested symbol must still find geometry even though an empty instance
                // sits beside it.
                Assert.True(gdx.hasGeometry(new GeometryInstance(new[] { symbol, empty }, Transform.Identity).SymbolGeometry, new List<Solid>(), new List<Mesh>()));
            }
        }

        // A mesh of the brick, given a texture, before the material table holds the brick.
        [Fact]
        public void A_mesh_in_a_textured_material_missing_from_the_material_table_counts_as_without_material()
        {
            Document document = Read(Model);
            Material brick = (Material)Named(document, "Brick");
            // The texture is an asset with assettype "texture" and a library-relative bitmap path.
            Asset bitmap = new Asset("Brick bitmap", new AssetProperty[] { new AssetPropertyString("assettype", "texture"), new AssetPropertyString("unifiedbitmap_Bitmap", "1/Mats/brick.png") });
            // AddElement returns the new element's id, which the brick material takes as its
            // appearance.
            brick.AppearanceAssetId = document.AddElement(new AppearanceAssetElement(new Asset("Brick", new[] { new AssetProperty("generic_diffuse", bitmap) })));
            // The box is created with the brick's id, so its faces, and so the mesh, carry the
            // brick material.
            Mesh mesh = Solid.CreateBox(XYZ.Zero, new XYZ(1, 1, 1), brick.Id).Faces.Cast<Face>().First().Triangulate();
            List<int> noTextureMaterial = new List<int>();

            using (gdxFileManaged gdx = new gdxFileManaged())
                Assert.Equal(new[] { -1 }, gdx.get_meshzMaterials(new List<Mesh> { mesh }, document, noTextureMaterial, new List<int>()));
            // The textured brick is not added to the list of materials without a texture either.
            Assert.Empty(noTextureMaterial);
        }

        private static double Dot(XYZ a, XYZ b)
        {
            // Used on unit vectors: 1 for the same direction, the cosine of the angle between them
            // otherwise.
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        [Theory]
        [InlineData("All_ElementsRadioButton", 3)]
        [InlineData("Visibile_InViewRadioButton", 2)]
        public void Elements_hidden_in_the_view_are_left_out_only_for_elements_in_view(string elements, int meshes)
        {
            Document document = Read(Model);
            // The door ("Single-Flush") is hidden in the first 3D view, the view View3D returns.
            View3D(document).HideElements(new List<ElementId> { Named(document, "Single-Flush").Id });

            // The radio button chooses all elements or only those visible in the view. Its name is
            // used as the dialog spells it.
            Imported file = Import(Export(document, dialog => Choose(dialog, elements)));

            Assert.Equal(meshes, file.Boxes.Count);
            // Oak's colour appears exactly when the door was written.
            Assert.Equal(meshes == 3, file.Colours.Contains(Colour(150, 111, 51)));
        }

        // A wall, and a family instance whose box sits in its symbol and is placed at (10,10,0); the
        // project base point is at E/W 100, N/S 200, elevation 5, turned a quarter from true north.
        [Theory]
        [InlineData("ProjectInternal_RadioButton", "0 0 0 10 0.5 3", "10 10 0 11 12 3")]
        [InlineData("SharedCoord_RadioButton", "100 190 5 100.5 200 8", "110 189 5 112 190 8")]
        public void Shared_coordinates_move_and_turn_the_model_by_the_project_base_point(string coordinates, string wall, string instance)
        {
            // The wall spans (0, 0, 0)–(10, 0.5, 3).
            Document document = Read("Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n");
            Element family = new Element { Category = Category.GetCategory(document, BuiltInCategory.OST_Doors), TypeName = "Single-Flush" };
            // The box lies in the instance's symbol at the origin and is moved to (10, 10, 0) by
            // the instance transform.
            family.GeometryObjects.Add(new GeometryInstance(new[] { Solid.CreateBox(XYZ.Zero, new XYZ(1, 2, 3), ElementId.InvalidElementId) },
                                                            Transform.CreateTranslation(new XYZ(10, 10, 0))));
            document.AddElement(family);
            // Its parameters E/W, N/S, Elev and the angle in radians set the shared coordinates.
            Element basePoint = new Element { Category = Category.GetCategory(document, BuiltInCategory.OST_ProjectBasePoint) };
            basePoint.SetParameter("E/W", 100);
            basePoint.SetParameter("N/S", 200);
            basePoint.SetParameter("Elev", 5);
            // A quarter turn: the expected boxes fit x' = 100 + y, y' = 200 − x, z' = z + 5. The
            // wall's (10, 0.5, 3) goes to (100.5, 190, 8), and the instance corner (11, 12, 3)
            // goes to (112, 189, 8).
            basePoint.SetParameter("Angle to True North", Math.PI / 2);
            document.AddElement(basePoint);

            Imported file = Import(Export(document, dialog =>
            {
                // Normalize would rescale the coordinates checked below.
                Find<CheckBox>(dialog, "cbNormalize").Checked = false;
                Choose(dialog, coordinates);
            }));

            Assert.Equal(new[] { wall, instance }, file.Boxes);
            // Turning the model must turn the normals with it; normals left unturned would point
            // off their triangles.
            Assert.Equal(0, file.NormalsAgainstTheirFaces);
        }

        // The view colours a category (the model's override line), a filter and two elements, one
        // of them without a material.
        [Theory]
        [InlineData("ByMaterial_RadioButton", "0.500 0.500 0.500|0.502 0.502 0.502|0.588 0.435 0.200|0.706 0.235 0.157")]
        [InlineData("ByView_RadioButton", "0.000 0.000 1.000|0.000 1.000 0.000|1.000 0.000 0.000|1.000 1.000 0.000")]
        public void Colours_come_from_the_materials_or_from_the_overrides_of_the_colour_view(string colours, string expected)
        {
            // Plinth is a Generic Model with an empty material. The override line colours the
            // Walls category red.
            Document document = Read(Model + "Generic Models;Plinth;;;5,5,0;7,7,1\noverride;Walls;255,0,0\n");
            View3D view = View3D(document);
            // The element named "<Solid fill>" is the fill pattern used for the two element
            // overrides.
            ElementId solidFill = Named(document, "<Solid fill>").Id;
            view.SetElementOverrides(Named(document, "Single-Flush").Id, Fill(0, 255, 0, solidFill));
            view.SetElementOverrides(Named(document, "Plinth").Id, Fill(255, 255, 0, solidFill));
            // The floors get blue through a rule-less view filter.
            FilterFill(document, BuiltInCategory.OST_Floors, 0, 0, 255);

            Imported file = Import(Export(document, dialog => Choose(dialog, colours)));

            // By material, the sorted colours are 0.500 (Plinth, which has no material), concrete,
            // oak and brick. By view they are blue floor, green door, red wall and yellow plinth,
            // sorted as strings.
            Assert.Equal(expected, string.Join("|", file.Colours));
        }

        // The brick's appearance has a texture in the library (the model's folder) and a .mi file
        // whose diffuse, specular and ambient factors the material takes.
        [Theory]
        [InlineData(true, true, "map_Kd 1\\Mats\\brick.png")]
        [InlineData(true, false, "map_Kd {0}/1/Mats/brick.png")]
        [InlineData(false, true, null)]
        public void Textures_write_the_appearance_factors_and_the_texture_paths_asked_for(bool includeTexture, bool relative, string texture)
        {
            Document document = Read(Model);
            // Read writes the model into folder, so "1/Mats/brick.png" is looked up under the
            // model's folder.
            Directory.CreateDirectory(Path.Combine(folder, "1", "Mats"));
            File.WriteAllText(Path.Combine(folder, "1", "Mats", "brick.png"), "");
            // The .mi file lies under Mats, the asset's local name, mi.phenomenon and include.
            string mi = Path.Combine(folder, "Mats", "BrickLocal", "mi.phenomenon", "include");
            Directory.CreateDirectory(mi);
            // Diffuse 0.2 0.4 0.6, specular 0.1 and ambient 0.05 0.06 0.07, each written after its
            // quoted name.
            File.WriteAllText(Path.Combine(mi, "brick.mi"), "\"viewport_diffuse\" 0.2 0.4 0.6\n\"viewport_specular\" 0.1 0.1 0.1\n\"ao_ambient\" 0.05 0.06 0.07\n");
            Asset bitmap = new Asset("Brick bitmap", new AssetProperty[] { new AssetPropertyString("assettype", "texture"), new AssetPropertyString("unifiedbitmap_Bitmap", "1/Mats/brick.png") });
            // localname ties the appearance to the BrickLocal folder; generic_diffuse holds the
            // bitmap asset.
            Asset appearance = new Asset("Brick", new[] { new AssetPropertyString("localname", "BrickLocal"), new AssetProperty("generic_diffuse", bitmap) });
            ((Material)Named(document, "Brick")).AppearanceAssetId = document.AddElement(new AppearanceAssetElement(appearance));

            string path = Export(document, dialog =>
            {
                // Whether the texture is written at all.
                Find<CheckBox>(dialog, "cbImages").Checked = includeTexture;
                // Index 0 gives the relative path, 1 gives the path under the model's folder.
                Find<ComboBox>(dialog, "cbTexturePathOptions").SelectedIndex = relative ? 0 : 1;
            });

            // The factors from the .mi file reach the material whether or not textures are
            // included.
            Assert.Contains(ColourOf(0.2, 0.4, 0.6), Import(path).Colours);
            Assert.Contains(ColourOf(0.05, 0.06, 0.07), Import(path, "$clr.ambient").Colours);
            Assert.Contains(ColourOf(0.1, 0.1, 0.1), Import(path, "$clr.specular").Colours);
            // The .mtl file sits beside the exported file, under the same name.
            string[] textures = File.ReadAllLines(Path.ChangeExtension(path, "mtl")).Where(line => line.StartsWith("map_Kd")).ToArray();
            // Relative paths come out with backslashes, the full path with the folder and forward
            // slashes, and no texture means no map_Kd line. {0} takes the test folder.
            Assert.Equal(texture == null ? new string[0] : new[] { string.Format(texture, folder) }, textures);
        }

        // Each file with the boxes it holds: the host's wall, and the floor of a link placed twice,
        // which the host's colour view shows blue through a filter.
        [Theory]
        [InlineData("IgnoreButton", "export.obj: 0 0 0 10 0.5 3")]
        [InlineData("MergeButton", "export.obj: 0 0 0 10 0.5 3 | 0 20 -0.5 10 30 0 | 30 0 -0.5 40 10 0")]
        [InlineData("ExportLinksButton", "export.obj: 0 0 0 10 0.5 3; export_link.obj: 0 0 -0.5 10 10 0")]
        [InlineData("ExportLinksInstanceButton", "export.obj: 0 0 0 10 0.5 3; export_link_1.obj: 30 0 -0.5 40 10 0; export_link_2.obj: 0 20 -0.5 10 30 0")]
        public void Links_are_left_out_merged_or_written_beside_the_main_file(string links, string files)
        {
            // The linked model: one floor of 10 × 10 at z −0.5..0 with a grey material.
            File.WriteAllText(Path.Combine(folder, "link.txt"), "Floors;Generic 150mm;Concrete;100,100,100;0,0,-0.5;10,10,0\n");
            // Each link line names the file and a placement, so the same link is placed at (30, 0,
            // 0) and at (0, 20, 0).
            Document document = Read("Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\nlink;link.txt;30,0,0\nlink;link.txt;0,20,0\n");
            // The host's filter colours floors blue; the links test expects the linked floors to
            // take it.
            FilterFill(document, BuiltInCategory.OST_Floors, 0, 0, 255);

            Export(document, dialog =>
            {
                Find<CheckBox>(dialog, "cbNormalize").Checked = false;
                Choose(dialog, "ByView_RadioButton");
                // Ignore, merge, one file per link, or one file per placement, following the rows'
                // expected files.
                Choose(dialog, links);
            });

            // Sorted by name so that export.obj ('.') comes before export_link… ('_') and the
            // files are compared in a fixed order.
            string[] written = Directory.GetFiles(folder, "*.obj").OrderBy(f => f).ToArray();
            // In each file, boxes are sorted as strings. A link written to its own file keeps its
            // own coordinates; one file per placement applies each placement, numbered in the link
            // lines' order.
            Assert.Equal(files, string.Join("; ", written.Select(f => Path.GetFileName(f) + ": " + string.Join(" | ", Import(f).Boxes.OrderBy(b => b)))));
            // The linked floor's grey material (0.392) must show in no file, so the host's blue
            // filter colour wins wherever the floor is written.
            Assert.All(written, f => Assert.DoesNotContain(Colour(100, 100, 100), Import(f).Colours));
        }

        // The host's wall and the link placed twice, then an unloaded link added last.
        [Fact]
        public void The_links_centre_leaves_no_element_behind_and_an_unloaded_link_is_passed_over()
        {
            File.WriteAllText(Path.Combine(folder, "link.txt"), "Floors;Generic 150mm;Concrete;100,100,100;0,0,-0.5;10,10,0\n");
            Document document = Read("Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\nlink;link.txt;30,0,0\nlink;link.txt;0,20,0\n");
            // The static list is replaced by an empty one, so no entries set by an earlier test
            // remain.
            UserOptions.CategoriesFamiliesList = new SortedList<string, int>();
            using (gdxFileManaged file = new gdxFileManaged())
            {
                // An array of two unset points and two nulls is passed as given.
                file.setLinkInstanceCOG(document, new XYZ[2], null, null);
                // Both lists stay empty after the link centres are worked out.
                Assert.Empty(file.AllElements);
                Assert.Empty(file.viewedLinkDocument);

                // The second placement of the link.
                RevitLinkInstance placed = file.LinkInstances[1];
                // A link type whose file was never read, with no document, added after the loaded
                // placements.
                file.LinkInstances.Add(new RevitLinkInstance(new RevitLinkType("unloaded.txt"), null, Transform.Identity));
                // Looking up "link" returns the same placement object as before and passes over
                // the unloaded one.
                Assert.Same(placed, file.GetRequestedLinkInstance("link"));
            }
        }

        // The floor's first filter fills it blue and a later one sets a colour without a fill
        // pattern; the wall's filter has two rules, and only the last passes.
        [Fact]
        public void A_view_filter_colours_by_its_fill_pattern_and_only_when_all_its_rules_pass()
        {
            Document document = Read(Model);
            // A plain element serves as the fill pattern id.
            ElementId pattern = document.AddElement(new Element());
            Filter(document, BuiltInCategory.OST_Floors, Fill(0, 0, 255, pattern));
            // A second floor filter with a colour but no pattern: the floor stays blue, so it does
            // not count.
            Filter(document, BuiltInCategory.OST_Floors, new OverrideGraphicSettings().SetProjectionFillColor(new Color(255, 0, 0)));
            // Rules fail then pass; since not every rule passes, the wall keeps brick's colour.
            Filter(document, BuiltInCategory.OST_Walls, Fill(0, 255, 0, pattern), false, true);

            Imported file = Import(Export(document, dialog => Choose(dialog, "ByView_RadioButton")));

            // Only the floor changes, to blue; the door and wall keep oak and brick.
            Assert.Equal(new[] { Colour(0, 0, 255), Colour(150, 111, 51), Colour(180, 60, 40) }, file.Colours);
        }

        // The brick's texture sits at a drive path outside the library's numbered Mats folders.
        [Fact]
        public void A_texture_outside_the_material_library_is_written_by_its_file_name()
        {
            Document document = Read(Model);
            // A drive-rooted path with no numbered Mats folder in it.
            Asset bitmap = new Asset("Brick bitmap", new AssetProperty[] { new AssetPropertyString("assettype", "texture"), new AssetPropertyString("unifiedbitmap_Bitmap", "C:/textures/brick.png") });
            ((Material)Named(document, "Brick")).AppearanceAssetId = document.AddElement(new AppearanceAssetElement(new Asset("Brick", new[] { new AssetProperty("generic_diffuse", bitmap) })));

            string path = Export(document, dialog =>
            {
                Find<CheckBox>(dialog, "cbImages").Checked = true;
                Find<ComboBox>(dialog, "cbTexturePathOptions").SelectedIndex = 0;
            });

            // With relative paths, only the file name is written.
            Assert.Equal(new[] { "map_Kd brick.png" }, File.ReadAllLines(Path.ChangeExtension(path, "mtl")).Where(line => line.StartsWith("map_Kd")));
        }

        // No texture library is registered here, so only a saved model's folder could be found.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Texture_folders_are_found_without_a_document_or_for_one_never_saved(bool unsaved)
        {
            using (gdxFileManaged file = new gdxFileManaged())
            {
                // unsaved gives a new document on the same application with an empty path;
                // otherwise exportedDocument is null.
                file.exportedDocument = unsaved ? new Document(Read("").Application, "") : null;
                // In both cases no folder is returned, and nothing throws.
                Assert.Empty(file.GetTextureFolders());
            }
        }

        // The viewport_diffuse and viewport_specular lines name a control with a digit in its name;
        // its values follow it.
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void A_colour_is_read_from_the_control_it_names_in_any_culture(string culture)
        {
            // The culture is saved so the finally block can restore it for later code on this
            // thread.
            CultureInfo previous = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so "0.2" reads as 0.2 only if the parser ignores
            // the current culture.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (gdxFileManaged file = new gdxFileManaged())
                {
                    // Diffuse names interface "m.color2". The values are the line after control
                    // "color2", and the next control line ends that block.
                    Assert.Equal(new[] { 0.2f, 0.4f, 0.6f }, file.GetDiffuse_Mi(new[] { "\"viewport_diffuse\" = interface \"m.color2\"", "control \"color2\" \"color\"", "  0.2 0.4 0.6", "control \"other\"" }));
                    // The same lines with viewport_specular.
                    Assert.Equal(new[] { 0.2f, 0.4f, 0.6f }, file.GetSpecular_Mi(new[] { "\"viewport_specular\" = interface \"m.color2\"", "control \"color2\" \"color\"", "  0.2 0.4 0.6", "control \"other\"" }));
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        // An element without geometry, then two walls: the box and the centre are the walls'.
        [Fact]
        public void The_model_box_and_centre_pass_over_an_element_without_a_box()
        {
            // Walls at y 0..0.5 and 2..2.5, both 10 long and 3 high.
            Document document = Read("Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\nWalls;Thick Wall;Brick;180,60,40;0,2,0;10,2.5,3\n");
            using (gdxFileManaged file = new gdxFileManaged())
            {
                // The first element has no geometry and no box, so it must be skipped rather than
                // widen the box or shift the centre.
                file.normalizeAllElementsPoints(new List<Element> { new Element(), Named(document, "Basic Wall"), Named(document, "Thick Wall") }, new ExportOptions(), null, document);

                // The model box corners, then the centre.
                XYZ[] points = { file.modelBoundingBox[0], file.modelBoundingBox[1], file.modelCOG };
                // The union is (0, 0, 0)–(10, 2.5, 3). The centre (5, 1.25, 1.5) is both the box's
                // centre and the mean of the walls' centres (5, 0.25, 1.5) and (5, 2.25, 1.5).
                Assert.Equal("0 0 0 10 2.5 3 5 1.25 1.5", string.Join(" ", points.SelectMany(p => new[] { p.X, p.Y, p.Z }).Select(c => c.ToString(CultureInfo.InvariantCulture))));
            }
        }

        [Fact]
        public void The_failure_handler_deletes_the_warnings_and_leaves_the_errors()
        {
            FailureMessageAccessor error = new FailureMessageAccessor("error", FailureSeverity.Error);
            // A message without a severity, then one marked as an error.
            FailuresAccessor failures = new FailuresAccessor(new[] { new FailureMessageAccessor("warning"), error });

            // Processing continues despite the error.
            Assert.Equal(FailureProcessingResult.Continue, new ExporterErrorHandle().PreprocessFailures(failures));
            // The warning is deleted; the error object itself is left.
            Assert.Equal(new[] { error }, failures.GetFailureMessages());
        }

        // A view filter of the category whose rules pass or fail as given, applied with the overrides.
        private static void Filter(Document document, BuiltInCategory category, OverrideGraphicSettings overrides, params bool[] rules)
        {
            // Each bool becomes a Rule that always gives that answer; no bools means a filter
            // without rules.
            ParameterFilterElement filter = new ParameterFilterElement(new[] { new ElementId(category) }, rules.Select(passes => (FilterRule)new Rule(passes)).ToList());
            document.AddElement(filter);
            // The overrides apply in the first 3D view, the one the export reads.
            View3D(document).SetFilterOverrides(filter.Id, overrides);
        }

        /// <summary>
        /// A filter rule with a fixed answer, for choosing which filters pass.
        /// </summary>
        private class Rule : FilterRule
        {
            private readonly bool passes;

            public Rule(bool passes) { this.passes = passes; }

            public override bool ElementPasses(Element element) => passes;
        }

        // A floor (12 triangles) and a column under 5 % of the model's volume: a cylinder of 2 x 8
        // triangles at level 0 and 2 x 64 at level 1 (the slider's 0 and 10) besides its two ends of
        // 14 each.
        [Theory]
        [InlineData("ExportDetails", 10, 2)]
        [InlineData("convertToBB", 0, 2)]
        [InlineData("convertToBB", 10, 1)]
        public void Ignore_element_drops_small_elements_with_more_triangles_than_asked_at_the_sliders_detail(string simplification, int lod, int meshes)
        {
            // A floor of 20 × 16 × 1.
            Document document = Read("Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;20,16,0\n");
            AddColumn(document);

            Imported file = Import(Export(document, dialog =>
            {
                // ExportDetails keeps every element; convertToBB applies the volume and triangle
                // limits.
                Choose(dialog, simplification);
                // 5 percent of the model's volume. The column, about 15.7 (π × 1² × 5), is below
                // it.
                Find<NumericUpDown>(dialog, "compareVolumeValue").Value = 5;
                // At slider 0 the column has 16 + 28 = 44 triangles and is kept. At slider 10 it
                // has 128 + 28 = 156, over 100, and is dropped, leaving one mesh.
                Find<NumericUpDown>(dialog, "triangleNUM").Value = 100;
                // The trackbar's 0 and 10 are the levels 0 and 1 named above.
                Find<TrackBar>(dialog, "LOD").Value = lod;
            }));

            Assert.Equal(meshes, file.Boxes.Count);
        }

        // Unit boxes: three in the host (two at x 0..1, one at 4..5) and one in a link placed at y 4:
        // the largest span becomes 1 and the mean of the element centres the origin.
        [Theory]
        [InlineData("IgnoreButton")]
        [InlineData("MergeButton")]
        public void Normalize_scales_the_model_to_one_around_the_mean_of_its_elements(string links)
        {
            // The link's unit box is placed at y 4, so it covers y 4..5.
            File.WriteAllText(Path.Combine(folder, "link.txt"), "Floors;Generic 150mm;Concrete;100,100,100;0,0,0;1,1,1\n");
            // Host unit boxes at (0, 0), (0, 2) and (4, 0).
            Document document = Read("Walls;Basic Wall;Brick;180,60,40;0,0,0;1,1,1\nWalls;Basic Wall;Brick;180,60,40;0,2,0;1,3,1\n" +
                                     "Walls;Basic Wall;Brick;180,60,40;4,0,0;5,1,1\nlink;link.txt;0,4,0\n");

            Imported file = Import(Export(document, dialog =>
            {
                // Normalize on, so spans and centre are checked in unit terms.
                Find<CheckBox>(dialog, "cbNormalize").Checked = true;
                Choose(dialog, links);
            }));

            // Merged, both spans are 5 (x 0..5, y 0..5), so scaling by 1/5 makes the larger span
            // 1.
            Assert.Equal(1, Math.Max(file.Max.X - file.Min.X, file.Max.Y - file.Min.Y), 6);
            // Merged, the four box centres average (1.5, 2, 0.5), which must land on the origin.
            // Ignored, only the three host boxes are written, and their own mean must.
            Assert.Equal(0, file.Centre.X, 6);
            Assert.Equal(0, file.Centre.Y, 6);
            Assert.Equal(0, file.Centre.Z, 6);
        }

        // The column's side has 8 facets at level 0 and 36 at the default triangulation.
        [Theory]
        [InlineData(true, 0, 28 + 2 * 36)]
        [InlineData(false, 0, 28 + 2 * 8)]
        public void Default_geometry_or_the_familys_level_of_detail_decides_the_triangulation(bool defaultGeometry, int familyLod, int faces)
        {
            Document document = Read("");
            AddColumn(document);

            Imported file = Import(Export(document, dialog =>
            {
                // Static switch on the dialog, set before Export is clicked.
                ExportOptionsDialog.geometryDefaultMode = defaultGeometry;
                // Level 0 for the Column family; with default geometry on, this level is not used.
                UserOptions.CategoriesFamiliesList["Generic Models###TF###Column###TF"] = familyLod;
            }));

            // Default: 28 end triangles + 2 × 36 = 100. Level 0: 28 + 2 × 8 = 44.
            Assert.Equal(faces, file.Faces);
        }

        [Theory]
        [InlineData("###Floors###TF", "###Floors###FF")]
        [InlineData("Floors###TF###Generic 300mm###TF", "Floors###TF###Generic 300mm###FF")]
        public void An_element_of_a_category_or_family_left_unticked_is_not_written(string key, string unticked)
        {
            Imported file = Import(Export(Read(Model), dialog =>
            {
                // The key is removed and re-added with its last part changed; the rest of the key
                // is used as it stands.
                UserOptions.CategoriesFamiliesList.Remove(key);
                UserOptions.CategoriesFamiliesList.Add(unticked, 0);
            }));

            // Only the wall and door remain: 2 × 12 triangles.
            Assert.Equal(2 * 12, file.Faces);
            // Concrete's grey leaves with the floor.
            Assert.DoesNotContain(Colour(128, 128, 128), file.Colours);
        }

        [Fact]
        public void A_family_set_to_bounding_box_is_written_as_its_box()
        {
            Document document = Read("");
            AddColumn(document);

            Imported file = Import(Export(document, dialog =>
            {
                Find<CheckBox>(dialog, "cbNormalize").Checked = false;
                // The family key is replaced by one ending in TT, which is expected to write the
                // column as its box.
                UserOptions.CategoriesFamiliesList.Remove("Generic Models###TF###Column###TF");
                UserOptions.CategoriesFamiliesList.Add("Generic Models###TF###Column###TT", 0);
            }));

            // One box of 12 triangles instead of 100.
            Assert.Equal(12, file.Faces);
            // Radius 1 about (2, 10) and height 5 give (1, 9, 0)–(3, 11, 5).
            Assert.Equal(new[] { "1 9 0 3 11 5" }, file.Boxes);
        }

        private Document Read(string model)
        {
            // Every call overwrites model.txt in folder, so a link such as link.txt is read from
            // the same folder.
            string modelPath = Path.Combine(folder, "model.txt");
            File.WriteAllText(modelPath, model);
            return ModelReader.Read(modelPath);
        }

        // Runs the command on the document and plays the user in its export dialog: the format and
        // the path (export.ext in the test folder), then choose, then Export.
        private string Export(Document document, Action<ExportOptionsDialog> choose = null, int format = 1)
        {
            // Set inside the dialog callback, so it holds the path only after Run has shown the
            // dialog.
            string fileName = null;
            string message;
            Result result = CommandRunner.Run(document, dialog =>
            {
                // Must come first: the file name below takes its extension from the selected type.
                Find<ComboBox>(dialog, "cbExtensions").SelectedIndex = format;
                // export.ext in the test folder, which later tests read back.
                fileName = Path.Combine(folder, "export." + dialog.GetExt(dialog.GetFileType()));
                Find<TextBox>(dialog, "tb_OutputPath").Text = fileName;
                // Runs after format and path, so the test's choices can change any of them before
                // the click.
                choose?.Invoke(dialog);
                // The click starts the export with every value set above.
                Find<Button>(dialog, "btn_Export").PerformClick();
            }, out message);
            // On failure the command's message is shown.
            Assert.True(result == Result.Succeeded, message);
            // The main file. Link files are written beside it and found by listing folder.
            return fileName;
        }

        private static T Find<T>(ExportOptionsDialog dialog, string name) where T : Control
        {
            // Searches every nested control and takes the first match; a missing name throws when
            // [0] is indexed.
            return (T)dialog.Controls.Find(name, true)[0];
        }

        private static void Choose(ExportOptionsDialog dialog, string radioButton)
        {
            // Checking a radio button unchecks the others in its group, which is how one choice is
            // made.
            Find<RadioButton>(dialog, radioButton).Checked = true;
        }

        private static View3D View3D(Document document)
        {
            // The first 3D view. All hiding and overrides go here, and the export is expected to
            // read this one.
            return new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().First();
        }

        private static Element Named(Document document, string name)
        {
            // The first element whose name matches; none throws from First.
            return new FilteredElementCollector(document).First(e => e.Name == name);
        }

        private static OverrideGraphicSettings Fill(byte red, byte green, byte blue, ElementId pattern)
        {
            // Both setters return the settings, so the calls chain.
            return new OverrideGraphicSettings().SetProjectionFillColor(new Color(red, green, blue)).SetProjectionFillPatternId(pattern);
        }

        // Colours the category in the 3D view through a view filter without rules.
        private static void FilterFill(Document document, BuiltInCategory category, byte red, byte green, byte blue)
        {
            // A plain element stands for the fill pattern, so the fill counts as a pattern fill.
            Element pattern = new Element();
            // No rules, unlike Filter with its fixed-answer rules.
            ParameterFilterElement filter = new ParameterFilterElement(new[] { new ElementId(category) }, new List<FilterRule>());
            document.AddElement(pattern);
            document.AddElement(filter);
            // Same view as every other override, the first 3D view.
            View3D(document).SetFilterOverrides(filter.Id, Fill(red, green, blue, pattern.Id));
        }

        // A generic model "Column": an upright cylinder of radius 1 and height 5 on (2,10,0).
        private static void AddColumn(Document document)
        {
            Element column = new Element { Category = Category.GetCategory(document, BuiltInCategory.OST_GenericModel), Name = "Column", TypeName = "Column" };
            // The cylinder's base centre is (2, 10, 0), radius 1 and height 5, so its box is (1,
            // 9, 0)–(3, 11, 5).
            column.GeometryObjects.Add(Solid.CreateCylinder(new XYZ(2, 10, 0), 1, 5, ElementId.InvalidElementId));
            document.AddElement(column);
        }

        private static string Colour(int red, int green, int blue)
        {
            // Bytes scaled to 0..1, so 128 gives 0.502 and 255 gives 1.000.
            return ColourOf(red / 255.0, green / 255.0, blue / 255.0);
        }

        private static string ColourOf(double red, double green, double blue)
        {
            // Invariant culture and 3 decimals, so the strings compare equal to those Import
            // builds in any culture.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1:0.000} {2:0.000}", red, green, blue);
        }

        /// <summary>
        /// Summary of an imported scene, built by Import.
        /// </summary>
        private class Imported
        {
            public int Faces;
            public int Vertices;
            public List<string> Colours = new List<string>();
            // Per mesh "min x y z max x y z", in file order.
            public List<string> Boxes = new List<string>();
            /// <summary>
            /// Start at the extremes so the first mesh's box replaces them. With no mesh they stay
            /// there.
            /// </summary>
            public XYZ Min = new XYZ(double.MaxValue, double.MaxValue, double.MaxValue);
            public XYZ Max = new XYZ(double.MinValue, double.MinValue, double.MinValue);
            // The mean of the centres of the meshes' boxes.
            public XYZ Centre = XYZ.Zero;
            // Triangles whose first corner's normal does not point the way the triangle faces.
            public int NormalsAgainstTheirFaces;
        }

        // Faces and (joined) vertices of all meshes, the distinct colours (colourKey) of their
        // materials, and where the meshes are.
        private static Imported Import(string path, string colourKey = "$clr.diffuse")
        {
            // Vertices are joined as in the first test, so Vertices counts distinct position and
            // normal pairs.
            aiScene* scene = aiImportFile(path, aiProcess_JoinIdenticalVertices);
            // Failing here keeps a null scene from being walked below.
            Assert.True(scene != null, "Assimp cannot read " + path);
            Imported file = new Imported();
            try
            {
                // The finally block releases the scene even when an assertion inside the loop
                // throws.
                for (int i = 0; i < scene->mNumMeshes; i++)
                {
                    aiMesh* mesh = scene->mMeshes[i];
                    file.Faces += (int)mesh->mNumFaces;
                    file.Vertices += (int)mesh->mNumVertices;
                    // Four floats for the colour's red, green, blue and alpha.
                    float* colour = stackalloc float[4];
                    // Each mesh has one material; its colour under colourKey is read, diffuse by
                    // default.
                    aiGetMaterialColor(scene->mMaterials[mesh->mMaterialIndex], colourKey, 0, 0, colour);
                    string text = ColourOf(colour[0], colour[1], colour[2]);
                    // Distinct colours only, so three boxes of one material give one entry.
                    if (!file.Colours.Contains(text))
                        file.Colours.Add(text);

                    double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
                    double[] max = { double.MinValue, double.MinValue, double.MinValue };
                    // Box of this mesh alone, over all its vertices.
                    for (int v = 0; v < mesh->mNumVertices; v++)
                    {
                        double[] p = { mesh->mVertices[v].x, mesh->mVertices[v].y, mesh->mVertices[v].z };
                        for (int a = 0; a < 3; a++)
                        {
                            min[a] = Math.Min(min[a], p[a]);
                            max[a] = Math.Max(max[a], p[a]);
                        }
                    }
                    // Rounded to 3 decimals in the invariant culture: a coordinate of 0.49999
                    // prints as 0.5.
                    file.Boxes.Add(string.Join(" ", min.Concat(max).Select(c => Math.Round(c, 3).ToString(CultureInfo.InvariantCulture))));
                    // Min and Max grow to the box of all meshes, used by the normalize test.
                    file.Min = new XYZ(Math.Min(file.Min.X, min[0]), Math.Min(file.Min.Y, min[1]), Math.Min(file.Min.Z, min[2]));
                    file.Max = new XYZ(Math.Max(file.Max.X, max[0]), Math.Max(file.Max.Y, max[1]), Math.Max(file.Max.Z, max[2]));
                    // Each mesh adds its box centre divided by the mesh count, so the sum is the
                    // mean. Two meshes centred at x 1 and x 3 add 2/4 and 6/4, giving 2.
                    file.Centre = file.Centre + new XYZ(min[0] + max[0], min[1] + max[1], min[2] + max[2]) / (2.0 * scene->mNumMeshes);

                    for (int f = 0; f < mesh->mNumFaces; f++)
                    {
                        // Three indices are read, so every face is taken to be a triangle.
                        uint* corner = mesh->mFaces[f].mIndices;
                        aiVector3D a = mesh->mVertices[corner[0]], b = mesh->mVertices[corner[1]], c = mesh->mVertices[corner[2]];
                        aiVector3D n = mesh->mNormals[corner[0]];
                        // The cross product (b − a) × (c − a) points the way the triangle faces
                        // when its corners run anticlockwise.
                        double nx = (b.y - a.y) * (c.z - a.z) - (b.z - a.z) * (c.y - a.y);
                        double ny = (b.z - a.z) * (c.x - a.x) - (b.x - a.x) * (c.z - a.z);
                        double nz = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
                        double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
                        // The first corner's normal must lie within about 8 degrees (cos 0.99) of
                        // the triangle's own normal. A degenerate triangle has length 0, gives
                        // NaN, and is not counted.
                        if ((nx * n.x + ny * n.y + nz * n.z) / length < 0.99)
                            file.NormalsAgainstTheirFaces++;
                    }
                }
            }
            finally
            {
                // Matches the aiImportFile above on every path out of the loop.
                aiReleaseImport(scene);
            }
            // Sorted so tests can compare colours in a fixed order.
            file.Colours.Sort();
            return file;
        }
    }
}
