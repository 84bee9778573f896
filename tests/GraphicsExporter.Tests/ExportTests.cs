// The export (job 2): a stand-in document read from a model text goes through
// gdxFileManaged.exportModel with the export dialog's default options, as the command runs it, and
// Assimp reads the written file back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using DataExchangeKitAddin;
using GraphicsExporter;
using RevitHost;
using Xunit;

namespace GraphicsExporter.Tests
{
    public unsafe class ExportTests : IDisposable
    {
        // Three boxes (12 triangles, 24 corners with their own normals each) of three materials.
        private const string Model =
            "Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n" +
            "Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;10,8,0\n" +
            "Doors;Single-Flush;Oak;150,111,51;4,-0.1,0;5,0.6,2\n";

        private const uint aiProcess_JoinIdenticalVertices = 0x2;

        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern aiScene* aiImportFile(string file, uint flags);

        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern void aiReleaseImport(aiScene* scene);

        [DllImport("libassimp.so.5", CallingConvention = CallingConvention.Cdecl)]
        private static extern aiReturn aiGetMaterialColor(aiMaterial* material, string key, uint type, uint index, float* color);

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ExportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void The_obj_file_holds_the_models_boxes_in_their_material_colours()
        {
            Imported file = Import(Export(Model, FileTypes.WaveFront_OBJ));

            Assert.Equal(3 * 12, file.Faces);
            Assert.Equal(3 * 24, file.Vertices);
            Assert.Equal(new[] { Colour(128, 128, 128), Colour(150, 111, 51), Colour(180, 60, 40) }, file.Colours);
        }

        [Theory]
        [InlineData(FileTypes.EngineeringSystem_GDX, "ASSIMP.binary-dump.")]
        [InlineData(FileTypes.WaveFront_OBJ, "mtllib")]
        [InlineData(FileTypes.Collada, "<COLLADA")]
        [InlineData(FileTypes.Stereolithography, "solid")]
        [InlineData(FileTypes.Stanford_Polygon_Library, "ply")]
        public void Each_file_type_is_written_in_its_format(FileTypes fileType, string mark)
        {
            string path = Export(Model, fileType);

            Assert.Contains(mark, File.ReadAllText(path));
            Assert.Equal(3 * 12, Import(path).Faces);
        }

        [Fact]
        public void An_element_of_a_category_left_unticked_is_not_written()
        {
            Imported file = Import(Export(Model, FileTypes.WaveFront_OBJ, () =>
            {
                UserOptions.CategoriesFamiliesList.Remove("###Floors###TF");
                UserOptions.CategoriesFamiliesList.Add("###Floors###FF", 0);
            }));

            Assert.Equal(2 * 12, file.Faces);
            Assert.DoesNotContain(Colour(128, 128, 128), file.Colours);
        }

        [Fact]
        public void An_empty_model_gives_a_file_without_geometry()
        {
            string path = Export("", FileTypes.WaveFront_OBJ);

            Assert.True(File.Exists(path));
            Assert.Equal(0, Import(path).Faces);
        }

        // Runs the export with the options of a freshly opened dialog (after Init, as the command
        // opens it), the file type and path being the only choices made; edit changes them first.
        private string Export(string model, FileTypes fileType, Action edit = null)
        {
            string modelPath = Path.Combine(folder, "model.txt");
            File.WriteAllText(modelPath, model);
            Document document = ModelReader.Read(modelPath);
            List<string> views = new List<string> { "{3D}" };
            using (ExportOptionsDialog dialog = new ExportOptionsDialog(document, new List<string>()))
            {
                dialog.Init(views, views, "{3D}");
                edit?.Invoke();
                ExportOptions options = dialog.GetOptions();
                options.FileType = fileType;
                options.Extension = dialog.GetExt(fileType);
                options.FileName = Path.Combine(folder, "export." + options.Extension);
                using (gdxFileManaged export = new gdxFileManaged())
                    export.exportModel(document, options, null, null, dialog.lodValue, ExportOptionsDialog.geometryDefaultMode,
                                       dialog.categories, RevitCommand.Command.LoggerExportingOption);
                return options.FileName;
            }
        }

        private static string Colour(int red, int green, int blue)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1:0.000} {2:0.000}", red / 255.0, green / 255.0, blue / 255.0);
        }

        private class Imported
        {
            public int Faces;
            public int Vertices;
            public List<string> Colours = new List<string>();
        }

        // Faces and (joined) vertices of all meshes, and the distinct diffuse colours of their materials.
        private static Imported Import(string path)
        {
            aiScene* scene = aiImportFile(path, aiProcess_JoinIdenticalVertices);
            Assert.True(scene != null, "Assimp cannot read " + path);
            Imported file = new Imported();
            try
            {
                for (int i = 0; i < scene->mNumMeshes; i++)
                {
                    aiMesh* mesh = scene->mMeshes[i];
                    file.Faces += (int)mesh->mNumFaces;
                    file.Vertices += (int)mesh->mNumVertices;
                    float* colour = stackalloc float[4];
                    aiGetMaterialColor(scene->mMaterials[mesh->mMaterialIndex], "$clr.diffuse", 0, 0, colour);
                    string text = string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1:0.000} {2:0.000}", colour[0], colour[1], colour[2]);
                    if (!file.Colours.Contains(text))
                        file.Colours.Add(text);
                }
            }
            finally
            {
                aiReleaseImport(scene);
            }
            file.Colours.Sort();
            return file;
        }
    }
}
