/*
 * Presents a dialog where each category, and each family within a category, gets an Export flag, a
 * Bounding Box flag and an LOD value from 0 to 10. All state lives in the shared keyed list
 * UserOptions.CategoriesFamiliesList. Each key holds a category or family name and two flag
 * letters (T or F), and each value holds the LOD. The left grid lists categories, and selecting
 * one fills the right grid with its families. An edit in either grid is copied to the stored
 * multi-selection and written back by rebuilding keys, and category edits cascade to that
 * category's families. Three boolean guards keep the event handlers from treating the form's own
 * cell and selection changes as user actions.
 */
namespace GraphicsExporter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DataExchangeKitAddin;

    public partial class ModelFamiliesForm : Form
    {
        private System.ComponentModel.Container components = null;
        private Button OK_Button;
        public UserOptions optionFile;
        /// <summary>
        /// Static, so the mode chosen in one form carries over to the next form the constructor
        /// builds; the two radio handlers set it.
        /// </summary>
        public static bool geometryDefaultMode = true;
        private DataGridViewComboBoxColumn LOD;
        private DataGridViewCheckBoxColumn BBox;
        /// <summary>
        /// Row indices of a Ctrl or Shift multi-selection in the category grid; a value edit is
        /// copied to each, and SelectionChanged restores them after a click on a value cell of one
        /// of them.
        /// </summary>
        private List<int> CategorySelectedRowsIndex;
        /// <summary>
        /// Family-grid counterpart of CategorySelectedRowsIndex, used by the family selection and
        /// value handlers.
        /// </summary>
        private List<int> familySelectedRowsIndex;
        /// <summary>
        /// While false, Family_DataGridView_SelectionChanged ignores the changes that
        /// selectFamilyRows makes itself.
        /// </summary>
        private bool changeFamilySelection;
        /// <summary>
        /// While false, Category_DataGridView_SelectionChanged does nothing; selectRows closes it
        /// during its own selecting, and ReleaseResources leaves it closed.
        /// </summary>
        private bool changeSelection;
        /// <summary>
        /// While false, both CellValueChanged handlers return at once; fills and copy loops close
        /// it so that cells they set are not taken for user edits.
        /// </summary>
        private bool changeFamilyValue;
        /// <summary>
        /// Category whose families the family grid shows; fillFamily_DataGridView sets it only when
        /// some family key names that category, and updateFamily and GetLodFamily match keys
        /// against it.
        /// </summary>
        private string currentCategory;
        private RadioButton DefaultGeometry_RadioButton;
        private RadioButton CustomizedGeometry_RadioButton;
        private DataGridView Category_DataGridView;
        private DataGridView Family_DataGridView;
        private DataGridViewTextBoxColumn Caegory;
        private DataGridViewCheckBoxColumn Export;
        private DataGridViewTextBoxColumn Family;
        private DataGridViewCheckBoxColumn ExportFamily;
        private DataGridViewCheckBoxColumn BBoxFamily;
        private DataGridViewComboBoxColumn LODFamily;
        private CheckBox exportAllCategories_CheckBox;
        private CheckBox BBoxAllCategories_CheckBox;
        private Button selectAllCategories_button;
        private Button deselectAllCategories_button;

        /// <summary>
        /// Builds no controls and sets no fields, so the grids, lists and guards that other members
        /// use are set up only by the parameterless constructor.
        /// </summary>
        public ModelFamiliesForm(string s)
        {
        }

        public ModelFamiliesForm()
        {
            optionFile = new UserOptions();
            // All three guards start open so that user edits and clicks are handled.
            changeFamilyValue = true;
            changeSelection = true;
            changeFamilySelection = true;
            CategorySelectedRowsIndex = new List<int>();
            familySelectedRowsIndex = new List<int>();
            InitializeComponent();

            // When the flag is true, InitializeComponent has already checked the default button
            // and nothing changes; checking the customized button raises the CheckedChanged
            // handlers, which also refill the category grid.
            if (geometryDefaultMode == true)
                DefaultGeometry_RadioButton.Checked = true;
            else
                CustomizedGeometry_RadioButton.Checked = true;

            // Runs after the radio state is set, because the fill reads DefaultGeometry_RadioButton
            // to decide whether LOD cells are read-only.
            fillCategory_DataGridView();
        }

        /// <summary>
        /// Disposes the designer components and empties the stored category selection before the
        /// base form disposes the controls.
        /// </summary>
        void ReleaseResources()
        {
            var container = this.components;
            if (container != null)
                ((IDisposable)container).Dispose();
            this.CategorySelectedRowsIndex.Clear();
            // Under Mono the grids clear their selection while they are disposed.
            changeSelection = false;
        }

        /// <summary>
        /// Builds both grids with the columns name, Export, Bounding Box and LOD at indices 0 to 3,
        /// which every handler addresses by position; both LOD combo columns offer only the items
        /// "0" to "10".
        /// </summary>
        private void InitializeComponent()
        {
            var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ModelFamiliesForm));
            this.DefaultGeometry_RadioButton = new System.Windows.Forms.RadioButton();
            this.CustomizedGeometry_RadioButton = new System.Windows.Forms.RadioButton();
            this.Category_DataGridView = new System.Windows.Forms.DataGridView();
            this.Caegory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Export = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.BBox = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.LOD = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Family_DataGridView = new System.Windows.Forms.DataGridView();
            this.Family = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ExportFamily = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.BBoxFamily = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.LODFamily = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.exportAllCategories_CheckBox = new System.Windows.Forms.CheckBox();
            this.BBoxAllCategories_CheckBox = new System.Windows.Forms.CheckBox();
            this.OK_Button = new System.Windows.Forms.Button();
            this.selectAllCategories_button = new System.Windows.Forms.Button();
            this.deselectAllCategories_button = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.Category_DataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Family_DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // DefaultGeometry_RadioButton
            // 
            this.DefaultGeometry_RadioButton.AutoSize = true;
            this.DefaultGeometry_RadioButton.Checked = true;
            this.DefaultGeometry_RadioButton.Location = new System.Drawing.Point(12, 12);
            this.DefaultGeometry_RadioButton.Name = "DefaultGeometry_RadioButton";
            this.DefaultGeometry_RadioButton.Size = new System.Drawing.Size(107, 17);
            this.DefaultGeometry_RadioButton.TabIndex = 0;
            this.DefaultGeometry_RadioButton.TabStop = true;
            this.DefaultGeometry_RadioButton.Text = "Default Geometry";
            this.DefaultGeometry_RadioButton.UseVisualStyleBackColor = true;
            this.DefaultGeometry_RadioButton.CheckedChanged += new System.EventHandler(this.DefaultGeometry_RadioButton_CheckedChanged);
            // 
            // CustomizedGeometry_RadioButton
            // 
            this.CustomizedGeometry_RadioButton.AutoSize = true;
            this.CustomizedGeometry_RadioButton.Location = new System.Drawing.Point(12, 35);
            this.CustomizedGeometry_RadioButton.Name = "CustomizedGeometry_RadioButton";
            this.CustomizedGeometry_RadioButton.Size = new System.Drawing.Size(130, 17);
            this.CustomizedGeometry_RadioButton.TabIndex = 1;
            this.CustomizedGeometry_RadioButton.Text = "Customized Geometry ";
            this.CustomizedGeometry_RadioButton.UseVisualStyleBackColor = true;
            this.CustomizedGeometry_RadioButton.CheckedChanged += new System.EventHandler(this.CustomizedGeometry_RadioButton_CheckedChanged);
            // 
            // Category_DataGridView
            // 
            this.Category_DataGridView.AllowUserToAddRows = false;
            this.Category_DataGridView.AllowUserToDeleteRows = false;
            this.Category_DataGridView.AllowUserToResizeRows = false;
            this.Category_DataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.Category_DataGridView.BackgroundColor = System.Drawing.Color.White;
            this.Category_DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Category_DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Caegory,
            this.Export,
            this.BBox,
            this.LOD});
            this.Category_DataGridView.Location = new System.Drawing.Point(12, 68);
            this.Category_DataGridView.Name = "Category_DataGridView";
            this.Category_DataGridView.RowHeadersVisible = false;
            this.Category_DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Category_DataGridView.Size = new System.Drawing.Size(387, 469);
            this.Category_DataGridView.TabIndex = 7;
            this.Category_DataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellClick);
            this.Category_DataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellContentClick);
            this.Category_DataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellValueChanged);
            this.Category_DataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.Category_DataGridView_CurrentCellDirtyStateChanged);
            this.Category_DataGridView.SelectionChanged += new System.EventHandler(this.Category_DataGridView_SelectionChanged);
            // 
            // Caegory
            // 
            this.Caegory.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Caegory.HeaderText = "Category";
            this.Caegory.Name = "Caegory";
            this.Caegory.ReadOnly = true;
            this.Caegory.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Export
            // 
            this.Export.FillWeight = 66.32826F;
            this.Export.HeaderText = "Export";
            this.Export.Name = "Export";
            this.Export.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Export.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // BBox
            // 
            this.BBox.FillWeight = 66.32826F;
            this.BBox.HeaderText = "Bounding Box";
            this.BBox.Name = "BBox";
            // 
            // LOD
            // 
            this.LOD.FillWeight = 66.32826F;
            this.LOD.HeaderText = "LOD";
            this.LOD.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.LOD.Name = "LOD";
            // 
            // Family_DataGridView
            // 
            this.Family_DataGridView.AllowUserToAddRows = false;
            this.Family_DataGridView.AllowUserToDeleteRows = false;
            this.Family_DataGridView.AllowUserToResizeRows = false;
            this.Family_DataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.Family_DataGridView.BackgroundColor = System.Drawing.Color.White;
            this.Family_DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Family_DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Family,
            this.ExportFamily,
            this.BBoxFamily,
            this.LODFamily});
            this.Family_DataGridView.Location = new System.Drawing.Point(405, 68);
            this.Family_DataGridView.Name = "Family_DataGridView";
            this.Family_DataGridView.RowHeadersVisible = false;
            this.Family_DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Family_DataGridView.Size = new System.Drawing.Size(402, 469);
            this.Family_DataGridView.TabIndex = 8;
            this.Family_DataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Family_DataGridView_CellClick);
            this.Family_DataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Family_DataGridView_CellContentClick);
            this.Family_DataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.Family_DataGridView_CellValueChanged);
            this.Family_DataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.Family_DataGridView_CurrentCellDirtyStateChanged);
            this.Family_DataGridView.SelectionChanged += new System.EventHandler(this.Family_DataGridView_SelectionChanged);
            // 
            // Family
            // 
            this.Family.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Family.HeaderText = "Family";
            this.Family.Name = "Family";
            this.Family.ReadOnly = true;
            this.Family.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ExportFamily
            // 
            this.ExportFamily.HeaderText = "Export";
            this.ExportFamily.Name = "ExportFamily";
            // 
            // BBoxFamily
            // 
            this.BBoxFamily.HeaderText = "Bounding Box";
            this.BBoxFamily.Name = "BBoxFamily";
            // 
            // LODFamily
            // 
            this.LODFamily.HeaderText = "LOD";
            this.LODFamily.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.LODFamily.Name = "LODFamily";
            // 
            // exportAllCategories_CheckBox
            // 
            this.exportAllCategories_CheckBox.AutoSize = true;
            this.exportAllCategories_CheckBox.Checked = true;
            this.exportAllCategories_CheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.exportAllCategories_CheckBox.Location = new System.Drawing.Point(149, 561);
            this.exportAllCategories_CheckBox.Name = "exportAllCategories_CheckBox";
            this.exportAllCategories_CheckBox.Size = new System.Drawing.Size(71, 17);
            this.exportAllCategories_CheckBox.TabIndex = 9;
            this.exportAllCategories_CheckBox.Text = "Check All";
            this.exportAllCategories_CheckBox.UseVisualStyleBackColor = true;
            this.exportAllCategories_CheckBox.CheckedChanged += new System.EventHandler(this.exportAllCategories_CheckBox_CheckedChanged);
            // 
            // BBoxAllCategories_CheckBox
            // 
            this.BBoxAllCategories_CheckBox.AutoSize = true;
            this.BBoxAllCategories_CheckBox.Location = new System.Drawing.Point(246, 561);
            this.BBoxAllCategories_CheckBox.Name = "BBoxAllCategories_CheckBox";
            this.BBoxAllCategories_CheckBox.Size = new System.Drawing.Size(71, 17);
            this.BBoxAllCategories_CheckBox.TabIndex = 10;
            this.BBoxAllCategories_CheckBox.Text = "Check All";
            this.BBoxAllCategories_CheckBox.UseVisualStyleBackColor = true;
            this.BBoxAllCategories_CheckBox.CheckedChanged += new System.EventHandler(this.BBoxAllCategories_CheckBox_CheckedChanged);
            // 
            // OK_Button
            // 
            this.OK_Button.Location = new System.Drawing.Point(727, 584);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new System.Drawing.Size(75, 23);
            this.OK_Button.TabIndex = 11;
            this.OK_Button.Text = "OK";
            this.OK_Button.UseVisualStyleBackColor = true;
            this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
            // 
            // selectAllCategories_button
            // 
            this.selectAllCategories_button.Location = new System.Drawing.Point(12, 557);
            this.selectAllCategories_button.Name = "selectAllCategories_button";
            this.selectAllCategories_button.Size = new System.Drawing.Size(75, 23);
            this.selectAllCategories_button.TabIndex = 12;
            this.selectAllCategories_button.Text = "Select All";
            this.selectAllCategories_button.UseVisualStyleBackColor = true;
            this.selectAllCategories_button.Click += new System.EventHandler(this.selectAllCategories_button_Click);
            // 
            // deselectAllCategories_button
            // 
            this.deselectAllCategories_button.Location = new System.Drawing.Point(12, 586);
            this.deselectAllCategories_button.Name = "deselectAllCategories_button";
            this.deselectAllCategories_button.Size = new System.Drawing.Size(75, 23);
            this.deselectAllCategories_button.TabIndex = 13;
            this.deselectAllCategories_button.Text = "Deselect All";
            this.deselectAllCategories_button.UseVisualStyleBackColor = true;
            this.deselectAllCategories_button.Click += new System.EventHandler(this.deselectAllCategories_button_Click);
            // 
            // ModelFamiliesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(819, 615);
            this.Controls.Add(this.deselectAllCategories_button);
            this.Controls.Add(this.selectAllCategories_button);
            this.Controls.Add(this.OK_Button);
            this.Controls.Add(this.BBoxAllCategories_CheckBox);
            this.Controls.Add(this.exportAllCategories_CheckBox);
            this.Controls.Add(this.Family_DataGridView);
            this.Controls.Add(this.Category_DataGridView);
            this.Controls.Add(this.CustomizedGeometry_RadioButton);
            this.Controls.Add(this.DefaultGeometry_RadioButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(componentResourceManager.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(876, 719);
            this.MinimizeBox = false;
            this.Name = "ModelFamiliesForm";
            this.ShowInTaskbar = false;
            this.Text = "Geometry Filtering and Optimization";
            ((System.ComponentModel.ISupportInitialize)(this.Category_DataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Family_DataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Rebuilds the category grid from the keys that start with "###", clearing the family
        /// grid, both stored selections and currentCategory first.
        /// </summary>
        private void fillCategory_DataGridView()
        {
            // Cells set here are not edits, so the value handlers are held off until the end.
            var valueFlag = changeFamilyValue;
            changeFamilyValue = false;
            currentCategory = "";
            CategorySelectedRowsIndex.Clear();
            familySelectedRowsIndex.Clear();
            Family_DataGridView.Rows.Clear();
            Category_DataGridView.Rows.Clear();
            string[] strArray;
            int index;

            var index1 = 0;
            for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
            {
                var key = UserOptions.CategoriesFamiliesList.Keys[index];
                // Only category keys carry the "###" prefix; family keys start with the category
                // name.
                if (key.Substring(0, 3) == "###")
                {
                    var str = key.Remove(0, 3);
                    var chArray = "###".ToCharArray();
                    // Splitting on the single character '#' turns "Walls###TF" into "Walls", "",
                    // "", "TF", so index 0 is the name and index 3 holds the export and bounding
                    // box letters.
                    strArray = str.Split(chArray);
                    if (strArray[3] == "TT")
                        Category_DataGridView.Rows.Add(strArray[0], true, true);
                    else if (strArray[3] == "TF")
                        Category_DataGridView.Rows.Add(strArray[0], true, false);
                    else if (strArray[3] == "FF")
                        Category_DataGridView.Rows.Add(strArray[0], false, false);
                    // In default mode the LOD cell stays empty and locked.
                    if (DefaultGeometry_RadioButton.Checked)
                    {
                        var cell = (DataGridViewComboBoxCell)Category_DataGridView.Rows[index].Cells[3];
                        cell.FlatStyle = FlatStyle.Flat;
                        cell.ReadOnly = true;
                    }
                    else
                    {
                        // The value stored under a category key is its LOD.
                        var lodIndex = UserOptions.CategoriesFamiliesList.Values[index];
                        var dataGridViewCell = (DataGridViewComboBoxCell)Category_DataGridView.Rows[index1].Cells[3];
                        dataGridViewCell.FlatStyle = FlatStyle.Flat;
                        dataGridViewCell.ReadOnly = false;
                        // Only exported categories show their LOD; others leave the cell empty.
                        if (Category_DataGridView.Rows[index1].Cells[1].Value.ToString() == "True")
                        {
                            var text = "" + lodIndex;
                            // The uint cast turns negatives into huge numbers (-1 becomes
                            // 4294967295), so only 0 to 10 pass, matching the combo's items; any
                            // other value leaves the cell empty.
                            if ((uint)lodIndex <= 10)
                                dataGridViewCell.Value = text;
                        }
                    }

                    // index1 counts added category rows, while index counts every key in the list.
                    ++index1;
                }
            }

            // Restores the guard as it was found rather than forcing it open.
            changeFamilyValue = valueFlag;
        }

        /// <summary>
        /// Selects the given category rows while the guard is closed, so the selection handler does
        /// not react to its own selecting.
        /// </summary>
        private void selectRows(List<int> rows)
        {
            int index;
            for (index = 0; index < rows.Count; ++index)
            {
                changeSelection = false;
                Category_DataGridView.Rows[rows[index]].Selected = true;
            }

            changeSelection = true;
        }

        private void selectFamilyRows(List<int> rows)
        {
            int index;
            for (index = 0; index < rows.Count; ++index)
            {
                changeFamilySelection = false;
                Family_DataGridView.Rows[rows[index]].Selected = true;
            }

            changeFamilySelection = true;
        }

        /// <summary>
        /// Lists the families of one category with their flags and LOD, and locks cells that depend
        /// on Export being set.
        /// </summary>
        private void fillFamily_DataGridView(string categoryName)
        {
            var valueFlag = changeFamilyValue;
            changeFamilyValue = false;
            Family_DataGridView.Rows.Clear();
            int lod;
            var index1 = 0;
            for (var index2 = 0; index2 < UserOptions.CategoriesFamiliesList.Count; ++index2)
            {
                if (UserOptions.CategoriesFamiliesList.Keys[index2].Substring(0, 3) != "###")
                {
                    var chArray = "###".ToCharArray();
                    // A family key such as "Walls###X###Basic###TT" splits on '#' into ten parts:
                    // the category at 0, a part at 3 that rewrites keep unchanged, the family name
                    // at 6 and the flag letters at 9.
                    var strArray = UserOptions.CategoriesFamiliesList.Keys[index2].Split(chArray);
                    if (strArray[0] == categoryName)
                    {
                        currentCategory = categoryName;
                        // Keys with an empty family part produce no row but still set
                        // currentCategory.
                        if (!(strArray[6] == ""))
                        {
                            bool export;
                            bool boundingBox;
                            // Any letters other than TF or TT are shown as not exported.
                            if (strArray[9] == "TF")
                            {
                                export = true;
                                boundingBox = false;
                            }
                            else if (strArray[9] == "TT")
                            {
                                export = true;
                                boundingBox = true;
                            }
                            else
                            {
                                export = false;
                                boundingBox = false;
                            }

                            Family_DataGridView.Rows.Add(strArray[6], export, boundingBox);
                            // A family that is not exported gets its bounding box cleared, locked
                            // and greyed.
                            if (!export)
                            {
                                var dataGridViewCell = (DataGridViewCheckBoxCell)Family_DataGridView.Rows[index1].Cells[2];
                                dataGridViewCell.Value = false;
                                dataGridViewCell.FlatStyle = FlatStyle.Flat;
                                dataGridViewCell.ReadOnly = true;
                                dataGridViewCell.Style.ForeColor = Color.DarkGray;
                            }
                            else
                            {
                                var cell = (DataGridViewCheckBoxCell)Family_DataGridView.Rows[index1].Cells[2];
                                cell.FlatStyle = FlatStyle.Standard;
                                cell.Style.ForeColor = Color.White;
                                cell.ReadOnly = false;
                            }

                            lod = UserOptions.CategoriesFamiliesList.Values[index2];
                            // A stored LOD of -1 is shown as 0.
                            if (lod == -1)
                                lod = 0;
                            var text = "" + lod;
                            if (DefaultGeometry_RadioButton.Checked)
                            {
                                var cell = (DataGridViewComboBoxCell)Family_DataGridView.Rows[index1].Cells[3];
                                cell.FlatStyle = FlatStyle.Flat;
                                cell.ReadOnly = true;
                            }
                            else
                            {
                                var cell = (DataGridViewComboBoxCell)Family_DataGridView.Rows[index1].Cells[3];
                                // In customized mode only exported families get an editable,
                                // filled LOD cell.
                                if (export)
                                {
                                    cell.FlatStyle = FlatStyle.Flat;
                                    cell.ReadOnly = false;
                                    cell.Value = text;
                                }
                                else
                                {
                                    cell.FlatStyle = FlatStyle.Flat;
                                    cell.ReadOnly = true;
                                }
                            }

                            ++index1;
                        }
                    }
                }
            }

            changeFamilyValue = valueFlag;
        }

        /// <summary>
        /// Cascades a category change to every family key of that category with a non-empty family
        /// part; changedColumn 1, 2 and 3 are grid columns, -1 comes from the Export "Check All"
        /// and -2 from the Bounding Box one.
        /// </summary>
        private void updateFAmiliesFromCategory(
          string categoryName,
          bool exportCategory,
          bool BBox,
          int lod,
          int changedColumn)
        {
            changeFamilyValue = false;
            int index;
            for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
            {
                if (UserOptions.CategoriesFamiliesList.Keys[index].Substring(0, 3) != "###")
                {
                    var name = UserOptions.CategoriesFamiliesList.Keys[index];
                    var chArray = "###".ToCharArray();
                    var strArray = UserOptions.CategoriesFamiliesList.Keys[index].Split(chArray);
                    if (strArray[0] == categoryName && !(strArray[6] == ""))
                    {
                        var str1 = "";
                        var str2 = str1;
                        // An LOD edit sets every family of the category to the category's LOD,
                        // whatever the family's flags.
                        if (changedColumn == 3)
                            UserOptions.CategoriesFamiliesList[name] = lod;
                        else if (changedColumn == 2)
                        {
                            // A Bounding Box edit leaves non-exported ("FF") families alone and
                            // gives the rest the category's letters; for example, a category at TT
                            // turns family "TF" keys into "TT".
                            if (!(strArray[9] == "FF"))
                            {
                                if (exportCategory)
                                    str2 += "T";
                                else
                                    str2 += "F";
                                if (BBox)
                                    str2 += "T";
                                else
                                    str2 += "F";
                                // The rebuilt key keeps parts 0, 3 and 6, and only the flag
                                // letters change.
                                var str3 = strArray[0] + "###" + strArray[3] + "###" + strArray[6] + "###" + str2;

                                var number = UserOptions.CategoriesFamiliesList.Values[index];
                                // A key can only be changed by removing and re-adding it, so the
                                // value is read first to carry the family's LOD over.
                                UserOptions.CategoriesFamiliesList.RemoveAt(index);
                                UserOptions.CategoriesFamiliesList.Add(str3, number);
                            }
                        }
                        else if (changedColumn == 1)
                        {
                            // An Export edit makes every family "FF" when the category is not
                            // exported, and otherwise gives each family "T" plus the category's
                            // bounding box letter.
                            if (!exportCategory)
                                str2 = "FF";
                            else
                            {
                                str2 += "T";
                                if (BBox)
                                    str2 += "T";
                                else
                                    str2 += "F";
                            }

                            var str4 = strArray[0] + "###" + strArray[3] + "###" + strArray[6] + "###" + str2;

                            var number = UserOptions.CategoriesFamiliesList.Values[index];
                            UserOptions.CategoriesFamiliesList.RemoveAt(index);
                            UserOptions.CategoriesFamiliesList.Add(str4, number);
                        }
                        else if (changedColumn == -1)
                        {
                            // Export "Check All" gives the same letters as an Export edit.
                            var str5 = !exportCategory ? "FF" : (!BBox ? "TF" : "TT");

                            var str6 = strArray[0] + "###" + strArray[3] + "###" + strArray[6] + "###" + str5;

                            var number = UserOptions.CategoriesFamiliesList.Values[index];
                            UserOptions.CategoriesFamiliesList.RemoveAt(index);
                            UserOptions.CategoriesFamiliesList.Add(str6, number);
                        }
                        else if (changedColumn == -2)
                        {
                            // str2 stays empty only when the category is not exported but has a
                            // bounding box, which updateCategory never passes because it clears
                            // BBox first; in that case the key is left as it is.
                            if (!exportCategory)
                            {
                                if (!BBox)
                                    str2 = "FF";
                            }
                            else if (exportCategory && !BBox)
                                str2 = "TF";
                            else if (exportCategory && BBox)
                                str2 = "TT";

                            if (str2 != str1)
                            {
                                var str7 = strArray[0] + "###" + strArray[3] + "###" + strArray[6] + "###" + str2;

                                var number = UserOptions.CategoriesFamiliesList.Values[index];
                                UserOptions.CategoriesFamiliesList.RemoveAt(index);
                                UserOptions.CategoriesFamiliesList.Add(str7, number);
                            }
                        }
                    }
                }
            }

            // Set open rather than restored, so the guard is open after every call.
            changeFamilyValue = true;
        }

        /// <summary>
        /// Rewrites the flag letters of the named family in currentCategory and stores the given
        /// LOD as its value; when export is false the letters are "FF" whatever BBox says.
        /// </summary>
        private void updateFamily(string familyName, bool exportfamily, bool BBox, int lod)
        {
            int index;
            for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
            {
                if (UserOptions.CategoriesFamiliesList.Keys[index].Substring(0, 3) != "###")
                {
                    var chArray = "###".ToCharArray();
                    var strArray = UserOptions.CategoriesFamiliesList.Keys[index].Split(chArray);
                    if (strArray[0] == currentCategory && strArray[6] == familyName)
                    {
                        var str1 = "";
                        if (!exportfamily)
                            str1 = "FF";
                        else
                        {
                            str1 += "T";
                            if (BBox)
                                str1 += "T";
                            else
                                str1 += "F";
                        }

                        var str2 = strArray[0] + "###" + strArray[3] + "###" + strArray[6] + "###" + str1;

                        UserOptions.CategoriesFamiliesList.RemoveAt(index);
                        UserOptions.CategoriesFamiliesList.Add(str2, lod);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites one category key with new flags and LOD, then cascades the change to its
        /// families.
        /// </summary>
        private void updateCategory(
          string categoryName,
          bool exportCategory,
          bool BBox,
          int lod,
          int changedColumn)
        {
            // The stored letters are unknown, so the key is tried with TF, then FF, then TT;
            // IndexOfKey returns -1 for a missing key, but the index is used only once a key is
            // found.
            var categoryKey = "###" + categoryName + "###" + "TF";

            int storedLod;
            var found = UserOptions.CategoriesFamiliesList.TryGetValue(categoryKey, out storedLod);

            var keyIndex = UserOptions.CategoriesFamiliesList.IndexOfKey(categoryKey);
            if (!found)
            {
                categoryKey = "###" + categoryName + "###" + "FF";
                found = UserOptions.CategoriesFamiliesList.TryGetValue(categoryKey, out storedLod);

                keyIndex = UserOptions.CategoriesFamiliesList.IndexOfKey(categoryKey);
                if (!found)
                {
                    categoryKey = "###" + categoryName + "###" + "TT";
                    found = UserOptions.CategoriesFamiliesList.TryGetValue(categoryKey, out storedLod);

                    keyIndex = UserOptions.CategoriesFamiliesList.IndexOfKey(categoryKey);
                }
            }

            // If no key matches, neither the category nor its families change.
            if (found)
            {
                if (!exportCategory)
                    BBox = false;
                categoryKey = "###" + categoryName + "###";
                if (exportCategory)
                    categoryKey += "T";
                else
                    categoryKey += "F";
                if (BBox)
                    categoryKey += "T";
                else
                    categoryKey += "F";
                // -1 keeps the stored LOD; for example, with "###Walls###TF" stored at 2, a call
                // with export and bounding box set and lod -1 stores "###Walls###TT" at 2.
                lod = lod != -1 ? lod : storedLod;
                UserOptions.CategoriesFamiliesList.RemoveAt(keyIndex);
                UserOptions.CategoriesFamiliesList.Add(categoryKey, lod);
                // The cascade receives the adjusted BBox and the LOD actually stored.
                updateFAmiliesFromCategory(categoryName, exportCategory, BBox, lod, changedColumn);
            }
        }

        /// <summary>
        /// Passes the "Check All" export (-1) or bounding box (-2) state of every row to the options.
        /// </summary>
        private void updateAll(int changedColumn)
        {
            // Passes -1 as the LOD, so every category keeps its stored value.
            foreach (DataGridViewRow current in Category_DataGridView.Rows)
                updateCategory(current.Cells[0].Value.ToString(), (bool)current.Cells[1].Value, (bool)current.Cells[2].Value, -1, changedColumn);
            // Refreshes the family grid so that it shows the cascaded flags.
            fillFamily_DataGridView(currentCategory);
        }

        private void Category_DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Copies the edited cell to the other selected rows, styles them as the "Check All" handler
        /// does and passes each row to updateCategory, which rewrites the keys of its families too.
        /// </summary>
        private void Category_DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header events have a row index of -1, and the closed guard marks values that the
            // form set itself.
            if (e.RowIndex < 0 || !changeFamilyValue)
                return;
            // Works on a copy of the stored selection, plus the edited row if that row is not
            // already in it.
            var rows = new List<int>(CategorySelectedRowsIndex);
            if (!rows.Contains(e.RowIndex))
                rows.Add(e.RowIndex);
            changeFamilyValue = false;
            foreach (var index in rows)
            {
                var current = Category_DataGridView.Rows[index];
                // The closed guard keeps these copies from re-entering this handler.
                current.Cells[e.ColumnIndex].Value = Category_DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                setExportStyle(current);
            }

            changeFamilyValue = true;
            foreach (var index in rows)
            {
                var current = Category_DataGridView.Rows[index];
                // -1 keeps the stored LOD; in default mode the LOD cells are locked and empty.
                var lod = DefaultGeometry_RadioButton.Checked || current.Cells[3].Value == null ? -1 : int.Parse(current.Cells[3].Value.ToString());
                // The edited column index becomes changedColumn, so 1, 2 or 3 chooses how
                // updateFAmiliesFromCategory treats the families.
                updateCategory(current.Cells[0].Value.ToString(), (bool)current.Cells[1].Value, (bool)current.Cells[2].Value, lod, e.ColumnIndex);
            }

            // The "Check All" handlers raise this for every row, so the family grid stays on the
            // category the selection filled it with.
            fillFamily_DataGridView(currentCategory);
        }

        private void Family_DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Copies the edited cell to the other selected family rows, styles them as
        /// fillFamily_DataGridView does and passes each row to updateFamily.
        /// </summary>
        private void Family_DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || !changeFamilyValue)
                return;
            // Same selection rule as the category handler: the stored family selection plus the
            // edited row.
            var rows = new List<int>(familySelectedRowsIndex);
            if (!rows.Contains(e.RowIndex))
                rows.Add(e.RowIndex);
            changeFamilyValue = false;
            foreach (var index in rows)
            {
                var current = Family_DataGridView.Rows[index];
                // Copies the edited value to the row before the row is restyled and read back.
                current.Cells[e.ColumnIndex].Value = Family_DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                setExportStyle(current);
                var name = current.Cells[0].Value.ToString();
                // An empty LOD cell (default mode, or not exported) keeps the stored LOD.
                var lod = current.Cells[3].Value == null ? GetLodFamily(name) : int.Parse(current.Cells[3].Value.ToString());
                // The key is looked up by currentCategory and this name, so the family grid must
                // still show that category.
                updateFamily(name, (bool)current.Cells[1].Value, (bool)current.Cells[2].Value, lod);
            }

            changeFamilyValue = true;
        }

        /// <summary>
        /// A row that is not exported has its bounding box cleared and locked, and in customized
        /// mode its LOD locked too.
        /// </summary>
        private void setExportStyle(DataGridViewRow current)
        {
            // The Export checkbox value of the row decides every step below.
            var export = (bool)current.Cells[1].Value;
            var cell = (DataGridViewCheckBoxCell)current.Cells[2];
            // Clearing the value raises CellValueChanged, so the callers close changeFamilyValue
            // first.
            if (!export)
                cell.Value = false;
            cell.FlatStyle = export ? FlatStyle.Standard : FlatStyle.Flat;
            cell.Style.ForeColor = export ? Color.White : Color.DarkGray;
            cell.ReadOnly = !export;
            // In default mode the LOD cell stays locked whatever the Export value.
            if (!DefaultGeometry_RadioButton.Checked)
                ((DataGridViewComboBoxCell)current.Cells[3]).ReadOnly = !export;
        }

        private void Category_DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a checkbox or combo change at once, so CellValueChanged fires as soon as the
            // value is toggled rather than when focus leaves the cell.
            Category_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Category_DataGridView_CellContentClick(
          object sender,
          DataGridViewCellEventArgs e)
        {
            // A click on a cell's content commits it at once for the same reason.
            Category_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Category_DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Under Mono this also fires with no current cell, and while a row is being added
            // before its values are set.
            if (changeSelection && Category_DataGridView.CurrentCell != null && Category_DataGridView.CurrentRow.Cells[0].Value != null)
            {
                // Fills the family grid for the current row before the selection is worked out.
                fillFamily_DataGridView(Category_DataGridView.Rows[Category_DataGridView.CurrentCell.RowIndex].Cells[0].Value.ToString());
                var intList = new List<int>();
                var num = 0;
                // Gathers distinct selected indices; num always ends equal to intList.Count.
                foreach (DataGridViewRow current in Category_DataGridView.SelectedRows)
                {
                    if (!intList.Contains(current.Index))
                    {
                        intList.Add(current.Index);
                        ++num;
                    }
                }

                if (intList.Count == 1)
                {
                    // With one row selected, a click outside the stored selection or on the name
                    // column drops the stored rows; a click on a value cell of a stored row falls
                    // through and reselects all of them, so the edit that follows is copied to
                    // each.
                    if (!CategorySelectedRowsIndex.Contains(intList[0]) || Category_DataGridView.CurrentCell.ColumnIndex == 0)
                    {
                        CategorySelectedRowsIndex.Clear();
                        return;
                    }
                }

                // Under Mono a plain click on another row passes through a state with both rows
                // selected, so only a Ctrl or Shift selection is kept.
                if (num > 1 && Control.ModifierKeys != Keys.None)
                {
                    CategorySelectedRowsIndex.Clear();
                    foreach (DataGridViewRow current in Category_DataGridView.SelectedRows)
                        CategorySelectedRowsIndex.Add(current.Index);
                }

                // Reselects the stored rows, or nothing when the list is empty.
                selectRows(CategorySelectedRowsIndex);
                intList.Clear();
            }
        }

        private void DefaultGeometry_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio handlers set the mode and refill the grid, because the fill reads the
            // radio state to lock or unlock LOD cells.
            geometryDefaultMode = true;
            fillCategory_DataGridView();
        }

        private void CustomizedGeometry_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            geometryDefaultMode = false;
            fillCategory_DataGridView();
        }

        /// <summary>
        /// Stores every index, so the next value edit is copied to every category.
        /// </summary>
        private void selectAllCategories_button_Click(object sender, EventArgs e)
        {
            var rowCount = Category_DataGridView.RowCount;
            CategorySelectedRowsIndex.Clear();
            for (var index = 0; index < rowCount; ++index)
            {
                Category_DataGridView.Rows[index].Selected = true;
                CategorySelectedRowsIndex.Add(index);
            }
        }

        private void deselectAllCategories_button_Click(object sender, EventArgs e)
        {
            var rowCount = Category_DataGridView.RowCount;
            for (var index = 0; index < rowCount; ++index)
                Category_DataGridView.Rows[index].Selected = false;
            // With the stored list empty, an edit applies only to the edited row.
            CategorySelectedRowsIndex.Clear();
        }

        /// <summary>
        /// Sets Export on every category row, unlocking or clearing and locking the dependent
        /// cells, then writes all rows to the options.
        /// </summary>
        private void exportAllCategories_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var @checked = exportAllCategories_CheckBox.Checked;
            if (@checked)
            {
                foreach (DataGridViewRow current in Category_DataGridView.Rows)
                {
                    ((DataGridViewCheckBoxCell)current.Cells[1]).Value = true;
                    var cell = (DataGridViewCheckBoxCell)current.Cells[2];
                    cell.FlatStyle = FlatStyle.Standard;
                    cell.Style.ForeColor = Color.White;
                    if (cell.ReadOnly)
                        cell.ReadOnly = false;
                    // Only in customized mode does the LOD cell follow the Export state.
                    if (!DefaultGeometry_RadioButton.Checked)
                        ((DataGridViewComboBoxCell)current.Cells[3]).ReadOnly = false;
                }
            }
            else
            {
                foreach (DataGridViewRow current in Category_DataGridView.Rows)
                {
                    ((DataGridViewCheckBoxCell)current.Cells[1]).Value = false;
                    var cell = (DataGridViewCheckBoxCell)current.Cells[2];
                    cell.Value = false;
                    cell.FlatStyle = FlatStyle.Flat;
                    cell.Style.ForeColor = Color.DarkGray;
                    cell.ReadOnly = true;
                    if (!DefaultGeometry_RadioButton.Checked)
                        ((DataGridViewComboBoxCell)current.Cells[3]).ReadOnly = true;
                }
            }

            // -1 makes families "FF" when their category is not exported, and otherwise gives them
            // the category's letters.
            updateAll(-1);
        }

        /// <summary>
        /// Sets Bounding Box on exported category rows only, then writes all rows to the options.
        /// </summary>
        private void BBoxAllCategories_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var @checked = BBoxAllCategories_CheckBox.Checked;
            foreach (DataGridViewRow current in Category_DataGridView.Rows)
            {
                var cell = (DataGridViewCheckBoxCell)current.Cells[1];
                var dataGridViewCell = (DataGridViewCheckBoxCell)current.Cells[2];
                // Rows that are not exported get their bounding box cleared and locked, whatever
                // the checkbox state.
                if (cell.Value.ToString() == "True")
                {
                    dataGridViewCell.FlatStyle = FlatStyle.Standard;
                    dataGridViewCell.Style.ForeColor = Color.White;
                    dataGridViewCell.ReadOnly = false;
                    dataGridViewCell.Value = @checked;
                }
                else
                {
                    dataGridViewCell.Value = false;
                    dataGridViewCell.FlatStyle = FlatStyle.Flat;
                    dataGridViewCell.Style.ForeColor = Color.DarkGray;
                    dataGridViewCell.ReadOnly = true;
                }
            }

            // -2 gives every family the letters of its category, including families that were
            // "FF".
            updateAll(-2);
        }

        /// <summary>
        /// Keeps the family multi-selection by the same rules as the category grid, but does not
        /// refill anything.
        /// </summary>
        private void Family_DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (changeFamilySelection)
            {
                var intList = new List<int>();
                var num = 0;
                foreach (DataGridViewRow current in Family_DataGridView.SelectedRows)
                {
                    if (!intList.Contains(current.Index))
                    {
                        intList.Add(current.Index);
                        ++num;
                    }
                }

                if (intList.Count == 1)
                {
                    // A single-row click outside the stored rows, or on the name column, drops the
                    // stored family selection.
                    if (!familySelectedRowsIndex.Contains(intList[0]) || Family_DataGridView.CurrentCell.ColumnIndex == 0)
                    {
                        familySelectedRowsIndex.Clear();
                        return;
                    }
                }

                // Under Mono a plain click on another row passes through a state with both rows
                // selected, so only a Ctrl or Shift selection is kept.
                if (num > 1 && Control.ModifierKeys != Keys.None)
                {
                    familySelectedRowsIndex.Clear();
                    foreach (DataGridViewRow current in Family_DataGridView.SelectedRows)
                        familySelectedRowsIndex.Add(current.Index);
                }

                selectFamilyRows(familySelectedRowsIndex);
                intList.Clear();
            }
        }

        private void Family_DataGridView_CellContentClick(
          object sender,
          DataGridViewCellEventArgs e)
        {
            // Commits family checkbox and combo edits at once, so CellValueChanged fires on the
            // toggle.
            Family_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Family_DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            Family_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Returns the stored LOD of the named family in currentCategory, which may be -1, or 0
        /// when no key matches.
        /// </summary>
        private int GetLodFamily(string familyName)
        {
            int index;
            for (index = 0; index < UserOptions.CategoriesFamiliesList.Count; ++index)
            {
                if (UserOptions.CategoriesFamiliesList.Keys[index].Substring(0, 3) != "###")
                {
                    var chArray = "###".ToCharArray();
                    var strArray = UserOptions.CategoriesFamiliesList.Keys[index].Split(chArray);
                    if (strArray[0] == currentCategory && strArray[6] == familyName)
                        return UserOptions.CategoriesFamiliesList.Values[index];
                }
            }

            return 0;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            // Each edit has already been written to the shared list, so closing needs no save
            // step.
            Close();
        }

        /// <summary>
        /// The finally block makes sure the base form is disposed even if ReleaseResources throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
