/*
 * Holds export options in static lists that every instance shares, and reads option file names and
 * a mode value from disk. The constructor that takes a bool replaces the three form lists with
 * empty ones whatever the argument is, so it has to run before any code adds to them. The
 * parameterless constructor leaves every field as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;


namespace DataExchangeKitAddin
{
    public class UserOptions
    {
        #region MyFields

        public static bool ReadFromTemp = false;
        public static string optionFileName;
        public static System.Collections.Generic.SortedList<String, List<String>> tempFileState;
        public static System.Collections.Generic.SortedList<String, String> levelOfDetails;
        // Family categories section
        public static System.Collections.Generic.SortedList<String, int> CategoriesFamiliesList;
        public static List<string> FormCategoriesNames;
        public static System.Collections.Generic.List<bool> FormExport;
        public static System.Collections.Generic.List<bool> FormBoundingBox;

        public static List<string> optionsCategoriesNames;
        public static List<bool> optionsExport;
        public static List<bool> optionsBoundingBox;

        #endregion

        #region Constructors
        
        public UserOptions([MarshalAs(UnmanagedType.U1)] bool write)
        {
            FormCategoriesNames = new List<string>();
            FormExport = new System.Collections.Generic.List<bool>();
            FormBoundingBox = new List<bool>();

        }

        public UserOptions()
        {
        }
        #endregion

        #region public methods
        public string[] GetFilesNames()
        {
            // Returns the full path of each file in a fixed folder, and Directory.GetFiles throws
            // if that folder does not exist.
            var files = System.IO.Directory.GetFiles(@"C:\DorbeVel\RevitTools\2017\DorbeVelBIMExporter\categoriesOptions");
            return files;

        }

        public static string fileMode;

        /// <summary>
        /// Reads only the first line of the file and sets fileMode to the text before its first
        /// comma, so "full,2" gives "full". A missing or empty file leaves fileMode unchanged.
        /// </summary>
        public void getFileMode(string filePath)
        {
            if (File.Exists(filePath))
            {
                var lines = File.ReadAllLines(filePath);
                if (lines.Length > 0)
                {
                    string[] split = lines[0].Split(new Char[] { ',' });
                    fileMode = split[0];

                }

            }
        }

        #endregion


    }
}
