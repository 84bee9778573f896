/*
 * ReadModel writes model text into a fresh temporary folder and reads it back through the host's
 * ModelReader. Run executes the command while a WinForms timer polls every 100 ms for a visible
 * ExportOptionsDialog and hands it to the test's callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GraphicsExporter;

namespace GraphicsExporter.Tests
{
    /// <summary>
    /// Runs the add-in's command as Revit does, on a model written to a temporary file, and plays the
    /// user in the export dialog once it is open.
    /// </summary>
    internal static class CommandRunner
    {
        internal static Document ReadModel(string modelText)
        {
            string folder = Path.Combine(Path.GetTempPath(), "gdx-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "model.txt");
            File.WriteAllText(path, modelText);
            return RevitHost.ModelReader.Read(path);
        }

        internal static Result Run(Document doc, Action<ExportOptionsDialog> user, out string message)
        {
            // A WinForms timer ticks only while a message loop runs on this thread, such as the
            // one a dialog shown inside Execute runs. The timer is stopped before user is called,
            // so the callback runs once.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                ExportOptionsDialog dialog = Application.OpenForms.OfType<ExportOptionsDialog>().FirstOrDefault();
                if (dialog != null && dialog.Visible)
                {
                    timer.Stop();
                    user(dialog);
                }
            };
            timer.Start();
            message = "";
            try
            {
                return new RevitCommand.Command().Execute(RevitHost.ModelReader.CommandData(doc), ref message, new ElementSet());
            }
            finally
            {
                // Disposed even when Execute throws, so a timer from this run cannot fire into a
                // later test's dialog.
                timer.Dispose();
            }
        }
    }
}
