/*
 * Finds texture and material files on disk, reads viewport colours out of material definition
 * text, and prepares point data for export. The document's own folder comes first in each search,
 * ahead of library roots read from the registry. A material name leads to a .mi file through
 * Get_MiPath; GetLine turns a null path into an empty array, the Get*_Mi readers then return null,
 * and CastK turns null into XYZ.Zero. normalizeAllElementsPoints stores modelBoundingBox and
 * modelCOG, and normalizeElementPoints reads them, so it must run after them. The remaining
 * helpers round, compare, de-duplicate and transform points and pair mesh vertices with UVs.
 */
using Autodesk.Revit.DB;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

public partial class gdxFileManaged : IDisposable
{
    /// <summary>
    /// Returns candidate roots for texture lookup: the open model's folder first, when there is a
    /// saved document, then the texture library path read from the 32-bit registry view.
    /// </summary>
    public string[] GetTextureFolders()
    {
        // Order matters to the callers: the document folder, when present, comes before the
        // registry library root, so files next to the model are probed first.
        var list = new List<string>();
        if (exportedDocument != null && !string.IsNullOrEmpty(exportedDocument.PathName))
        {
            var directoryName = Path.GetDirectoryName(exportedDocument.PathName);
            list.Add(directoryName);
        }
        var regKeyC = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        // regKeyb keeps the base key so that it can still be closed after regKeyC is reassigned to
        // the subkey, or to null when the subkey is missing.
        var regKeyb = regKeyC;
        regKeyC = regKeyC.OpenSubKey("SOFTWARE\\Wow6432Node\\Autodesk\\ADSKTextureLibrary\\1");
        if (regKeyC != null)
        {
            // The LibraryPaths value is added as one entry, exactly as read, with no splitting.
            var parent1Path = regKeyC.GetValue("LibraryPaths").ToString();
            list.Add(parent1Path);
            regKeyC.Close();
        }
        regKeyb.Close();
        var listTexturePath = list.ToArray();
        return listTexturePath;
    }
    /// <summary>
    /// Returns one full path to an existing file, or "" when nothing is found; when several roots
    /// hold a match, the last root probed wins because each later hit overwrites result.
    /// </summary>
    public string GetFixedTexturePath(string relPaths)
    {
        var result = "";
        var array = GetTextureFolders();
        for (var i = 0; i < relPaths.Length; i++)
        {
            var relativePath = relPaths.Replace("/", "\\");
            for (var j = 0; j < array.Length; j++)
            {
                string str2;
                // The first pattern catches paths that already include a "\Mats" folder, the
                // second catches absolute drive paths; anything else is treated as a bare file
                // name to be looked up in numbered library subfolders.
                if (!Regex.IsMatch(relativePath, "\\d*\\\\Mats.+$") && !Regex.IsMatch(relativePath, "^[A-Za-z]:(\\\\|/)"))
                {
                    // Only the file name is kept, so "Finishes\Wood.png" becomes "Wood.png"; later
                    // roots in the loop reuse this shortened value.
                    if (relativePath.Contains("\\"))
                    {
                        relativePath = Path.GetFileName(relativePath);
                    }
                    // Probes "<root>\1\Mats\<name>", then 2, then 3, and stops at the first one
                    // that exists.
                    for (var k = 1; k <= 3; k++)
                    {
                        str2 = Path.Combine(array[j], k + "\\Mats\\" + relativePath);
                        if (File.Exists(str2))
                        {
                            if (!result.Contains(str2))
                            {
                                result = str2;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // An absolute path that exists is taken as is; otherwise it is joined to the
                    // root, and Path.Combine returns the second part unchanged when that part is
                    // itself rooted.
                    if (Regex.IsMatch(relativePath, "^[A-Za-z]:(\\\\|/)") && File.Exists(relativePath))
                    {
                        str2 = relativePath;
                    }
                    else
                    {
                        str2 = Path.Combine(array[j], relativePath);
                    }
                    if (File.Exists(str2) && !result.Contains(str2))
                    {
                        result = str2;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// List form of the lookup: each relative path adds every distinct existing match, in the order
    /// of the input, then of the roots, so one input can yield several paths or none.
    /// </summary>
    public List<string> GetFixedTexturePath(string[] relPaths)
    {
        var list = new List<string>();
        var array = GetTextureFolders();
        for (var i = 0; i < relPaths.Length; i++)
        {
            var relativePath = relPaths[i].Replace("/", "\\");
            for (var j = 0; j < array.Length; j++)
            {
                string item;
                if (!Regex.IsMatch(relativePath, "\\d*\\\\Mats.+$") && !Regex.IsMatch(relativePath, "^[A-Za-z]:(\\\\|/)"))
                {
                    if (relativePath.Contains("\\"))
                    {
                        // Backslashes are mapped to the platform separator before taking the file
                        // name, so Path.GetFileName splits on the right character.
                        relativePath = Path.GetFileName(relativePath.Replace('\\', Path.DirectorySeparatorChar));
                    }
                    for (var k = 1; k <= 3; k++)
                    {
                        // The Contains check on the list keeps a path found again through another
                        // input from being added twice.
                        item = Path.Combine(array[j], (k + "\\Mats\\" + relativePath).Replace('\\', Path.DirectorySeparatorChar));
                        if (File.Exists(item))
                        {
                            if (!list.Contains(item))
                            {
                                list.Add(item);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    if (Regex.IsMatch(relativePath, "^[A-Za-z]:(\\\\|/)") && File.Exists(relativePath))
                    {
                        item = relativePath;
                    }
                    else
                    {
                        item = Path.Combine(array[j], relativePath.Replace('\\', Path.DirectorySeparatorChar));
                    }
                    if (File.Exists(item) && !list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Returns the document folder first, then one ".fbm" folder per library file listed under the
    /// registry subkey whose name equals version exactly; other version subkeys are ignored.
    /// </summary>
    public string[] GetMaterialFolders(string version)
    {
        var list = new List<string>();
        if (exportedDocument != null && !string.IsNullOrEmpty(exportedDocument.PathName))
        {
            var directoryName = Path.GetDirectoryName(exportedDocument.PathName);
            list.Add(directoryName);
        }
        var regKeyC = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        var regKeyb = regKeyC;
        regKeyC = regKeyC.OpenSubKey("SOFTWARE\\Wow6432Node\\Autodesk\\ADSKAssetLibrary");
        if (regKeyC != null)
        {
            var subKeyNames = regKeyC.GetSubKeyNames();
            for (var i = 0; i < subKeyNames.Length; i++)
            {
                var str2 = subKeyNames[i];
                if (str2 == version)
                {
                    var separator = new string[] { "adsklib" };
                    var versionKey = regKeyC.OpenSubKey(str2);
                    // LibraryPaths holds the library files run together, so splitting on "adsklib"
                    // separates them: "C:\L\A.adsklibC:\L\B.adsklib" gives "C:\L\A." and
                    // "C:\L\B.", with empty pieces dropped.
                    var strArray2 = versionKey.GetValue("LibraryPaths").ToString().Split(separator, StringSplitOptions.RemoveEmptyEntries);
                    for (var j = 0; j < strArray2.Length; j++)
                    {
                        var str3 = strArray2[j];
                        // Appending "fbm" to the piece that ends in a dot turns "C:\L\A." into
                        // "C:\L\A.fbm", the folder searched next to each library file.
                        str3 = str3 + "fbm";
                        if (!list.Contains(str3))
                        {
                            list.Add(str3);
                        }
                    }
                    versionKey.Close();
                }
            }
            regKeyC.Close();
        }
        regKeyb.Close();
        var listMaterialFolder = list.ToArray();
        return listMaterialFolder;
    }
    /// <summary>
    /// Returns the first ".mi" file in "&lt;folder&gt;\Mats\&lt;name&gt;\mi.phenomenon\include";
    /// every folder is scanned and a later folder's hit replaces an earlier one, so the last
    /// matching folder wins, and null means no match.
    /// </summary>
    public string Get_MiPath(string name)
    {
        string result = null;
        // exportedDocument is dereferenced directly here, so it must be set before this is called.
        var versionNumber = exportedDocument.Application.VersionNumber;
        var materialFolders = GetMaterialFolders(versionNumber);
        for (var i = 0; i < materialFolders.Length; i++)
        {
            var str3 = materialFolders[i];
            var path = Path.Combine(str3, "Mats", name, "mi.phenomenon", "include");
            if (Directory.Exists(path))
            {
                var directoryFiles = Directory.GetFiles(path);
                for (var j = 0; j < directoryFiles.Length; j++)
                {
                    var str7 = directoryFiles[j];
                    // Path.GetExtension keeps the dot and the comparison is case-sensitive, so
                    // only a lower-case ".mi" extension is accepted.
                    if (Path.GetExtension(str7) == ".mi")
                    {
                        result = str7;
                        break;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// A null path gives an empty array instead of an exception, so the colour readers below return
    /// null for a material with no .mi file.
    /// </summary>
    public string[] GetLine(string path)
    {
        if (path == null)
        {
            return new string[0];
        }
        return File.ReadAllLines(path);
    }
    /// <summary>
    /// The last alternative, a bare \d+, matches on its own, so the result is true for any line
    /// holding a digit.
    /// </summary>
    public bool IsMatchColor(string line)
    {
        return Regex.IsMatch(line, "[.]\\d+|\\d+([.]\\d+)?\\s+[.]\\d+|\\d+([.]\\d+)?\\s+[.]\\d+|\\d+([.]\\d+)?");
    }
    /// <summary>
    /// Takes the first three numbers on the line (digits inside a name do not count) as the colour
    /// components, with "." as decimal point; a line with fewer than three numbers throws when
    /// indexing the matches.
    /// </summary>
    public float[] ParseColor(string line)
    {
        var result = new float[3];
        // The lookbehind rejects digits right after a word character or a dot: for control
        // "color2" 0.5 .25 1 the "2" in the name is skipped and the colour is 0.5, 0.25, 1.
        var matchs = Regex.Matches(line, "(?<![\\w.])([.]\\d+|\\d+([.]\\d+)?)");
        for (var i = 0; i < 3; i++)
        {
            result[i] = float.Parse(matchs[i].Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        return result;
    }
    /// <summary>
    /// Reads the diffuse colour: inline numbers on the viewport_diffuse line win (digits inside
    /// the name of a control are not numbers); otherwise the named control referenced there is
    /// located and its values parsed, possibly spanning several lines.
    /// </summary>
    public float[] GetDiffuse_Mi(string[] lines)
    {
        // text holds the control name taken from the viewport_diffuse line, and flag says that
        // line has been seen; a control defined above that line is never matched.
        var text = "";
        var flag = false;
        for (var i = 0; i < lines.Length; i++)
        {
            if (lines[i].Contains("viewport_diffuse"))
            {
                if (Regex.IsMatch(lines[i], "(?<![\\w.])([.]\\d+|\\d+([.]\\d+)?)"))
                {
                    return ParseColor(lines[i]);
                }
                // The name follows "m." inside quotes: "m.base_tint" yields base_tint; at least
                // two characters are needed, since one non-space character is required before the
                // lazy part.
                var matchs = Regex.Matches(lines[i], "(?<=\"(\\w*)m\\.)\\S(.+?)(?=\")");
                if (matchs.Count > 0)
                {
                    text = matchs[0].Value;
                }
                else
                {
                    // With no quoted "m." reference, the control is looked up under the default
                    // name diffuse_color.
                    text = "diffuse_color";
                }
                flag = true;
            }
            else if (flag && lines[i].Contains("control \"" + text + "\""))
            {
                var line = lines[i];
                // The control's values may wrap onto following lines; lines are appended until the
                // next line that mentions "control", which starts another control, and the text
                // gathered so far is parsed.
                for (var j = i + 1; j < lines.Length; j++)
                {
                    if (lines[j].Contains("control"))
                    {
                        return ParseColor(line);
                    }
                    line = line + lines[j];
                }
                // If the control is the last one in the file, everything up to the end of the file
                // is joined and parsed.
                return ParseColor(line);
            }
        }
        return null;
    }
    /// <summary>
    /// Reads the specular colour: inline numbers on the viewport_specular line, or else the values
    /// of the control named there, as for the diffuse colour.
    /// </summary>
    public float[] GetSpecular_Mi(string[] lines)
    {
        string text = null;
        for (var i = 0; i < lines.Length; i++)
        {
            if (lines[i].Contains("viewport_specular"))
            {
                if (Regex.IsMatch(lines[i], "(?<![\\w.])([.]\\d+|\\d+([.]\\d+)?)"))
                {
                    return ParseColor(lines[i]);
                }
                var match = Regex.Match(lines[i], "(?<=\"(\\w*)m\\.)\\S(.+?)(?=\")");
                // A non-null text doubles as the flag that the viewport_specular line has been
                // seen, with specular_color as the default name.
                text = match.Success ? match.Value : "specular_color";
            }
            else if (text != null && lines[i].Contains("control \"" + text + "\""))
            {
                var line = lines[i];
                // Lines are joined until the next "control" line or the end of the file, the same
                // wrapping rule as for the diffuse colour.
                for (var j = i + 1; j < lines.Length && !lines[j].Contains("control"); j++)
                {
                    line = line + lines[j];
                }
                return ParseColor(line);
            }
        }
        return null;
    }
    public float[] GetAmbient_Mi(string[] lines)
    {
        // The quotes are part of the search text, so only the quoted name "ao_ambient" matches,
        // not longer names that contain it.
        var str = "\"ao_ambient\"";
        var flag = false;
        var text2 = "";
        for (var i = 0; i < lines.Length; i++)
        {
            if (lines[i].Contains(str))
            {
                if (Regex.IsMatch(lines[i], "(?<![\\w.])([.]\\d+|\\d+([.]\\d+)?)"))
                {
                    return ParseColor(lines[i]);
                }
                // Takes the text from the line's second character up to the next double quote: a
                // line beginning "ao_ambient" yields ao_ambient, while a line with leading spaces
                // yields those spaces.
                text2 = Regex.Match(lines[i], "(?<=.).*?(?=\")").Value;
                flag = true;
                // continue keeps the ao_ambient line itself from being tested as the control line.
                continue;
            }
            // Unlike the diffuse and specular readers, the control's numbers must sit on the
            // control line itself; wrapped values are not joined.
            if ((flag && lines[i].Contains("control \"" + text2 + "\"")) && Regex.IsMatch(lines[i], "(?<![\\w.])([.]\\d+|\\d+([.]\\d+)?)"))
            {
                return ParseColor(lines[i]);
            }
        }
        return null;
    }
    /// <summary>
    /// A null colour, as returned when no value is found, becomes XYZ.Zero; otherwise the three
    /// components become X, Y and Z.
    /// </summary>
    public XYZ CastK(float[] data)
    {
        if (data == null)
        {
            return XYZ.Zero;
        }
        return new XYZ(data[0], data[1], data[2]);
    }
    /// <summary>
    /// Returns the last link instance whose document title equals the name, or null; unloaded
    /// links, whose GetLinkDocument is null, are passed over.
    /// </summary>
    public RevitLinkInstance GetRequestedLinkInstance(string linkDocName)
    {
        var result = null as RevitLinkInstance;
        for (var index = 0; index < this.LinkInstances.Count; index++)
        {
            if (this.LinkInstances[index].GetLinkDocument() != null && linkDocName == this.LinkInstances[index].GetLinkDocument().Title)
                result = this.LinkInstances[index];
        }
        return result;
    }

    /// <summary>
    /// Builds the model-wide bounding box and the mean of the element centres from each element's
    /// bounding box, skipped entirely when links are exported as separate files.
    /// </summary>
    public void normalizeAllElementsPoints(List<Element> AllRevitElements, GraphicsExporter.ExportOptions option, View3D view_Color, Document doc)
    {
        var maxPoint = null as XYZ;
        var minPoint = null as XYZ;
        var center = null as XYZ;
        var boundsStarted = null as XYZ;
        // modelCenter starts at the origin, so when no element has a bounding box modelCOG ends as
        // the origin and the stored box spans (0,0,0) to (0,0,0).
        var modelCenter = new XYZ(0.0, 0.0, 0.0);
        this.gPercent = 0;
        var maxX = 0.0;
        var maxY = 0.0;
        var maxZ = 0.0;
        var minX = 0.0;
        var minY = 0.0;
        var minZ = 0.0;
        BoundingBoxXYZ boundingBoxXYZ = null;
        var skipped = 0;
        // The catch sits outside the loop, so an exception ends the scan early, and the extremes
        // and mean gathered up to that element are still stored below.
        try
        {
            for (var i = 0; i < AllRevitElements.Count; i++)
            {
                if (option.LinksOption != "Export All Instances as seperated gdx file")
                {
                    // get_BoundingBox(null) returns the model-space box; an element without one
                    // is skipped and not counted in the mean of the centres.
                    boundingBoxXYZ = AllRevitElements[i].get_BoundingBox(null);
                    if (boundingBoxXYZ == null)
                    {
                        skipped++;
                        continue;
                    }
                    maxPoint = boundingBoxXYZ.Max;
                    minPoint = boundingBoxXYZ.Min;
                    // boundsStarted only marks that the extremes are initialised; the first Max
                    // corner seeds both minimum and maximum.
                    if (boundsStarted == null)
                    {
                        minX = maxPoint.X;
                        minY = maxPoint.Y;
                        minZ = maxPoint.Z;
                        maxX = maxPoint.X;
                        maxY = maxPoint.Y;
                        maxZ = maxPoint.Z;
                        boundsStarted = new XYZ(0.0, 0.0, 0.0);
                    }
                    else
                    {
                        // else-if is enough because the running minimum never exceeds the maximum,
                        // so one value cannot lower the minimum and raise the maximum at once.
                        if (maxPoint.X < minX)
                        {
                            minX = maxPoint.X;
                        }
                        else if (maxPoint.X > maxX)
                        {
                            maxX = maxPoint.X;
                        }
                        if (maxPoint.Y < minY)
                        {
                            minY = maxPoint.Y;
                        }
                        else if (maxPoint.Y > maxY)
                        {
                            maxY = maxPoint.Y;
                        }
                        if (maxPoint.Z < minZ)
                        {
                            minZ = maxPoint.Z;
                        }
                        else if (maxPoint.Z > maxZ)
                        {
                            maxZ = maxPoint.Z;
                        }
                    }
                    // This branch is always false by now, since boundsStarted was set just above;
                    // the Min corner only extends the running extremes.
                    if (boundsStarted == null)
                    {
                        minX = minPoint.X;
                        minY = minPoint.Y;
                        minZ = minPoint.Z;
                        maxX = minPoint.X;
                        maxY = minPoint.Y;
                        maxZ = minPoint.Z;
                        boundsStarted = new XYZ(0.0, 0.0, 0.0);
                    }
                    else
                    {
                        if (minPoint.X < minX)
                        {
                            minX = minPoint.X;
                        }
                        else if (minPoint.X > maxX)
                        {
                            maxX = minPoint.X;
                        }
                        if (minPoint.Y < minY)
                        {
                            minY = minPoint.Y;
                        }
                        else if (minPoint.Y > maxY)
                        {
                            maxY = minPoint.Y;
                        }
                        if (minPoint.Z < minZ)
                        {
                            minZ = minPoint.Z;
                        }
                        else if (minPoint.Z > maxZ)
                        {
                            maxZ = minPoint.Z;
                        }
                    }
                    var list = new List<XYZ>();
                    list.Add(maxPoint);
                    list.Add(minPoint);
                    // The scale is multiplied in and divided out again by CalcCenterOfGravity2, so
                    // the centre is the midpoint of the two corners: (0,0,0) and (2,4,6) give
                    // scale 1/6 and centre (1,2,3).
                    var scale = CalcScale2(list);
                    if (i == 0)
                    {
                        // When element 0 is skipped, the first element with a box arrives with
                        // divisor i - skipped + 1 = 1, so it still replaces the starting origin
                        // outright.
                        center = CalcCenterOfGravity2(list, scale);
                        modelCenter = center;
                    }
                    else
                    {
                        center = CalcCenterOfGravity2(list, scale);
                        // Running mean of the element centres: centres 0, 0, 4 give 4/3.
                        modelCenter = modelCenter + center.Subtract(modelCenter) / (i - skipped + 1);
                    }
                    // Empties the two-corner list from the back; the list is rebuilt for each
                    // element.
                    var count = list.Count;
                    while (count > 0)
                    {
                        var num3 = count - 1;
                        list.RemoveAt(num3);
                        count = num3;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            if (LogOption == true)
            {
                var newString = this.logFile.removeComma(exception.ToString());
                dataToLog = "Exception:," + newString + ",";
                logFile.addToLog(dataToLog);
            }
        }
        // With the separate-file links option, modelCOG and modelBoundingBox are left as they
        // were, because nothing was gathered.
        if (option.LinksOption != "Export All Instances as seperated gdx file")
        {
            modelCOG = modelCenter;
            modelBoundingBox = new XYZ[2];
            modelBoundingBox[0] = new XYZ(minX, minY, minZ);
            modelBoundingBox[1] = new XYZ(maxX, maxY, maxZ);
        }
        // gPercent is reset both on entry and on exit.
        this.gPercent = 0;
    }
    /// <summary>
    /// Not an arithmetic mean: each point after the second is averaged with the running value, so
    /// later points weigh more, and X values 0, 0, 4 give 2 rather than 4/3. An empty list gives
    /// the origin.
    /// </summary>
    public XYZ GetCOG(List<XYZ> points)
    {
        if (points.Count == 1)
        {
            return points[0];
        }
        var maxZ = 0.0;
        var maxY = 0.0;
        var maxX = 0.0;
        if (points.Count >= 2)
        {
            var p1 = points[0];
            var p2 = points[1];
            maxX = (p2.X + p1.X) * 0.5;
            maxY = (p2.Y + p1.Y) * 0.5;
            maxZ = (p2.Z + p1.Z) * 0.5;
        }
        if (points.Count >= 3)
        {
            for (var i = 2; i < points.Count; i++)
            {
                maxX = (points[i].X + maxX) * 0.5;
                maxY = (points[i].Y + maxY) * 0.5;
                maxZ = (points[i].Z + maxZ) * 0.5;
            }
            return new XYZ(maxX, maxY, maxZ);
        }
        else
        {
            return new XYZ(maxX, maxY, maxZ);
        }
    }
    public XYZ GetCOG(XYZ firstPoint, XYZ secondPoint)
    {
        var maxX = (firstPoint.X + secondPoint.X) * 0.5;
        var maxY = (firstPoint.Y + secondPoint.Y) * 0.5;
        var maxZ = (firstPoint.Z + secondPoint.Z) * 0.5;
        var pointList = new XYZ(maxX, maxY, maxZ);
        return pointList;
    }
    /// <summary>
    /// Needs at least one point, because ElementAt(0) seeds the extremes; the sequence is read
    /// twice, once for that seed and once in the loop.
    /// </summary>
    public static XYZ[] CalcBounds2(IEnumerable<XYZ> points)
    {
        var maxZ = 0.0;
        var maxY = 0.0;
        var maxX = 0.0;
        var first = points.ElementAt(0);
        var bounds_min_x = first.X;
        var bounds_max_X = bounds_min_x;
        var bounds_min_Y = first.Y;
        var bounds_max_y = bounds_min_Y;
        var bounds_min_Z = first.Z;
        var bounds_max_z = bounds_min_Z;
        using (var enumerator = points.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var p = enumerator.Current;
                maxX = p.X;
                maxY = p.Y;
                maxZ = p.Z;
                // else-if is safe here because a value below the running minimum cannot also be
                // above the running maximum.
                if (bounds_min_x > maxX)
                {
                    bounds_min_x = maxX;
                }
                else if (bounds_max_X < maxX)
                {
                    bounds_max_X = maxX;
                }
                if (bounds_min_Y > maxY)
                {
                    bounds_min_Y = maxY;
                }
                else if (bounds_max_y < maxY)
                {
                    bounds_max_y = maxY;
                }
                if (bounds_min_Z > maxZ)
                {
                    bounds_min_Z = maxZ;
                }
                else if (bounds_max_z < maxZ)
                {
                    bounds_max_z = maxZ;
                }
            }
        }
        var tempArry = new XYZ[2];
        tempArry[0] = new XYZ(bounds_min_x, bounds_min_Y, bounds_min_Z);
        tempArry[1] = new XYZ(bounds_max_X, bounds_max_y, bounds_max_z);
        return tempArry;
    }
    public static XYZ CalcSpans2(XYZ[] bounds)
    {
        var maxZ = 0.0;
        var maxY = 0.0;
        var maxX = bounds[1].X - bounds[0].X;
        maxY = bounds[1].Y - bounds[0].Y;
        maxZ = bounds[1].Z - bounds[0].Z;
        // Math.Abs makes the spans independent of which corner is passed first.
        var newPoint = new XYZ(Math.Abs(maxX), Math.Abs(maxY), Math.Abs(maxZ));
        return newPoint;
    }
    /// <summary>
    /// Returns the reciprocal of the largest span, so spans 2, 4, 6 give 1/6; if every span is zero
    /// the double division yields positive infinity.
    /// </summary>
    public double CalcScale2(IEnumerable<XYZ> points)
    {
        var xYZ = CalcSpans2(CalcBounds2(points));
        var num = 1.0 / Math.Max(Math.Max(xYZ.X, xYZ.Y), xYZ.Z);
        return num;
    }
    public XYZ CalcCenterOfGravity2(IEnumerable<XYZ> points, double scale)
    {
        var newPoint = new XYZ();
        using (var enumerator = points.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var pointV = enumerator.Current;
                newPoint += pointV * scale;
            }
        }
        // Dividing by count times scale cancels the scale applied to each point, leaving the plain
        // mean; the sum starts from new XYZ(), the zero vector.
        var newPoint2 = newPoint / (points.Count() * scale);
        return newPoint2;
    }
    /// <summary>
    /// Rewrites the list in place: each point is shifted so that at lands on the origin, then
    /// multiplied by scale.
    /// </summary>
    public void ScaleAt2(IList<XYZ> points, double scale, XYZ at)
    {
        for (var i = 0; i < points.Count; i++)
        {
            var newPoint = points[i].Subtract(at) * scale;
            points[i] = newPoint;
        }
    }
    /// <summary>
    /// Centres the points on their own mean and fits the largest span to 1: (0,0,0) and (2,4,6)
    /// become (-1/6,-1/3,-1/2) and (1/6,1/3,1/2).
    /// </summary>
    public void normalizePoints(List<XYZ> points2)
    {
        var scale = CalcScale2(points2);
        var atPoint = CalcCenterOfGravity2(points2, scale);
        ScaleAt2(points2, scale, atPoint);
    }
    public double calculateModelScale(XYZ[] boundBox)
    {
        var xYZ = CalcSpans2(boundBox);
        var num = 1.0 / Math.Max(Math.Max(xYZ.X, xYZ.Y), xYZ.Z);
        return num;
    }
    /// <summary>
    /// Uses the model-wide box and centre stored by normalizeAllElementsPoints, so every element is
    /// scaled alike; modelCOG is the mean of the element centres, not the box midpoint, so results
    /// need not be symmetric about the origin.
    /// </summary>
    public void normalizeElementPoints(List<XYZ> points)
    {
        var scale = calculateModelScale(modelBoundingBox);
        ScaleAt2(points, scale, modelCOG);
    }
    /// <summary>
    /// Returns val times f rounded half away from zero, still scaled: 1.234 with f 100 gives 123,
    /// and -2.5 with f 1 gives -3.
    /// </summary>
    public double doubleRound(double val, double f)
    {
        val *= f;
        if (val < 0.0)
        {
            return Math.Ceiling(val - 0.5);
        }
        return Math.Floor(val + 0.5);
    }
    public double getDistance(XYZ Vertices, XYZ edgePoint)
    {
        var dx = Vertices.X - edgePoint.X;
        var dxSquared = Module1.PowerDouble(dx, 2);
        var dy = Vertices.Y - edgePoint.Y;
        var dySquared = Module1.PowerDouble(dy, 2);
        var dz = Vertices.Z - edgePoint.Z;
        var dzSquared = Module1.PowerDouble(dz, 2);
        return Math.Sqrt(dzSquared + (dySquared + dxSquared));
    }
    /// <summary>
    /// Rounds every coordinate of both points to a multiple of 1/f, half away from zero as
    /// doubleRound does, then compares exactly: with f 1000, 1.0004 and 0.9996 both become 1.0 and
    /// match, while 1.0004 and 1.0006 become 1.000 and 1.001 and differ.
    /// </summary>
    public bool comparePoint(XYZ Vertices, XYZ edgePoint, double f)
    {
        var num = Vertices.X * f;
        double num2;
        if (num < 0.0)
        {
            num2 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num2 = Math.Floor(num + 0.5);
        }
        var x1 = num2 / f;
        num = Vertices.Y * f;
        double num3;
        if (num < 0.0)
        {
            num3 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num3 = Math.Floor(num + 0.5);
        }
        var y1 = num3 / f;
        num = Vertices.Z * f;
        double num4;
        if (num < 0.0)
        {
            num4 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num4 = Math.Floor(num + 0.5);
        }
        var z1 = num4 / f;
        num = edgePoint.X * f;
        double num5;
        if (num < 0.0)
        {
            num5 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num5 = Math.Floor(num + 0.5);
        }
        var x2 = num5 / f;
        num = edgePoint.Y * f;
        double num6;
        if (num < 0.0)
        {
            num6 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num6 = Math.Floor(num + 0.5);
        }
        var y2 = num6 / f;
        num = edgePoint.Z * f;
        double num8;
        if (num < 0.0)
        {
            num8 = Math.Ceiling(num - 0.5);
        }
        else
        {
            num8 = Math.Floor(num + 0.5);
        }
        var z2 = num8 / f;
        return x1 == x2 && y1 == y2 && z1 == z2;
    }
    /// <summary>
    /// For each mesh vertex picks the nearest edge point by getDistance and returns the UV at the
    /// same index, so planerFaceUV must run parallel to EdgePoints.
    /// </summary>
    public UV[] getVerticesPoints(XYZ[] meshVertices, IList<XYZ> EdgePoints, List<UV> planerFaceUV)
    {
        double minValue = 0;
        var len = meshVertices.Length;
        var result = new UV[len];
        for (var i = 0; i < len; i++)
        {
            var index = 0;
            for (var j = 0; j < EdgePoints.Count; j++)
            {
                var lenNew = getDistance(meshVertices[i], EdgePoints[j]);
                // The first edge point seeds the minimum; because later ties pass the <= test, the
                // last of several equally near points wins.
                if (j == 0)
                {
                    minValue = lenNew;
                    index = 0;
                }
                else if (lenNew <= minValue)
                {
                    minValue = lenNew;
                    index = j;
                }
            }
            result[i] = planerFaceUV[index];
        }
        return result;
    }
    /// <summary>
    /// List form of the vertex-to-UV pairing, with the same nearest-point and last-tie rules; index
    /// is reset at j == 0 for every vertex.
    /// </summary>
    public List<UV> getVerticesPoints(List<XYZ> vertices, List<XYZ> EdgePoints, List<UV> tempUV)
    {
        var result = new List<UV>();
        double minValue = 0;
        var index = 0;
        for (var i = 0; i < vertices.Count; i++)
        {
            for (var j = 0; j < EdgePoints.Count; j++)
            {
                var lenNew = getDistance(vertices[i], EdgePoints[j]);
                if (j == 0)
                {
                    minValue = lenNew;
                    index = 0;
                }
                else if (lenNew <= minValue)
                {
                    minValue = lenNew;
                    index = j;
                }
            }
            result.Add(tempUV[index]);
        }
        return result;
    }
    /// <summary>
    /// Keeps the first occurrence of each point, comparing with == against all earlier entries, so
    /// the original order is preserved at quadratic cost.
    /// </summary>
    public List<XYZ> removePoints(List<XYZ> edgeTessellatePoints)
    {
        var lst = new List<XYZ>();
        for (var i = 0; i < edgeTessellatePoints.Count; i++)
        {
            var str = edgeTessellatePoints[i];
            var found = false;
            for (var j = 0; j < i; j++)
            {
                if (edgeTessellatePoints[j] == str)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                lst.Add(edgeTessellatePoints[i]);
            }
        }
        return lst;
    }
    /// <summary>
    /// Returns false as soon as any entry equals point under ==, and true for an empty list.
    /// </summary>
    public bool isNewPoint(List<XYZ> edgeTessellatePoints, XYZ point)
    {
        for (var i = 0; i < edgeTessellatePoints.Count; i++)
        {
            if (edgeTessellatePoints[i] == point)
            {
                return false;
            }
        }
        return true;
    }
    public List<XYZ> applyTransform(List<XYZ> tempPointList, Transform elementTransform)
    {
        var list = new List<XYZ>();
        var enumerator = tempPointList.GetEnumerator();
        if (enumerator.MoveNext())
        {
            do
            {
                var p = enumerator.Current;
                // Applies the transform as Origin + BasisX·x + BasisY·y + BasisZ·z: with origin
                // (10,0,0) and unit bases, (1,2,3) becomes (11,2,3). An empty input gives an empty
                // list.
                var newPoint = new XYZ(elementTransform.Origin.X + (elementTransform.BasisZ.X * p.Z + (elementTransform.BasisX.X * p.X + elementTransform.BasisY.X * p.Y)), elementTransform.Origin.Y + (elementTransform.BasisZ.Y * p.Z + (elementTransform.BasisX.Y * p.X + elementTransform.BasisY.Y * p.Y)), elementTransform.Origin.Z + (elementTransform.BasisZ.Z * p.Z + (elementTransform.BasisX.Z * p.X + elementTransform.BasisY.Z * p.Y)));
                list.Add(newPoint);
            }
            while (enumerator.MoveNext());
        }
        return list;
    }
    /// <summary>
    /// Passes U and V through float, so they lose double precision: 0.1 becomes the float nearest
    /// 0.1.
    /// </summary>
    public UV castUV(UV _UV)
    {
        var newUV = new UV();
        var fU = (float)_UV.U;
        var fV = (float)_UV.V;
        newUV = new UV(fU, fV);
        return newUV;
    }
}
