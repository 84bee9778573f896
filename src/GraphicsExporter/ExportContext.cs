/*
 * Walks a Revit view's render-node callbacks and turns the elements it meets into Custom.Element
 * objects, each with merged or per-material meshes and nested child elements, while collecting a
 * shared list of Custom.Material entries. OnElementBegin/OnElementEnd,
 * OnInstanceBegin/OnInstanceEnd and OnLinkBegin/OnLinkEnd must arrive as nested, matching pairs,
 * because they push and pop ElementStack and the Transformations stack; OnMaterial sets the
 * material name that later OnPolymesh calls stamp on their meshes. Links are handled in passes: in
 * separate-file mode the main pass records link instance ids and skips them, and while the static
 * MainModelExported is true one unwritten link is entered per pass and everything after it is
 * skipped. PopulateMaterial completes the collected entries from the document, library folders
 * named in the registry and .mi files, so it only has an effect after traversal; ExportFile then
 * writes a ManagedFile from GetManagedFile in the chosen format.
 */
using System;
using System.Collections.Generic;
using GraphicsExporter;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Visual;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.IO;

namespace GraphicsExporter
{
    public partial class ExportContext
    {
        #region Properties

        /// <summary>
        /// The host document: main-model elements, material and appearance-asset lookups, the
        /// filter collection and the folder beside its saved path all come from it.
        /// </summary>
        private Document doc;
        /// <summary>
        /// View that supplies the geometry options for is_Solid and ExtractMesh, and whose element,
        /// filter and category overrides drive the "Colors By View" option.
        /// </summary>
        private View3D view;
        private View3D currentView;
        /// <summary>
        /// Materials gathered by OnMaterial and kept unique by Name through MaterialExist;
        /// PopulateMaterial later completes them in place.
        /// </summary>
        List<Custom.Material> Materials;
        private Custom.Element CurrentElement;
        /// <summary>
        /// Name stamped on each polymesh and mesh of the current element. OnElementBegin resets it
        /// to empty, so the element's first OnMaterial call always picks or creates an entry.
        /// </summary>
        private string currMaterialName;
        /// <summary>
        /// Buffer for the current single-material element's polymeshes; OnElementEnd merges it into
        /// one topology and clears it.
        /// </summary>
        private List<Custom.PolymeshTopology> polymeshes;
        /// <summary>
        /// Elements that have begun but not yet ended. The top is the innermost open element, and
        /// new elements are added to its NestedElms.
        /// </summary>
        private Stack<Custom.Element> ElementStack;
        /// <summary>
        /// Stack of instance and link transforms, pushed and popped in matching pairs and applied
        /// whenever polymeshes and meshes are converted.
        /// </summary>
        private Custom.Transformations Transformations;
        private ExportOptions _options;
        public View3D view_Elements ;
        public View3D view_Color;
        public List<Element> AllElements ;        
        public List<Custom.Element> Elements ;       
        /// <summary>
        /// Link instance ids whose link has been traversed in a link pass. IsExportedBefore checks
        /// them, and Clear keeps them.
        /// </summary>
        private List<int> ExportedLinksDoc_ID;
        /// <summary>
        /// Link instance ids recorded in traversal order during the main pass when links go to
        /// separate files; LinkedDoc_Index steps through them one pass at a time.
        /// </summary>
        private List<int> LinksDoc_Ids;
        /// <summary>
        /// Static count of polymeshes buffered for the current element. It is handed to Merge and
        /// reset to zero when the element ends.
        /// </summary>
        private static int MeshPerElement_count = 0;
        public static int LinkInstancesCount ;
        /// <summary>
        /// Static counter behind the "OV-n" material names and the numeric Ids given to override
        /// and "DM" materials. It grows only when a new "OV" entry is added.
        /// </summary>
        private static double OverRideCount = 0;
        /// <summary>
        /// Static count of polymeshes and RPC nodes handled for created elements; Start resets it.
        /// </summary>
        public static long mesh_count;
        /// <summary>
        /// Static count of every OnElementBegin call, skipped elements included; Start resets it.
        /// </summary>
        public static long element_count;
        /// <summary>
        /// Public and static, so it is shared by all instances. While it is true, OnElementBegin
        /// resolves ids in the link documents and OnLinkBegin enters links not yet written.
        /// </summary>
        public static bool MainModelExported = false;
        /// <summary>
        /// Id passed to the most recent OnElementBegin; OnLinkBegin and OnLinkEnd test it against
        /// the links already written.
        /// </summary>
        private int Element_ID;
        /// <summary>
        /// Position in LinksDoc_Ids of the link that the next link pass records as written.
        /// </summary>
        private int LinkedDoc_Index;
        public List<ElementId> LinkIdsExported;
        /// <summary>
        /// Set when a link pass finishes its link. From then on OnElementBegin skips every element
        /// until Clear resets it.
        /// </summary>
        private bool LinkExported;

        public Document LinkDoc;
        public string LinkDocName;
        /// <summary>
        /// Documents searched in order by GetElementFromLinkDoc when LinkDoc is null or lacks the
        /// id.
        /// </summary>
        public IList<Document> linkedDocs;        
        #endregion Properties.

        #region Constructor

        /// <summary>
        /// Geometry options and overrides read only view; view_col is stored as view_Color and
        /// currentView is kept as given. Resets the static OverRideCount and MainModelExported,
        /// which changes them for every other instance as well.
        /// </summary>
        public ExportContext(Document doc, View3D view, View3D view_col, View3D currentView)
        {
            this.doc = doc;
            this.view = view;
            view_Elements = view;
            view_Color = view_col;
            this.currentView = currentView;
            Elements = new List<Custom.Element>();
            Materials = new List<Custom.Material>();
            polymeshes = new List<Custom.PolymeshTopology>();
            Transformations = new Custom.Transformations();
            ElementStack = new Stack<Custom.Element>();
            LinkIdsExported = new List<ElementId>();            
            ExportedLinksDoc_ID = new List<int>();
            LinksDoc_Ids = new List<int>();            
            OverRideCount = 0;
            MainModelExported = false ;
            LinkDocName = "";
            Element_ID = 0;
            LinkedDoc_Index = 0;
            LinkExported = false;            
        }

        /// <summary>
        /// Leaves every field null. Members that use doc, view, _options or the lists throw until
        /// those are assigned; Clear creates the lists but not doc or view.
        /// </summary>
        public ExportContext()
        {
            
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Geometry exporter options.
        /// </summary>
        public ExportOptions Options
        {
            // _options must be set before OnElementBegin, OnLinkBegin or ExportFile, each of which
            // reads it without a null check.
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }


        /// <summary>
        /// Prepares for another traversal by dropping elements, materials, buffered meshes,
        /// transforms and open elements and resetting counters and flags. It keeps
        /// ExportedLinksDoc_ID, LinksDoc_Ids, LinkedDoc_Index and LinkIdsExported, so link
        /// bookkeeping carries over between passes.
        /// </summary>
        public void Clear()
        {
            Elements = new List<Custom.Element>();
            Materials = new List<Custom.Material>();
            polymeshes = new List<Custom.PolymeshTopology>();
            Transformations = new Custom.Transformations();
            ElementStack = new Stack<Custom.Element>();
            OverRideCount =0;
            MainModelExported = false ;
            LinkDocName = "";
            LinkInstancesCount = 0;
            LinkExported = false;
        }

        public virtual bool Start()
        {
            // Resets the static mesh and element counters shared by all instances, and always lets
            // the export go ahead.
            mesh_count = 0;
            element_count = 0;
            return true;
        }

        public void ExportFile()
        {
            // Each handled type gets a ManagedFile from GetManagedFile and writes nothing when
            // that is null; any other FileTypes value writes nothing at all.
            FileTypes fileType = _options.FileType;

            if (fileType == FileTypes.EngineeringSystem_GDX)
            {
                ManagedFile ms = GetManagedFile();
                if (ms != null)
                {
                    // GDX output through Save; every writer receives the same file name,
                    // normalization flag and image flag.
                    ms.Save(_options.FileName, _options.IsNormalized, _options.IncludeImages);
                }
            }
            else if (fileType == FileTypes.EngineeringSystem_ASCII)
            {
                ManagedFile ms = GetManagedFile();
                if (ms != null)
                {
                    // ASCII output through Write_Ascii.
                    ms.Write_Ascii(_options.FileName, _options.IsNormalized, _options.IncludeImages);
                }
            }
            else if (fileType == FileTypes.Industry_Foundation_Classes)
            {
                ManagedFile ms = GetManagedFile();
                if (ms != null)
                {
                    // The Industry_Foundation_Classes choice is written through Write_Obj.
                    ms.Write_Obj(_options.FileName, _options.IsNormalized, _options.IncludeImages);
                }
            }
        }

        /// <summary>
        /// Casts the input color to a vector.
        /// </summary>
        public XYZ Cast(Color color)
        {
            // Revit colour components are bytes from 0 to 255, so the vector holds 0–255 values;
            // PopulateMaterial divides them by 255 to get 0–1.
            return new XYZ(color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// Casts the input color to a vector.
        /// </summary>
        public XYZ Cast(float[] data)
        {
            // A null array, which the .mi readers return when no colour is found, becomes the zero
            // vector. Otherwise the array needs at least three entries.
            if (data == null)
            {
                return new XYZ();
            }

            return new XYZ(data[0], data[1], data[2]);
        }

        /// <summary>
        /// Fills each collected entry's shininess, transparency and 0–1 colour, and, when a Revit
        /// material is found, its texture paths and .mi colours. For example, a Transparency of 50
        /// becomes 0.5 and a red of 128 becomes about 0.502.
        /// </summary>
        public void PopulateMaterial()
        {
            GetMaterialFolders();
            Material material = null;

            foreach (Custom.Material rawMaterial in Materials)
            {
                // Each entry starts without a Revit material, so one without a source takes no
                // textures or colours from the entry before it.
                material = null;
                // Entries with a negative Id are left exactly as they were collected.
                if (rawMaterial.Id >= 0) //not graphicpropertiesbycolorexportcontext
                {
                    #region Populate based on Mechanical Material
                    if (rawMaterial.IsValidRevitMaterial)
                    {
                        // A valid entry carries a real material id, so the element is read as a
                        // Material and its values replace the collected ones.
                        material = (Material)doc.GetElement(new ElementId(rawMaterial.Id));
                        rawMaterial.Shininess = (double)material.Shininess / 100;
                        rawMaterial.Transparency = (double)material.Transparency / 100;
                        rawMaterial.Color = Cast(material.Color).Divide(255);
                    }
                    else
                    {
                        bool error_material = true;
                        // Override ("OV-n") entries carry the id of the material they cover. They
                        // take its shininess, transparency and, further down, its textures, while
                        // keeping the override colour.
                        if (rawMaterial.OriginalMaterialID != null)
                        {
                            material = (Material)doc.GetElement(rawMaterial.OriginalMaterialID);
                            error_material = false;
                        }

                        if (material != null && error_material == false)
                        {
                            rawMaterial.Shininess = material.Shininess / 100.0;
                            rawMaterial.Transparency = material.Transparency / 100.0;
                        }
                        else
                        {
                            // "DM" entries, and override entries whose material is not found, get
                            // fixed values: shininess 2 and no transparency.
                            rawMaterial.Shininess = 2;
                            rawMaterial.Transparency = 0;
                        }
                        // Colours collected as 0–255 are scaled here; the grey 128 of a "DM" entry
                        // becomes about 0.502.
                        rawMaterial.Color = rawMaterial.Color.Divide(255);
                    }
                    #endregion

                    #region Rendering Material

                    if (material != null)
                    {
                        // The appearance asset id may not resolve to an element; in that case no
                        // textures or .mi colours are read for this entry.
                        AppearanceAssetElement appearanceAssetElement = (AppearanceAssetElement)doc.GetElement(material.AppearanceAssetId);

                        if (appearanceAssetElement != null)
                        {
                            Asset asset = appearanceAssetElement.GetRenderingAsset();

                            // An empty rendering asset is replaced by the first application
                            // appearance asset with the same name. If none matches, the empty
                            // asset is used and yields no textures.
                            if (asset.Size == 0)
                            {
                                AssetSet assets = doc.Application.get_Assets(AssetType.Appearance);

                                foreach (Asset otherAsset in assets)
                                {
                                    if (otherAsset.Name == asset.Name)
                                    {
                                        asset = otherAsset;
                                        break;
                                    }
                                }
                            }

                            // Textures

                            string[] textures = GetTexturePaths(asset);

                            // Raw paths are shortened for storage. An absolute path inside a Mats
                            // folder keeps only the part from the digits before \Mats, so
                            // C:\Lib\1\Mats\Wood\oak.jpg becomes 1\Mats\Wood\oak.jpg. A relative
                            // Mats path stays as it is, and any other path keeps only its file
                            // name, so D:\tex\oak.jpg becomes oak.jpg.
                            for (int i = 0; i < textures.Length; i++)
                            {
                                string texture = textures[i];

                                if (IsAbsolutePath(texture) && IsInTexturePath(texture))
                                {
                                    texture = GetRelative(texture);
                                }
                                else
                                {
                                    if (!IsInTexturePath(texture))
                                    {
                                        texture = Path.GetFileName(texture);
                                    }
                                }

                                rawMaterial.RawTextureImagePaths.Add(texture);
                            }

                            // TextureImagePaths receives only files that exist on disk;
                            // GetFixedTexturePaths resolves them from the unshortened raw paths.
                            rawMaterial.TextureImagePaths.AddRange(GetFixedTexturePaths(textures));

                            // Opaque material

                            if (asset_hasProperty(asset, "localname"))
                            {
                                // The "localname" value names a folder under Mats in the material
                                // library folders, and the .mi file found there supplies the
                                // colours.
                                string value = ((AssetPropertyString)asset_getProperty(asset, "localname")).Value;
                                string miPath = GetMiPath(value);

                                string[] lines;

                                // Without an .mi file the readers get no lines and return null,
                                // and Cast turns that into zero vectors for Kd, Ks and Ka.
                                if (miPath == null)
                                {
                                    lines = new string[] { };
                                }
                                else
                                {
                                    lines = File.ReadAllLines(miPath);
                                }

                                rawMaterial.Kd = Cast(GetDiffuse_Mi(lines));
                                rawMaterial.Ks = Cast(GetSpecular_Mi(lines));
                                rawMaterial.Ka = Cast(GetAmbient_Mi(lines));
                            }
                        }
                    }

                    #endregion
                }
            }
        }

        /*
         ***********************************************************************************************
         **************************[Material Methods]***************************************************
         ***********************************************************************************************
         */
        #region Material Methods

        public string GetMiPath(string name)
        {
            // Looks in <folder>\Mats\<name>\mi.phenomenon\include of each material folder and
            // takes the first file there whose extension is exactly ".mi" (case-sensitive). The
            // outer loop does not stop, so a match in a later folder replaces one from an earlier
            // folder; the result is null when no folder has one.
            var paths = GetMaterialFolders();

            string file = null;
            string[] files;

            for (int i = 0; i < paths.Length; i++)
            {
                // For example, folder C:\Lib\Mat.fbm and name Oak give
                // C:\Lib\Mat.fbm\Mats\Oak\mi.phenomenon\include.
                string folder = Path.Combine(paths[i], @"Mats\" + name + @"\mi.phenomenon\include");

                if (Directory.Exists(folder))
                {
                    files = Directory.GetFiles(folder);

                    for (int j = 0; j < files.Length; j++)
                    {
                        string _file = files[j];
                        if (Path.GetExtension(_file) == ".mi")
                        {
                            file = _file;
                            break;
                        }
                    }
                }
            }

            return file;
        }

        public string[] GetLines(string path)
        {
            // A null path yields no lines instead of an exception, which is how PopulateMaterial
            // treats a missing .mi file.
            if (path == null)
                return new string[] { };

            return File.ReadAllLines(path);
        }

        public bool IsMatchColor(string line)
        {
            // Matches any number, including forms like ".5", so a line with a single number also
            // counts as a colour line; digits inside a name (after a letter or a dot) do not count.
            return Regex.IsMatch(line, @"(?<![\w.])([.]\d+|\d+([.]\d+)?)");
        }

        public float[] ParseColor(string line)
        {
            float[] colors = new float[3];
            // The first three numbers on the line (digits inside a name do not count) are read as
            // red, green and blue; fewer than three numbers throws.
            MatchCollection matches = Regex.Matches(line, @"(?<![\w.])([.]\d+|\d+([.]\d+)?)");

            // For example, the line default 0.8 0.6 .4 gives 0.8, 0.6 and 0.4. The invariant
            // culture makes the dot the decimal mark whatever the machine's locale.
            for (int i = 0; i < 3; i++)
            {
                colors[i] = float.Parse(matches[i].Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return colors;
        }

        /// <summary>
        /// A "viewport_diffuse" line that holds numbers is read directly. Otherwise that line names
        /// a control, and the values come from a later "control" line; null is returned when
        /// neither is found.
        /// </summary>
        public float[] GetDiffuse_Mi(string[] lines)
        {
            string line = "", name = "";

            int auto;
            bool flag = false;

            MatchCollection matches;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("viewport_diffuse"))
                {
                    if (IsMatchColor(lines[i]))
                    {
                        return ParseColor(lines[i]);
                    }
                    else
                    {
                        // Takes the text that follows a quote, optional word characters and "m.",
                        // up to the next quote, and it must be at least two characters long. For
                        // example, "m.diffuse_tint" yields diffuse_tint; without such text the
                        // control is taken to be diffuse_color.
                        matches = Regex.Matches(lines[i], @"(?<=""(\w*)m\.)\S(.+?)(?="")");
                        if (matches.Count > 0)
                        {
                            name = matches[0].Value;
                        }
                        else
                        {
                            name = "diffuse_color";
                        }
                        flag = true;
                    }
                }
                else
                {
                    // Only a control line after the viewport line counts, and it must contain the
                    // quoted name exactly, e.g. control "diffuse_tint".
                    if (flag && lines[i].Contains(@"control """ + name + @""""))
                    {
                        line = lines[i];

                        // A control's values may span several lines, so following lines are
                        // appended until one contains "control" or the file ends. For example,
                        // control "diffuse_color" "color" followed by default 0.5 0.5 0.5 parses
                        // to 0.5, 0.5, 0.5.
                        auto = i + 1;

                        if (auto < lines.Length)
                        {
                            while (!lines[auto].Contains("control"))
                            {
                                line += lines[auto];
                                auto++;
                                if (auto >= lines.Length)
                                    break;
                            }
                        }

                        return ParseColor(line);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Works like the diffuse reader, using viewport_specular and the default control
        /// specular_color. A non-null name shows that the viewport line has been seen.
        /// </summary>
        public float[] GetSpecular_Mi(string[] lines)
        {
            string name = null;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("viewport_specular"))
                {
                    if (IsMatchColor(lines[i]))
                    {
                        return ParseColor(lines[i]);
                    }
                    // Without inline numbers the line names a control; as for the diffuse colour,
                    // its values are read from the "control" line and those after it.
                    Match match = Regex.Match(lines[i], @"(?<=""(\w*)m\.)\S(.+?)(?="")");
                    name = match.Success ? match.Value : "specular_color";
                }
                else if (name != null && lines[i].Contains(@"control """ + name + @""""))
                {
                    string line = lines[i];
                    for (int auto = i + 1; auto < lines.Length && !lines[auto].Contains("control"); auto++)
                    {
                        line += lines[auto];
                    }
                    return ParseColor(line);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches for the quoted token "ao_ambient"; a line holding it and a number is parsed
        /// directly.
        /// </summary>
        public float[] GetAmbient_Mi(string[] lines)
        {
            string name = @"""ao_ambient""";
            bool flag = false;
            string name2 = "";

            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains(name))
                {
                    if (IsMatchColor(lines[i]))
                    {
                        return ParseColor(lines[i]);
                    }
                    else
                    {
                        // Without numbers, the control name is the text from the line's second
                        // character up to the next double quote. The name is empty when no quote
                        // follows.
                        name2 = Regex.Match(lines[i], @"(?<=.).*?(?="")").Value;
                        flag = true;
                    }
                }
                else
                {
                    // Unlike the diffuse and specular readers, the control line itself must hold
                    // the numbers, because no later lines are joined to it.
                    if (flag && lines[i].Contains(@"control """ + name2 + @"""") && IsMatchColor(lines[i]))
                    {
                        return ParseColor(lines[i]);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects bitmap paths from each property whose first connected property is a texture
        /// asset. Forward slashes become backslashes, and a value holding several paths separated
        /// by "|" gives one entry per path: "a/b.jpg|c.jpg" gives a\b.jpg and c.jpg.
        /// </summary>
        public string[] GetTexturePaths(Asset asset)
        {
            var paths = new List<string>();

            for (int i = 0; i < asset.Size; i++)
            {
                if (asset[i].NumberOfConnectedProperties > 0)
                {
                    AssetProperty property = asset[i].GetConnectedProperty(0);
                    // The exact runtime type is compared, so only objects whose type is Asset
                    // itself are looked into.
                    if (property.GetType() == typeof(Asset))
                    {
                        Asset asset2 = (Asset)property;

                        if (IsTextureAsset(asset2))
                        {
                            AssetPropertyString path = (AssetPropertyString)asset_getProperty(asset2, "unifiedbitmap_Bitmap");
                            paths.AddRange(path.Value.Replace("/", @"\").Split(new char[] { '|' }));
                        }
                    }
                }
            }

            return paths.ToArray();
        }

        public bool IsAbsolutePath(string path)
        {
            // True for paths that start with a drive letter, a colon and a slash or backslash,
            // such as C:\x or d:/x; UNC and relative paths give false.
            return Regex.IsMatch(path, @"^[A-Za-z]:(\\|/)");
        }

        public bool IsInTexturePath(string path)
        {
            // True when "\Mats" followed by at least one character appears anywhere in the path.
            // The pattern is not anchored at the start, so absolute paths can match too.
            return Regex.IsMatch(path, @"\d*\\Mats.+$");
        }

        public string GetRelative(string abs)
        {
            // Returns the text from the optional digits before the first "\Mats" to the end, so
            // C:\Lib\1\Mats\Wood\oak.jpg gives 1\Mats\Wood\oak.jpg. Without a match it returns an
            // empty string.
            Match match = Regex.Match(abs, @"\d*\\Mats.+$");
            return match.Value;
        }

        /// <summary>
        /// Resolves each path against every texture folder and returns only files that exist, each
        /// listed once.
        /// </summary>
        public string[] GetFixedTexturePaths(string[] relPaths)
        {
            var fixedPaths = new List<string>();

            var paths = GetTextureFolders();

            for (int i = 0; i < relPaths.Length; i++)
            {
                string relPath = relPaths[i].Replace("/", @"\");

                for (int j = 0; j < paths.Length; j++)
                {
                    string path;

                    // A bare name or a relative path outside Mats is reduced to its file name and
                    // tried under folder\1\Mats, folder\2\Mats and folder\3\Mats, stopping at the
                    // first that exists. For example, folder C:\Tex and oak.jpg try
                    // C:\Tex\1\Mats\oak.jpg first. The reduced name is kept for the remaining
                    // folders.
                    if (!IsInTexturePath(relPath) && !IsAbsolutePath(relPath))
                    {
                        if (relPath.Contains(@"\"))
                        {
                            relPath = Path.GetFileName(relPath);
                        }

                        for (int k = 1; k <= 3; k++)
                        {
                            path = Path.Combine(paths[j], k + @"\Mats\" + relPath);

                            if (File.Exists(path))
                            {
                                if (!fixedPaths.Contains(path))
                                {
                                    fixedPaths.Add(path);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An absolute path that exists is used as it is. Otherwise the path is
                        // joined to the folder; Path.Combine returns an absolute second part
                        // unchanged, so a missing absolute file is simply not listed.
                        if (IsAbsolutePath(relPath) && File.Exists(relPath))
                        {
                            path = relPath;
                        }
                        else
                        {
                            path = Path.Combine(paths[j], relPath);
                        }

                        if (File.Exists(path) && !fixedPaths.Contains(path))
                        {
                            fixedPaths.Add(path);
                        }
                    }
                }
            }

            return fixedPaths.ToArray();
        }

        #endregion

        #region Detect Helpers

        /// <summary>
        /// Returns the first property whose name equals this one exactly (case-sensitive), or null
        /// when none does.
        /// </summary>
        public AssetProperty asset_getProperty(Asset asset, string name)
        {
            for (int i = 0; i < asset.Size; i++)
            {
                if (asset[i].Name == name)
                {
                    return asset[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same search as asset_getProperty but reports only whether a match exists.
        /// </summary>
        public bool asset_hasProperty(Asset asset, string name)
        {
            for (int i = 0; i < asset.Size; i++)
            {
                if (asset[i].Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks properties in order. An "assettype" other than "texture" rejects the asset at
        /// once, and the first "unifiedbitmap_Bitmap" with a non-empty value accepts it. A bitmap
        /// property met before any "assettype" decides on its own, and a null asset or one with
        /// neither property is rejected.
        /// </summary>
        public bool IsTextureAsset(Asset asset)
        {
            if (asset != null)
            {
                AssetProperty property;

                for (int i = 0; i < asset.Size; i++)
                {
                    property = asset[i];
                    if (property.Name == "assettype")
                    {
                        if ((property as AssetPropertyString).Value != "texture")
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (property.Name == "unifiedbitmap_Bitmap")
                        {

                            var sap = (AssetPropertyString)property;
                            return sap.Value != "" && sap.Value != null;
                        }
                    }
                }
            }
            return false;
        }

        #endregion detect.

        #region Folders

        /// <summary>
        /// Builds the material search folders: the saved document's folder first, then the library
        /// paths registered for this version under the 32-bit view of the local machine hive.
        /// </summary>
        public string[] GetMaterialFolders(string version)
        {
            var paths = new List<string>();

            if (doc != null && !string.IsNullOrEmpty(doc.PathName))
            {
                string parent = Path.GetDirectoryName(doc.PathName);
                paths.Add(parent);
            }

            // The base key is kept in regg so it can still be closed after reg is moved to the
            // subkey.
            RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            RegistryKey regg = reg;

            reg = reg.OpenSubKey(@"SOFTWARE\Wow6432Node\Autodesk\ADSKAssetLibrary");

            if (reg != null)
            {
                string[] subkeys = reg.GetSubKeyNames();
                for (int j = 0; j < subkeys.Length; j++)
                {
                    string subkey = subkeys[j];
                    // The subkey name must equal version exactly, such as the application's
                    // version number string.
                    if (subkey == version)
                    {
                        string[] extraChars = { "adsklib" };
                        RegistryKey regKey = reg.OpenSubKey(subkey);
                        // The value is split on "adsklib" and "fbm" is appended to each piece,
                        // which turns a library file path into its companion folder:
                        // C:\Lib\Mat.adsklib gives C:\Lib\Mat.fbm. Duplicates are dropped.
                        string[] _paths = regKey.GetValue("LibraryPaths").ToString().Split(extraChars, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < _paths.Length; i++)
                        {
                            string _path = _paths[i];
                            _path = _path + @"fbm";

                            if (!paths.Contains(_path))
                            {
                                paths.Add(_path);
                            }
                        }
                        regKey.Close();
                    }
                }
            }

            if (reg != null)
            {
                reg.Close();
            }
            regg.Close();

            return paths.ToArray();
        }

        /// <summary>
        /// Uses the running application's version number, so doc must already be set.
        /// </summary>
        public string[] GetMaterialFolders()
        {
            return GetMaterialFolders(doc.Application.VersionNumber);
        }

        /// <summary>
        /// Texture search folders: the saved document's folder first, then the single LibraryPaths
        /// value of texture library key 1, used without splitting.
        /// </summary>
        public string[] GetTextureFolders()
        {
            var paths = new List<string>();

            if (doc != null && !string.IsNullOrEmpty(doc.PathName))
            {
                string parent = Path.GetDirectoryName(doc.PathName);
                paths.Add(parent);
            }

            RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            RegistryKey regg = reg;

            reg = reg.OpenSubKey(@"SOFTWARE\Wow6432Node\Autodesk\ADSKTextureLibrary\1");

            if (reg != null)
            {
                string path = reg.GetValue("LibraryPaths").ToString();
                paths.Add(path);
            }

            if (reg != null)
            {
                reg.Close();
            }
            regg.Close();

            return paths.ToArray();
        }

        #endregion

        /// <summary>
        /// Decides whether the exporter has been canceled.
        /// </summary>
        public virtual bool IsCanceled()
        {
            // Always returns false, so the export is never stopped here; a subclass may override
            // it.
            return false;
        }

        /*
         ***********************************************************************************************
         **************************[Helper Methods for Element View Overrides/Filters]**************************
         ***********************************************************************************************
         */
        #region Helper Methods for Element View Overrides/Filters
        /// <summary>
        /// To determine if a given element it is part of a collection of categories
        /// </summary>
        public bool ContainsCategory(ElementId cat_id , ICollection<ElementId> all_cat)
        {
            
            // Compares integer values, so ids held in separate ElementId objects still match. An
            // empty collection gives false.
            foreach (ElementId id in all_cat )
            {
                if (cat_id.IntegerValue == id.IntegerValue)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determine if a given element has valid geometry so that we can export it.
        /// </summary>
        public bool is_Solid(Element elem)
        {

            // True when the element's geometry, taken for view with references and hidden objects
            // included, holds a Solid with at least one edge and one face. The Solid may be direct
            // or one level down in an instance's symbol geometry. A null element or null geometry
            // gives false, and the exact type tests count only the Solid type itself.
            if (elem != null)
            {
                Options op = new Options();
                op.View = view;
                op.ComputeReferences = true;
                op.IncludeNonVisibleObjects = true;

                GeometryElement geomElem = elem.get_Geometry(op);

                if (geomElem != null)
                {
                    foreach (GeometryObject geomObj in geomElem)
                    {
                        if (geomObj.GetType() == typeof(Solid))
                        {
                            Solid geomSolid = (Solid)geomObj;

                            if (geomSolid.Edges.Size > 0 && geomSolid.Faces.Size > 0)
                                return true;
                        }
                        else if (geomObj.GetType() == typeof(GeometryInstance))
                        {
                            GeometryInstance instance = (GeometryInstance)geomObj;

                            foreach (GeometryObject o in instance.GetSymbolGeometry())
                            {

                                if (o.GetType() == typeof(Solid))
                                {
                                    Solid geomSolid = (Solid)o;

                                    if (geomSolid.Edges.Size > 0 && geomSolid.Faces.Size > 0)
                                        return true;
                                }
                            }
                        }
                    }
                }
                else return false;

                return false;
            }

            return false;
        }

        /// <summary>
        /// See if the given element or its category (if any) are hidden within the given view.
        /// </summary>
        public bool IsHiddenElementOrCategory(Element e)
        {
            // Checks the element in view, then its category and each parent category in turn,
            // stopping at the first one that is not visible or when no parent remains. An element
            // without a category is judged by the element alone.
            bool isHidden = e.IsHidden(view);
            if (!isHidden)
            {
                Category c = e.Category;
                if (null != c)
                    while (!isHidden)
                    {
                        isHidden = !c.get_Visible(view);

                        c = c.Parent;

                        if (null == c)
                            break;
                    }
            }

            return isHidden;
        }

        /// <summary>
        /// Return the element for the given element id.
        /// If its a linked element, we find it in the linked doc
        /// </summary>
        public Element GetElementFromLinkDoc(ElementId e_id)
        {
            // Searches LinkDoc first, then linkedDocs in order, and returns the first element
            // found or null. linkedDocs must be set whenever LinkDoc misses, because it is read
            // without a null check.
            Element e = null;
            if (LinkDoc != null)
                e = LinkDoc.GetElement(e_id);

            if (e == null)
            {
                for (int i = 0; i < linkedDocs.Count; i++)
                {
                    e = linkedDocs[i].GetElement(e_id);
                    if (e != null)
                    {
                        break;
                    }
                }
            }

            return e;
        }

        /// <summary>
        /// Determine if a link has already been exported as a gdx file
        /// </summary>
        public bool IsExportedBefore(int ele_id)
        {
            // Linear search of the link ids written in earlier link passes.
            for (int i = 0; i < ExportedLinksDoc_ID.Count; i++)
            {
                if (ele_id == ExportedLinksDoc_ID[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determine if it is a link
        /// </summary>
        public bool ContainsLinkID(int ele_id)
        {
            // Linear search of the link instance ids recorded during the main pass.
            for (int i = 0; i < LinksDoc_Ids.Count; i++)
            {
                if (ele_id == LinksDoc_Ids[i])
                {                    
                    return true;
                }
            }

            return false;
        }

        #endregion Helper Methods for Element View Overrides/Filters.
        /*
         ***********************************************************************************************
         **************************[ELEMENT Methods]****************************************************
         ***********************************************************************************************
         */
        #region Element Methods

        public virtual RenderNodeAction OnElementBegin(ElementId elmId)
        {
            // Counts every element the traversal offers, skipped ones included, and remembers its
            // id for the link callbacks.
            element_count++;

            Element_ID = elmId.IntegerValue;
            Element e = doc.GetElement(elmId);

            // Once a link pass has written its link, every later element is skipped until Clear
            // runs.
            if (LinkExported)
            {
                return RenderNodeAction.Skip;
            }

            // In separate-file mode, the main pass records each link instance once and does not
            // enter it, so the link's geometry stays out of the main model.
            if (e != null && _options.LinksOption == "Export links as seperated gdx files" && e.Category.Name == "RVT Links" && !MainModelExported)
            {
                if (! ContainsLinkID(elmId.IntegerValue))
                {
                    LinksDoc_Ids.Add(elmId.IntegerValue);
                }

                return RenderNodeAction.Skip;
            }


            // In a link pass the id refers to an element of a linked document, so the host lookup
            // is discarded.
            if (MainModelExported)
            {
                e = null ;
            }

            // An id missing from doc, or any id during a link pass, is looked up in LinkDoc and
            // then in linkedDocs.
            if (e == null)
            {
                e = GetElementFromLinkDoc(elmId);                
            }
                       
            // Elements without a solid that has both edges and faces, and links already written,
            // still return Proceed (so link instances are entered) but create no Custom.Element:
            // CurrentElement is null for them and their materials and meshes are not kept.
            if (is_Solid(e) && !this.IsExportedBefore(elmId.IntegerValue))
            {
                // The new element starts with an empty material name, so its first OnMaterial call
                // picks or creates its material.
                CurrentElement = new Custom.Element();
                currMaterialName = "";
                CurrentElement.Id = elmId.IntegerValue;
                CurrentElement.doc = doc;                
                List<ElementId> e_mat_ids = new List<ElementId>();
                // With more than one material, the element's polymeshes are kept separately in
                // Topologies instead of being merged.
                if (e.GetMaterialIds(false).Count > 1)
                {
                    CurrentElement.ElementHasMultipleMaterial = true;
                }
                
                // This is for colors by view
                if (_options.ColorsOption == "Colors By View")
                {
                    // Element overrides are used when they set a projection fill pattern, that is,
                    // when the pattern id differs from -1; filters and categories are then not
                    // checked.
                    OverrideGraphicSettings og_set = view.GetElementOverrides(elmId);

                    if (og_set.ProjectionFillPatternId.IntegerValue != -1)
                    {
                        CurrentElement.OverRideSettings = og_set;
                        CurrentElement.hasElementOveride = true;
                        CurrentElement.hasCategoryOveride = false;
                        CurrentElement.hasFilterOveride = false;
                    }
                    else
                    {
                        // if there are no element overrides for this view , check if it has any filter overrides
                        FilteredElementCollector prf_el_col = new FilteredElementCollector(doc);
                        prf_el_col.OfClass(typeof(ParameterFilterElement));

                        IList<FilterRule> l_rules = new List<FilterRule>();

                        bool override_filter = false;
                        
                        // Every filter applied to view whose categories include the element's
                        // category is tested. A later matching filter with a fill pattern
                        // overwrites an earlier one, so the last one in collector order wins.
                        foreach (Element e_fil in prf_el_col)
                        {
                            bool element_match = false;

                            ParameterFilterElement fil = (ParameterFilterElement)e_fil;

                            if (view.IsFilterApplied(fil.Id))
                            {
                                ICollection<ElementId> cat_filter = fil.GetCategories();// filter Categories

                                if (ContainsCategory(e.Category.Id, cat_filter))
                                {
                                    l_rules = fil.GetRules();

                                    // The element must pass every rule; a filter with no rules
                                    // matches every element of its categories.
                                    element_match = true;

                                    foreach (FilterRule fr in l_rules)
                                    {
                                        element_match = element_match && fr.ElementPasses(e);
                                    }

                                    if (element_match)
                                    {
                                        OverrideGraphicSettings ogs = view.GetFilterOverrides(fil.Id);

                                        if (ogs.ProjectionFillPatternId.IntegerValue != -1)
                                        {                                            
                                            override_filter = true;
                                            CurrentElement.OverRideSettings = ogs;
                                            CurrentElement.hasElementOveride = false;
                                            CurrentElement.hasCategoryOveride = false;
                                            CurrentElement.hasFilterOveride = true;
                                        }
                                    }
                                }
                            }
                        }

                        if (!override_filter)
                        {
                            //after checking element and filter overrides we are going for the category override, 
                            //which is last resort since each element has got a category overrride by default
                            ElementId Cat_id = e.Category.Id;
                            // A category override is used only when it also sets a fill pattern.
                            // Otherwise the element has no override, and OnMaterial takes its real
                            // materials.
                            OverrideGraphicSettings ogs = view.GetCategoryOverrides(Cat_id);
                            if (ogs.ProjectionFillPatternId.IntegerValue != -1)
                            {
                                CurrentElement.OverRideSettings = ogs;                                
                                CurrentElement.hasElementOveride = false;
                                CurrentElement.hasCategoryOveride = true;
                                CurrentElement.hasFilterOveride = false;
                            }
                        }
                    }
                   
                    // Top-level elements go into Elements and nested ones into the open parent's
                    // NestedElms. The push makes this element the parent of anything that begins
                    // before it ends.
                    if (ElementStack.Count == 0)
                    {
                        Elements.Add(CurrentElement); 
                    }
                    else
                    {
                        ElementStack.Peek().NestedElms.Add(CurrentElement);
                    }
                    ElementStack.Push(CurrentElement);
                    return RenderNodeAction.Proceed;
                }
                else
                {
                    // Without "Colors By View" no overrides are looked up, and the element joins
                    // the tree in the same way.
                    if (ElementStack.Count == 0)
                    {
                        Elements.Add(CurrentElement);
                    }
                    else
                    {
                        ElementStack.Peek().NestedElms.Add(CurrentElement);
                    }

                    ElementStack.Push(CurrentElement);

                    return RenderNodeAction.Proceed;
                }
            }
            else
            {
                CurrentElement = null;
                return RenderNodeAction.Proceed;
            }
        }

        /// <summary>
        /// Closes the element opened by the matching OnElementBegin. Elements that were not created
        /// have a null CurrentElement and pushed nothing, so nothing is popped for them.
        /// </summary>
        public virtual void OnElementEnd(ElementId elmId)
        {
            if (CurrentElement != null) 
            {
                if (CurrentElement.ElementHasMultipleMaterial == false)
                {
                    // The buffered polymeshes are merged by Custom.PolymeshTopology.Merge using
                    // the current transforms, material name and buffered count. A result with no
                    // points is not kept.
                    Custom.PolymeshTopology poly = Custom.PolymeshTopology.Merge(polymeshes, CurrentElement.Id, Transformations, currMaterialName, MeshPerElement_count);
                    if (poly.Points.Count > 0)
                    {
                        CurrentElement.Topologies.Add(poly);
                    }                    
                    if (ElementStack.Count > 0)
                    {
                        ElementStack.Pop();
                    }                    
                    // Clearing the buffer and the count keeps this element's meshes out of the
                    // next element.
                    polymeshes.Clear();
                    MeshPerElement_count = 0;                    
                }
                else
                {
                    // OnPolymesh already added multi-material meshes to Topologies, so only the
                    // stack is popped.
                    if (ElementStack.Count > 0)
                    {
                        ElementStack.Pop();
                    }
                }
            }
            // The element that encloses this one, if any, is current again.
            CurrentElement = ElementStack.Count > 0 ? ElementStack.Peek() : null;
        }


        #endregion

        /*
         ***********************************************************************************************
         **************************[FACE Methods]*******************************************************
         ***********************************************************************************************
         */
        #region Face Methods

        public virtual RenderNodeAction OnFaceBegin(FaceNode node)
        {
            // Faces need no handling here; the polymeshes carry the geometry.
            return RenderNodeAction.Proceed;
        }

        public virtual void OnFaceEnd(FaceNode node) { }

        #endregion

        /*
         ***********************************************************************************************
         **************************[INSTANCE Methods]***************************************************
         ***********************************************************************************************
         */
        #region Instance Methods

        public virtual RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            // The instance transform stays on the stack until the matching OnInstanceEnd, so
            // meshes inside the instance are placed with it.
            Transformations.Push(node.GetTransform());
            return RenderNodeAction.Proceed;
        }

        public virtual void OnInstanceEnd(InstanceNode node)
        {
            // Must pair with OnInstanceBegin; an extra pop would remove a link or outer instance
            // transform.
            Transformations.Pop();
        }

        #endregion

        /*
         ***********************************************************************************************
         **************************[LIGHT Methods]******************************************************
         ***********************************************************************************************
         */
        #region Light Methods

        public virtual void OnLight(LightNode node) { }

        #endregion

        /*
         ***********************************************************************************************
         **************************[LINK Methods]*******************************************************
         ***********************************************************************************************
         */
        #region Link Methods

        public virtual RenderNodeAction OnLinkBegin(LinkNode node)
        {
            // In a link pass, a link is entered with its transform when Element_ID, the id from
            // the latest OnElementBegin, has not been written yet. In merge mode every link is
            // entered. In any other case Skip is returned and nothing is pushed.
            if (MainModelExported == true && ! IsExportedBefore(Element_ID))
            {
                Transformations.Push(node.GetTransform());
                return RenderNodeAction.Proceed;
            }

            if (_options.LinksOption == "Merge with existing model")
            {
                Transformations.Push(node.GetTransform());
                return RenderNodeAction.Proceed;
            }

            return RenderNodeAction.Skip;
        }

        public virtual void OnLinkEnd(LinkNode node)
        {
            // In a link pass this records the link id at LinkedDoc_Index as written, advances the
            // index and sets LinkExported so the rest of the pass is skipped. The index must stay
            // within LinksDoc_Ids, and passes take links in the order the main pass recorded them.
            if (MainModelExported == true && ! IsExportedBefore(Element_ID))
            {
                ExportedLinksDoc_ID.Add(LinksDoc_Ids[LinkedDoc_Index]);                    
                LinkedDoc_Index++;                    
                LinkExported = true;
                Transformations.Pop();
            }
            else
            {
                // In merge mode, removes the transform that OnLinkBegin pushed for this link.
                if (_options.LinksOption == "Merge with existing model")
                {
                    Transformations.Pop();
                }
            }
        }

        #endregion

        /*
         ***********************************************************************************************
         **************************[MATERIAL Methods]***************************************************
         ***********************************************************************************************
         */
        #region Material Methods        

        public bool MaterialExist(string MatName)
        {
            // Linear, case-sensitive lookup by name; this is what keeps Materials unique by Name.
            for (int i = 0; i < Materials.Count; i++)
            {
                if (Materials[i].Name == MatName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the material name used by the polymeshes that follow and, when needed, adds a
        /// Custom.Material. Calls for elements that were not created are ignored.
        /// </summary>
        public virtual void OnMaterial(MaterialNode node)
        {
            if (CurrentElement == null)
                return;

            // Material Name for displaying faces with color by view option
            for (int i = 0; i < Materials.Count; i++)
            {
                // The test is true whenever the name is non-empty. The element's first material
                // call, which follows the reset in OnElementBegin, therefore goes straight to
                // creating an entry. Later calls return early for overridden elements, which keep
                // their "OV" name; other elements reuse an existing entry whose Id matches.
                if (!string.IsNullOrWhiteSpace(currMaterialName) || !string.IsNullOrEmpty(currMaterialName))
                {
                    if (CurrentElement.hasElementOveride || CurrentElement.hasFilterOveride || CurrentElement.hasCategoryOveride)
                    {
                        return;
                    }

                    if (Materials[i].Id == node.MaterialId.IntegerValue)
                    {
                        currMaterialName = Materials[i].Name;
                        return;
                    }
                }
            }

            if (!(CurrentElement.hasElementOveride || CurrentElement.hasFilterOveride || CurrentElement.hasCategoryOveride))
            {
                // Without overrides, the element's own material is collected. A material that
                // resolves and has a non-negative id is stored under its name and id.
                Custom.Material instanceMaterial = new Custom.Material();
                instanceMaterial.Id = node.MaterialId.IntegerValue;

                Element e = doc.GetElement(node.MaterialId);

                if (node.MaterialId.IntegerValue >= 0 && e != null)
                {
                    Material m = (Material)e;
                    instanceMaterial.Name = e.Name;
                    currMaterialName = e.Name;

                    if (MaterialExist(e.Name) == false)
                        Materials.Add(instanceMaterial);
                }
                else
                {
                    // A missing or negative material becomes the single shared "DM" entry, grey
                    // 128,128,128, with Id 100 + OverRideCount + 1, which is 101 when no override
                    // has been added yet. Only the first "DM" is stored; later ones just reuse the
                    // name.
                    Material m = (Material)e;                    
                    instanceMaterial.Id = Convert.ToInt32(100 + OverRideCount + 1);
                    instanceMaterial.Name = "DM";
                    currMaterialName = instanceMaterial.Name;
                    instanceMaterial.IsValidRevitMaterial = false;

                    XYZ Col_Dm = new XYZ(128, 128, 128);
                    instanceMaterial.Color =  Col_Dm;

                    if (MaterialExist(instanceMaterial.Name) == false)
                        Materials.Add(instanceMaterial);

                }
            }
            else
            {
                // An overridden element gets a new material coloured with the override's
                // projection fill colour. It is named "OV-" plus the counter and keeps the covered
                // material id for PopulateMaterial.
                Custom.Material instanceMaterial = new Custom.Material();
                instanceMaterial.Id = node.MaterialId.IntegerValue;
                Element e = doc.GetElement(node.MaterialId);
                Material m = (Material)e;

                OverrideGraphicSettings og = CurrentElement.OverRideSettings;
                XYZ Col = new XYZ(og.ProjectionFillColor.Red, og.ProjectionFillColor.Green, og.ProjectionFillColor.Blue);
                instanceMaterial.Color = Col;
                instanceMaterial.IsValidRevitMaterial = false;
                instanceMaterial.Name = "OV" + "-" + OverRideCount;
                currMaterialName = instanceMaterial.Name;
                instanceMaterial.OriginalMaterialID = new ElementId(node.MaterialId.IntegerValue);
                // For example, with OverRideCount at 0 the entry is "OV-0" with Id 111. Once it is
                // added the counter becomes 1, so the next overridden element gets "OV-1" with Id
                // 112.
                instanceMaterial.Id = Convert.ToInt32(110 + OverRideCount + 1);

                if (MaterialExist(instanceMaterial.Name) == false)
                {
                    Materials.Add(instanceMaterial);
                    OverRideCount++;
                }

                
            }
        }

        #endregion

        /*
         ***********************************************************************************************
         **************************[POLYMESH Methods]***************************************************
         ***********************************************************************************************
         */
        #region Polymesh Methods


        public virtual void OnPolymesh(PolymeshTopology topo)
        {
            // Meshes of elements that were not created are dropped.
            if (CurrentElement == null)
                return;

            // Single-material meshes are buffered for merging in OnElementEnd; multi-material ones
            // go straight to Topologies. Both kinds are converted with the current transform stack
            // and material name, and both count toward mesh_count.
            if (CurrentElement.ElementHasMultipleMaterial == false)
            {

                mesh_count += 1;
                MeshPerElement_count += 1;

                Custom.PolymeshTopology pol = new Custom.PolymeshTopology();
                pol.MaterialName = currMaterialName;
                pol.ElementId = CurrentElement.Id;
                pol.Init(topo, Transformations);

                polymeshes.Add(pol);
            }
            else
            {
                mesh_count++;

                Custom.PolymeshTopology pol = new Custom.PolymeshTopology();
                pol.MaterialName = currMaterialName;
                pol.ElementId = CurrentElement.Id;
                pol.Init(topo, Transformations);

                CurrentElement.Topologies.Add(pol);
            }
        }

        #endregion Polymesh Methods.

        /*
         ***********************************************************************************************
         ***********************[RPC Methods]***********************************************************
         ***********************************************************************************************
         */
        #region RPC

        public virtual void OnRPC(RPCNode node)
        {
            // An RPC node adds the current element's family meshes through ExtractMesh and counts
            // as one mesh.
            if (CurrentElement == null)
                return;

            mesh_count++;
            ExtractMesh(node.GetTransform());
        }

        #endregion

        /*
         ***********************************************************************************************
         ***********************[VIEW Methods]**********************************************************
         ***********************************************************************************************
         */
        #region View

        public virtual RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Requests level of detail 10 for the geometry of the view being traversed.
            node.LevelOfDetail = 10;
            return RenderNodeAction.Proceed;
        }

        public virtual void OnViewEnd(ElementId id) { }

        #endregion

        #region Extra Methods

        /// <summary>
        /// Only elements whose exact type is FamilyInstance contribute. The last GeometryInstance
        /// in their geometry is used, and each Mesh in its symbol geometry is added to Meshes,
        /// converted with the transform stack and the current material name. The element is looked
        /// up in doc, not in the link documents.
        /// </summary>
        public void ExtractMesh(Transform transform)
        {
            ElementId e_id = new ElementId(CurrentElement.Id);
            Element e = doc.GetElement(e_id);

            if (e.GetType() == typeof(FamilyInstance))
            {
                FamilyInstance f = (FamilyInstance)e;

                Options op = new Options();
                op.View = view;
                op.ComputeReferences = false;
                op.IncludeNonVisibleObjects = true;

                GeometryElement geomElem = f.get_Geometry(op);
                GeometryInstance inst = null;

                foreach (GeometryObject g in geomElem)
                {
                    if (g.GetType() == typeof(GeometryInstance))
                    {
                        inst = (GeometryInstance)g;
                    }
                }

                // inst must have been found by this point, because its symbol geometry is read
                // without a null check.
                foreach (GeometryObject geomObj in inst.GetSymbolGeometry())
                {
                    if (geomObj.GetType() == typeof(Mesh))
                    {
                        Mesh msh = (Mesh)geomObj;
                        CurrentElement.Meshes.Add(Custom.Mesh.Cast(msh, CurrentElement.Id, Transformations, currMaterialName));
                    }
                }
            }       
            
        }

        #endregion

        #endregion
    }
}
