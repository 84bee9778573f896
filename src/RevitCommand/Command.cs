using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GraphicsExporter;

namespace RevitCommand
{
    /// <summary>
    /// The external command Revit runs: it opens the export dialog for the active document and,
    /// on Export, writes the model with the options chosen there.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand
    {
        /// <summary>
        /// Set by the dialog's "Export Log file" checkbox, read after the dialog closes.
        /// </summary>
        public static bool LoggerExportingOption;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;

            // The dialog lists the non-template 3D views by name; its indices point back into views.
            List<View3D> views = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>()
                                                                  .Where(v => !v.IsTemplate).ToList();
            List<string> viewNames = views.Select(v => v.Name).ToList();
            View3D activeView = Module1.GetValid3DView(new FilteredElementCollector(doc).OfClass(typeof(View3D)));
            string activeViewName = activeView == null ? "" : activeView.Name;

            List<string> categories = Module1.getCategoriesNamesFromDocument(Module1.getDocumentCategoriesAndFamilies(doc));

            using (ExportOptionsDialog dlg = new ExportOptionsDialog(doc, categories))
            {
                dlg.Init(viewNames, viewNames, activeViewName);
                if (dlg.ShowDialog(new JtWindowHandle(Process.GetCurrentProcess().MainWindowHandle)) != DialogResult.OK)
                {
                    return Result.Cancelled;
                }

                ExportOptions options = dlg.GetOptions();
                View3D viewElements = dlg.GetSelectedViewIndex() < 0 ? null : views[dlg.GetSelectedViewIndex()];
                View3D viewColor = dlg.GetSelectedView_ColorIndex() < 0 ? null : views[dlg.GetSelectedView_ColorIndex()];
                try
                {
                    using (gdxFileManaged gdx = new gdxFileManaged())
                    {
                        gdx.exportModel(doc, options, viewElements, viewColor, dlg.lodValue,
                                        ExportOptionsDialog.geometryDefaultMode, dlg.categories, LoggerExportingOption);
                    }
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
                return Result.Succeeded;
            }
        }
    }
}
