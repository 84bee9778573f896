/*
 * A Windows Forms dialog that gathers export settings for a Revit document and hands them back as
 * an ExportOptions object, a category map and a LOD value. The caller constructs it with the
 * document, then calls Init with the view names. Init scans the document's instances in a fixed
 * set of categories into a sorted category-to-families map. It then seeds the static
 * UserOptions.CategoriesFamiliesList with '#'-delimited keys and LOD values, keeping a copy as the
 * 'None' preset. Saved presets are CSV files in a fixed options folder: choosing one in the Load
 * from list replaces the shared list from disk, and Save Options writes the current list under a
 * name made unique by a numeric suffix. On Export the dialog optionally saves the preset, extracts
 * the exported categories and their bounding-box flags, records the mode and LOD, and closes with
 * OK so the caller can read GetOptions and the public fields.
 */
#region Namespaces
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using RevitCommand;
using DataExchangeKitAddin;
#endregion

namespace GraphicsExporter
{
    public partial class ExportOptionsDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Narrows the given collector in place to elements whose category is in a fixed list and
        /// returns that same collector object. The categories are combined into one
        /// LogicalOrFilter, so an element passes when it matches any single one of them. Some
        /// entries are given as raw BuiltInCategory numbers rather than named members. Adding or
        /// removing a line here changes which categories appear in the option list and in the
        /// exported category map.
        /// </summary>
        public FilteredElementCollector FilterCollectorCategory(FilteredElementCollector Collector)
        {
            List<ElementFilter> familyFilter = new List<ElementFilter>();
           
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000947)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_CommunicationDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DataDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_FireAlarmDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_NurseCallDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_SecurityDevices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_TelephoneDevices));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000079)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_EdgeSlab));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Cornices));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Fascia));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Gutter));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_RoofSoffit));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalEquipment));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalFixtures));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Conduit));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTray));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2009524)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Site));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Areas));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderDucts));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctInsulations));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctLinings));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeInsulations));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderPipes));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Curtain_Systems));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Doors));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Furniture));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_FurnitureSystems));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Parking));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000175)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StairsRailing));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000905)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ramps));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Stairs));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000946)));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000919)));
			familyFilter.Add(new ElementCategoryFilter((BuiltInCategory)(-2000123)));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Windows));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Topography));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Planting));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Rooms));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Casework));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_SpecialityEquipment));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Entourage));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingFixtures));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlumbingFixtures));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructConnections));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralStiffener));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Levels));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Grids));
			familyFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roads));

			LogicalOrFilter logicalFilter = new LogicalOrFilter(familyFilter);
            Collector.WherePasses(logicalFilter);
            // Restricting to non-types drops the family types that share these categories, so only
            // placed instances are scanned.
            Collector.WhereElementIsNotElementType();

            return Collector;
        }
        /// <summary>
        /// Linear, case-sensitive search for an exact string; an empty list gives false. It keeps
        /// each category's family list free of duplicates, so its cost grows with the number of
        /// families already seen in that category.
        /// </summary>
        public bool checkFoundedFamily(List<string> families, string family)
        {
            for (int i = 0; i < families.Count; i++)
            {
                if (families[i] == family)
                {
                    return true;

                }
            }

            return false;
        }

        /// <summary>
        /// Builds a category-name to family-list map from the instances kept by
        /// FilterCollectorCategory. For each element, the type parameter's display string is the
        /// family entry and the category parameter's display string is the key. Each family is kept
        /// once per category, in first-seen order, and the SortedList orders categories by name,
        /// which fixes the key order used in fillCategoriesFamiliesList. Example: instances of
        /// types A, A and B in Doors and W in Walls give Doors → [A, B] and Walls → [W].
        /// </summary>
        public SortedList<string, List<string>> getDocumentCategoriesAndFamilies(Document doc)
        {

            List<string> catFamily = null;
            SortedList<string, List<string>> CategoriesWithFamilies = new SortedList<string, List<string>>();



            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            FilteredElementCollector FilterCategory = FilterCollectorCategory(Collector);
            FilterCategory.WhereElementIsNotElementType().ToElements();
            foreach (Element curElement in FilterCategory)
            {

                // A fresh list is made per element but only kept when the category is new; for a
                // known category it is replaced by the stored list below.
                catFamily = new List<string>();

                {
                    string family = curElement.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString();
                    string categoryName = curElement.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM).AsValueString();


                    if (CategoriesWithFamilies.IndexOfKey(categoryName) == -1)
                    {
                        catFamily.Add(family);
                        CategoriesWithFamilies.Add(categoryName, catFamily);

                    }
                    else
                    {
                        // The list taken out is the same object held in the map, so adding to it
                        // updates the entry directly; the assignment that follows stores that same
                        // reference again.
                        CategoriesWithFamilies.TryGetValue(categoryName, out catFamily);
                        bool findfamily = checkFoundedFamily(catFamily, family);
                        if (findfamily != true)
                        {
                            catFamily.Add(family);
                            CategoriesWithFamilies[categoryName] = catFamily;
                        }


                    }
                }

            }
            return CategoriesWithFamilies;
        }



        /// <summary>
        /// Document categories with their unique families, rebuilt by fillCategoriesFamiliesList
        /// from projectDoc.
        /// </summary>
        public SortedList<string, List<string>> AllCategoriesFAmiliesFromDoc;
        /// <summary>
        /// Snapshot of the default option list with every key at LOD 0; choosing 'None' copies it
        /// back into UserOptions.CategoriesFamiliesList. It stays null until the first
        /// fillCategoriesFamiliesList call, which lets savedOptionsFileName_SelectedIndexChanged
        /// ignore early events.
        /// </summary>
        public SortedList<string, int> CategoriesFAmiliesLODFromDoc;

        /// <summary>
        /// Fills UserOptions.CategoriesFamiliesList with the document's categories and families,
        /// all exported without bounding box and LOD 0, and keeps a copy for the "None" option set.
        /// </summary>
        public void fillCategoriesFamiliesList()
        {
            // Needs projectDoc from the constructor and an empty
            // UserOptions.CategoriesFamiliesList, since Add throws on a key that is already
            // present.
            AllCategoriesFAmiliesFromDoc = getDocumentCategoriesAndFamilies(projectDoc);
            for (int i = 0; i < AllCategoriesFAmiliesFromDoc.Count; i++)
            {
                string categoryName = AllCategoriesFAmiliesFromDoc.Keys[i];
                // A category key is '###' + name + '###' + two state letters; a family key is
                // category + '###' + state + '###' + family + '###' + state, and the value is the
                // LOD. Example: Doors with type A yields '###Doors###TF' and
                // 'Doors###TF###A###TF', both at 0. Only category keys start with '###', which is
                // how btn_Export_Click tells them apart.
                UserOptions.CategoriesFamiliesList.Add("###" + categoryName + "###" + "TF", 0);
                foreach (string family in AllCategoriesFAmiliesFromDoc.Values[i])
                    UserOptions.CategoriesFamiliesList.Add(categoryName + "###" + "TF" + "###" + family + "###" + "TF", 0);
            }
            // The copy is separate from the live list, so later edits to the live list leave the
            // 'None' defaults untouched.
            CategoriesFAmiliesLODFromDoc = new SortedList<string, int>(UserOptions.CategoriesFamiliesList);
        }



		/// <summary>
		/// Stores the document and category names and sets up the controls. Init is expected
		/// afterwards, because the view handlers read _views and the option lists are built only
		/// there.
		/// </summary>
		public ExportOptionsDialog(Autodesk.Revit.DB.Document doc, List<string> categoriesNames)
        {
            projectDoc = doc;


            // The log flag is a static shared with the command, so it is reset here to match the
            // unchecked Export Log file box.
            RevitCommand.Command.LoggerExportingOption = false ;


 
            // Controls exist only after InitializeComponent, so every control access in this
            // constructor comes after it.
            InitializeComponent();
            savedFileName.Enabled = false;
            finalCategoriesNames = categoriesNames;


            // When running, the timer calls OnTick every 500 ms to refresh the Export button;
            // OnClosing and Dispose stop it through DisableTimer.
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 500;
            _timer.Tick += new System.EventHandler(OnTick);

            // The placeholder extension is replaced once a format is selected: setting
            // SelectedIndex to 0 below runs FixFileExt, which turns 'New File.na' into 'New
            // File.gdx'.
            string tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "New File.na");
            tb_OutputPath.Text = tempPath;
            // The item order must match GetFileType's index mapping and the SaveFileDialog filter
            // order in btn_BrowseOutputPath_Click, since indexes are converted between them
            // directly.
            cbExtensions.Items.AddRange(new string[5] {
                "Graphical Data Exchange (*.gdx)",
                "Wavefront Obj (*.obj)",
                "Collada (*.dae)",
                "Stereolithography (*.stl)",
                "Stanford Polygon Library (*.ply)"

            });

            cbExtensions.SelectedIndex = 0;

            this.StartPosition = FormStartPosition.CenterScreen;

            // Same rule as cbImages_CheckedChanged: the texture path choice only applies when
            // textures are included. Selecting index 0 (Relative) also runs FixFileExt, because
            // this combo shares the extension handler.
            cbTexturePathOptions.Enabled = cbImages.Checked;
            cbTexturePathOptions.SelectedIndex = 0;

            Closing += new System.ComponentModel.CancelEventHandler(OnClosing);

        }

        /// <summary>
        /// Returns the position of the first view whose name equals the active view's name, or -1
        /// when none matches, in which case the radio handlers fall back to index 0. The index
        /// lines up with cb_Views because Init fills that combo from the same list in the same
        /// order.
        /// </summary>
        public int getActiveViewIndex(IList<string> views, string documentActiveViewName)
        {
            for (int i = 0; i < views.Count; i++)
            {
                if (views[i] == documentActiveViewName)
                {

                    return i;
                }



            }

            return -1;

        }
        /// <summary>
        /// Exported category names mapped to their bounding-box flag, rebuilt by btn_Export_Click
        /// for the caller to read after OK.
        /// </summary>
        public SortedList<string, bool> categories;
        /// <summary>
        /// Holds UserOptions.fileMode as it was when Export was pressed.
        /// </summary>
        public string optionCatFam;
        public int lodValue;
        public List<string> finalCategoriesNames;
        /// <summary>
        /// Lists preset files and reads a preset's mode.
        /// </summary>
        public UserOptions optionFile;
        /// <summary>
        /// The document whose instances fill the category list; set by the constructor and read by
        /// fillCategoriesFamiliesList.
        /// </summary>
        public Autodesk.Revit.DB.Document projectDoc;
        /// <summary>
        /// Index of the active view in the views list, or -1; used to preselect it in both view
        /// combos.
        /// </summary>
        public int ActiveViewIndex;


        /// <summary>
        /// Second setup step after the constructor: it resets LOD and geometry mode, fills the view
        /// combos, lists saved presets and builds the default category list. The order matters. The
        /// preset list is filled before the defaults exist, so its selection event returns early.
        /// The shared list is then replaced with an empty one just before
        /// fillCategoriesFamiliesList adds to it.
        /// </summary>
        public void Init(IList<string> views, IList<string> views_and_templates, string documentActiveViewName)
        {

            // geometryDefaultMode is static, so this resets a value left by an earlier dialog or
            // by ModelFamiliesForm.
            geometryDefaultMode = true;


            this.lodValue = 0;
            ActiveViewIndex = getActiveViewIndex(views, documentActiveViewName);

            _views = views;
            cb_Views.Items.AddRange(_views.ToArray());



            // Views are picked only after 'Export Elements Visible in View' is checked; its
            // handler enables this combo and chooses an index.
            cb_Views.Enabled = false;

            cb_Views.SelectedIndex = -1;


            optionFile = new UserOptions();
            string[] foundedFiles;
            // The folder is created when missing, so both branches list presets from an existing
            // folder.
            if (Directory.Exists("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions"))
            {
                foundedFiles = optionFile.GetFilesNames();
                addTosavedOptionsFileName(foundedFiles);
            }
            else
            {
                Directory.CreateDirectory("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions");
                foundedFiles = optionFile.GetFilesNames();
                addTosavedOptionsFileName(foundedFiles);
            }

            // These defaults match the 'None' entry that addTosavedOptionsFileName selected.
            UserOptions.optionFileName = "None";

            UserOptions.fileMode = "FAMILY";
            UserOptions.CategoriesFamiliesList = new SortedList<string, int>();
            fillCategoriesFamiliesList();


            _views_and_templates = views;
            // The color view combo starts disabled with no selection;
            // ByView_RadioButton_CheckedChanged enables it.
            cb_colors_views.Items.AddRange(_views_and_templates.ToArray());
            cb_colors_views.Enabled = false;
            cb_colors_views.SelectedIndex = -1;

            // With no views the view-based radios are disabled, because
            // Visibile_InViewRadioButton_CheckedChanged selects index 0, which an empty combo
            // rejects with ArgumentOutOfRangeException.
            if (views.Count == 0)
            {
                Visibile_InViewRadioButton.Enabled = false;
                ByView_RadioButton.Enabled = false;
            }
            // When this changes the value, LOD_ValueChanged updates LODTEXT and lodValue as well.
            LOD.Value = 0;
        }

        /// <summary>
        /// Forces colors by view and disables the Textures choice. Checking ByView_RadioButton runs
        /// its handler, which reads _views, so call this after Init.
        /// </summary>
        public void disableElementTexture()
        {
            ByView_RadioButton.Checked = true;
            ByMaterial_RadioButton.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the Load from list with 'None' first, then each preset file's name without
        /// folder or extension, so item i (i ≥ 1) corresponds to foundedFiles[i - 1]. Example:
        /// 'opts\a.b.csv' loses '.csv' at the last dot, then everything up to the last separator,
        /// leaving 'a.b'. Each entry is expected to contain a dot, since Remove is given the result
        /// of LastIndexOf.
        /// </summary>
        public void addTosavedOptionsFileName(string[] foundedFiles)
        {

            savedOptionsFileName.Items.Clear();
            savedOptionsFileName.Items.Add("None");

            for (int i = 0; i < foundedFiles.Length; i++)
            {
                string s = foundedFiles[i];

                int length = s.Length;

                int extensionStart = s.LastIndexOf(".");
                s = s.Remove(extensionStart, length - extensionStart);
                int namesStart = s.LastIndexOf(Path.DirectorySeparatorChar);

                string fileName = s.Substring(namesStart + 1);
                savedOptionsFileName.Items.Add(fileName);


            }
            // Selecting 'None' fires savedOptionsFileName_SelectedIndexChanged; on a later call,
            // once the defaults exist, that restores them.
            savedOptionsFileName.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns an empty string when all elements are exported, otherwise the view name at the
        /// combo's index; the in-view radio handler keeps that index at 0 or more while it is
        /// checked.
        /// </summary>
        public string GetSelectedView()
        {
            return All_ElementsRadioButton.Checked ? "" : _views[cb_Views.SelectedIndex];
        }
        public int GetSelectedViewIndex()
        {
            return this.cb_Views.SelectedIndex;
        }

        public int GetSelectedView_ColorIndex()
        {
            return this.cb_colors_views.SelectedIndex;
        }
        public bool IsNormalized()
        {
            return cbNormalize.Checked;
        }

        /// <summary>
        /// Maps the format combo index to a file type in the order of the items the constructor
        /// added; any other index, including -1, falls back to WaveFront_OBJ.
        /// </summary>
        public FileTypes GetFileType()
        {
            int selectedIndex = cbExtensions.SelectedIndex;
            if (selectedIndex == 0)
                return FileTypes.EngineeringSystem_GDX;

            if (selectedIndex == 1)
                return FileTypes.WaveFront_OBJ;

            if (selectedIndex == 2)
                return FileTypes.Collada;

            if (selectedIndex == 3)
                return FileTypes.Stereolithography;

            if (selectedIndex == 4)
                return FileTypes.Stanford_Polygon_Library;


            return FileTypes.WaveFront_OBJ;
        }


        /// <summary>
        /// Reports the checked link radio as a fixed phrase. The buttons share one group box, so at
        /// most one is checked, and IgnoreButton starts checked; null is returned only if none is
        /// checked.
        /// </summary>
        public string GetLinksOptions()
        {
            if (this.IgnoreButton.Checked == true)
                return "Ignore revit links";

            if (this.MergeButton.Checked == true)
                return "Merge with existing model";

            if (this.ExportLinksButton.Checked == true)
                return "Export links as seperated gdx files";

            if (this.ExportLinksInstanceButton.Checked == true)
                return "Export All Instances as seperated gdx file";




            return null;
        }

        /// <summary>
        /// Returns a label for index 0 or 1 of cb_Geometry and null for any other index, including
        /// -1 when nothing is selected.
        /// </summary>
        public string GetGeometryOptions()
        {
            int selectedGeometryOption = cb_Geometry.SelectedIndex;
            if (selectedGeometryOption == 0)
                return "All Objects";

            if (selectedGeometryOption == 1)
                return "3D View";


            return null;
        }
        /// <summary>
        /// Same scheme for cb_Colors: index 0 or 1 gives a label, anything else null.
        /// </summary>
        public string GetColorOptions()
        {
            int selectedColors = cb_Colors.SelectedIndex;
            if (selectedColors == 0)
                return "Material";
            if (selectedColors == 1)
                return "3D View";


            return null;
        }

        /// <summary>
        /// Lower-case extension without the dot for each file type, the reverse of GetFileType's
        /// mapping; unknown values give null.
        /// </summary>
        public string GetExt(FileTypes ftype)
        {

            switch (ftype)
            {
                case FileTypes.WaveFront_OBJ:
                    return "obj";

                case FileTypes.EngineeringSystem_GDX:
                    return "gdx";
                case FileTypes.Collada:
                    return "dae";
                case FileTypes.Stereolithography:
                    return "stl";
                case FileTypes.Stanford_Polygon_Library:
                    return "ply";

                default:
                    return null;
            }




        }


        /// <summary>
        /// Any state other than 'All Elements' checked counts as exporting the elements in a view.
        /// </summary>
        public string GetElementsMode()
        {

            if (this.All_ElementsRadioButton.Checked == true)
                return "All Elements in Model";
            else
                return "Elements in View";
        }
        public string GetElementCoordinates_Mode()
        {

            if (this.ProjectInternal_RadioButton.Checked == true)
                return "Project Internal";
            else
                return "Shared Coordinates";
        }



        public string GetElementColors_Mode()
        {

            if (this.ByMaterial_RadioButton.Checked == true)
                return "Colors By Material";
            else
                return "Colors By View";
        }



        /// <summary>
        /// True when 'Ignore Element:' is chosen instead of exporting all geometry; the two radios
        /// share groupBox8.
        /// </summary>
        public bool getBoundingBoxModes()
        {
            return this.convertToBB.Checked;
        }
        /// <summary>
        /// Collects the current control state into a new ExportOptions object for the caller to
        /// read after the dialog returns OK; each call reads the controls as they are at that
        /// moment.
        /// </summary>
        public ExportOptions GetOptions()
        {

            ExportOptions options = new ExportOptions();
            options.FileName = this.tb_OutputPath.Text;
            options.ViewName = GetSelectedView();
            options.FileType = GetFileType();
            options.ColorsOption = this.GetColorOptions();
            options.GeometryOptions = this.GetGeometryOptions();
            options.LinksOption = this.GetLinksOptions();
            options.All_Elements = this.GetElementsMode();
            options.ElementCoordinates = this.GetElementCoordinates_Mode();
           
            // This replaces the value from GetColorOptions set above, so ColorsOption ends as
            // 'Colors By Material' or 'Colors By View' from the appearance radios.
            options.ColorsOption = this.GetElementColors_Mode();
            options.Extension = this.GetExt(options.FileType);
            options.Quality = 10;
            options.IsNormalized = IsNormalized();
            options.IncludeImages = cbImages.Checked;
            // Index 0 is 'Relative', so any other choice means absolute texture paths.
            options.IsRelativeTexturePath = cbTexturePathOptions.SelectedIndex == 0;
            options.InlcudeParameters = cbIncludeParameters.Checked;
            options.boundingBoxConverter = getBoundingBoxModes();

            // The thresholds are copied only in ignore-element mode; otherwise they keep
            // ExportOptions' own defaults. The decimal values are cast to int, dropping any
            // fraction.
            if (options.boundingBoxConverter == true)
            {

                options.boundingBoxValue = (int)compareVolumeValue.Value;

                options.triangleNUM = (int)this.triangleNUM.Value;


            }

            return options;
        }
        private IContainer components = null;
        private System.Windows.Forms.Timer _timer;
        private Button btn_EditOptimization;
        private GroupBox Options;

        private CheckBox saveOPtionsChecker;

        private ComboBox savedOptionsFileName;

        private Label label11;
        private TextBox savedFileName;

        private Label label12;
        private GroupBox groupBox10;

        private Label LODTEXT;
        private TrackBar LOD;
        /// <summary>
        /// Disposes designer components and stops the timer; runs only from Dispose(true).
        /// </summary>
        private void ReleaseResources()
        {
            if (components != null)
            {
                components.Dispose();
            }
            DisableTimer();
        }

        /// <summary>
        /// Stops the timer and drops the reference; the null check makes repeat calls from
        /// OnClosing and Dispose do nothing.
        /// </summary>
        protected void DisableTimer()
        {
            if (_timer != null)
            {
                this._timer.Stop();
                _timer = null;
            }
        }

        /// <summary>
        /// Managed resources are released only when disposing is true; base.Dispose runs last in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Creates each control, sets its layout and defaults and wires the handlers below; the
		/// constructor and Init depend on these fields existing. Defaults set here include
		/// IgnoreButton, All_ElementsRadioButton, ProjectInternal_RadioButton,
		/// ByMaterial_RadioButton and ExportDetails checked, the texture, normalize and parameter
		/// boxes checked, triangleNUM at 100 within 1 to 20000, and compareVolumeValue at 5.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportOptionsDialog));
            this.btn_BrowseOutputPath = new System.Windows.Forms.Button();
            this.tb_OutputPath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbExtensions = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbImages = new System.Windows.Forms.CheckBox();
            this.cbNormalize = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox6 = new System.Windows.Forms.ComboBox();
            this.cb_Geometry = new System.Windows.Forms.ComboBox();
            this.cb_Colors = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.cb_Views = new System.Windows.Forms.ComboBox();
            this.MergeButton = new System.Windows.Forms.RadioButton();
            this.ExportLinksButton = new System.Windows.Forms.RadioButton();
            this.IgnoreButton = new System.Windows.Forms.RadioButton();
            this.tb_Quality = new System.Windows.Forms.TrackBar();
            this.label3 = new System.Windows.Forms.Label();
            this.cbIncludeParameters = new System.Windows.Forms.CheckBox();
            this.btn_Export = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.cbTexturePathOptions = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cb_RevitLinks = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ExportLinksInstanceButton = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.Visibile_InViewRadioButton = new System.Windows.Forms.RadioButton();
            this.All_ElementsRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.SharedCoord_RadioButton = new System.Windows.Forms.RadioButton();
            this.ProjectInternal_RadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.cb_colors_views = new System.Windows.Forms.ComboBox();
            this.ByView_RadioButton = new System.Windows.Forms.RadioButton();
            this.ByMaterial_RadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.triangleNUM = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.ExportDetails = new System.Windows.Forms.RadioButton();
            this.convertToBB = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.compareVolumeValue = new System.Windows.Forms.NumericUpDown();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.LogFileChecker = new System.Windows.Forms.CheckBox();
            this.ProjectSimplificationGroubBox = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.btn_EditOptimization = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.categoriesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.Options = new System.Windows.Forms.GroupBox();
            this.savedFileName = new System.Windows.Forms.TextBox();
            this.saveOPtionsChecker = new System.Windows.Forms.CheckBox();
            this.savedOptionsFileName = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.LODTEXT = new System.Windows.Forms.Label();
            this.LOD = new System.Windows.Forms.TrackBar();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Quality)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.triangleNUM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compareVolumeValue)).BeginInit();
            this.groupBox9.SuspendLayout();
            this.ProjectSimplificationGroubBox.SuspendLayout();
            this.Options.SuspendLayout();
            this.groupBox10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LOD)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_BrowseOutputPath
            // 
            this.btn_BrowseOutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_BrowseOutputPath.Location = new System.Drawing.Point(425, 19);
            this.btn_BrowseOutputPath.Name = "btn_BrowseOutputPath";
            this.btn_BrowseOutputPath.Size = new System.Drawing.Size(24, 20);
            this.btn_BrowseOutputPath.TabIndex = 2;
            this.btn_BrowseOutputPath.Text = "...";
            this.btn_BrowseOutputPath.UseVisualStyleBackColor = true;
            this.btn_BrowseOutputPath.Click += new System.EventHandler(this.btn_BrowseOutputPath_Click);
            // 
            // tb_OutputPath
            // 
            this.tb_OutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_OutputPath.Enabled = false;
            this.tb_OutputPath.Location = new System.Drawing.Point(93, 20);
            this.tb_OutputPath.Name = "tb_OutputPath";
            this.tb_OutputPath.Size = new System.Drawing.Size(326, 20);
            this.tb_OutputPath.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "GDX File Path";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbExtensions
            // 
            this.cbExtensions.FormattingEnabled = true;
            this.cbExtensions.Location = new System.Drawing.Point(6, 1665);
            this.cbExtensions.Name = "cbExtensions";
            this.cbExtensions.Size = new System.Drawing.Size(453, 21);
            this.cbExtensions.TabIndex = 1;
            this.cbExtensions.SelectedIndexChanged += new System.EventHandler(this.cbExtensions_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 1271);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(39, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Format";
            // 
            // cbImages
            // 
            this.cbImages.AutoSize = true;
            this.cbImages.Checked = true;
            this.cbImages.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbImages.Location = new System.Drawing.Point(15, 1391);
            this.cbImages.Name = "cbImages";
            this.cbImages.Size = new System.Drawing.Size(100, 17);
            this.cbImages.TabIndex = 4;
            this.cbImages.Text = "Include Texture";
            this.cbImages.UseVisualStyleBackColor = true;
            this.cbImages.CheckedChanged += new System.EventHandler(this.cbImages_CheckedChanged);
            // 
            // cbNormalize
            // 
            this.cbNormalize.AutoSize = true;
            this.cbNormalize.Checked = true;
            this.cbNormalize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbNormalize.Location = new System.Drawing.Point(15, 1368);
            this.cbNormalize.Name = "cbNormalize";
            this.cbNormalize.Size = new System.Drawing.Size(72, 17);
            this.cbNormalize.TabIndex = 4;
            this.cbNormalize.Text = "Normalize";
            this.cbNormalize.UseVisualStyleBackColor = true;
            this.cbNormalize.CheckedChanged += new System.EventHandler(this.cbNormalize_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.comboBox6);
            this.groupBox3.Controls.Add(this.cb_Geometry);
            this.groupBox3.Controls.Add(this.cb_Colors);
            this.groupBox3.Controls.Add(this.comboBox1);
            this.groupBox3.Location = new System.Drawing.Point(11, 1135);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(460, 133);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Export Options";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 52);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Elements to Export";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 106);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(63, 13);
            this.label9.TabIndex = 4;
            this.label9.Text = "Coordinates";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 79);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Element Colors by";
            // 
            // comboBox6
            // 
            this.comboBox6.FormattingEnabled = true;
            this.comboBox6.Items.AddRange(new object[] {
            "Project Coordinates",
            "Shared Coordinates"});
            this.comboBox6.Location = new System.Drawing.Point(108, 103);
            this.comboBox6.Name = "comboBox6";
            this.comboBox6.Size = new System.Drawing.Size(125, 21);
            this.comboBox6.TabIndex = 2;
            // 
            // cb_Geometry
            // 
            this.cb_Geometry.FormattingEnabled = true;
            this.cb_Geometry.Location = new System.Drawing.Point(108, 49);
            this.cb_Geometry.Name = "cb_Geometry";
            this.cb_Geometry.Size = new System.Drawing.Size(125, 21);
            this.cb_Geometry.TabIndex = 3;
            this.cb_Geometry.SelectedIndexChanged += new System.EventHandler(this.cb_Geometry_SelectedIndexChanged);
            // 
            // cb_Colors
            // 
            this.cb_Colors.FormattingEnabled = true;
            this.cb_Colors.Location = new System.Drawing.Point(108, 76);
            this.cb_Colors.Name = "cb_Colors";
            this.cb_Colors.Size = new System.Drawing.Size(125, 21);
            this.cb_Colors.TabIndex = 2;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(239, 76);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(215, 21);
            this.comboBox1.TabIndex = 1;
            // 
            // cb_Views
            // 
            this.cb_Views.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Views.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Views.Enabled = false;
            this.cb_Views.FormattingEnabled = true;
            this.cb_Views.Location = new System.Drawing.Point(194, 45);
            this.cb_Views.Name = "cb_Views";
            this.cb_Views.Size = new System.Drawing.Size(253, 21);
            this.cb_Views.TabIndex = 1;
            // 
            // MergeButton
            // 
            this.MergeButton.AutoSize = true;
            this.MergeButton.Enabled = true;
            this.MergeButton.Location = new System.Drawing.Point(9, 42);
            this.MergeButton.Name = "MergeButton";
            this.MergeButton.Size = new System.Drawing.Size(224, 17);
            this.MergeButton.TabIndex = 9;
            this.MergeButton.Text = "Export all Revit Links to the same GDX file";
            this.MergeButton.UseVisualStyleBackColor = true;
            this.MergeButton.CheckedChanged += new System.EventHandler(this.MergeButton_CheckedChanged);
            // 
            // ExportLinksButton
            // 
            this.ExportLinksButton.AutoSize = true;
            this.ExportLinksButton.Location = new System.Drawing.Point(9, 65);
            this.ExportLinksButton.Name = "ExportLinksButton";
            this.ExportLinksButton.Size = new System.Drawing.Size(242, 17);
            this.ExportLinksButton.TabIndex = 8;
            this.ExportLinksButton.Text = "Export each Revit Link as a seperate GDX file";
            this.ExportLinksButton.UseVisualStyleBackColor = true;
            this.ExportLinksButton.CheckedChanged += new System.EventHandler(this.ExportLinksButton_CheckedChanged);
            // 
            // IgnoreButton
            // 
            this.IgnoreButton.AutoSize = true;
            this.IgnoreButton.Checked = true;
            this.IgnoreButton.Location = new System.Drawing.Point(9, 19);
            this.IgnoreButton.Name = "IgnoreButton";
            this.IgnoreButton.Size = new System.Drawing.Size(146, 17);
            this.IgnoreButton.TabIndex = 7;
            this.IgnoreButton.TabStop = true;
            this.IgnoreButton.Text = "Do not Export Revit Links";
            this.IgnoreButton.UseVisualStyleBackColor = true;
            this.IgnoreButton.CheckedChanged += new System.EventHandler(this.IgnoreButton_CheckedChanged);
            // 
            // tb_Quality
            // 
            this.tb_Quality.LargeChange = 1;
            this.tb_Quality.Location = new System.Drawing.Point(82, 1294);
            this.tb_Quality.Minimum = 1;
            this.tb_Quality.Name = "tb_Quality";
            this.tb_Quality.Size = new System.Drawing.Size(274, 45);
            this.tb_Quality.TabIndex = 2;
            this.tb_Quality.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.tb_Quality.Value = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 1310);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Quality";
            // 
            // cbIncludeParameters
            // 
            this.cbIncludeParameters.AutoSize = true;
            this.cbIncludeParameters.Checked = true;
            this.cbIncludeParameters.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbIncludeParameters.Location = new System.Drawing.Point(15, 1345);
            this.cbIncludeParameters.Name = "cbIncludeParameters";
            this.cbIncludeParameters.Size = new System.Drawing.Size(117, 17);
            this.cbIncludeParameters.TabIndex = 4;
            this.cbIncludeParameters.Text = "Include Parameters";
            this.cbIncludeParameters.UseVisualStyleBackColor = true;
            this.cbIncludeParameters.CheckedChanged += new System.EventHandler(this.cbNormalize_CheckedChanged);
            // 
            // btn_Export
            // 
            this.btn_Export.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Export.Location = new System.Drawing.Point(304, 648);
            this.btn_Export.Name = "btn_Export";
            this.btn_Export.Size = new System.Drawing.Size(75, 23);
            this.btn_Export.TabIndex = 2;
            this.btn_Export.Text = "Export";
            this.btn_Export.UseVisualStyleBackColor = true;
            this.btn_Export.Click += new System.EventHandler(this.btn_Export_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(385, 648);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 2;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 1244);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Texture Path";
            // 
            // cbTexturePathOptions
            // 
            this.cbTexturePathOptions.FormattingEnabled = true;
            this.cbTexturePathOptions.Items.AddRange(new object[] {
            "Relative",
            "Absolute"});
            this.cbTexturePathOptions.Location = new System.Drawing.Point(82, 1240);
            this.cbTexturePathOptions.Name = "cbTexturePathOptions";
            this.cbTexturePathOptions.Size = new System.Drawing.Size(274, 21);
            this.cbTexturePathOptions.TabIndex = 1;
            this.cbTexturePathOptions.SelectedIndexChanged += new System.EventHandler(this.cbExtensions_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cb_RevitLinks);
            this.groupBox2.Location = new System.Drawing.Point(2, 1431);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(356, 53);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Revit Links";
            // 
            // cb_RevitLinks
            // 
            this.cb_RevitLinks.FormattingEnabled = true;
            this.cb_RevitLinks.Location = new System.Drawing.Point(13, 26);
            this.cb_RevitLinks.Name = "cb_RevitLinks";
            this.cb_RevitLinks.Size = new System.Drawing.Size(274, 21);
            this.cb_RevitLinks.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.ExportLinksInstanceButton);
            this.groupBox1.Controls.Add(this.MergeButton);
            this.groupBox1.Controls.Add(this.IgnoreButton);
            this.groupBox1.Controls.Add(this.ExportLinksButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 298);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(454, 112);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Link Export Options";
            // 
            // ExportLinksInstanceButton
            // 
            this.ExportLinksInstanceButton.AutoSize = true;
            this.ExportLinksInstanceButton.Location = new System.Drawing.Point(9, 88);
            this.ExportLinksInstanceButton.Name = "ExportLinksInstanceButton";
            this.ExportLinksInstanceButton.Size = new System.Drawing.Size(291, 17);
            this.ExportLinksInstanceButton.TabIndex = 10;
            this.ExportLinksInstanceButton.TabStop = true;
            this.ExportLinksInstanceButton.Text = "Export each Revit Link instance as a seperated GDX file";
            this.ExportLinksInstanceButton.UseVisualStyleBackColor = true;
            this.ExportLinksInstanceButton.CheckedChanged += new System.EventHandler(this.ExportLinksInstanceButton_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.btn_BrowseOutputPath);
            this.groupBox4.Controls.Add(this.tb_OutputPath);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Location = new System.Drawing.Point(11, 7);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(455, 49);
            this.groupBox4.TabIndex = 11;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "File Path";
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.Visibile_InViewRadioButton);
            this.groupBox5.Controls.Add(this.All_ElementsRadioButton);
            this.groupBox5.Controls.Add(this.cb_Views);
            this.groupBox5.Location = new System.Drawing.Point(13, 62);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(453, 74);
            this.groupBox5.TabIndex = 12;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Elements to Export";
            // 
            // Visibile_InViewRadioButton
            // 
            this.Visibile_InViewRadioButton.AutoSize = true;
            this.Visibile_InViewRadioButton.Location = new System.Drawing.Point(11, 46);
            this.Visibile_InViewRadioButton.Name = "Visibile_InViewRadioButton";
            this.Visibile_InViewRadioButton.Size = new System.Drawing.Size(171, 17);
            this.Visibile_InViewRadioButton.TabIndex = 9;
            this.Visibile_InViewRadioButton.Text = "Export Elements Visible in View";
            this.Visibile_InViewRadioButton.UseVisualStyleBackColor = true;
            this.Visibile_InViewRadioButton.CheckedChanged += new System.EventHandler(this.Visibile_InViewRadioButton_CheckedChanged);
            // 
            // All_ElementsRadioButton
            // 
            this.All_ElementsRadioButton.AutoSize = true;
            this.All_ElementsRadioButton.Checked = true;
            this.All_ElementsRadioButton.Location = new System.Drawing.Point(11, 23);
            this.All_ElementsRadioButton.Name = "All_ElementsRadioButton";
            this.All_ElementsRadioButton.Size = new System.Drawing.Size(158, 17);
            this.All_ElementsRadioButton.TabIndex = 10;
            this.All_ElementsRadioButton.TabStop = true;
            this.All_ElementsRadioButton.Text = "Export All Elements in Model";
            this.All_ElementsRadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox6.Controls.Add(this.SharedCoord_RadioButton);
            this.groupBox6.Controls.Add(this.ProjectInternal_RadioButton);
            this.groupBox6.Location = new System.Drawing.Point(13, 142);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(453, 79);
            this.groupBox6.TabIndex = 13;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Element Coordinates";
            // 
            // SharedCoord_RadioButton
            // 
            this.SharedCoord_RadioButton.AutoSize = true;
            this.SharedCoord_RadioButton.Location = new System.Drawing.Point(11, 48);
            this.SharedCoord_RadioButton.Name = "SharedCoord_RadioButton";
            this.SharedCoord_RadioButton.Size = new System.Drawing.Size(118, 17);
            this.SharedCoord_RadioButton.TabIndex = 9;
            this.SharedCoord_RadioButton.Text = "Shared Coordinates";
            this.SharedCoord_RadioButton.UseVisualStyleBackColor = true;
            // 
            // ProjectInternal_RadioButton
            // 
            this.ProjectInternal_RadioButton.AutoSize = true;
            this.ProjectInternal_RadioButton.Checked = true;
            this.ProjectInternal_RadioButton.Location = new System.Drawing.Point(11, 25);
            this.ProjectInternal_RadioButton.Name = "ProjectInternal_RadioButton";
            this.ProjectInternal_RadioButton.Size = new System.Drawing.Size(96, 17);
            this.ProjectInternal_RadioButton.TabIndex = 10;
            this.ProjectInternal_RadioButton.TabStop = true;
            this.ProjectInternal_RadioButton.Text = "Project Internal";
            this.ProjectInternal_RadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox7.Controls.Add(this.cb_colors_views);
            this.groupBox7.Controls.Add(this.ByView_RadioButton);
            this.groupBox7.Controls.Add(this.ByMaterial_RadioButton);
            this.groupBox7.Location = new System.Drawing.Point(13, 221);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(453, 71);
            this.groupBox7.TabIndex = 14;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Element Appearance";
            this.groupBox7.Enter += new System.EventHandler(this.groupBox7_Enter);
            // 
            // cb_colors_views
            // 
            this.cb_colors_views.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_colors_views.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_colors_views.Enabled = false;
            this.cb_colors_views.FormattingEnabled = true;
            this.cb_colors_views.Location = new System.Drawing.Point(194, 42);
            this.cb_colors_views.Name = "cb_colors_views";
            this.cb_colors_views.Size = new System.Drawing.Size(253, 21);
            this.cb_colors_views.TabIndex = 11;
            this.cb_colors_views.SelectedIndexChanged += new System.EventHandler(this.cb_colors_views_SelectedIndexChanged);
            // 
            // ByView_RadioButton
            // 
            this.ByView_RadioButton.AutoSize = true;
            this.ByView_RadioButton.Location = new System.Drawing.Point(8, 48);
            this.ByView_RadioButton.Name = "ByView_RadioButton";
            this.ByView_RadioButton.Size = new System.Drawing.Size(89, 17);
            this.ByView_RadioButton.TabIndex = 9;
            this.ByView_RadioButton.Text = "Color by View";
            this.ByView_RadioButton.UseVisualStyleBackColor = true;
            this.ByView_RadioButton.CheckedChanged += new System.EventHandler(this.ByView_RadioButton_CheckedChanged);
            // 
            // ByMaterial_RadioButton
            // 
            this.ByMaterial_RadioButton.AutoSize = true;
            this.ByMaterial_RadioButton.Checked = true;
            this.ByMaterial_RadioButton.Location = new System.Drawing.Point(8, 25);
            this.ByMaterial_RadioButton.Name = "ByMaterial_RadioButton";
            this.ByMaterial_RadioButton.Size = new System.Drawing.Size(66, 17);
            this.ByMaterial_RadioButton.TabIndex = 10;
            this.ByMaterial_RadioButton.TabStop = true;
            this.ByMaterial_RadioButton.Text = "Textures";
            this.ByMaterial_RadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox8
            // 
            this.groupBox8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox8.Controls.Add(this.triangleNUM);
            this.groupBox8.Controls.Add(this.label2);
            this.groupBox8.Controls.Add(this.ExportDetails);
            this.groupBox8.Controls.Add(this.convertToBB);
            this.groupBox8.Controls.Add(this.label8);
            this.groupBox8.Controls.Add(this.compareVolumeValue);
            this.groupBox8.Location = new System.Drawing.Point(6, 1521);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(455, 102);
            this.groupBox8.TabIndex = 15;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Model Simplification";
            this.groupBox8.Enter += new System.EventHandler(this.groupBox8_Enter);
            // 
            // triangleNUM
            // 
            this.triangleNUM.Location = new System.Drawing.Point(365, 76);
            this.triangleNUM.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.triangleNUM.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.triangleNUM.Name = "triangleNUM";
            this.triangleNUM.Size = new System.Drawing.Size(54, 20);
            this.triangleNUM.TabIndex = 105;
            this.triangleNUM.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.triangleNUM.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.triangleNUM.ValueChanged += new System.EventHandler(this.triangleNUM_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 78);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 104;
            this.label2.Text = "volume <";
            // 
            // ExportDetails
            // 
            this.ExportDetails.AutoSize = true;
            this.ExportDetails.Checked = true;
            this.ExportDetails.Location = new System.Drawing.Point(10, 28);
            this.ExportDetails.Name = "ExportDetails";
            this.ExportDetails.Size = new System.Drawing.Size(155, 17);
            this.ExportDetails.TabIndex = 103;
            this.ExportDetails.TabStop = true;
            this.ExportDetails.Text = "Export All element geometry";
            this.ExportDetails.UseVisualStyleBackColor = true;
            // 
            // convertToBB
            // 
            this.convertToBB.AutoSize = true;
            this.convertToBB.Location = new System.Drawing.Point(10, 51);
            this.convertToBB.Name = "convertToBB";
            this.convertToBB.Size = new System.Drawing.Size(99, 17);
            this.convertToBB.TabIndex = 102;
            this.convertToBB.Text = "Ignore Element:";
            this.convertToBB.UseVisualStyleBackColor = true;
            this.convertToBB.CheckedChanged += new System.EventHandler(this.convertToBB_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(165, 78);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(190, 13);
            this.label8.TabIndex = 101;
            this.label8.Text = "% of model volume.  triangle numbers >";
            this.label8.Click += new System.EventHandler(this.label8_Click_1);
            // 
            // compareVolumeValue
            // 
            this.compareVolumeValue.Location = new System.Drawing.Point(114, 76);
            this.compareVolumeValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.compareVolumeValue.Name = "compareVolumeValue";
            this.compareVolumeValue.Size = new System.Drawing.Size(45, 20);
            this.compareVolumeValue.TabIndex = 100;
            this.compareVolumeValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.compareVolumeValue.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.compareVolumeValue.ValueChanged += new System.EventHandler(this.compareVolumeValue_ValueChanged);
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.LogFileChecker);
            this.groupBox9.Location = new System.Drawing.Point(12, 480);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(453, 52);
            this.groupBox9.TabIndex = 16;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Log File";
            // 
            // LogFileChecker
            // 
            this.LogFileChecker.AutoSize = true;
            this.LogFileChecker.Location = new System.Drawing.Point(12, 19);
            this.LogFileChecker.Name = "LogFileChecker";
            this.LogFileChecker.Size = new System.Drawing.Size(93, 17);
            this.LogFileChecker.TabIndex = 2;
            this.LogFileChecker.Text = "Export Log file";
            this.LogFileChecker.UseVisualStyleBackColor = true;
            this.LogFileChecker.CheckedChanged += new System.EventHandler(this.LogFileChecker_CheckedChanged);
            // 
            // ProjectSimplificationGroubBox
            // 
            this.ProjectSimplificationGroubBox.Controls.Add(this.label12);
            this.ProjectSimplificationGroubBox.Controls.Add(this.btn_EditOptimization);
            this.ProjectSimplificationGroubBox.Location = new System.Drawing.Point(13, 416);
            this.ProjectSimplificationGroubBox.Name = "ProjectSimplificationGroubBox";
            this.ProjectSimplificationGroubBox.Size = new System.Drawing.Size(453, 58);
            this.ProjectSimplificationGroubBox.TabIndex = 17;
            this.ProjectSimplificationGroubBox.TabStop = false;
            this.ProjectSimplificationGroubBox.Text = "Geometry Filtering and Optimization";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(10, 32);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(94, 13);
            this.label12.TabIndex = 5;
            this.label12.Text = "Optimization Mode";
            // 
            // btn_EditOptimization
            // 
            this.btn_EditOptimization.Location = new System.Drawing.Point(134, 27);
            this.btn_EditOptimization.Name = "btn_EditOptimization";
            this.btn_EditOptimization.Size = new System.Drawing.Size(63, 23);
            this.btn_EditOptimization.TabIndex = 4;
            this.btn_EditOptimization.Text = "Edit";
            this.btn_EditOptimization.UseVisualStyleBackColor = true;
            this.btn_EditOptimization.Click += new System.EventHandler(this.btn_EditOptimization_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(21, 889);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(102, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "Exported Categories";
            // 
            // categoriesCheckedListBox
            // 
            this.categoriesCheckedListBox.CheckOnClick = true;
            this.categoriesCheckedListBox.FormattingEnabled = true;
            this.categoriesCheckedListBox.Location = new System.Drawing.Point(21, 921);
            this.categoriesCheckedListBox.Name = "categoriesCheckedListBox";
            this.categoriesCheckedListBox.Size = new System.Drawing.Size(436, 49);
            this.categoriesCheckedListBox.TabIndex = 2;
            // 
            // Options
            // 
            this.Options.Controls.Add(this.savedFileName);
            this.Options.Controls.Add(this.saveOPtionsChecker);
            this.Options.Controls.Add(this.savedOptionsFileName);
            this.Options.Controls.Add(this.label11);
            this.Options.Location = new System.Drawing.Point(12, 538);
            this.Options.Name = "Options";
            this.Options.Size = new System.Drawing.Size(453, 93);
            this.Options.TabIndex = 18;
            this.Options.TabStop = false;
            this.Options.Text = "Options";
            // 
            // savedFileName
            // 
            this.savedFileName.Location = new System.Drawing.Point(194, 60);
            this.savedFileName.Name = "savedFileName";
            this.savedFileName.Size = new System.Drawing.Size(253, 20);
            this.savedFileName.TabIndex = 3;
            this.savedFileName.Validated += new System.EventHandler(this.savedFileName_Validated);
            // 
            // saveOPtionsChecker
            // 
            this.saveOPtionsChecker.AutoSize = true;
            this.saveOPtionsChecker.Location = new System.Drawing.Point(14, 60);
            this.saveOPtionsChecker.Name = "saveOPtionsChecker";
            this.saveOPtionsChecker.Size = new System.Drawing.Size(90, 17);
            this.saveOPtionsChecker.TabIndex = 2;
            this.saveOPtionsChecker.Text = "Save Options";
            this.saveOPtionsChecker.UseVisualStyleBackColor = true;
            this.saveOPtionsChecker.CheckedChanged += new System.EventHandler(this.saveOPtionsChecker_CheckedChanged);
            // 
            // savedOptionsFileName
            // 
            this.savedOptionsFileName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.savedOptionsFileName.FormattingEnabled = true;
            this.savedOptionsFileName.Location = new System.Drawing.Point(194, 27);
            this.savedOptionsFileName.Name = "savedOptionsFileName";
            this.savedOptionsFileName.Size = new System.Drawing.Size(253, 21);
            this.savedOptionsFileName.TabIndex = 1;
            this.savedOptionsFileName.SelectedIndexChanged += new System.EventHandler(this.savedOptionsFileName_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 30);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(54, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Load from";
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.LODTEXT);
            this.groupBox10.Controls.Add(this.LOD);
            this.groupBox10.Location = new System.Drawing.Point(8, 792);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(454, 70);
            this.groupBox10.TabIndex = 19;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Level of Details";
            // 
            // LODTEXT
            // 
            this.LODTEXT.AutoSize = true;
            this.LODTEXT.Location = new System.Drawing.Point(364, 19);
            this.LODTEXT.Name = "LODTEXT";
            this.LODTEXT.Size = new System.Drawing.Size(13, 13);
            this.LODTEXT.TabIndex = 1;
            this.LODTEXT.Text = "0";
            // 
            // LOD
            // 
            this.LOD.LargeChange = 1;
            this.LOD.Location = new System.Drawing.Point(37, 19);
            this.LOD.Name = "LOD";
            this.LOD.Size = new System.Drawing.Size(321, 45);
            this.LOD.TabIndex = 0;
            this.LOD.Scroll += new System.EventHandler(this.LOD_Scroll);
            this.LOD.ValueChanged += new System.EventHandler(this.LOD_ValueChanged);
            // 
            // ExportOptionsDialog
            // 
            this.AcceptButton = this.btn_Export;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(474, 680);
            this.Controls.Add(this.groupBox10);
            this.Controls.Add(this.Options);
            this.Controls.Add(this.ProjectSimplificationGroubBox);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.groupBox9);
            this.Controls.Add(this.categoriesCheckedListBox);
            this.Controls.Add(this.groupBox8);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cbImages);
            this.Controls.Add(this.tb_Quality);
            this.Controls.Add(this.cbExtensions);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbTexturePathOptions);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.cbIncludeParameters);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btn_Export);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.cbNormalize);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(490, 718);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(490, 718);
            this.Name = "ExportOptionsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DorbeVel BIM Exporter";
            this.Load += new System.EventHandler(this.ExportOptionsDialog_Load);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Quality)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.triangleNUM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compareVolumeValue)).EndInit();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.ProjectSimplificationGroubBox.ResumeLayout(false);
            this.ProjectSimplificationGroubBox.PerformLayout();
            this.Options.ResumeLayout(false);
            this.Options.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LOD)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

		/// <summary>
		/// Shows ModelFamiliesForm modally and, after it closes, copies that form's static
		/// geometryDefaultMode into this class's static field, whichever way the form was closed.
		/// </summary>
		private void btn_EditOptimization_Click(object sender, EventArgs e)
        {
            ModelFamiliesForm window = new ModelFamiliesForm();
            window.ShowDialog();
            geometryDefaultMode = ModelFamiliesForm.geometryDefaultMode;
        }

		/// <summary>
		/// Sets the output path's extension from the selected format item. The pattern takes the
		/// text after '*.' up to the first ')' or '|' or the end, so 'Wavefront Obj (*.obj)' gives
		/// 'obj' and 'X\New File.gdx' becomes 'X\New File.obj'. Nothing happens when no item is
		/// selected or the path is empty.
		/// </summary>
		private void FixFileExt()
        {
            if (cbExtensions.SelectedItem != null)
            {
                string pattern = @"(?<=\*\.).+?(?=[\)\|]|$)";
                String fileExt = "";
                if (Regex.IsMatch(cbExtensions.SelectedItem.ToString(), pattern))
                    fileExt = Regex.Match(cbExtensions.SelectedItem.ToString(), pattern).Value;

                if (!String.IsNullOrEmpty(tb_OutputPath.Text))
                {
                    tb_OutputPath.Text = Path.ChangeExtension(tb_OutputPath.Text, fileExt);
                }

            }

            
        }


        void OnTick(object sender, EventArgs e)
        {
            // Export is enabled only when the path is non-empty and cb_Views has a selection at
            // index 0 or above.
            btn_Export.Enabled = !string.IsNullOrEmpty(tb_OutputPath.Text) && cb_Views.SelectedIndex >= 0;
        }

        /// <summary>
        /// Lets the user pick the output file, with the filter preselected from the format combo.
        /// FilterIndex is 1-based while SelectedIndex is 0-based, hence the +1 and -1, and both
        /// lists share one order. When the index changes after OK, FixFileExt runs again on the
        /// picked name. Cancel leaves the path and format as they were.
        /// </summary>
        private void btn_BrowseOutputPath_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "Graphical Data Exchange | *.gdx " +
                      "|Wavefront Obj | *.obj " +
                       "|Collada| *.dae" +
                        "|Stereolithography |*.stl" +
                        "|Stanford Polygon Library|*.ply";
                      
                       
            saveDialog.FilterIndex = cbExtensions.SelectedIndex + 1;
            saveDialog.RestoreDirectory = true;

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                tb_OutputPath.Text = saveDialog.FileName;
                cbExtensions.SelectedIndex = saveDialog.FilterIndex - 1;
            }


        }


        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Closes with Cancel; the button's own DialogResult and the form's CancelButton give
            // the same result when Esc is pressed.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Saves the current option list as a preset when requested, builds categories, stores the
        /// mode and LOD, then closes with OK. The preset is written first, so an exception from the
        /// write leaves the dialog open.
        /// </summary>
        private void btn_Export_Click(object sender, EventArgs e)
        {
            // The name was made unique by savedFileName_Validated.
            if (saveOPtionsChecker.Checked == true)
                writeCategoryFamilyFile(Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", savedFileName.Text + ".csv"));

            // The exported categories with their bounding-box flag, read from the "###Cat###XY" keys.
            categories = new SortedList<string, bool>();
            foreach (string key in UserOptions.CategoriesFamiliesList.Keys)
            {
                // Splitting on the characters of '###' treats each '#' as a separator, so
                // '###Doors###TF' yields ['', '', '', 'Doors', '', '', 'TF'], with index 3 the
                // category and index 6 the state. These indexes hold only for category names
                // without '#'.
                string[] split = key.Split("###".ToCharArray());
                // Only categories whose first state letter is 'T' are exported, and the second
                // letter gives the bounding-box flag: 'TF' adds Doors → false, 'TT' would add
                // Doors → true.
                if (key.Substring(0, 3) == "###" && split[6][0] == 'T')
                    categories.Add(split[3], split[6][1] == 'T');
            }
            optionCatFam = UserOptions.fileMode;
            // Read from the track bar directly, so it matches the shown LOD even if no scroll
            // event ran.
            lodValue = LOD.Value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            DisableTimer();
        }

        /// <summary>
        /// Runs for both the format combo and the texture path combo, as wired in
        /// InitializeComponent; either way the extension is re-derived from cbExtensions.
        /// </summary>
        private void cbExtensions_SelectedIndexChanged(object sender, EventArgs e)
        {
            FixFileExt();
        }

        private void cbImages_CheckedChanged(object sender, EventArgs e)
        {
            cbTexturePathOptions.Enabled = cbImages.Checked;
        }

        private void cbNormalize_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Compares the visible text with the 'All Objects' label: for it, the view and color
        /// combos are disabled and colors are set to index 1; any other text enables both.
        /// </summary>
        private void cb_Geometry_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cb_Geometry.Text == "All Objects")
            {
                cb_Views.Enabled = false;
                cb_Colors.Enabled = false;
                cb_Colors.SelectedIndex = 1;
            }
            else
            {
                cb_Views.Enabled = true;
                cb_Colors.Enabled = true;
            }
        }

        private void ExportOptionsDialog_Load(object sender, EventArgs e)
        {
        }

        private void MergeButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void IgnoreButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void label8_Click(object sender, EventArgs e)
        {
        }

        private void ExportLinksButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On check, enables the view combo and preselects the active view, or the first view when
        /// it was not found; on uncheck, disables it and resets the selection to -1. Selecting
        /// index 0 needs at least one view, which Init ensures by disabling this radio when there
        /// are none.
        /// </summary>
        private void Visibile_InViewRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (Visibile_InViewRadioButton.Checked == true)
            {
                cb_Views.Enabled = true;
                if (ActiveViewIndex >= 0)
                    cb_Views.SelectedIndex = ActiveViewIndex;
                else
                    cb_Views.SelectedIndex = 0;
            }
            else
            {
                cb_Views.Enabled = false;
                cb_Views.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same selection rule for the color view combo; the count check keeps SelectedIndex = 0
        /// from running on an empty combo.
        /// </summary>
        private void ByView_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (ByView_RadioButton.Checked == true)
            {
                if (_views.Count > 0)
                {
                    cb_colors_views.Enabled = true;
                    if (ActiveViewIndex >= 0)
                        cb_colors_views.SelectedIndex = ActiveViewIndex;
                    else
                        cb_colors_views.SelectedIndex = 0;
                }
                else
                {
                    cb_colors_views.Enabled = false;
                }
            }
            else
            {
                cb_colors_views.Enabled = false;
                cb_colors_views.SelectedIndex = -1;
            }
        }

        private void ExportLinksInstanceButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void groupBox8_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The volume and triangle thresholds are editable only in ignore-element mode, the same
        /// mode in which GetOptions reads them.
        /// </summary>
        private void convertToBB_CheckedChanged(object sender, EventArgs e)
        {
            if (convertToBB.Checked == true)
            {
                compareVolumeValue.Enabled = true;
                triangleNUM.Enabled = true;
            }
            else
            {
                triangleNUM.Enabled = false;
                compareVolumeValue.Enabled = false;
            }
        }

        private void groupBox7_Enter(object sender, EventArgs e)
        {
        }

        private void label8_Click_1(object sender, EventArgs e)
        {
        }

        private void cb_colors_views_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void compareVolumeValue_ValueChanged(object sender, EventArgs e)
        {
        }

        private void triangleNUM_ValueChanged(object sender, EventArgs e)
        {
        }

        private void LogerExport_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void LogerIgnore_CheckedChanged(object sender, EventArgs e)
        {
            RevitCommand.Command.LoggerExportingOption = false;
        }

        /// <summary>
        /// Checking proposes a free preset name from getValidName; unchecking clears and disables
        /// the box, so savedFileName_Validated returns early.
        /// </summary>
        private void saveOPtionsChecker_CheckedChanged(object sender, EventArgs e)
        {
            if (saveOPtionsChecker.Checked == true)
            {
                savedFileName.Enabled = true;
                savedFileName.Text = getValidName();
            }
            if (!saveOPtionsChecker.Checked)
            {
                savedFileName.Clear();
                savedFileName.Enabled = false;
            }
        }

        private void savedOptionsFileName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // It also fires from Init before the document defaults exist, and with -1 when the
            // items are cleared; Init sets the options itself.
            if (savedOptionsFileName.SelectedIndex < 0 || CategoriesFAmiliesLODFromDoc == null)
                return;
            // Index 0 restores a copy of the document defaults, so later edits leave the snapshot
            // intact; any other item names a preset file in the options folder.
            if (savedOptionsFileName.SelectedIndex == 0)
            {
                UserOptions.optionFileName = "None";
                UserOptions.fileMode = "FAMILY";
                UserOptions.CategoriesFamiliesList = new SortedList<string, int>(CategoriesFAmiliesLODFromDoc);
                return;
            }
            UserOptions.optionFileName = savedOptionsFileName.SelectedItem.ToString();
            string filePath = Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", UserOptions.optionFileName + ".csv");
            // The mode is read first, then readCategoryFamilyFile builds a new list, so entries
            // never merge with the previous preset's.
            optionFile.getFileMode(filePath);
            readCategoryFamilyFile(filePath);
        }

        /// <summary>
        /// Makes the typed preset name free in the options folder by appending the first number
        /// that gives no existing file. Example: with 'a.csv' and 'a1.csv' present, the loop stops
        /// at 'a2.csv' with num = 3, so the box shows 'a2'. An empty name is replaced by
        /// getValidName's proposal and a message is shown.
        /// </summary>
        private void savedFileName_Validated(object sender, EventArgs e)
        {
            // Mono validates every child when the form closes, this box too while it is disabled.
            if (!savedFileName.Enabled)
                return;
            string fileName = savedFileName.Text;
            string filePath = Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", fileName + ".csv");
            int num = 1;
            if (savedFileName.Text == "")
            {
                savedFileName.Text = getValidName();
                MessageBox.Show("Enter valid file name");
            }
            else
            {
                while (File.Exists(filePath))
                {
                    filePath = Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", fileName + num + ".csv");
                    num++;
                }
                if (num == 1)
                    savedFileName.Text = fileName;
                else
                    savedFileName.Text = fileName + (num - 1);
            }
        }

        /// <summary>
        /// Proposes 'setting options', or that name with the smallest numeric suffix from 1 that
        /// has no .csv file in the options folder. Example: if 'setting options.csv' exists and
        /// 'setting options1.csv' does not, num ends at 2 and the result is 'setting options1'.
        /// </summary>
        public string getValidName()
        {
            string fileName = "setting options";
            string filePath = Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", fileName + ".csv");
            int num = 1;
            while (File.Exists(filePath))
            {
                filePath = Path.Combine("C:\\DorbeVel\\RevitTools\\2017\\DorbeVelBIMExporter\\categoriesOptions", fileName + num + ".csv");
                num++;
            }
            if (num == 1)
                return fileName;
            return fileName + (num - 1);
        }

		/// <summary>
		/// For each entry of T, strips its last two characters (the state letters) and replaces
		/// every entry of s equal to that base plus 'TF', 'TT' or 'FF' with the T entry. s is
		/// changed in place and returned. Example: s = ['ATF', 'BTF'] and T = ['AFF'] give ['AFF',
		/// 'BTF']; an s entry ending in 'FT' is never replaced.
		/// </summary>
		public List<string> castList(List<string> s, List<string> T)
		{
			for (int i = 0; i < T.Count; i++)
			{

				for (int k = 0; k < s.Count; k++)
				{
					string temp = T[i];
					temp = temp.Remove(temp.Length - 2, 2);
					if (s[k] == temp + "TF" || s[k] == temp + "TT" || s[k] == temp + "FF")
						s[k] = T[i];

				}

			}
			return s;
		}

		// convert the data loaded from hard disk to SortedList
		public void convertLinesToCategoryFamily(List<string> fileList)
		{
			// Input is blocks made of one category line, its family lines, then a '#####' line,
			// and each block becomes one map entry. Example: ['WallsTT', 'W1TF', 'W2FF', '#####']
			// gives WallsTT → [W1TF, W2FF]. Lines after the last '#####' are not added, and a
			// repeated category line makes Add throw.
			SortedList<string, List<string>> CategoriesWithFamilies = new SortedList<string, List<string>>();
			List<string> catFamily = null;
			bool isCategory = true;
			bool isFamily = true;
			string categoryName = null;

			for (int i = 0; i < fileList.Count; i++)
			{
				string fileLine = fileList[i];
				if (fileLine == "#####")
				{

					CategoriesWithFamilies.Add(categoryName, catFamily);
					isFamily = true;
					isCategory = true;
				}

				else
				{
					if (isCategory == true)
					{
						categoryName = fileLine;
						isCategory = false;
						continue;
					}
					if (isFamily == true)
					{
						isFamily = false;
						catFamily = new List<string>();

						catFamily.Add(fileLine);

					}
					else
					{

						catFamily.Add(fileLine);
					}
				}
			}
			// Needs UserOptions.tempFileState filled first, for example by fillTempFamiliesFirst,
			// since the loaded states are matched against its keys.
			castTempFileState(CategoriesWithFamilies);
		}

		/// <summary>
		/// Resets UserOptions.tempFileState from a category-to-families map, appending 'TF' to
		/// every category and family. Example: Doors → [A] becomes DoorsTF → [ATF].
		/// </summary>
		public void fillTempFamiliesFirst(SortedList<string, List<string>> test)
		{

			UserOptions.tempFileState = new SortedList<string, List<string>>();
			for (int i = 0; i < test.Count; i++)
			{
				List<string> family = new List<string>();
				foreach (string catFam in test.Values[i])
				{
					family.Add(catFam + "TF");


				}


				UserOptions.tempFileState.Add(test.Keys[i] + "TF", family);
			}
		}

		/// <summary>
		/// Gives the categories of UserOptions.tempFileState the states loaded from hard disk, and
		/// their families through castList. Names are matched without their state suffix.
		/// </summary>
		public void castTempFileState(SortedList<string, List<string>> CategoriesWithFamilies)
		{
			for (int i = 0; i < CategoriesWithFamilies.Count; i++)
			{
				string category = CategoriesWithFamilies.Keys[i];
				// Example: a loaded 'DoorsTT' gives 'Doors', which matches a stored 'DoorsTF';
				// that entry is then re-added under 'DoorsTT' with the families castList returns.
				string name = category.Remove(category.Length - 2, 2);
				for (int k = 0; k < UserOptions.tempFileState.Count; k++)
				{
					string key = UserOptions.tempFileState.Keys[k];
					if (key == name + "TF" || key == name + "TT" || key == name + "FF")
					{
						List<string> families = castList(UserOptions.tempFileState.Values[k], CategoriesWithFamilies.Values[i]);
						// RemoveAt shifts later indexes and the SortedList re-sorts the new key,
						// so the inner loop stops right after the swap. Loaded categories with no
						// matching key are left out.
						UserOptions.tempFileState.RemoveAt(k);
						UserOptions.tempFileState.Add(category, families);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Saves UserOptions.CategoriesFamiliesList: the mode before the first comma of line 1
		/// (read by UserOptions.getFileMode), then one "key,lod" line per entry.
		/// </summary>
		public void writeCategoryFamilyFile(string filePath)
		{
			List<string> fileList = new List<string>();
			// The trailing comma leaves the mode as the text before the first comma. Example: mode
			// FAMILY and entry '###Doors###TF' at 0 give the lines 'FAMILY,' and
			// '###Doors###TF,0'.
			fileList.Add(UserOptions.fileMode + ",");
			for (int i = 0; i < UserOptions.CategoriesFamiliesList.Count; i++)
				fileList.Add(UserOptions.CategoriesFamiliesList.Keys[i] + "," + UserOptions.CategoriesFamiliesList.Values[i]);
			// WriteAllLines replaces any existing file of that name.
			File.WriteAllLines(filePath, fileList);
		}

		// convert the "key,lod" lines written by writeCategoryFamilyFile back to the SortedList
		public void readCategoryFamilyFile(string filePath)
		{
			// The shared list is replaced before the file is read, so it stays empty if the read
			// throws.
			UserOptions.CategoriesFamiliesList = new SortedList<string, int>();
			string[] fileLines = File.ReadAllLines(filePath);
			// Line 1 holds the mode. The LOD follows the last comma, since a name may hold commas.
			for (int i = 1; i < fileLines.Length; i++)
			{
				int comma = fileLines[i].LastIndexOf(",");
				// Example: 'Doors###TF###A, B###TF,2' gives key 'Doors###TF###A, B###TF' with LOD
				// 2. int.Parse throws on a non-number, and Add throws on a repeated key.
				UserOptions.CategoriesFamiliesList.Add(fileLines[i].Substring(0, comma), int.Parse(fileLines[i].Substring(comma + 1)));
			}
		}

        private void optimizationModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both LOD handlers keep LODTEXT and lodValue equal to the track bar; ValueChanged also
        /// covers changes made in code, such as LOD.Value = 0 in Init.
        /// </summary>
        private void LOD_Scroll(object sender, EventArgs e)
        {
            LODTEXT.Text = "" + LOD.Value;
            lodValue = LOD.Value;
        }

        private void LOD_ValueChanged(object sender, EventArgs e)
        {
            LODTEXT.Text = "" + LOD.Value;
            lodValue = LOD.Value;
        }

        /// <summary>
        /// Mirrors the checkbox into the static flag shared with the command; the constructor
        /// resets it to false.
        /// </summary>
        private void LogFileChecker_CheckedChanged(object sender, EventArgs e)
        {
            if (LogFileChecker.Checked == true)
                RevitCommand.Command.LoggerExportingOption = true;
            else
                RevitCommand.Command.LoggerExportingOption = false;
        }


        #region Property Declarations
        private Button btn_BrowseOutputPath;
        private TextBox tb_OutputPath;
        private Label label1;
        private ComboBox cbExtensions;
        private Label label4;
        private CheckBox cbNormalize;
        private CheckBox cbImages;
        private GroupBox groupBox3;
        private TrackBar tb_Quality;
        private Label label3;
        private Button btn_Export;
        private Button btn_Cancel;
        private ComboBox cb_Views;

        private ComboBox cb_Geometry;
        private ComboBox cb_Colors;
        private Label label5;
        
        private ComboBox cbTexturePathOptions;
        private CheckBox cbIncludeParameters;
        private Label label7;
        private Label label6;
        private GroupBox groupBox2;

        private ComboBox cb_RevitLinks;
        private RadioButton MergeButton;
        private RadioButton ExportLinksButton;
        private RadioButton IgnoreButton;
        private GroupBox groupBox1;
        private ComboBox comboBox1;
        private Label label9;

        private ComboBox comboBox6;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private RadioButton Visibile_InViewRadioButton;
        private RadioButton All_ElementsRadioButton;
        private GroupBox groupBox6;
        private RadioButton SharedCoord_RadioButton;
        private RadioButton ProjectInternal_RadioButton;
        private GroupBox groupBox7;
        private ComboBox cb_colors_views;
        private RadioButton ByView_RadioButton;
        private RadioButton ByMaterial_RadioButton;
        /// <summary>
        /// View names passed to Init; the positions in cb_Views and cb_colors_views index into it.
        /// </summary>
        private IList<string> _views;
        private RadioButton ExportLinksInstanceButton;
        private GroupBox groupBox8;
        private Label label8;
        private NumericUpDown compareVolumeValue;
        private RadioButton convertToBB;
        private RadioButton ExportDetails;
        private NumericUpDown triangleNUM;
        private Label label2;
        private GroupBox groupBox9;
        private GroupBox ProjectSimplificationGroubBox;
        private CheckedListBox categoriesCheckedListBox;
        private Label label10;
        private IList<string> _views_and_templates;
        /// <summary>
        /// Static, so it is shared by every instance and kept between dialogs; Init sets it to true
        /// and btn_EditOptimization_Click replaces it with ModelFamiliesForm's value.
        /// </summary>
        public static bool geometryDefaultMode;

		#endregion
        private CheckBox LogFileChecker;
    }
}
