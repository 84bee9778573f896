/*
 * Runs the command and the category scan on a model of three walls, two of them of the same type,
 * and one floor. Cancelling the export dialog after typing an output path must give
 * Result.Cancelled and create no file. The scan must list each category once, in sorted order,
 * each with its distinct type names.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Xunit;

namespace GraphicsExporter.Tests
{
    public class CommandTests
    {
        const string Model =
            "Walls;Basic Wall;Brick;180,60,40;0,0,0;10,0.5,3\n" +
            "Walls;Basic Wall;Brick;180,60,40;0,5,0;10,5.5,3\n" +
            "Walls;Thick Wall;Brick;180,60,40;0,9,0;10,10,3\n" +
            "Floors;Generic 300mm;Concrete;128,128,128;0,0,-1;10,10,0\n";

        [Fact]
        public void Cancel_returns_Cancelled_and_writes_nothing()
        {
            // A unique name in the temporary folder, so a file left behind by another run cannot
            // make the File.Exists check fail.
            string fileName = Path.Combine(Path.GetTempPath(), "cancelled-" + System.Guid.NewGuid().ToString("N") + ".gdx");
            string message;
            Result result = CommandRunner.Run(CommandRunner.ReadModel(Model), dialog =>
            {
                dialog.Controls.Find("tb_OutputPath", true)[0].Text = fileName;
                ((Button)dialog.CancelButton).PerformClick();
            }, out message);

            Assert.Equal(Result.Cancelled, result);
            Assert.False(File.Exists(fileName));
        }

        [Fact]
        public void Each_category_is_listed_once_with_its_types()
        {
            // Two walls share Basic Wall, so the list for Walls checks that a repeated type
            // appears once. Floors comes before Walls because the SortedList keys are sorted.
            SortedList<string, List<string>> categories = Module1.getDocumentCategoriesAndFamilies(CommandRunner.ReadModel(Model));

            Assert.Equal(new[] { "Floors", "Walls" }, Module1.getCategoriesNamesFromDocument(categories));
            Assert.Equal(new[] { "Basic Wall", "Thick Wall" }, categories["Walls"]);
            Assert.Equal(new[] { "Generic 300mm" }, categories["Floors"]);
        }
    }
}
