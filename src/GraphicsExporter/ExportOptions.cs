/*
 * Carries the settings for one export as plain read-write properties, each backed by its own
 * private field. No property checks or converts its value. The options held as strings accept any
 * text, including null, and the integers accept any value, including negatives. An unset option
 * keeps the language default: null for strings, 0 for integers, false for booleans and the zero
 * value of FileTypes.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace GraphicsExporter
{
    public class ExportOptions
    {
        private string _exportViewName;
        private string _exportFileName;
        private string _exportExtension;
        private string _exportColorsOption;
        private string _exportGeometryOption;
        private string _exportLinksOption;
        /// <summary>
        /// Unlike the string options, the file type is a FileTypes enum, so it defaults to that
        /// enum's zero value rather than null.
        /// </summary>
        private FileTypes _exportFileType;
        /// <summary>
        /// No range is enforced here; whatever integer is set is returned unchanged.
        /// </summary>
        private int _exportQuality;
        private string _all_Elements;
        private string _element_Coordinates;
        private string _element_Colors;
        /// <summary>
        /// boundingBoxConverter and boundingBoxValue are stored independently; setting one never
        /// changes the other.
        /// </summary>
        private bool _boundingBoxConverter;
        private int _boundingBoxValue;
        private int _triangleNUM;
        /// <summary>
        /// These flags start false until something sets them; nothing in this class derives one
        /// from another or from the string options.
        /// </summary>
        private bool _IsNormalized;
        private bool _IncludeImages;
        private bool _IsRelativeTexturePath;
        private bool _InlcudeParameters;

        public string ViewName
        {
            get { return _exportViewName; }
            set { _exportViewName = value; }
        }

        public string FileName
        {
            get { return _exportFileName; }
            set { _exportFileName = value; }
        }

        public string Extension
        {
            get { return _exportExtension; }
            set { _exportExtension = value; }
        }

        public string ColorsOption
        {
            get { return _exportColorsOption; }
            set { _exportColorsOption = value; }
        }

        public string GeometryOptions
        {
            get { return _exportGeometryOption; }
            set { _exportGeometryOption = value; }
        }

        public string LinksOption
        {
            get { return _exportLinksOption; }
            set { _exportLinksOption = value; }
        }


        public FileTypes FileType
        {
            get { return _exportFileType; }
            set { _exportFileType = value; }
        }

        public int Quality
        {
            get { return _exportQuality; }
            set { _exportQuality = value; }
        }

        public string All_Elements
        {
            get { return _all_Elements; }
            set { _all_Elements = value; }
        }

        public string ElementCoordinates
        {
            get { return _element_Coordinates; }
            set { _element_Coordinates = value; }
        }

        public string ElementColors
        {
            get { return _element_Colors; }
            set { _element_Colors = value; }
        }

        public bool boundingBoxConverter
        {
            get { return _boundingBoxConverter; }
            set { _boundingBoxConverter = value; }
        }

        public int boundingBoxValue
        {
            get { return _boundingBoxValue; }
            set { _boundingBoxValue = value; }
        }

        public int triangleNUM
        {
            get { return _triangleNUM; }
            set { _triangleNUM = value; }
        }

        public bool IsNormalized
        {
            get { return _IsNormalized; }
            set { _IsNormalized = value; }
        }

        public bool IncludeImages
        {
            get { return _IncludeImages; }
            set { _IncludeImages = value; }
        }

        public bool IsRelativeTexturePath
        {
            get { return _IsRelativeTexturePath; }
            set { _IsRelativeTexturePath = value; }
        }


        public bool InlcudeParameters
        {
            get { return _InlcudeParameters; }
            set { _InlcudeParameters = value; }
        }
    }
}
