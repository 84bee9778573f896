// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): what Revit hands an external
// command (RevitAPIUI's Autodesk.Revit.UI) and the transaction attribute a command declares.
using System;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        /// <summary>
        /// Settable here, unlike Revit's read-only ActiveUIDocument.
        /// </summary>
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Autodesk.Revit.DB.Document document) { Document = document; }

        public Autodesk.Revit.DB.Document Document { get; }
        /// <summary>
        /// Read-only here; Revit's UIDocument.ActiveView can also be set to switch views.
        /// </summary>
        public Autodesk.Revit.DB.View ActiveView => Document.ActiveView;
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Automatic = 0,
        Manual = 1,
        ReadOnly = 2,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }
}
