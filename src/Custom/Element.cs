/*
 * Element holds an element's geometry (polymesh topologies and meshes) together with its document,
 * name, id, material string, nested elements and graphic-override flags. The static Normalize
 * works over a whole list of elements. CollectPoints gathers every topology point and mesh vertex,
 * and CalcScale and CalcCenterOfGravity derive a scale factor and the mean point from that
 * snapshot. ScaleAt then rewrites the points in place, and NormalizeNormals sets every topology
 * normal to unit length. ApplyTransform is separate and moves only topology points by the
 * element's Transform.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Custom
{
    public class Element
    {

        private Autodesk.Revit.DB.Document _doc;
        private string _name;
        private IList<Element> _nestedElms;
        private int _id;
        private string _mat;
        private List<PolymeshTopology> _topologies;
        private List<Mesh> _meshes;
        private OverrideGraphicSettings _overrideSettings;
        private bool _ElementHasMultipleMaterial;
        private bool _hasElementOveride;
        private bool _hasCategoryOveride;
        private bool _hasFilterOveride;

        /// <summary>
        /// Null by default; while it is null ApplyTransform leaves every point unchanged.
        /// </summary>
        public Autodesk.Revit.DB.Transform Transform;

        /// <summary>
        /// The three lists are created here, so Topologies, Meshes and NestedElms start empty
        /// rather than null; the setters accept any list, including null, which the static methods
        /// would then fail on.
        /// </summary>
        public Element()
        {
            _topologies = new List<PolymeshTopology>();
            _meshes = new List<Mesh>();
            _nestedElms = new List<Element>();

            _ElementHasMultipleMaterial = false;

            _hasElementOveride = false;
            _hasCategoryOveride = false;
            _hasFilterOveride = false;
        }

        public Autodesk.Revit.DB.Document doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public IList<Element> NestedElms
        {
            get { return _nestedElms; }
            set { _nestedElms = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Mat
        {
            get { return _mat; }
            set { _mat = value; }
        }

        public List<PolymeshTopology> Topologies
        {
            get { return _topologies; }
            set { _topologies = value; }
        }

        public List<Mesh> Meshes
        {
            get { return _meshes; }
            set { _meshes = value; }
        }

        public OverrideGraphicSettings OverRideSettings
        {
            get { return _overrideSettings; }
            set { _overrideSettings = value; }
        }

        public bool ElementHasMultipleMaterial
        {
            get { return _ElementHasMultipleMaterial; }
            set { _ElementHasMultipleMaterial = value; }
        }

        public bool hasElementOveride
        {
            get { return _hasElementOveride; }
            set { _hasElementOveride = value; }
        }

        public bool hasCategoryOveride
        {
            get { return _hasCategoryOveride; }
            set { _hasCategoryOveride = value; }
        }

        public bool hasFilterOveride
        {
            get { return _hasFilterOveride; }
            set { _hasFilterOveride = value; }
        }

        /// <summary>
        /// Transforms only the points of each topology, through PolymeshTopology.ApplyTransform;
        /// normals and the vertices in Meshes are left as they are, and calling it twice applies
        /// the transform twice.
        /// </summary>
        public void ApplyTransform()
        {
            if (null != this.Transform)
            {
                int tc = _topologies.Count;
                for (int i = 0; i < tc; ++i)
                {
                    _topologies[i].ApplyTransform(Transform);
                }
            }
        }


        /// <summary>
        /// Moves every point so the average point of all elements sits at the origin, then scales
        /// so the largest bounding-box side becomes 1. Example: points spanning 10 x 4 x 2 get
        /// scale 0.1. Does nothing if there are no points. A set whose spans are all zero keeps scale
        /// 1, so its points move to the origin.
        /// </summary>
        public static void Normalize(IList<Element> Elements)
        {
            // Points are gathered once up front, so the scale and centre come from the untouched
            // coordinates before ScaleAt overwrites them.
            List<XYZ> points = CollectPoints(Elements);
            if (points.Count != 0)
            {
                double scale = CalcScale(points);
                // The scale passed in cancels out inside CalcCenterOfGravity, so the centre is the
                // plain mean of all points, not the bounding-box centre.
                XYZ at = CalcCenterOfGravity(points, scale);
                ScaleAt(Elements, scale, at);
                // ScaleAt does not touch normals; this pass rescales each one to unit length.
                NormalizeNormals(Elements);
            }
        }

        private static void NormalizeNormals(IList<Element> Elements)
        {
            int ec = Elements.Count;
            for (int i = 0; i<ec;++i)
            {
                List<PolymeshTopology> topologies = Elements[i]._topologies;
                int tc = topologies.Count;
                for (int j = 0; j < tc; ++j)
                {
                    IList<XYZ> normals = topologies[j].Normals;

                    int nc = normals.Count;
                    for (int k = 0; k < nc; ++k)
                    {
                        // The entry is replaced inside the topology's own Normals list, so any
                        // other holder of that list sees the unit vectors.
                        normals[k] = normals[k].Normalize();
                    }
                }
            }
        }

        /// <summary>
        /// Translates all XYZ points of the given IList{Element} by the negative
        /// of at (towards the origin) and scales them by the given scale.
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="scale"></param>
        /// <param name="at"></param>
        private static void ScaleAt(IList<Element> elements, double scale, XYZ at)
        {
            // Example: with at = (5,2,1) and scale 0.1, point (10,4,2) becomes (0.5,0.2,0.1) and
            // (0,0,0) becomes (-0.5,-0.2,-0.1).
            int ec = elements.Count;
            int tc;
            int pc;
            int mc;
            int vc;
            IList<XYZ> points;
            List<XYZ> vertices;
            List<PolymeshTopology> topologies;
            List<Mesh> meshes;
            Element element;
            for (int i = 0; i < ec; ++i)
            {
                element = elements[i];
                topologies = element._topologies;
                tc = topologies.Count;
                for (int j = 0; j < tc; ++j)
                {
                    points = topologies[j].Points;
                    pc = points.Count;
                    for (int k = 0; k < pc; ++k)
                    {
                        // The list entry is replaced rather than the XYZ mutated, so the change
                        // lands in the topology's own Points list.
                        points[k] = points[k].Subtract(at) * scale;
                    }
                }
                // Mesh vertices get the same translate-then-scale, which keeps them aligned with
                // the topology points they were measured with.
                meshes = element.Meshes;
                mc = meshes.Count;
                for (int j = 0; j < mc; ++j)
                {
                    vertices = meshes[j].Vertices;
                    vc = vertices.Count;
                    for (int k = 0; k < vc; ++k)
                    {
                        vertices[k] = vertices[k].Subtract(at) * scale;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of XYZ points of all polymeshes in Element[].
        /// </summary>
        /// <param name="Elements"></param>
        /// <returns></returns>
        private static List<XYZ> CollectPoints(IList<Element> Elements)
        {
            int pc, mc;
            List<Mesh> meshes;
            List<PolymeshTopology> topologies;
            // The new list holds the same XYZ references; later replacements in ScaleAt change the
            // source lists, not this one.
            List<XYZ> points = new List<XYZ>();
            Element element;
            int ec = Elements.Count;
            for (int i = 0; i < ec; ++i)
            {
                element = Elements[i];
                topologies = element._topologies;
                pc = topologies.Count;
                for (int j = 0; j < pc; ++j)
                {
                    PolymeshTopology polymesh = topologies[j];
                    points.AddRange(polymesh.Points);
                }
                meshes = element.Meshes;
                mc = meshes.Count;
                for (int j = 0; j < mc; ++j)
                {
                    Mesh mesh = meshes[j];
                    points.AddRange(mesh.Vertices);
                }
            }
            return points;
        }

        private static XYZ[] CalcBounds(IEnumerable<XYZ> points)
        {
            double x, y, z;
            double minX, minY, minZ;
            double maxX, maxY, maxZ;
            // ElementAt(0) throws on an empty sequence, so callers must pass at least one point;
            // Normalize checks the count first. Because min and max are seeded from the first
            // point, the else-if can skip the max test: a value below the current minimum cannot
            // also exceed the current maximum.
            XYZ first = points.ElementAt(0);
            minX = first.X;
            maxX = minX;
            minY = first.Y;
            maxY = minY;
            minZ = first.Z;
            maxZ = minZ;
            foreach (XYZ point in points)
            {
                x = point.X;
                y = point.Y;
                z = point.Z;
                if (minX > x)
                {
                    minX = x;
                }
                else if (maxX < x)
                {
                    maxX = x;
                }
                if (minY > y)
                {
                    minY = y;
                }
                else if (maxY < y)
                {
                    maxY = y;
                }
                if (minZ > z)
                {
                    minZ = z;
                }
                else if (maxZ < z)
                {
                    maxZ = z;
                }
            }

            // Index 0 is the minimum corner and index 1 the maximum corner; CalcSpans and
            // CalcBoundsCenter rely on that order.
            XYZ[] bounds = new XYZ[2];
            bounds[0] = new XYZ(minX, minY, minZ);
            bounds[1] = new XYZ(maxX, maxY, maxZ);
            return bounds;
        }

        private static XYZ CalcSpans(XYZ[] bounds)
        {
            double x = bounds[1].X - bounds[0].X;
            double y = bounds[1].Y - bounds[0].Y;
            double z = bounds[1].Z - bounds[0].Z;
            return new XYZ(Math.Abs(x), Math.Abs(y), Math.Abs(z));
        }

        private static XYZ CalcBoundsCenter(XYZ[] bounds)
        {
            // The box midpoint: the minimum corner plus half the spans.
            return bounds[0] + CalcSpans(bounds) / 2;
        }

        private static XYZ CalcCenterOfGravity(IEnumerable<XYZ> points, double scale)
        {
            XYZ cog = new XYZ();
            foreach (XYZ p in points)
            {
                cog += p * scale;
            }
            // Each point is multiplied by scale and the sum is divided by count times scale, so
            // scale cancels. Example: points (0,0,0) and (10,4,2) with scale 0.1 sum to
            // (1,0.4,0.2), and dividing by 2 × 0.1 = 0.2 gives (5,2,1). For zero spans CalcScale
            // returns 1, so that case does not divide by zero.
            return cog / (points.Count() * scale);
        }

        private static double CalcScale(IEnumerable<XYZ> points)
        {
            XYZ[] bounds = CalcBounds(points);
            XYZ span = CalcSpans(bounds);
            // Example: spans (0,0,5) give max 5 and scale 0.2. A single point, or identical
            // points, give max 0, and the guard returns 1 instead of dividing by zero.
            double max = Math.Max(Math.Max(span.X, span.Y), span.Z);
            return max == 0 ? 1 : 1 / max;
        }
    }
}
