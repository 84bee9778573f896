/*
 * Tests the category option dialog on a grid of Doors, Floors and Walls, where column 1 of a row
 * ticks export and column 2 the bounding box. OK must leave only the exported rows in the static
 * categories map, each mapped to its bounding-box tick. Unticking export must clear and lock the
 * bounding-box cell, and ticking it again must unlock it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DataExchangeKitAddin;
using GraphicsExporter;
using Xunit;

namespace GraphicsExporter.Tests
{
    public class CategoryOptionDialogTests
    {
        static categoryOptionDialog Open(out DataGridView grid)
        {
            // Reset before each dialog is built, so every test starts from the same shared state.
            UserOptions.FormCategoriesNames = null;
            categoryOptionDialog dialog = new categoryOptionDialog(new List<string> { "Doors", "Floors", "Walls" });
            dialog.Show();
            grid = (DataGridView)dialog.Controls["Category_DataGridView"];
            return dialog;
        }

        [Fact]
        public void Ok_gives_the_exported_categories_with_their_bounding_boxes()
        {
            DataGridView grid;
            using (categoryOptionDialog dialog = Open(out grid))
            {
                grid.Rows[1].Cells[2].Value = true;
                grid.Rows[2].Cells[1].Value = false;
                ((Button)dialog.Controls["OK_Button"]).PerformClick();
            }

            // categories is static, so it can be read after the dialog is disposed. Walls is gone
            // because its export tick was cleared, and Floors maps to true from its bounding-box
            // tick.
            Assert.Equal(new[] { "Doors", "Floors" }, categoryOptionDialog.categories.Keys.ToArray());
            Assert.Equal(new[] { false, true }, categoryOptionDialog.categories.Values.ToArray());
        }

        [Fact]
        public void Unticking_export_clears_and_locks_the_bounding_box()
        {
            DataGridView grid;
            using (categoryOptionDialog dialog = Open(out grid))
            {
                grid.Rows[2].Cells[2].Value = true;
                grid.Rows[2].Cells[1].Value = false;

                Assert.Equal(false, grid.Rows[2].Cells[2].Value);
                Assert.True(grid.Rows[2].Cells[2].ReadOnly);

                grid.Rows[2].Cells[1].Value = true;
                Assert.False(grid.Rows[2].Cells[2].ReadOnly);
            }
        }
    }
}
