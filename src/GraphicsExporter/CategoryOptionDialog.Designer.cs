namespace GraphicsExporter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using DataExchangeKitAddin;

    public partial class categoryOptionDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.DataGridViewTextBoxColumn Category;

        private System.Windows.Forms.DataGridViewCheckBoxColumn Export;

        private System.Windows.Forms.DataGridViewCheckBoxColumn boundingBox;

        private System.Windows.Forms.DataGridViewComboBoxColumn LOD;

        public static SortedList<string, bool> categories;

        public string LOD_of_Project;

        public UserOptions gOptionFile;

        private List<int> selectedRowsIndex;

        public bool categoriesOpened;

        private System.Windows.Forms.Button OK_Button;
        private System.Windows.Forms.DataGridView Category_DataGridView;
        private System.Windows.Forms.CheckBox BBCheckAll;
        private System.Windows.Forms.CheckBox exportCheckAll;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(categoryOptionDialog));
            System.Windows.Forms.DataGridViewColumn[] columns;

            OK_Button = new System.Windows.Forms.Button();
            Category_DataGridView = new System.Windows.Forms.DataGridView();
            BBCheckAll = new System.Windows.Forms.CheckBox();
            exportCheckAll = new System.Windows.Forms.CheckBox();
            Category = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Export = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            boundingBox = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            LOD = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.Category_DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // OK_Button
            // 
            this.OK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK_Button.Location = new System.Drawing.Point(497, 648);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new System.Drawing.Size(66, 21);
            this.OK_Button.TabIndex = 0;
            this.OK_Button.Text = "Ok";
            this.OK_Button.UseVisualStyleBackColor = true;
            this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
            // 
            // Category_DataGridView
            // 
            this.Category_DataGridView.AllowUserToAddRows = false;
            this.Category_DataGridView.AllowUserToDeleteRows = false;
            this.Category_DataGridView.AllowUserToResizeColumns = false;
            this.Category_DataGridView.AllowUserToResizeRows = false;
            this.Category_DataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Category_DataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.Category_DataGridView.BackgroundColor = System.Drawing.Color.White;
            this.Category_DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            columns = new System.Windows.Forms.DataGridViewColumn[] {
                    this.Category,
                    this.Export,
                    this.boundingBox,
                    this.LOD};
            this.Category_DataGridView.Columns.AddRange(columns);
            this.Category_DataGridView.Location = new System.Drawing.Point(12, 12);
            this.Category_DataGridView.Name = "Category_DataGridView";
            this.Category_DataGridView.RowHeadersVisible = false;
            this.Category_DataGridView.Size = new System.Drawing.Size(551, 630);
            this.Category_DataGridView.TabIndex = 0;
            this.Category_DataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellClick);
            this.Category_DataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellContentClick);
            this.Category_DataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.Category_DataGridView_CellValueChanged);
            this.Category_DataGridView.SelectionChanged += new System.EventHandler(this.Category_DataGridView_SelectionChanged);
            this.Category_DataGridView.CellStyleContentChanged += new System.Windows.Forms.DataGridViewCellStyleContentChangedEventHandler(this.Category_DataGridView_CellStyleContentChanged);
            this.Category_DataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.Category_DataGridView_CurrentCellDirtyStateChanged);
            // 
            // BBCheckAll
            // 
            this.BBCheckAll.AutoSize = true;
            this.BBCheckAll.Location = new System.Drawing.Point(337, 648);
            this.BBCheckAll.Name = "BBCheckAll";
            this.BBCheckAll.Size = new System.Drawing.Size(71, 17);
            this.BBCheckAll.TabIndex = 1;
            this.BBCheckAll.Text = "Check All";
            this.BBCheckAll.UseVisualStyleBackColor = true;
            this.BBCheckAll.CheckedChanged += new System.EventHandler(this.BBCheckAll_CheckedChanged);
            // 
            // exportCheckAll
            // 
            this.exportCheckAll.AutoSize = true;
            this.exportCheckAll.Checked = true;
            this.exportCheckAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.exportCheckAll.Location = new System.Drawing.Point(201, 648);
            this.exportCheckAll.Name = "exportCheckAll";
            this.exportCheckAll.Size = new System.Drawing.Size(71, 17);
            this.exportCheckAll.TabIndex = 2;
            this.exportCheckAll.Text = "Check All";
            this.exportCheckAll.UseVisualStyleBackColor = true;
            this.exportCheckAll.CheckedChanged += new System.EventHandler(this.exportCheckAll_CheckedChanged);
            // 
            // Category
            // 
            this.Category.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Category.FillWeight = 180F;
            this.Category.HeaderText = "Category";
            this.Category.MinimumWidth = 180;
            this.Category.Name = "Category";
            this.Category.ReadOnly = true;
            this.Category.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Export
            // 
            this.Export.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Export.HeaderText = "Export";
            this.Export.MinimumWidth = 50;
            this.Export.Name = "Export";
            this.Export.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // boundingBox
            // 
            this.boundingBox.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.boundingBox.HeaderText = "bounding Box";
            this.boundingBox.MinimumWidth = 50;
            this.boundingBox.Name = "boundingBox";
            this.boundingBox.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // LOD
            // 
            this.LOD.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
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
            this.LOD.MinimumWidth = 80;
            this.LOD.Name = "LOD";
            // 
            // categoryOptionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 681);
            this.Controls.Add(this.exportCheckAll);
            this.Controls.Add(this.BBCheckAll);
            this.Controls.Add(this.Category_DataGridView);
            this.Controls.Add(this.OK_Button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(591, 719);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(591, 719);
            this.Name = "categoryOptionDialog";
            this.Text = "Geometry Filtering and Optimization";
            ((System.ComponentModel.ISupportInitialize)(this.Category_DataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void Category_DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            this.Category_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Category_DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            this.Category_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            int row = 0;
            UserOptions userOption = new UserOptions(true);
            UserOptions.FormCategoriesNames.Clear();
            UserOptions.FormExport.Clear();
            UserOptions.FormBoundingBox.Clear();
            categoryOptionDialog.categories = new SortedList<string, bool>();
            if (0 < this.Category_DataGridView.Rows.Count)
            {
                do
                {
                    UserOptions.FormCategoriesNames.Add(this.Category_DataGridView.Rows[row].Cells[0].Value.ToString());
                    UserOptions.FormExport.Add((bool)this.Category_DataGridView.Rows[row].Cells[1].Value);
                    UserOptions.FormBoundingBox.Add((bool)this.Category_DataGridView.Rows[row].Cells[2].Value);
                    if (this.Category_DataGridView.Rows[row].Cells[1].Value.ToString() == "True")
                    {
                        categoryOptionDialog.categories.Add(this.Category_DataGridView.Rows[row].Cells[0].Value.ToString(), (bool)this.Category_DataGridView.Rows[row].Cells[2].Value);
                    }
                    row++;

                } while (row < this.Category_DataGridView.Rows.Count);
            }
            this.Close();
        }

        private void savedOptionsFileName_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void exportCheckAll_CheckedChanged(object sender, EventArgs e)
        {
            if (this.exportCheckAll.Checked == true)
            {
                foreach (DataGridViewRow current in this.Category_DataGridView.Rows)
                {
                    DataGridViewCheckBoxCell value = (DataGridViewCheckBoxCell)current.Cells[1];
                    DataGridViewCell value1 = current.Cells[2];
                    DataGridViewCheckBoxCell item = (DataGridViewCheckBoxCell)value1;
                    value.Value = true;
                    item.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
                    item.Style.ForeColor = Color.White;
                    value1.ReadOnly = false;
                }
                return;
            }
            foreach (DataGridViewRow dataGridViewRow in this.Category_DataGridView.Rows)
            {
                DataGridViewCheckBoxCell item1 = (DataGridViewCheckBoxCell)dataGridViewRow.Cells[1];
                DataGridViewCell dataGridViewCell = dataGridViewRow.Cells[2];
                DataGridViewCheckBoxCell value2 = (DataGridViewCheckBoxCell)dataGridViewCell;
                item1.Value = false;
                value2.Value = false;
                value2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                value2.Style.ForeColor = Color.DarkGray;
                dataGridViewCell.ReadOnly = true;
            }
            this.BBCheckAll.Checked = false;
        }

        private void BBCheckAll_CheckedChanged(object sender, EventArgs e)
        {
            if (this.BBCheckAll.Checked == true)
            {
                foreach (DataGridViewRow current in this.Category_DataGridView.Rows)
                {
                    DataGridViewCell value = current.Cells[1];
                    DataGridViewCell dataGridViewCell = current.Cells[2];
                    DataGridViewCheckBoxCell dataGridViewCheckBoxCell = (DataGridViewCheckBoxCell)value;
                    DataGridViewCheckBoxCell dataGridViewCheckBoxCell1 = (DataGridViewCheckBoxCell)dataGridViewCell;
                    if (value.Value.ToString() == "True")
                    {
                        dataGridViewCheckBoxCell1.FlatStyle = FlatStyle.Standard;
                        dataGridViewCheckBoxCell1.Style.ForeColor = Color.White;
                        dataGridViewCell.ReadOnly = false;
                        dataGridViewCell.Value = true;
                    }
                    else
                    {
                        dataGridViewCheckBoxCell1.Value = false;
                        dataGridViewCheckBoxCell1.FlatStyle = FlatStyle.Flat;
                        dataGridViewCheckBoxCell1.Style.ForeColor = Color.DarkGray;
                        dataGridViewCell.ReadOnly = true;
                    }
                }
                return;
            }
            foreach (DataGridViewRow dataGridViewRow in this.Category_DataGridView.Rows)
            {
                DataGridViewCell item = dataGridViewRow.Cells[1];
                DataGridViewCheckBoxCell dataGridViewCheckBoxCell2 = (DataGridViewCheckBoxCell)item;
                DataGridViewCell dataGridViewCell1 = dataGridViewRow.Cells[2];
                DataGridViewCheckBoxCell dataGridViewCheckBoxCell3 = (DataGridViewCheckBoxCell)dataGridViewCell1;
                if (item.Value.ToString() == "True")
                {
                    dataGridViewCheckBoxCell3.FlatStyle = FlatStyle.Standard;
                    dataGridViewCheckBoxCell3.Style.ForeColor = Color.White;
                    dataGridViewCell1.ReadOnly = false;
                    dataGridViewCell1.Value = false;
                }
                else
                {
                    dataGridViewCheckBoxCell3.Value = false;
                    dataGridViewCheckBoxCell3.FlatStyle = FlatStyle.Flat;
                    dataGridViewCheckBoxCell3.Style.ForeColor = Color.DarkGray;
                    dataGridViewCell1.ReadOnly = true;
                }
            }
        }

        private void Category_DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            int i;
            int selectedCellCount = this.Category_DataGridView.GetCellCount(DataGridViewElementStates.Selected);
            int j;
            List<int> selectedRows = new List<int>();
            for (i = 0; i < selectedCellCount; i++)
            {
                if (!selectedRows.Contains(this.Category_DataGridView.SelectedCells[i].RowIndex))
                {
                    selectedRows.Add(this.Category_DataGridView.SelectedCells[i].RowIndex);
                }
            }
            if (selectedRows.Count == 1 && !this.selectedRowsIndex.Contains(selectedRows[0]))
            {
                this.selectedRowsIndex.Clear();
                return;
            }
            if (selectedCellCount > 1)
            {
                this.selectedRowsIndex.Clear();
                for (j = 0; j < selectedCellCount; j++)
                {
                    this.selectedRowsIndex.Add(this.Category_DataGridView.SelectedCells[j].RowIndex);
                }
            }
        }

        private void Category_DataGridView_CellStyleContentChanged(object sender, DataGridViewCellStyleContentChangedEventArgs e)
        {
            this.Category_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }


        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
    }
}
