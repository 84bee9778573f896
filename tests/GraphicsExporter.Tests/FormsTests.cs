/*
 * Tests drive the exporter's Windows Forms with xUnit against a document read from text. One test
 * edits UserOptions.CategoriesFamiliesList, saves it through the options dialog and loads it back
 * in a second dialog. The other test edits the Walls row of the category grid and checks how the
 * category and family keys are renamed and given new levels. Both tests change static state (the
 * shared list, the current folder and a static form flag), and they restore the folder and the
 * flag in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using DataExchangeKitAddin;
using GraphicsExporter;
using Xunit;

namespace GraphicsExporter.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Three semicolon-separated lines, two in the Walls category and one in Floors, which
        /// CommandRunner.ReadModel turns into the test document.
        /// </summary>
        const string Model =
            "Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n" +
            "Walls;Thick Wall;Brick;180,60,40;0,9,0;10,10,3\n" +
            "Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;10,10,0\n";

        /// <summary>
        /// Passes an empty list and then a single "{3D}" entry to each Init list, and shows the
        /// dialog modelessly so the call returns and the test keeps control.
        /// </summary>
        static ExportOptionsDialog Open(Document doc)
        {
            ExportOptionsDialog dialog = new ExportOptionsDialog(doc, new List<string>());
            dialog.Init(new List<string> { "{3D}" }, new List<string> { "{3D}" }, "{3D}");
            dialog.Show();
            return dialog;
        }

        [Fact]
        public void A_saved_option_set_loads_back()
        {
            Document doc = CommandRunner.ReadModel(Model);
            // A unique temp folder for each run keeps option files from other runs out of the
            // combo box items checked later.
            string folder = Path.Combine(Path.GetTempPath(), "gdx-forms-" + Guid.NewGuid().ToString("N"));
            string cwd = Directory.GetCurrentDirectory();
            // The options folder is a relative path here, so it is made in a fresh folder.
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            try
            {
                SortedList<string, int> saved;
                using (ExportOptionsDialog dialog = Open(doc))
                {
                    // These edits make the list differ from what a fresh dialog sets: the Walls
                    // category key turns its second flag to T with level 7, and the Floors family
                    // gets level 3.
                    UserOptions.CategoriesFamiliesList.Remove("###Walls###TF");
                    UserOptions.CategoriesFamiliesList.Add("###Walls###TT", 7);
                    UserOptions.CategoriesFamiliesList["Floors###TF###Generic 300mm###TF"] = 3;
                    // A copy is needed because the dialog goes on changing the shared list after
                    // this.
                    saved = new SortedList<string, int>(UserOptions.CategoriesFamiliesList);
                    ((CheckBox)dialog.Controls.Find("saveOPtionsChecker", true)[0]).Checked = true;
                    ((Button)dialog.AcceptButton).PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }

                using (ExportOptionsDialog dialog = Open(doc))
                {
                    ComboBox loadFrom = (ComboBox)dialog.Controls.Find("savedOptionsFileName", true)[0];
                    // The saved file is listed as "setting options" after "None", and opening the
                    // dialog has replaced the edited list.
                    Assert.Equal(new object[] { "None", "setting options" }, loadFrom.Items.Cast<object>().ToArray());
                    Assert.NotEqual(saved, UserOptions.CategoriesFamiliesList);

                    // Picking the saved entry reloads the list and records the file name.
                    loadFrom.SelectedIndex = 1;
                    Assert.Equal(saved, UserOptions.CategoriesFamiliesList);
                    Assert.Equal("setting options", UserOptions.optionFileName);
                }
            }
            finally
            {
                // The working folder is restored first so the temp folder is no longer the current
                // directory when it is deleted.
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Takes alternating key and level arguments; an odd count makes the last index read fail,
        /// and a repeated key makes SortedList.Add throw.
        /// </summary>
        static SortedList<string, int> Keys(params object[] keysAndLods)
        {
            SortedList<string, int> list = new SortedList<string, int>();
            for (int i = 0; i < keysAndLods.Length; i += 2)
                list.Add((string)keysAndLods[i], (int)keysAndLods[i + 1]);
            return list;
        }

        [Fact]
        public void A_category_edit_rewrites_the_category_and_family_keys()
        {
            UserOptions.CategoriesFamiliesList = Keys(
                "###Floors###TF", 0, "Floors###TF###Generic 300mm###TF", 0,
                "###Walls###TF", 0, "Walls###TF###Basic Wall###TF", 0, "Walls###TF###Thick Wall###FF", 2);
            // This is a static flag, so it is set back to true in finally for the tests that
            // follow.
            ModelFamiliesForm.geometryDefaultMode = false;
            try
            {
                using (ModelFamiliesForm form = new ModelFamiliesForm())
                {
                    form.Show();
                    DataGridView grid = (DataGridView)form.Controls["Category_DataGridView"];
                    // Row 1 is Walls.

                    grid.Rows[1].Cells[2].Value = true;
                    // Checking cell 2 turns the second flag of the category key and of Basic
                    // Wall's last pair to T; Thick Wall's FF and the TF inside both family keys
                    // stay unchanged.
                    Assert.Equal(Keys(
                        "###Floors###TF", 0, "Floors###TF###Generic 300mm###TF", 0,
                        "###Walls###TT", 0, "Walls###TF###Basic Wall###TT", 0, "Walls###TF###Thick Wall###FF", 2), UserOptions.CategoriesFamiliesList);

                    // The level typed as text goes to the category key and to every Walls family
                    // key, Thick Wall included.
                    grid.Rows[1].Cells[3].Value = "5";
                    Assert.Equal(Keys(
                        "###Floors###TF", 0, "Floors###TF###Generic 300mm###TF", 0,
                        "###Walls###TT", 5, "Walls###TF###Basic Wall###TT", 5, "Walls###TF###Thick Wall###FF", 5), UserOptions.CategoriesFamiliesList);

                    // Clearing cell 1 turns the category key and Basic Wall's last pair to FF, and
                    // the levels stay 5.
                    grid.Rows[1].Cells[1].Value = false;
                    Assert.Equal(Keys(
                        "###Floors###TF", 0, "Floors###TF###Generic 300mm###TF", 0,
                        "###Walls###FF", 5, "Walls###TF###Basic Wall###FF", 5, "Walls###TF###Thick Wall###FF", 5), UserOptions.CategoriesFamiliesList);
                }
            }
            finally
            {
                ModelFamiliesForm.geometryDefaultMode = true;
            }
        }
    }
}
