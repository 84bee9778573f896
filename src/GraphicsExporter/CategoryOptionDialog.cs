namespace GraphicsExporter
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DataExchangeKitAddin;

    public partial class categoryOptionDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// One row per category. Export and bounding box come from the last OK of this dialog
        /// (UserOptions.Form* lists); a category not found there is exported without a bounding
        /// box. The LOD starts at "0".
        /// </summary>
        public categoryOptionDialog(List<string> categoriesNames)
        {
            InitializeComponent();
            selectedRowsIndex = new List<int>();

            foreach (string name in categoriesNames)
            {
                int stored = UserOptions.FormCategoriesNames == null ? -1 : UserOptions.FormCategoriesNames.IndexOf(name);
                bool export = stored < 0 || UserOptions.FormExport[stored];
                bool boundingBox = stored >= 0 && UserOptions.FormBoundingBox[stored];
                setExportStyle(Category_DataGridView.Rows[Category_DataGridView.Rows.Add(name, export, boundingBox, "0")]);
            }
        }

        /// <summary>
        /// A click on a row of a multi-row selection keeps the whole selection, so that an edit
        /// applies to every selected row.
        /// </summary>
        private void Category_DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex == 0 || !selectedRowsIndex.Contains(e.RowIndex))
            {
                return;
            }
            foreach (int row in new List<int>(selectedRowsIndex))
            {
                Category_DataGridView.Rows[row].Selected = true;
            }
        }

        /// <summary>
        /// An Export change is copied to the selected rows; a row that is not exported has its
        /// bounding box cleared and locked.
        /// </summary>
        private void Category_DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 1 || changingRows)
            {
                return;
            }
            changingRows = true;
            object export = Category_DataGridView.Rows[e.RowIndex].Cells[1].Value;
            setExportStyle(Category_DataGridView.Rows[e.RowIndex]);
            foreach (int row in selectedRowsIndex)
            {
                Category_DataGridView.Rows[row].Cells[1].Value = export;
                setExportStyle(Category_DataGridView.Rows[row]);
            }
            changingRows = false;
        }

        private void setExportStyle(DataGridViewRow row)
        {
            DataGridViewCheckBoxCell boundingBoxCell = (DataGridViewCheckBoxCell)row.Cells[2];
            if (row.Cells[1].Value.ToString() == "True")
            {
                boundingBoxCell.FlatStyle = FlatStyle.Standard;
                boundingBoxCell.Style.ForeColor = Color.White;
                boundingBoxCell.ReadOnly = false;
                return;
            }
            boundingBoxCell.Value = false;
            boundingBoxCell.FlatStyle = FlatStyle.Flat;
            boundingBoxCell.Style.ForeColor = Color.DarkGray;
            boundingBoxCell.ReadOnly = true;
        }

        private bool changingRows;
    }
}
