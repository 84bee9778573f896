using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;

namespace Custom
{
  public class MyPolyMesh
  {
    // Required properties

    private IList<XYZ> ipoints;             // This is a list of PolyMesh points.
    private IList<XYZ> inormals;            // This is a list of PolyMesh normals.
    private IList<UV> i_uvs;                 // This is a list of PolyMesh uvs.
    private IList<MyPolymeshFacet> iFacets; // This contains the entire Facet data for the PolyMesh.

    // End of Required properties

    public MyPolyMesh()
    {
      this.ipoints = new List<XYZ>();
      this.inormals = new List<XYZ>();
      this.i_uvs = new List<UV>();
      this.iFacets = new List<MyPolymeshFacet>();

    }

    public IList<XYZ> Points
    {
      get
      {
        return ipoints;
      }

      set
      {
        ipoints = value;
      }
    }

    public IList<XYZ> Normals
    {
      get
      {
        return inormals;
      }
      set
      {
        inormals = value;
      }
    }

    public IList<UV> UVs
    {
      get
      {
        return i_uvs;
      }
      set
      {
        i_uvs = value;
      }
    }

    public IList<MyPolymeshFacet> Facets
    {
      get
      {
        return iFacets;
      }
      set
      {
        iFacets = value;
      }
    }

    public IList<XYZ> GetPoints()
    {
      return ipoints;
    }

    public IList<XYZ> GetNormals()
    {
      return inormals;
    }

    public IList<UV> GetUVs()
    {
      return i_uvs;
    }

    public IList<MyPolymeshFacet> GetFacets()
    {
      return iFacets;
    }


    /// <summary>
    /// Adds one unit normal per facet to Normals, in facet order, without clearing it first. Facet
    /// indices must be valid positions in Points.
    /// </summary>
    public void CalculateNormal(IList<MyPolymeshFacet> FA)
    {

      XYZ p2p1, p3p1, pt;

      foreach (MyPolymeshFacet f in FA)
      {

        pt = ipoints[f.V1];

        float v1x = (float)(ipoints[f.V2].X - pt.X);
        float v1y = (float)(ipoints[f.V2].Y - pt.Y);
        float v1z = (float)(ipoints[f.V2].Z - pt.Z);

        float v2x = (float)(ipoints[f.V3].X - pt.X);
        float v2y = (float)(ipoints[f.V3].Y - pt.Y);
        float v2z = (float)(ipoints[f.V3].Z - pt.Z);


        p2p1 = new XYZ(v1x, v1y, v1z);
        p3p1 = new XYZ(v2x, v2y, v2z);

        // This is (p3-p1) x (p2-p1). For p1=(0,0,0), p2=(1,0,0), p3=(0,1,0) it gives (0,0,-1).
        float nx = (float)(p3p1.Y * p2p1.Z) - (float)(p3p1.Z * p2p1.Y); //X
        float ny = (float)(p3p1.Z * p2p1.X) - (float)(p3p1.X * p2p1.Z); //Y
        float nz = (float)(p3p1.X * p2p1.Y) - (float)(p3p1.Y * p2p1.X); //Z

        // For a zero-area facet the length is 0, and the normal is the zero vector.
        var normm = Math.Sqrt(Math.Pow(nx, 2) + Math.Pow(ny, 2) + Math.Pow(nz, 2));

        var normal = normm == 0 ? XYZ.Zero : new XYZ(nx / normm, ny / normm, nz / normm);

        // Calling this again appends a second set of normals rather than replacing the first.
        this.Normals.Add(normal);

      }


    }

  }
}
