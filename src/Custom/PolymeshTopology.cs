using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;

namespace Custom
{
    /// <summary>
    /// Represents the topology of a polymesh.
    /// </summary>
    /// <seealso cref="Autodesk.Revit.DB.PolymeshTopology" />
    public class PolymeshTopology
    {
        /// <summary>
        /// The element identifier
        /// </summary>
        public int ElementId;

        /// <summary>
        /// Name of the material
        /// </summary>
        public string MaterialName;

        /// <summary>
        /// A topology's DistributionOfNormals is a value that indicates the normals' distribution rule for all points in the topology.</br>
        /// AtEachPoint - Different normals in each point</br>
        /// OnEachFacet - The same normal is used in all points of each facet</br>
        /// </summary>
        public DistributionOfNormals DistOfNormals;
        
        /// <summary>
        /// vertices
        /// </summary>
        public IList<XYZ> Points;

        /// <summary>
        /// normals to vertices
        /// </summary>
        public IList<XYZ> Normals;

        /// <summary>
        /// UV coordinates
        /// </summary>
        public IList<UV> UVs;


        /// <summary>
        /// facets / facet indices
        /// </summary>
        public List<PolymeshFacet> Facets;


        /// <summary>
        /// Initializes a new instance of the <see cref="PolymeshTopology"/> class.
        /// </summary>
        public PolymeshTopology() 
        {
            
        }

        /// <summary>
        /// Gets the points.
        /// </summary>
        /// <returns></returns>
        public IList<XYZ> GetPoints()
        {
            return this.Points;
        }

        /// <summary>
        /// Gets the normals.
        /// </summary>
        /// <returns></returns>
        public IList<XYZ> GetNormals()
        {
            return this.Normals;
        }

        /// <summary>
        /// Gets the UVs.
        /// </summary>
        /// <returns></returns>
        public IList<UV> GetUVs()
        {
            return this.UVs;
        }

        /// <summary>
        /// Returns a list of topological facets (makes up the list of topological polygons)
        /// </summary>
        /// <returns></returns>
        public IList<PolymeshFacet> GetFacets()
        {
            return this.Facets;
        }



        /// <summary>
        /// Initializes this instance from the specified Autodesk.Revit.DB.PolymeshTopology.
        /// </summary>
        /// <param name="topo">The topo.</param>
        public void Init(Autodesk.Revit.DB.PolymeshTopology topo, Transformations trans)
        {
            if (trans.IsIdentity())
            {
                // Under an identity transform the lists returned by the Revit topology are stored
                // as they are, so later edits such as ApplyTransform or Normalize write into those
                // lists; otherwise new transformed lists are stored.
                Points = topo.GetPoints();
                Normals = topo.GetNormals();
            }
            else
            {
                Points = trans.OfPoints(topo.GetPoints());
                // Normals are directions: they are rotated with the transform but not translated.
                Normals = topo.GetNormals().Select(trans.GetTransform().OfVector).ToList();
            }

            UVs = topo.GetUVs();
            DistOfNormals = topo.DistributionOfNormals;

            IList<Autodesk.Revit.DB.PolymeshFacet> facets = topo.GetFacets();
            // Facets are copied into this namespace's facet type, so later index shifts in
            // Merge leave the Revit facets untouched.
            Facets = new List<PolymeshFacet>();

            foreach (Autodesk.Revit.DB.PolymeshFacet facet in facets)
            {
                Facets.Add(PolymeshFacet.Cast(facet));
            }
        }

        /// <summary>
        /// Only points are moved; normals keep their current direction.
        /// </summary>
        public void ApplyTransform(Transform transform)
        {
            int pc = Points.Count;
            for (int i = 0; i < pc; ++i)
            {
                Points[i] = transform.OfPoint(Points[i]);
            }
        }


        /// <summary>
        /// Casts the specified Autodesk.Revit.DB.PolymeshTopology.
        /// </summary>
        /// <param name="topo">The topo.</param>
        public static PolymeshTopology Cast(Autodesk.Revit.DB.PolymeshTopology topo, int elmId, Transformations trans, string materialName)
        {
            PolymeshTopology ret = new PolymeshTopology();
            ret.MaterialName = materialName;
            ret.ElementId = elmId;
            // Name and element id are set before Init, which fills only the geometry.
            ret.Init(topo, trans);

            return ret;
        }









        /// <summary>
        /// Same steps as Init but reads from MyPolyMesh, and DistOfNormals is left at its default
        /// value.
        /// </summary>
        public void Init_Talvavia(MyPolyMesh topo, Transformations trans)
        {
            if (trans.IsIdentity())
            {
                Points = topo.Points;
                Normals = topo.Normals;
            }
            else
            {
                Points = trans.OfPoints(topo.Points);
                Normals = topo.Normals.Select(trans.GetTransform().OfVector).ToList();
            }

            UVs = topo.UVs;

            IList<MyPolymeshFacet> facets = topo.Facets;
            Facets = new List<PolymeshFacet>();

            foreach (MyPolymeshFacet facet in facets)
            {
                Facets.Add(PolymeshFacet.CastTalvavia(facet));
            }
        }

        public static PolymeshTopology Cast_Talvavia(MyPolyMesh topo, int elmId, Transformations trans, string materialName)
        {
            PolymeshTopology ret = new PolymeshTopology();
            ret.MaterialName = materialName;
            ret.ElementId = elmId;
            ret.Init_Talvavia(topo,trans);

            return ret;
        }


        /// <summary>
        /// Appends every list of topo onto New_topo; the New_topo lists must already exist, and
        /// facets are added as the same objects, not copies.
        /// </summary>
        public static void AppendTo(PolymeshTopology topo, PolymeshTopology New_topo)
        {

            foreach (XYZ point in topo.Points)
            {
                New_topo.Points.Add(point);
            }

            foreach (XYZ normal in topo.Normals)

            {
                New_topo.Normals.Add(normal);
            }
            foreach (UV uv in topo.UVs)
            {
                New_topo.UVs.Add(uv);
            }

            foreach (PolymeshFacet facet in topo.Facets)
            {
                New_topo.Facets.Add(facet);
            }




        }

        /// <summary>
        /// Merges several topologies into one, placing each part's vertices after those of the
        /// parts before it. Example: parts with 4 and 6 points give the second part's facets an
        /// offset of 4, so its index 0 becomes 4. The facets of the inputs are changed in place.
        /// </summary>
        public static PolymeshTopology Merge(List<PolymeshTopology> topo, int elmId, Transformations trans, string materialName, int meshes_count)
        {
            PolymeshTopology ret = new PolymeshTopology();
            ret.MaterialName = materialName;
            ret.ElementId = elmId;
            ret.Points = new List<XYZ>();
            ret.Normals = new List<XYZ>();
            ret.UVs = new List<UV>();
            if (topo.Count > 0)
            {
                // The whole merged mesh takes the normal distribution of the first part; with an
                // empty list it stays at its default.
                ret.DistOfNormals = topo[0].DistOfNormals;
            }

            int counter = 0;
            for (int j = 0; j < topo.Count; j++)
            {
                int T = topo[j].Points.Count;
                // adding normals to same size of points in case doesn't have avilabel same number of
                if (topo[j].Normals.Count < T)
                {
                    // Pads a part that has fewer normals than points by repeating its first
                    // normal (a zero vector when it has none) up to its point count, so normal
                    // indices line up with point indices after merging.
                    XYZ oneNormals = topo[j].Normals.Count > 0 ? topo[j].Normals[0] : XYZ.Zero;
                    for (int i = topo[j].Normals.Count; i < T; i++)
                    {

                        topo[j].Normals.Add(oneNormals);
                    }
                }
                //moving facets
                foreach (PolymeshFacet facet in topo[j].Facets)
                {
                    facet.V1 += counter;
                    facet.V2 += counter;
                    facet.V3 += counter;
                }

                // The offset grows by this part's point count, which must equal the number of
                // points AppendTo appends for it.
                counter = counter + T;
            }


            ret.Facets = new List<PolymeshFacet>();

            // Appending happens only after every offset has been applied, so each facet in the
            // result already points into the combined point list.
            foreach (PolymeshTopology newTopo in topo)
            {
                AppendTo(newTopo, ret);

            }

            return ret;
        }



    }
}
