// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): the document held in memory,
// the application that has the open documents, and Revit links (link types, link instances, paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private readonly DocumentSet documents = new DocumentSet();
        internal int nextElementId = 1;

        public Application() { }

        public string VersionNumber => "2017";

        // The host document first, then linked documents, in the order they were opened.
        public DocumentSet Documents => documents;

        // The non-empty appearance assets of the open documents' appearance asset elements.
        public AssetSet get_Assets(AssetType assetType)
        {
            List<Asset> assets = new List<Asset>();
            foreach (Document document in documents)
                foreach (Element element in document.Elements)
                    if (element is AppearanceAssetElement appearance && appearance.GetRenderingAsset().Size > 0)
                        assets.Add(appearance.GetRenderingAsset());
            return new AssetSet(assets);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private readonly List<Element> order = new List<Element>();

        // A document opened in the given application from the given file.
        public Document(Autodesk.Revit.ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            application.Documents.Insert(this);
        }

        public string PathName { get; }
        public string Title => Path.GetFileNameWithoutExtension(PathName);
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public View ActiveView { get; set; }

        // Adds an element to the document and gives it the next free id. Ids are drawn from the
        // application, so a host and a linked document do not share one (Revit's sparse ids rarely do).
        public ElementId AddElement(Element element)
        {
            if (element.Document != null)
                throw new InvalidOperationException("The element is already in a document.");
            element.Id = new ElementId(Application.nextElementId++);
            element.Document = this;
            if (element.Category == null && (element is RevitLinkInstance || element is RevitLinkType))
                element.Category = Category.GetCategory(this, BuiltInCategory.OST_RvtLinks);
            elements.Add(element.Id, element);
            order.Add(element);
            return element.Id;
        }

        public Element GetElement(ElementId id)
        {
            if (id == null) return null;
            elements.TryGetValue(id, out Element element);
            return element;
        }

        // As Revit: only a loadable family that has its own document can be opened for editing.
        public Document EditFamily(Family loadedFamily)
        {
            if (loadedFamily == null)
                throw new ArgumentNullException(nameof(loadedFamily));
            if (loadedFamily.FamilyDocument == null)
                throw new ArgumentException("The family is not editable.", nameof(loadedFamily));
            return loadedFamily.FamilyDocument;
        }

        // As Revit: the document leaves the application's open documents; nothing is saved here.
        public bool Close(bool saveModified) => Application.Documents.Remove(this);

        internal IList<Element> Elements => order;
        internal Dictionary<BuiltInCategory, Category> Categories { get; } = new Dictionary<BuiltInCategory, Category>();
    }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public DocumentSet() { }

        public bool Insert(Document document)
        {
            if (documents.Contains(document)) return false;
            documents.Add(document);
            return true;
        }
        internal bool Remove(Document document) => documents.Remove(document);
        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    public class ModelPath
    {
        internal ModelPath(string path) { Path = path; }

        internal string Path { get; }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }

    public class ExternalFileReference
    {
        private readonly string path;

        internal ExternalFileReference(string path) { this.path = path; }

        public ModelPath GetAbsolutePath() => new ModelPath(path);
    }

    // The type of a Revit link: which file it loads.
    public class RevitLinkType : ElementType
    {
        public RevitLinkType(string pathName)
        {
            Name = Path.GetFileName(pathName);
            ExternalFileReference = new ExternalFileReference(pathName);
        }
    }

    // One placement of a linked document, moved by its transform.
    public class RevitLinkInstance : Element
    {
        private readonly Document linkDocument;
        private readonly Transform transform;

        public RevitLinkInstance(RevitLinkType linkType, Document linkDocument, Transform transform)
        {
            LinkType = linkType;
            this.linkDocument = linkDocument;
            this.transform = new Transform(transform);
            Name = linkDocument?.Title; // an unloaded link has no document
        }

        public Document GetLinkDocument() => linkDocument;
        public Transform GetTransform() => new Transform(transform);

        internal RevitLinkType LinkType { get; }
    }
}
