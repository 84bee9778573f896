// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): points, transforms and geometry
// (XYZ, UV, Transform, BoundingBoxXYZ, Solid, Face, Edge, Mesh, GeometryElement, GeometryInstance, Options).
// Everything is computed from the geometry the host gives; units are feet as in Revit.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);

        /// <summary>
        /// GetLength, Add, Multiply, DotProduct and CrossProduct are internal here, though Revit's
        /// XYZ makes them public. There is also no minus operator, so add-in code has to use
        /// Subtract.
        /// </summary>
        internal double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? new XYZ(0, 0, 0) : new XYZ(X / length, Y / length, Z / length);
        }

        internal XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        internal XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        internal double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        internal XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator /(XYZ left, double value) => left.Divide(value);

        public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";
    }

    public class UV
    {
        public UV() : this(0, 0) { }
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; }
        public double V { get; }

        public bool IsAlmostEqualTo(UV source) => Math.Abs(U - source.U) < 1e-9 && Math.Abs(V - source.V) < 1e-9;

        public override string ToString() => "(" + U + ", " + V + ")";
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }

        private Transform()
        {
            Origin = new XYZ(0, 0, 0); BasisX = new XYZ(1, 0, 0); BasisY = new XYZ(0, 1, 0); BasisZ = new XYZ(0, 0, 1);
        }

        // A fresh instance each time, as in Revit: callers change it.
        public static Transform Identity => new Transform();

        public static Transform CreateTranslation(XYZ vector)
        {
            Transform transform = new Transform();
            transform.Origin = vector;
            return transform;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public bool IsIdentity =>
            Same(Origin, 0, 0, 0) && Same(BasisX, 1, 0, 0) && Same(BasisY, 0, 1, 0) && Same(BasisZ, 0, 0, 1);

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        // this * right: applies right first, then this.
        public Transform Multiply(Transform right)
        {
            Transform result = new Transform();
            result.Origin = OfPoint(right.Origin);
            result.BasisX = OfVector(right.BasisX);
            result.BasisY = OfVector(right.BasisY);
            result.BasisZ = OfVector(right.BasisZ);
            return result;
        }

        private static bool Same(XYZ v, double x, double y, double z) =>
            Math.Abs(v.X - x) < 1e-9 && Math.Abs(v.Y - y) < 1e-9 && Math.Abs(v.Z - z) < 1e-9;
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { Min = new XYZ(0, 0, 0); Max = new XYZ(0, 0, 0); }

        public XYZ Max { get; set; }
        public XYZ Min { get; set; }
    }

    public class Options
    {
        public Options() { }

        public View View { get; set; }
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public abstract class GeometryObject
    {
        internal GeometryObject() { }

        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;

        // Corners of the object in the coordinates it is given in, for bounding boxes.
        internal abstract IEnumerable<XYZ> GetPoints();
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = new List<GeometryObject>(objects); }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly List<GeometryObject> symbolGeometry;
        private readonly Transform transform;

        // Symbol geometry placed by the transform (symbol coordinates to model coordinates).
        public GeometryInstance(IEnumerable<GeometryObject> symbolGeometry, Transform transform)
        {
            this.symbolGeometry = new List<GeometryObject>(symbolGeometry);
            this.transform = new Transform(transform);
        }

        public GeometryElement SymbolGeometry => new GeometryElement(symbolGeometry);
        public GeometryElement GetSymbolGeometry() => new GeometryElement(symbolGeometry);
        public Transform Transform => new Transform(transform);

        internal override IEnumerable<XYZ> GetPoints()
        {
            foreach (GeometryObject obj in symbolGeometry)
                foreach (XYZ p in obj.GetPoints())
                    yield return transform.OfPoint(p);
        }
    }

    public class Solid : GeometryObject
    {
        private readonly List<Face> faces;

        internal Solid(IEnumerable<Face> faces) { this.faces = new List<Face>(faces); }

        // A box of six planar faces (normals outward) with the given material on every face.
        public static Solid CreateBox(XYZ min, XYZ max, ElementId materialId)
        {
            // Revit's Solid has no CreateBox or CreateCylinder; in Revit, solids are built through
            // GeometryCreationUtilities.
            double x0 = min.X, y0 = min.Y, z0 = min.Z, x1 = max.X, y1 = max.Y, z1 = max.Z;
            XYZ[] c =
            {
                new XYZ(x0, y0, z0), new XYZ(x1, y0, z0), new XYZ(x1, y1, z0), new XYZ(x0, y1, z0),
                new XYZ(x0, y0, z1), new XYZ(x1, y0, z1), new XYZ(x1, y1, z1), new XYZ(x0, y1, z1),
            };
            int[][] loops =
            {
                new[] { 0, 3, 2, 1 }, // bottom, -Z
                new[] { 4, 5, 6, 7 }, // top, +Z
                new[] { 0, 1, 5, 4 }, // front, -Y
                new[] { 2, 3, 7, 6 }, // back, +Y
                new[] { 1, 2, 6, 5 }, // right, +X
                new[] { 3, 0, 4, 7 }, // left, -X
            };
            List<Face> faces = new List<Face>();
            foreach (int[] loop in loops)
            {
                PlanarFace face = new PlanarFace(new[] { c[loop[0]], c[loop[1]], c[loop[2]], c[loop[3]] }, materialId);
                faces.Add(face);
            }
            return new Solid(faces);
        }

        // An upright cylinder standing on baseCenter: its side, and its two ends as flat polygons of
        // 16 corners; every face carries the material.
        public static Solid CreateCylinder(XYZ baseCenter, double radius, double height, ElementId materialId)
        {
            List<XYZ> bottom = new List<XYZ>(), top = new List<XYZ>();
            for (int i = 0; i < 16; i++)
            {
                double angle = 2 * Math.PI * i / 16;
                top.Add(baseCenter + new XYZ(radius * Math.Cos(angle), radius * Math.Sin(angle), height));
                bottom.Insert(0, baseCenter + new XYZ(radius * Math.Cos(angle), radius * Math.Sin(angle), 0));
            }
            return new Solid(new Face[]
            {
                new CylindricalFace(baseCenter, radius, height, materialId),
                new PlanarFace(bottom, materialId),
                new PlanarFace(top, materialId),
            });
        }

        public FaceArray Faces => new FaceArray(faces);

        // Each edge once, though two faces share it.
        public EdgeArray Edges
        {
            get
            {
                List<Edge> edges = new List<Edge>();
                foreach (Face face in faces)
                    foreach (Edge edge in face.Edges)
                    {
                        bool known = false;
                        foreach (Edge other in edges)
                            if (other.Joins(edge)) { known = true; break; }
                        if (!known) edges.Add(edge);
                    }
                return new EdgeArray(edges);
            }
        }

        internal IList<Face> FaceList => faces;

        internal override IEnumerable<XYZ> GetPoints()
        {
            foreach (Face face in faces)
                foreach (XYZ p in face.Polygon)
                    yield return p;
        }
    }

    public class Mesh : GeometryObject
    {
        private readonly List<XYZ> vertices;
        private readonly List<int[]> triangles;

        internal Mesh(IList<XYZ> vertices, IList<int[]> triangles, ElementId materialElementId)
        {
            this.vertices = new List<XYZ>(vertices);
            this.triangles = new List<int[]>(triangles);
            MaterialElementId = materialElementId;
        }

        public IList<XYZ> Vertices => vertices;
        public int NumTriangles => triangles.Count;
        public MeshTriangle get_Triangle(int index) => new MeshTriangle(triangles[index]);
        public ElementId MaterialElementId { get; }

        internal override IEnumerable<XYZ> GetPoints() => vertices;
    }

    public class MeshTriangle
    {
        private readonly int[] indices;

        internal MeshTriangle(int[] indices) { this.indices = indices; }

        public uint get_Index(int index) => (uint)indices[index];
    }

    public abstract class Face : GeometryObject
    {
        private readonly List<XYZ> polygon;

        // A flat polygon, its corners counter-clockwise seen from outside.
        internal Face(IList<XYZ> polygon, ElementId materialElementId)
        {
            this.polygon = new List<XYZ>(polygon);
            MaterialElementId = materialElementId ?? ElementId.InvalidElementId;
            // Newell's method: normal and twice the area.
            double nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < this.polygon.Count; i++)
            {
                XYZ a = this.polygon[i], b = this.polygon[(i + 1) % this.polygon.Count];
                nx += (a.Y - b.Y) * (a.Z + b.Z);
                ny += (a.Z - b.Z) * (a.X + b.X);
                nz += (a.X - b.X) * (a.Y + b.Y);
            }
            XYZ n = new XYZ(nx, ny, nz);
            Area = n.GetLength() / 2.0;
            Normal = n.Normalize();
            XDirection = this.polygon[1].Subtract(this.polygon[0]).Normalize();
            YDirection = Normal.CrossProduct(XDirection);
        }

        public ElementId MaterialElementId { get; }
        public double Area { get; }

        /// <summary>
        /// Every face here has a single loop, its whole polygon. Revit gives one loop per boundary,
        /// so a face with holes there yields several.
        /// </summary>
        public EdgeArrayArray EdgeLoops => new EdgeArrayArray(new[] { new EdgeArray(Edges) });

        public virtual XYZ ComputeNormal(UV point) => Normal;

        public Mesh Triangulate() => Triangulate(0.5);

        // A flat convex polygon: a fan from its first corner; the winding keeps the outward normal.
        public virtual Mesh Triangulate(double levelOfDetail)
        {
            // levelOfDetail is not used here: a flat face gives the same fan at every level.
            List<int[]> triangles = new List<int[]>();
            for (int i = 1; i + 1 < polygon.Count; i++)
                triangles.Add(new[] { 0, i, i + 1 });
            return new Mesh(polygon, triangles, MaterialElementId);
        }

        internal IList<XYZ> Polygon => polygon;
        internal XYZ Normal { get; }
        internal XYZ XDirection { get; }
        internal XYZ YDirection { get; }

        // Face parameters of a point on the face (distance along the face's own axes from its first corner).
        internal UV Project(XYZ point)
        {
            XYZ d = point.Subtract(polygon[0]);
            return new UV(d.DotProduct(XDirection), d.DotProduct(YDirection));
        }

        internal List<Edge> Edges
        {
            get
            {
                List<Edge> edges = new List<Edge>();
                for (int i = 0; i < polygon.Count; i++)
                    edges.Add(new Edge(polygon[i], polygon[(i + 1) % polygon.Count]));
                return edges;
            }
        }

        internal override IEnumerable<XYZ> GetPoints() => polygon;
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(IList<XYZ> polygon, ElementId materialElementId) : base(polygon, materialElementId) { }

        public XYZ Origin => Polygon[0];
    }

    // Revit's face on a cylinder: the side of an upright cylinder standing on Origin (see
    // Solid.CreateCylinder). The polygon it is given is its bottom square, for its edges.
    public class CylindricalFace : Face
    {
        private readonly double radius, height;

        /// <summary>
        /// Area, the base class's Normal and XDirection, and the edges all come from this flat
        /// square at the base. For radius 1 the Area is 2 rather than the area of the side, as
        /// Revit would give, and the edges are four straight lines where Revit's are circular.
        /// </summary>
        internal CylindricalFace(XYZ origin, double radius, double height, ElementId materialElementId)
            : base(new[] { origin + new XYZ(radius, 0, 0), origin + new XYZ(0, radius, 0), origin + new XYZ(-radius, 0, 0), origin + new XYZ(0, -radius, 0) }, materialElementId)
        {
            Origin = origin;
            this.radius = radius;
            this.height = height;
        }

        public XYZ Origin { get; }

        // The outward normal at face parameters (angle in radians, height).
        public override XYZ ComputeNormal(UV point) => new XYZ(Math.Cos(point.U), Math.Sin(point.U), 0);

        // Facets around the side, from 8 at level 0 to 64 at level 1; each is two triangles.
        public override Mesh Triangulate(double levelOfDetail)
        {
            int n = 8 + (int)Math.Round(56 * Math.Max(0, Math.Min(1, levelOfDetail)));
            List<XYZ> vertices = new List<XYZ>();
            List<int[]> triangles = new List<int[]>();
            for (int i = 0; i < n; i++)
            {
                double angle = 2 * Math.PI * i / n;
                vertices.Add(Origin + new XYZ(radius * Math.Cos(angle), radius * Math.Sin(angle), 0));
                vertices.Add(Origin + new XYZ(radius * Math.Cos(angle), radius * Math.Sin(angle), height));
                int next = (i + 1) % n;
                triangles.Add(new[] { 2 * i, 2 * next, 2 * next + 1 });
                triangles.Add(new[] { 2 * i, 2 * next + 1, 2 * i + 1 });
            }
            return new Mesh(vertices, triangles, MaterialElementId);
        }

        internal override IEnumerable<XYZ> GetPoints()
        {
            foreach (XYZ p in Polygon)
            {
                yield return p;
                yield return p + new XYZ(0, 0, height);
            }
        }
    }

    /// <summary>
    /// Revit's FaceArray, EdgeArray and EdgeArrayArray can also be indexed through get_Item. Here
    /// they can only be enumerated, and EdgeArrayArray has no Size.
    /// </summary>
    public class FaceArray : IEnumerable
    {
        private readonly List<Face> faces;

        internal FaceArray(IEnumerable<Face> faces) { this.faces = new List<Face>(faces); }

        public int Size => faces.Count;
        public IEnumerator GetEnumerator() => faces.GetEnumerator();
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> edges;

        internal EdgeArray(IEnumerable<Edge> edges) { this.edges = new List<Edge>(edges); }

        public int Size => edges.Count;
        public IEnumerator GetEnumerator() => edges.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> loops;

        internal EdgeArrayArray(IEnumerable<EdgeArray> loops) { this.loops = new List<EdgeArray>(loops); }

        public IEnumerator GetEnumerator() => loops.GetEnumerator();
    }

    // A straight edge between two corners.
    public class Edge
    {
        private readonly XYZ start;
        private readonly XYZ end;

        internal Edge(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public Curve AsCurve() => new Curve(start, end);
        public IList<XYZ> Tessellate() => new List<XYZ> { start, end };
        public IList<UV> TessellateOnFace(Face face) => new List<UV> { face.Project(start), face.Project(end) };

        internal bool Joins(Edge other) =>
            (Same(start, other.start) && Same(end, other.end)) || (Same(start, other.end) && Same(end, other.start));

        private static bool Same(XYZ a, XYZ b) => a.Subtract(b).GetLength() < 1e-9;
    }

    // A line segment (Revit's Line is a Curve).
    public class Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        internal Curve(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public XYZ GetEndPoint(int index)
        {
            if (index == 0) return start;
            if (index == 1) return end;
            throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
}
