/*
 * Serialises the elements and materials to a binary .gff, to a text form with one labelled line
 * per item, and to a Wavefront OBJ with its MTL, and reads the first two forms back. WriteContent
 * and ReadContent walk the same sequence of counts, strings and vectors. GffWriter and GffReader
 * pick binary or text by which of their two streams is non-null, so a change to one walk must be
 * made to the other. Every write path first runs sgFileMgdFile.Normalize on the elements when
 * asked. Reading builds a new ManagedFile and passes it to native code through Keep, which stores
 * the record in unmanaged_file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Custom;
using XYZ = Autodesk.Revit.DB.XYZ;
using UV = Autodesk.Revit.DB.UV;
using DistributionOfNormals = Autodesk.Revit.DB.DistributionOfNormals;

public partial class ManagedFile
{
    /// <summary>
    /// What the file holds: the elements, nested ones listed after their parent, and the materials
    /// their topologies and meshes name.
    /// </summary>
    public IList<Element> Elements;
    /// <summary>
    /// OBJ export names materials by Name in newmtl and usemtl, so two materials sharing a name
    /// give two newmtl entries with that name.
    /// </summary>
    public IList<Material> Materials;

    ~ManagedFile()
    {
        this.Dispose(false);
    }

    public bool Save(string fileName, bool isNormalized, bool includeImgs)
    {
        return this.Write(fileName, isNormalized, includeImgs);
    }

    /// <summary>
    /// Writes the .gff: the content in binary, little-endian; see WriteContent.
    /// </summary>
    public bool Write(string fileName, bool isNormalized, bool includeImgs)
    {
        // Normalize runs before any file is opened, so the output carries its result, and a throw
        // here leaves no file behind.
        if (isNormalized)
        {
            new sgFileMgdFile().Normalize(this.Elements);
        }
        // File.Create truncates an existing file. The using closes the stream even when
        // WriteContent throws, which can leave a partly written file. Failures come out only as
        // exceptions, since true is the only return value.
        using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
        {
            this.WriteContent(new GffWriter(writer, null), includeImgs);
        }
        return true;
    }

    /// <summary>
    /// Writes the same content as Write, one labelled line per item.
    /// </summary>
    public bool Write_Ascii(string fileName, bool isNormalized, bool includeImgs)
    {
        if (isNormalized)
        {
            new sgFileMgdFile().Normalize(this.Elements);
        }
        using (StreamWriter writer = new StreamWriter(fileName))
        {
            this.WriteContent(new GffWriter(null, writer), includeImgs);
        }
        return true;
    }

    /// <summary>
    /// ReadContent runs first and Keep only after it succeeds, so a read that throws leaves the
    /// record kept before in place. The returned pointer is the same one held in unmanaged_file.
    /// </summary>
    public unsafe dorbevel.gff.file* Open(string fileName)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
        {
            return this.Keep(ReadContent(new GffReader(reader, null)));
        }
    }

    public unsafe dorbevel.gff.file* Read_Ascii(string fileName)
    {
        using (StreamReader reader = new StreamReader(fileName))
        {
            return this.Keep(ReadContent(new GffReader(null, reader)));
        }
    }

    /// <summary>
    /// Writes the Wavefront .obj, one group per element, and beside it the .mtl with one entry per
    /// material; texture paths go into the .mtl only with includeImgs.
    /// </summary>
    public bool Write_Obj(string fileName, bool isNormalized, bool includeImgs)
    {
        if (isNormalized)
        {
            new sgFileMgdFile().Normalize(this.Elements);
        }
        // The .mtl shares the path of the .obj with its extension swapped: out/model.obj gives
        // out/model.mtl. mtllib names it by file name alone, so it is looked for beside the .obj.
        string mtlName = Path.ChangeExtension(fileName, ".mtl");
        using (StreamWriter mtl = new StreamWriter(mtlName))
        {
            foreach (Material material in this.Materials)
            {
                mtl.WriteLine("newmtl " + material.Name);
                if (material.Color != null)
                    mtl.WriteLine("Kd " + Text(material.Color));
                if (material.Ka != null)
                    mtl.WriteLine("Ka " + Text(material.Ka));
                if (material.Ks != null)
                    mtl.WriteLine("Ks " + Text(material.Ks));
                // Shininess 0-1 maps onto the 0-1000 range of Ns; d is the opacity.
                mtl.WriteLine("Ns " + Text(material.Shininess * 1000));
                // With Transparency 0.25, d is 0.75; with Shininess 0.5, Ns is 500.
                mtl.WriteLine("d " + Text(1 - material.Transparency));
                if (includeImgs && material.TextureImagePaths.Count > 0)
                    mtl.WriteLine("map_Kd " + material.TextureImagePaths[0]);
            }
        }
        using (StreamWriter obj = new StreamWriter(fileName))
        {
            obj.WriteLine("mtllib " + Path.GetFileName(mtlName));
            // OBJ indices are 1-based and count over the whole file.
            int points = 0, uvs = 0, normals = 0;
            foreach (Element element in this.Elements)
            {
                // The group name is the element's Id.
                obj.WriteLine("g " + element.Id);
                foreach (PolymeshTopology topology in element.Topologies)
                {
                    obj.WriteLine("usemtl " + topology.MaterialName);
                    foreach (XYZ point in topology.Points)
                        obj.WriteLine("v " + Text(point));
                    foreach (UV uv in topology.UVs)
                        obj.WriteLine("vt " + Text(uv.U) + " " + Text(uv.V));
                    foreach (XYZ normal in topology.Normals)
                        obj.WriteLine("vn " + Text(normal));
                    // The facet's index f goes to Corner, which uses it when the normals are given
                    // per facet.
                    for (int f = 0; f < topology.Facets.Count; f++)
                    {
                        PolymeshFacet facet = topology.Facets[f];
                        obj.WriteLine("f " + Corner(topology, f, facet.V1, points, uvs, normals) + " " +
                            Corner(topology, f, facet.V2, points, uvs, normals) + " " +
                            Corner(topology, f, facet.V3, points, uvs, normals));
                    }
                    // The offsets grow only after this topology's faces are written, so those
                    // faces point into its own vertices. If the first topology has 4 points, the
                    // second one's vertex 0 is written as 5.
                    points += topology.Points.Count;
                    uvs += topology.UVs.Count;
                    normals += topology.Normals.Count;
                }
                // Meshes add only vertices and faces, with no vt or vn, so they advance the point
                // offset alone.
                foreach (Mesh mesh in element.Meshes)
                {
                    obj.WriteLine("usemtl " + mesh.MaterialName);
                    foreach (XYZ vertex in mesh.Vertices)
                        obj.WriteLine("v " + Text(vertex));
                    foreach (MeshTriangle triangle in mesh.Triangles)
                        obj.WriteLine("f " + (points + triangle.V1 + 1) + " " + (points + triangle.V2 + 1) + " " + (points + triangle.V3 + 1));
                    points += mesh.Vertices.Count;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// One corner "v/vt/vn" of an OBJ face. UVs go with the points; normals go with the points,
    /// with the facets, or are one for the whole topology, as their count shows.
    /// </summary>
    private static string Corner(PolymeshTopology topology, int facet, int v, int points, int uvs, int normals)
    {
        // With points 4 and v 2 the corner starts with 7/. When the UVs do not match the points
        // one for one, the vt slot stays empty, giving 7//n.
        string corner = (points + v + 1) + "/";
        if (topology.UVs.Count == topology.Points.Count)
            corner += (uvs + v + 1);
        // Per-point normals win when the normal count equals both the point count and the facet
        // count. With 8 points, 12 facets and 12 normals the facet index is picked, while a single
        // normal for the topology gives index 0 for every corner.
        int n = topology.Normals.Count == topology.Points.Count ? v : topology.Normals.Count == topology.Facets.Count ? facet : 0;
        return corner + "/" + (normals + n + 1);
    }

    /// <summary>
    /// The content of .gff and .txt alike: the materials, then the elements with their topologies
    /// and meshes. Texture paths are written only with includeImgs.
    /// </summary>
    private void WriteContent(GffWriter w, bool includeImgs)
    {
        // The binary form carries no labels, so the reader stays in step only while WriteContent
        // and ReadContent handle the same items in the same order.
        w.Int("materials", this.Materials.Count);
        foreach (Material material in this.Materials)
        {
            w.Str("material", material.Name);
            w.Int("id", material.Id);
            // A null color goes out as an empty vector. Shininess and transparency go out as
            // one-value vectors through params.
            w.Vec("color", Numbers(material.Color));
            w.Vec("shininess", material.Shininess);
            w.Vec("transparency", material.Transparency);
            w.Vec("ka", Numbers(material.Ka));
            w.Vec("kd", Numbers(material.Kd));
            w.Vec("ks", Numbers(material.Ks));
            // Without includeImgs the count written is 0, so the reader finds no textures.
            List<string> textures = includeImgs ? material.TextureImagePaths : new List<string>();
            w.Int("textures", textures.Count);
            foreach (string texture in textures)
                w.Str("texture", texture);
        }
        w.Int("elements", this.Elements.Count);
        foreach (Element element in this.Elements)
        {
            w.Int("element", element.Id);
            w.Int("topologies", element.Topologies.Count);
            foreach (PolymeshTopology topology in element.Topologies)
            {
                w.Str("topology", topology.MaterialName);
                // DistOfNormals is written as its int value and cast back unchecked on reading.
                w.Int("distribution", (int)topology.DistOfNormals);
                w.Int("points", topology.Points.Count);
                foreach (XYZ point in topology.Points)
                    w.Vec("p", Numbers(point));
                w.Int("normals", topology.Normals.Count);
                foreach (XYZ normal in topology.Normals)
                    w.Vec("n", Numbers(normal));
                w.Int("uvs", topology.UVs.Count);
                foreach (UV uv in topology.UVs)
                    w.Vec("uv", uv.U, uv.V);
                w.Int("facets", topology.Facets.Count);
                // Indices go out as doubles through Vec and come back through a truncating int
                // cast. Every int is exactly representable as a double, so no index is lost.
                foreach (PolymeshFacet facet in topology.Facets)
                    w.Vec("f", facet.V1, facet.V2, facet.V3);
            }
            w.Int("meshes", element.Meshes.Count);
            foreach (Mesh mesh in element.Meshes)
            {
                w.Str("mesh", mesh.MaterialName);
                w.Int("vertices", mesh.Vertices.Count);
                foreach (XYZ vertex in mesh.Vertices)
                    w.Vec("v", Numbers(vertex));
                w.Int("triangles", mesh.Triangles.Count);
                foreach (MeshTriangle triangle in mesh.Triangles)
                    w.Vec("t", triangle.V1, triangle.V2, triangle.V3);
            }
        }
    }

    private static ManagedFile ReadContent(GffReader r)
    {
        ManagedFile file = new ManagedFile();
        file.Materials = new List<Material>();
        file.Elements = new List<Element>();
        // Values are read in WriteContent's order into fresh lists. A count that runs past the end
        // of the input throws from the reader: EndOfStreamException in binary,
        // InvalidDataException in text.
        int materials = r.Int("materials");
        for (int i = 0; i < materials; i++)
        {
            Material material = new Material();
            material.Name = r.Str("material");
            material.Id = r.Int("id");
            material.Color = Point(r.Vec("color"));
            // A zero-length vector here throws IndexOutOfRangeException.
            material.Shininess = r.Vec("shininess")[0];
            material.Transparency = r.Vec("transparency")[0];
            material.Ka = Point(r.Vec("ka"));
            material.Kd = Point(r.Vec("kd"));
            material.Ks = Point(r.Vec("ks"));
            int textures = r.Int("textures");
            for (int j = 0; j < textures; j++)
                material.TextureImagePaths.Add(r.Str("texture"));
            file.Materials.Add(material);
        }
        int elements = r.Int("elements");
        for (int i = 0; i < elements; i++)
        {
            Element element = new Element();
            element.Id = r.Int("element");
            int topologies = r.Int("topologies");
            for (int j = 0; j < topologies; j++)
            {
                PolymeshTopology topology = new PolymeshTopology();
                // ElementId is not stored in the file; topologies and meshes take it from the
                // element id read just before.
                topology.ElementId = element.Id;
                topology.MaterialName = r.Str("topology");
                topology.DistOfNormals = (DistributionOfNormals)r.Int("distribution");
                topology.Points = new List<XYZ>();
                topology.Normals = new List<XYZ>();
                topology.UVs = new List<UV>();
                topology.Facets = new List<PolymeshFacet>();
                int count = r.Int("points");
                for (int k = 0; k < count; k++)
                    topology.Points.Add(Point(r.Vec("p")));
                count = r.Int("normals");
                for (int k = 0; k < count; k++)
                    topology.Normals.Add(Point(r.Vec("n")));
                count = r.Int("uvs");
                for (int k = 0; k < count; k++)
                {
                    double[] uv = r.Vec("uv");
                    topology.UVs.Add(new UV(uv[0], uv[1]));
                }
                count = r.Int("facets");
                for (int k = 0; k < count; k++)
                {
                    double[] f = r.Vec("f");
                    topology.Facets.Add(new PolymeshFacet((int)f[0], (int)f[1], (int)f[2]));
                }
                element.Topologies.Add(topology);
            }
            int meshes = r.Int("meshes");
            for (int j = 0; j < meshes; j++)
            {
                Mesh mesh = new Mesh();
                mesh.ElementId = element.Id;
                mesh.MaterialName = r.Str("mesh");
                int count = r.Int("vertices");
                for (int k = 0; k < count; k++)
                    mesh.Vertices.Add(Point(r.Vec("v")));
                count = r.Int("triangles");
                for (int k = 0; k < count; k++)
                {
                    double[] t = r.Vec("t");
                    mesh.Triangles.Add(new MeshTriangle((int)t[0], (int)t[1], (int)t[2]));
                }
                element.Meshes.Add(mesh);
            }
            file.Elements.Add(element);
        }
        return file;
    }

    /// <summary>
    /// Puts what was read into a new native file record, releasing the one held before.
    /// </summary>
    private unsafe dorbevel.gff.file* Keep(ManagedFile content)
    {
        // Releasing first means this object holds at most one record at a time.
        this.ReleaseUnmanagedFile();
        // The record is one IntPtr, 8 bytes in a 64-bit process, allocated through Module1.@new.
        dorbevel.gff.file* file = (dorbevel.gff.file*)Module1.@new((ulong)sizeof(dorbevel.gff.file));
        // The GCHandle keeps content from being collected while only this native record refers to
        // it.
        file->content = GCHandle.ToIntPtr(GCHandle.Alloc(content));
        this.unmanaged_file = file;
        return file;
    }

    /// <summary>
    /// A null vector is written without numbers and read back as null.
    /// </summary>
    private static double[] Numbers(XYZ xyz)
    {
        // A null vector becomes a single count byte of 0 in binary, and the bare label line, such
        // as color, in text.
        return xyz == null ? new double[0] : new double[] { xyz.X, xyz.Y, xyz.Z };
    }

    private static XYZ Point(double[] numbers)
    {
        // A vector of 1 or 2 numbers throws IndexOutOfRangeException, and numbers past the third
        // are ignored.
        return numbers.Length == 0 ? null : new XYZ(numbers[0], numbers[1], numbers[2]);
    }

    private static string Text(double number)
    {
        // The R format gives a string that parses back to the same double. The invariant culture
        // writes a dot as the decimal mark, so the files do not depend on the machine's locale.
        return number.ToString("R", CultureInfo.InvariantCulture);
    }

    private static string Text(XYZ xyz)
    {
        return Text(xyz.X) + " " + Text(xyz.Y) + " " + Text(xyz.Z);
    }

    /// <summary>
    /// Writes either binary (.gff: counts as Int32, strings length-prefixed, each vector as a count
    /// byte and doubles) or text (.txt: one line per item, its label then its values).
    /// </summary>
    private class GffWriter
    {
        /// <summary>
        /// The constructor's arguments pick the form: binary whenever bin is non-null, text
        /// otherwise.
        /// </summary>
        private BinaryWriter bin;
        private TextWriter txt;

        public GffWriter(BinaryWriter bin, TextWriter txt)
        {
            this.bin = bin;
            this.txt = txt;
        }

        public void Int(string label, int value)
        {
            if (this.bin != null)
                this.bin.Write(value);
            else
                this.txt.WriteLine(label + " " + value.ToString(CultureInfo.InvariantCulture));
        }

        public void Str(string label, string value)
        {
            // A null string is written as empty in binary, and as the label with a trailing space
            // in text. Either way it reads back as an empty string, not null.
            if (this.bin != null)
                this.bin.Write(value ?? "");
            else
                this.txt.WriteLine(label + " " + value);
        }

        public void Vec(string label, params double[] values)
        {
            if (this.bin != null)
            {
                // The count takes one byte; the vectors written here have 0 to 3 values.
                this.bin.Write((byte)values.Length);
                foreach (double value in values)
                    this.bin.Write(value);
            }
            else
            {
                // A UV of 0.5, 1, for example, becomes the line uv 0.5 1.
                string line = label;
                foreach (double value in values)
                    line += " " + Text(value);
                this.txt.WriteLine(line);
            }
        }
    }

    /// <summary>
    /// Reads what GffWriter wrote; a text line with an unexpected label is an error.
    /// </summary>
    private class GffReader
    {
        private BinaryReader bin;
        private TextReader txt;

        public GffReader(BinaryReader bin, TextReader txt)
        {
            this.bin = bin;
            this.txt = txt;
        }

        private string Line(string label)
        {
            string line = this.txt.ReadLine();
            // A label matches the whole line, or the start of a line when a space follows it, so p
            // does not match the line points 3.
            if (line == null || !(line == label || line.StartsWith(label + " ")))
                throw new InvalidDataException("expected \"" + label + "\", found \"" + line + "\"");
            // The value is the rest of the line after the label and its space; a bare label line
            // yields an empty string.
            return line.Length > label.Length ? line.Substring(label.Length + 1) : "";
        }

        public int Int(string label)
        {
            return this.bin != null ? this.bin.ReadInt32() : int.Parse(this.Line(label), CultureInfo.InvariantCulture);
        }

        public string Str(string label)
        {
            // ReadString reads the length prefix that BinaryWriter.Write(string) puts before the
            // characters.
            return this.bin != null ? this.bin.ReadString() : this.Line(label);
        }

        public double[] Vec(string label)
        {
            if (this.bin != null)
            {
                double[] values = new double[this.bin.ReadByte()];
                for (int i = 0; i < values.Length; i++)
                    values[i] = this.bin.ReadDouble();
                return values;
            }
            string line = this.Line(label);
            if (line.Length == 0)
                return new double[0];
            // Values are split on single spaces, as Vec writes them: p 1 2 3 gives 1, 2, 3. A
            // double space would give an empty token and a FormatException.
            return System.Array.ConvertAll(line.Split(' '), s => double.Parse(s, CultureInfo.InvariantCulture));
        }
    }
}
