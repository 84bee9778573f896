// Stand-in for the Revit host: builds the documents Revit would have open from a model file.
// One item per line, ';' between fields, '#' starts a comment, units are feet:
//   category;type;material;R,G,B;min x,y,z;max x,y,z   one box element (empty material = none)
//   override;category;R,G,B                            category colour override in the 3D view
//   link;file;dx,dy,dz                                 a linked model (path relative to this file) at an offset
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RevitHost
{
    /// <summary>A line of a model file that cannot be read; the message is "file:line: reason".</summary>
    public class ModelFormatException : Exception
    {
        public ModelFormatException(string file, int line, string reason) : base(file + ":" + line + ": " + reason) { }

        public ModelFormatException(string file, string reason) : base(file + ": " + reason) { }
    }

    public static class ModelReader
    {
        private static Dictionary<string, BuiltInCategory> categoriesByName;

        /// <summary>
        /// Reads a model file into a new application: the host document first, then the documents
        /// it links. Each document has its materials and an active, non-template 3D view "{3D}".
        /// </summary>
        public static Document Read(string path)
        {
            // Revit offers no public constructor for Application; here one is made for each Read
            // and shared by the host document and every document it links.
            return Read(new Application(), Path.GetFullPath(path), path, new Dictionary<string, Document>(), new List<string>());
        }

        /// <summary>What Revit hands the command: the application with the document active.</summary>
        public static ExternalCommandData CommandData(Document document)
        {
            UIApplication uiApplication = new UIApplication(document.Application);
            uiApplication.ActiveUIDocument = new UIDocument(document);
            // Revit creates ExternalCommandData itself and offers no public constructor for it.
            return new ExternalCommandData(uiApplication);
        }

        // shownPath: the file as errors name it; opened: documents already read, by full path (a file
        // linked twice is opened once); reading: the chain of files being read, to refuse a file that links itself.
        private static Document Read(Application application, string fullPath, string shownPath, Dictionary<string, Document> opened, List<string> reading)
        {
            string path = shownPath;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fullPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ModelFormatException(path, "cannot read the model file: " + e.Message);
            }

            // In Revit a Document can only be created or opened through the Application, never
            // constructed; this stub builds one directly for the file path.
            Document document = new Document(application, fullPath);
            opened.Add(fullPath, document);
            reading.Add(fullPath);

            View3D view = new View3D();
            view.Name = "{3D}";
            document.AddElement(view);
            document.ActiveView = view;

            Dictionary<string, Material> materials = new Dictionary<string, Material>();
            Dictionary<string, RevitLinkType> linkTypes = new Dictionary<string, RevitLinkType>();
            Element solidFill = null;

            for (int i = 0; i < lines.Length; i++)
            {
                int lineNumber = i + 1;
                string line = lines[i];
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                if (line.Trim().Length == 0)
                    continue;
                string[] fields = line.Split(';');
                for (int f = 0; f < fields.Length; f++)
                    fields[f] = fields[f].Trim();

                if (fields[0] == "override")
                {
                    CheckFieldCount(fields, 3, "override;category;R,G,B", path, lineNumber);
                    BuiltInCategory category = ParseCategory(fields[1], path, lineNumber);
                    Color color = ParseColor(fields[2], path, lineNumber);
                    // A colour override shows as a solid fill, as in Revit.
                    if (solidFill == null)
                    {
                        solidFill = new Element();
                        solidFill.Name = "<Solid fill>";
                        document.AddElement(solidFill);
                    }
                    OverrideGraphicSettings settings = new OverrideGraphicSettings();
                    settings.SetProjectionFillColor(color);
                    settings.SetProjectionFillPatternId(solidFill.Id);
                    view.SetCategoryOverrides(new ElementId((int)category), settings);
                }
                else if (fields[0] == "link")
                {
                    CheckFieldCount(fields, 3, "link;file;dx,dy,dz", path, lineNumber);
                    if (fields[1].Length == 0)
                        throw new ModelFormatException(path, lineNumber, "the linked file is missing");
                    XYZ offset = ParsePoint(fields[2], path, lineNumber);
                    string linkPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(fullPath), fields[1]));
                    if (reading.Contains(linkPath))
                        throw new ModelFormatException(path, lineNumber, "the model links itself: " + fields[1]);
                    if (!opened.TryGetValue(linkPath, out Document linkDocument))
                    {
                        if (!File.Exists(linkPath))
                            throw new ModelFormatException(path, lineNumber, "no such linked model: " + fields[1]);
                        linkDocument = Read(application, linkPath, Path.Combine(Path.GetDirectoryName(path), fields[1]), opened, reading);
                    }
                    if (!linkTypes.TryGetValue(linkPath, out RevitLinkType linkType))
                    {
                        linkType = new RevitLinkType(linkPath);
                        document.AddElement(linkType);
                        linkTypes.Add(linkPath, linkType);
                    }
                    // Revit places a link with RevitLinkInstance.Create and a link type id, not a
                    // public constructor; here the instance is built with the linked document
                    // handed to it.
                    document.AddElement(new RevitLinkInstance(linkType, linkDocument, Transform.CreateTranslation(offset)));
                }
                else
                {
                    CheckFieldCount(fields, 6, "category;type;material;R,G,B;min x,y,z;max x,y,z", path, lineNumber);
                    BuiltInCategory category = ParseCategory(fields[0], path, lineNumber);
                    XYZ min = ParsePoint(fields[4], path, lineNumber);
                    XYZ max = ParsePoint(fields[5], path, lineNumber);
                    if (!(min.X < max.X && min.Y < max.Y && min.Z < max.Z))
                        throw new ModelFormatException(path, lineNumber, "min must be below max on every axis");

                    ElementId materialId = ElementId.InvalidElementId;
                    if (fields[2].Length > 0)
                    {
                        Color color = ParseColor(fields[3], path, lineNumber);
                        if (materials.TryGetValue(fields[2], out Material material))
                        {
                            if (material.Color.Red != color.Red || material.Color.Green != color.Green || material.Color.Blue != color.Blue)
                                throw new ModelFormatException(path, lineNumber, "material " + fields[2] + " was given another colour before");
                        }
                        else
                        {
                            material = (Material)document.GetElement(Material.Create(document, fields[2]));
                            material.Color = color;
                            materials.Add(fields[2], material);
                        }
                        materialId = material.Id;
                    }
                    else if (fields[3].Length > 0)
                    {
                        throw new ModelFormatException(path, lineNumber, "a colour needs a material");
                    }

                    Element element = new Element();
                    element.Category = Category.GetCategory(document, category);
                    element.Name = fields[1];
                    element.TypeName = fields[1];
                    element.GeometryObjects.Add(Solid.CreateBox(min, max, materialId));
                    document.AddElement(element);
                }
            }

            reading.Remove(fullPath);
            return document;
        }

        private static void CheckFieldCount(string[] fields, int count, string form, string path, int lineNumber)
        {
            if (fields.Length != count)
                throw new ModelFormatException(path, lineNumber, "expected " + count + " fields (" + form + "), found " + fields.Length);
        }

        private static BuiltInCategory ParseCategory(string name, string path, int lineNumber)
        {
            if (categoriesByName == null)
            {
                // The names Revit shows for its categories, read from a scratch document.
                Document scratch = new Document(new Application(), "");
                Dictionary<string, BuiltInCategory> byName = new Dictionary<string, BuiltInCategory>();
                foreach (BuiltInCategory category in Enum.GetValues(typeof(BuiltInCategory)))
                    if (category != BuiltInCategory.INVALID)
                        byName[Category.GetCategory(scratch, category).Name] = category;
                categoriesByName = byName;
            }
            if (!categoriesByName.TryGetValue(name, out BuiltInCategory result))
                throw new ModelFormatException(path, lineNumber, "unknown category: " + name);
            return result;
        }

        private static Color ParseColor(string text, string path, int lineNumber)
        {
            string[] parts = text.Split(',');
            byte[] values = new byte[3];
            if (parts.Length != 3)
                throw new ModelFormatException(path, lineNumber, "expected a colour R,G,B: " + text);
            for (int i = 0; i < 3; i++)
                if (!byte.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out values[i]))
                    throw new ModelFormatException(path, lineNumber, "a colour component must be 0 to 255: " + parts[i].Trim());
            return new Color(values[0], values[1], values[2]);
        }

        private static XYZ ParsePoint(string text, string path, int lineNumber)
        {
            string[] parts = text.Split(',');
            double[] values = new double[3];
            if (parts.Length != 3)
                throw new ModelFormatException(path, lineNumber, "expected a point x,y,z: " + text);
            for (int i = 0; i < 3; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])
                    || double.IsNaN(values[i]) || double.IsInfinity(values[i]))
                    throw new ModelFormatException(path, lineNumber, "not a number: " + parts[i].Trim());
            return new XYZ(values[0], values[1], values[2]);
        }
    }
}
