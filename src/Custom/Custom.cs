/*
 * Holds plain data types used while exporting Revit geometry. Material stores a name, ids, two
 * texture-path lists, a validity flag and several colour and coefficient values. Transformations
 * keeps a running composed transform with a stack for undoing it. The three facet and triangle
 * classes each store three vertex indices. Mesh.Cast ties these together: it copies a Revit mesh,
 * passing its vertices through the current Transformations state and copying each triangle's index
 * triple. Callers are expected to Push a transform before casting geometry that lies under it and
 * Pop afterwards.
 */
namespace Custom
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;


    /// <summary>
    /// Mutable record with no validation; every setter stores the value exactly as given.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Only the two path lists and the validity flag get starting values. Name, the ElementId
        /// and the XYZ fields stay null, and the doubles stay 0, until they are set.
        /// </summary>
        public Material()
        {
            TextureImagePaths = new List<string>();
            RawTextureImagePaths = new List<string>();
            IsValidRevitMaterial = true;
        }

        private int id;

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        private string nameOfMaterial;

        public string Name
        {
            get
            {
                return nameOfMaterial;
            }
            set
            {
                nameOfMaterial = value;
            }
        }

        private bool isValidRevitMaterial;

        public bool IsValidRevitMaterial
        {
            // U1 marshals the bool as a single byte across an interop boundary instead of the
            // default four-byte Win32 BOOL; the setter parameter below uses the same layout.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return isValidRevitMaterial;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                isValidRevitMaterial = value;
            }
        }

        private ElementId originalMaterialId;

        public ElementId OriginalMaterialID
        {
            get
            {
                return originalMaterialId;
            }
            set
            {
                originalMaterialId = value;
            }
        }

        private List<string> rawTextureImagePaths;

        /// <summary>
        /// The setter replaces the whole list and may store null, which would undo the empty list
        /// the constructor created.
        /// </summary>
        public List<string> RawTextureImagePaths
        {
            get
            {
                return rawTextureImagePaths;
            }
            set
            {
                rawTextureImagePaths = value;
            }
        }

        private List<string> textureImagePaths;

        public List<string> TextureImagePaths
        {
            get
            {
                return textureImagePaths;
            }
            set
            {
                textureImagePaths = value;
            }
        }

        private XYZ color;

        public XYZ Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        private double shininess;

        public double Shininess
        {
            get
            {
                return shininess;
            }
            set
            {
                shininess = value;
            }
        }

        private double transparency;

        public double Transparency
        {
            get
            {
                return transparency;
            }
            set
            {
                transparency = value;
            }
        }

        /// <summary>
        /// Ka, Kd and Ks are stored as XYZ triples exactly as assigned, with no range checks.
        /// </summary>
        private XYZ ka;

        public XYZ Ka
        {
            get
            {
                return ka;
            }
            set
            {
                ka = value;
            }
        }

        private XYZ kd;

        public XYZ Kd
        {
            get
            {
                return kd;
            }
            set
            {
                kd = value;
            }
        }

        private XYZ ks;

        public XYZ Ks
        {
            get
            {
                return ks;
            }
            set
            {
                ks = value;
            }
        }
    }

    public class Transformations
    {
        /// <summary>
        /// Before each Push, this stack receives the composed transform as it stood, so Pop can
        /// restore that exact earlier state.
        /// </summary>
        private Stack<Transform> transformStack;

        /// <summary>
        /// Product of every transform pushed and not yet popped; it starts as Identity, so points
        /// pass through unchanged until the first Push.
        /// </summary>
        private Transform currentTransform;

        public Transformations()
        {
            this.transformStack = new Stack<Transform>();
            this.currentTransform = Transform.Identity;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsIdentity()
        {
            return this.currentTransform.IsIdentity;
        }

        /// <summary>
        /// Multiply puts the new transform on the right, so a point goes through the newest
        /// transform first and then through the outer ones. Example: Push a translation by (1,0,0),
        /// then Push a translation by (0,2,0); OfPoint(0,0,0) then returns (1,2,0).
        /// </summary>
        public void Push(Transform transform)
        {
            this.transformStack.Push(this.currentTransform);
            this.currentTransform = this.currentTransform.Multiply(transform);
        }

        /// <summary>
        /// On an empty stack the call does nothing and the current transform is kept, so an
        /// unmatched Pop neither throws nor resets to identity.
        /// </summary>
        public void Pop()
        {
            if (this.transformStack.Count > 0)
            {
                this.currentTransform = this.transformStack.Pop();
            }
        }

        public XYZ OfPoint(XYZ xyz)
        {
            return this.currentTransform.OfPoint(xyz);
        }

        /// <summary>
        /// Builds a new list in the input's order, leaving the input untouched; an empty input
        /// gives an empty list. Keeping the order matters because triangle indices refer to vertex
        /// positions.
        /// </summary>
        public IList<XYZ> OfPoints(IList<XYZ> points)
        {
            List<XYZ> xYZs = new List<XYZ>();
            using (IEnumerator<XYZ> enumerator = points.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    XYZ current = enumerator.Current;
                    xYZs.Add(this.currentTransform.OfPoint(current));
                }
            }
            return xYZs;
        }

        /// <summary>
        /// Returns the stored Transform instance itself, as composed by the Push and Pop calls so
        /// far.
        /// </summary>
        public Transform GetTransform()
        {
            return this.currentTransform;
        }
    }

    /// <summary>
    /// Holds three vertex indices; PolymeshFacet.CastTalvavia turns it into a PolymeshFacet with
    /// the same values.
    /// </summary>
    public class MyPolymeshFacet
    {
        private int v1_triplet;

        private int v2_triplet;

        private int v3_triplet;

        public MyPolymeshFacet(int v1, int v2, int v3)
        {
            this.v1_triplet = v1;
            this.v2_triplet = v2;
            this.v3_triplet = v3;
        }

        public int V1
        {
            get
            {
                return v1_triplet;
            }
            set
            {
                v1_triplet = value;
            }
        }

        public int V2
        {
            get
            {
                return v2_triplet;
            }
            set
            {
                v2_triplet = value;
            }
        }

        public int V3
        {
            get
            {
                return v3_triplet;
            }
            set
            {
                v3_triplet = value;
            }
        }
    }

    /// <summary>
    /// Holds the three vertex indices of a Revit PolymeshFacet. Init overwrites an existing
    /// instance, while Cast and CastTalvavia build new ones.
    /// </summary>
    public class PolymeshFacet
    {
        private int v1_triplet;

        private int v2_triplet;

        private int v3_triplet;

        public PolymeshFacet(int v1, int v2, int v3)
        {
            this.v1_triplet = v1;
            this.v2_triplet = v2;
            this.v3_triplet = v3;
        }

        public int V1
        {
            get
            {
                return this.v1_triplet;
            }
            set
            {
                this.v1_triplet = value;
            }
        }

        public int V2
        {
            get
            {
                return this.v2_triplet;
            }
            set
            {
                this.v2_triplet = value;
            }
        }


        public int V3
        {
            get
            {
                return this.v3_triplet;
            }
            set
            {
                this.v3_triplet = value;
            }
        }

        public void Init(Autodesk.Revit.DB.PolymeshFacet facet)
        {
            this.v1_triplet = facet.V1;
            this.v2_triplet = facet.V2;
            this.v3_triplet = facet.V3;
        }

        public static PolymeshFacet Cast(Autodesk.Revit.DB.PolymeshFacet facet)
        {
            return new PolymeshFacet(facet.V1, facet.V2, facet.V3);
        }

        public static PolymeshFacet CastTalvavia(MyPolymeshFacet facet)
        {
            return new PolymeshFacet(facet.V1, facet.V2, facet.V3);
        }
    }


    /// <summary>
    /// Three indices into the owning Mesh's Vertices list.
    /// </summary>
    public class MeshTriangle
    {
        private int v1_triplet;

        private int v2_triplet;

        private int v3_triplet;

        public MeshTriangle(int v1, int v2, int v3)
        {
            this.v1_triplet = v1;
            this.v2_triplet = v2;
            this.v3_triplet = v3;
        }

        public int V1
        {
            get
            {
                return this.v1_triplet;
            }
            set
            {
                this.v1_triplet = value;
            }
        }

        public int V2
        {
            get
            {
                return this.v2_triplet;
            }
            set
            {
                this.v2_triplet = value;
            }
        }

        public int V3
        {
            get
            {
                return this.v3_triplet;
            }
            set
            {
                this.v3_triplet = value;
            }
        }

        public static MeshTriangle Cast(Autodesk.Revit.DB.MeshTriangle triangle)
        {
            // Each index is cast to int without a range check. In the default unchecked context, a
            // value above int.MaxValue would wrap to a negative number.
            return new MeshTriangle((int)triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2));
        }
    }

    /// <summary>
    /// ElementId here is a plain int field, not a Revit ElementId, and nothing in this class checks
    /// that triangle indices fall inside Vertices.
    /// </summary>
    public class Mesh
    {
        public int ElementId;

        public string MaterialName;

        public List<XYZ> Vertices;

        public List<MeshTriangle> Triangles;

        public Mesh()
        {
            this.MaterialName = null;
            this.Vertices = new List<XYZ>();
            this.Triangles = new List<MeshTriangle>();
        }

        /// <summary>
        /// Vertices are mapped with whatever transform trans holds when the call is made, so the
        /// matching Push must already have happened. Triangle indices are copied unchanged, and
        /// they stay valid because OfPoints keeps the vertex order.
        /// </summary>
        public static Mesh Cast(Autodesk.Revit.DB.Mesh mesh, int elmId, Transformations trans, string materialName)
        {
            Mesh mesh1 = new Mesh();
            mesh1.ElementId = elmId;
            mesh1.MaterialName = materialName;
            using (IEnumerator<XYZ> enumerator = trans.OfPoints(mesh.Vertices).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    XYZ current = enumerator.Current;
                    mesh1.Vertices.Add(current);
                }
            }
            int num = 0;
            // The guard keeps the do-while from running once for a mesh with zero triangles, which
            // would ask for triangle 0. With NumTriangles of 3, the loop adds triangles 0, 1 and 2
            // and then stops.
            if (0 < mesh.NumTriangles)
            {
                do
                {
                    mesh1.Triangles.Add(MeshTriangle.Cast(mesh.get_Triangle(num)));
                    num++;
                }
                while (num < mesh.NumTriangles);
            }
            return mesh1;
        }
    }
}
