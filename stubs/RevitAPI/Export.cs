// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): CustomExporter and the
// IExportContext it drives, with the render nodes and the polymeshes it hands out. Export walks the
// in-memory document the way Revit does and triangulates every face it meets.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction
    {
        Proceed = 0,
        Skip = 1,
    }

    public enum DistributionOfNormals
    {
        AtEachPoint = 0,
        OnePerFace = 1,
        OnEachFacet = 2,
    }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public class ViewNode
    {
        internal ViewNode() { }

        /// <summary>
        /// Revit tessellates faces more or less finely according to the LevelOfDetail the context
        /// sets on this node in OnViewBegin; this stub's Export never reads it and triangulates
        /// each face the same way.
        /// </summary>
        public int LevelOfDetail { get; set; } = -1;
    }

    public class GroupNode
    {
        private readonly Transform transform;

        internal GroupNode(Transform transform) { this.transform = new Transform(transform); }

        public Transform GetTransform() => new Transform(transform);
    }

    public class InstanceNode : GroupNode
    {
        internal InstanceNode(Transform transform) : base(transform) { }
    }

    public class LinkNode : GroupNode
    {
        internal LinkNode(Transform transform) : base(transform) { }
    }

    // Revit's RPC content; the host builds none, so Export meets none.
    public class RPCNode : GroupNode
    {
        internal RPCNode(Transform transform) : base(transform) { }
    }

    // Revit's light; the host builds none, so Export meets none.
    public class LightNode : GroupNode
    {
        internal LightNode(Transform transform) : base(transform) { }
    }

    public class FaceNode
    {
        internal FaceNode() { }
    }

    public class MaterialNode
    {
        internal MaterialNode(ElementId materialId) { MaterialId = materialId; }

        public ElementId MaterialId { get; }
    }

    public class PolymeshFacet
    {
        internal PolymeshFacet(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }

        public int V1 { get; }
        public int V2 { get; }
        public int V3 { get; }
    }

    public class PolymeshTopology
    {
        private readonly List<XYZ> points;
        private readonly List<XYZ> normals;
        private readonly List<UV> uvs;
        private readonly List<PolymeshFacet> facets;

        internal PolymeshTopology(List<XYZ> points, List<XYZ> normals, List<UV> uvs, List<PolymeshFacet> facets, DistributionOfNormals distribution)
        {
            this.points = points; this.normals = normals; this.uvs = uvs; this.facets = facets;
            DistributionOfNormals = distribution;
        }

        public IList<XYZ> GetPoints() => points;
        public IList<XYZ> GetNormals() => normals;
        public IList<UV> GetUVs() => uvs;
        public IList<PolymeshFacet> GetFacets() => facets;
        public DistributionOfNormals DistributionOfNormals { get; }
    }

    public class CustomExporter
    {
        private readonly Document document;
        private readonly IExportContext context;
        private bool canceled;

        public CustomExporter(Document document, IExportContext context)
        {
            this.document = document;
            this.context = context;
        }

        // Start; the view; per element shown in the view its instances, faces, materials and
        // polymeshes (a link instance opens its linked document); the view's end; Finish.
        // An End call follows each Begin that returned Proceed.
        public void Export(View3D view)
        {
            canceled = false;
            if (!context.Start())
                return;
            ViewNode viewNode = new ViewNode();
            if (context.OnViewBegin(viewNode) == RenderNodeAction.Proceed)
            {
                ExportElements(new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType(), view);
                context.OnViewEnd(view.Id);
            }
            context.Finish();
        }

        private void ExportElements(IEnumerable<Element> elements, View view)
        {
            foreach (Element element in elements)
            {
                if (canceled || (canceled = context.IsCanceled()))
                    return;
                RevitLinkInstance link = element as RevitLinkInstance;
                if (link == null && element.GeometryObjects.Count == 0)
                    continue;
                if (context.OnElementBegin(element.Id) != RenderNodeAction.Proceed)
                    continue;
                if (link != null)
                    ExportLink(link, view);
                else
                {
                    ElementId currentMaterial = null;
                    ExportGeometry(element.GeometryObjects, ref currentMaterial);
                }
                context.OnElementEnd(element.Id);
            }
        }

        // The linked document's elements, shown as the host view shows their categories.
        private void ExportLink(RevitLinkInstance link, View view)
        {
            Document linkDocument = link.GetLinkDocument();
            if (linkDocument == null)
                return;
            LinkNode node = new LinkNode(link.GetTransform());
            if (context.OnLinkBegin(node) != RenderNodeAction.Proceed)
                return;
            List<Element> shown = new List<Element>();
            foreach (Element element in new FilteredElementCollector(linkDocument).WhereElementIsNotElementType())
                if (element.Category == null || element.Category.get_Visible(view))
                    shown.Add(element);
            ExportElements(shown, view);
            context.OnLinkEnd(node);
        }

        private void ExportGeometry(IEnumerable<GeometryObject> geometry, ref ElementId currentMaterial)
        {
            foreach (GeometryObject obj in geometry)
            {
                if (obj is Solid solid)
                {
                    foreach (Face face in solid.FaceList)
                        ExportFace(face, ref currentMaterial);
                }
                else if (obj is Face face)
                {
                    ExportFace(face, ref currentMaterial);
                }
                else if (obj is Mesh mesh)
                {
                    SetMaterial(mesh.MaterialElementId, ref currentMaterial);
                    context.OnPolymesh(Polymesh(mesh, null));
                }
                else if (obj is GeometryInstance instance)
                {
                    InstanceNode node = new InstanceNode(instance.Transform);
                    if (context.OnInstanceBegin(node) != RenderNodeAction.Proceed)
                        continue;
                    ExportGeometry(instance.SymbolGeometry, ref currentMaterial);
                    context.OnInstanceEnd(node);
                }
            }
        }

        private void ExportFace(Face face, ref ElementId currentMaterial)
        {
            FaceNode node = new FaceNode();
            if (context.OnFaceBegin(node) != RenderNodeAction.Proceed)
                return;
            SetMaterial(face.MaterialElementId, ref currentMaterial);
            context.OnPolymesh(Polymesh(face.Triangulate(), face));
            context.OnFaceEnd(node);
        }

        // Revit announces a material before the first polymesh of the element and at each change.
        private void SetMaterial(ElementId materialId, ref ElementId currentMaterial)
        {
            if (currentMaterial != null && currentMaterial == materialId)
                return;
            currentMaterial = materialId;
            context.OnMaterial(new MaterialNode(materialId));
        }

        // A face's mesh carries one normal per point and the face's UVs; a bare mesh one normal per facet.
        private static PolymeshTopology Polymesh(Mesh mesh, Face face)
        {
            List<XYZ> points = new List<XYZ>(mesh.Vertices);
            List<PolymeshFacet> facets = new List<PolymeshFacet>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                facets.Add(new PolymeshFacet((int)triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2)));
            }
            List<XYZ> normals = new List<XYZ>();
            List<UV> uvs = new List<UV>();
            if (face != null)
            {
                foreach (XYZ point in points)
                {
                    normals.Add(face.Normal);
                    uvs.Add(face.Project(point));
                }
                return new PolymeshTopology(points, normals, uvs, facets, DistributionOfNormals.AtEachPoint);
            }
            foreach (PolymeshFacet facet in facets)
            {
                XYZ a = points[facet.V1], b = points[facet.V2], c = points[facet.V3];
                normals.Add(b.Subtract(a).CrossProduct(c.Subtract(a)).Normalize());
            }
            foreach (XYZ point in points)
                uvs.Add(new UV(point.X, point.Y));
            return new PolymeshTopology(points, normals, uvs, facets, DistributionOfNormals.OnEachFacet);
        }
    }
}
