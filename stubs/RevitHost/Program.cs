// Stand-in for the Revit host: does Revit's part for the add-in. It reads a model file into
// documents (see ModelReader) and runs the add-in's external command on the host document.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // RevitHost.exe --custom-export <model file> <output folder>: see CustomExport.
            if (args.Length == 3 && args[0] == "--custom-export")
                return CustomExport.Run(args[1], args[2]);

            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: RevitHost.exe <model file>");
                return 2;
            }

            Document document;
            try
            {
                document = ModelReader.Read(args[0]);
            }
            catch (ModelFormatException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            string message = "";
            Result result = new RevitCommand.Command().Execute(ModelReader.CommandData(document), ref message, new ElementSet());
            Console.WriteLine("Result: " + result);
            if (!string.IsNullOrEmpty(message))
                Console.WriteLine(message);
            return result == Result.Failed ? 1 : 0;
        }
    }
}
