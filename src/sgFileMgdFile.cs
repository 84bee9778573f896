/*
 * Owns a native scenegraph.File, which Dispose releases, and normalizes exported element geometry
 * in place. Normalize gathers every topology point and mesh vertex. From these points it takes a
 * scale from the largest bounding-box span and a centre from their mean. It then moves each point
 * by subtracting the centre and multiplying by the scale, and finally makes every normal unit
 * length. CalcBounds and CalcSpans feed CalcScale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

public class sgFileMgdFile : IDisposable
{
	/// <summary>
	/// The pointer is null once released.
	/// </summary>
	private unsafe scenegraph.File* sgFile; // yes, this is now a (dirty) pointer

	private unsafe void ReleaseFile()
	{
		scenegraph.File* file = sgFile;
		if (file != null)
		{
			// unrefAll runs before the native delete, and the field is cleared afterwards, so a
			// second call does nothing.
			file->unrefAll();
			NativeModule.Delete(file);
			sgFile = null;
		}
	}

	public unsafe scenegraph.File* get_file()
	{
		// Ownership stays with this instance, so the pointer must not be used after Dispose.
		return sgFile;
	}

	public void Normalize(IList<Custom.Element> Elements)
	{
		// Scale and centre are both taken from the points before any are moved. For points (0,0,0)
		// and (10,0,0): scale 0.1, centre (5,0,0), giving (-0.5,0,0) and (0.5,0,0). Without points
		// there is nothing to move.
		List<XYZ> ptList = CollectPoints(Elements);
		if (ptList.Count == 0)
			return;
		double scale = CalcScale(ptList);
		XYZ cog = CalcCenterOfGravity(ptList, scale);

		ScaleAt(Elements, scale, cog);
		NormalizeNormals(Elements);
	}

	public void NormalizeNormals(IList<Custom.Element> Elements)
	{
		// Normals are only made unit length. ScaleAt neither moves nor scales them.
		for (int e = 0; e < Elements.Count; e++)
		{
			List<Custom.PolymeshTopology> polymeshTopologies = Elements[e].Topologies;
			for (int p = 0; p < polymeshTopologies.Count; p++)
			{
				IList<XYZ> normals = polymeshTopologies[p].Normals;
				for (int n = 0; n < normals.Count; n++)
				{
					normals[n] = normals[n].Normalize();
				}
			}
		}
	}

	public void ScaleAt(IList<Custom.Element> Elements, double scale, XYZ at)
	{
		for (int e = 0; e < Elements.Count; e++)
		{
			Custom.Element customElement = Elements[e];

			List<Custom.PolymeshTopology> polymeshTopologies = customElement.Topologies;
			for (int p = 0; p < polymeshTopologies.Count; p++)
			{
				IList<XYZ> points = polymeshTopologies[p].Points;
				for (int n = 0; n < points.Count; n++)
				{
					// The centre is subtracted before scaling, so the centre lands on the origin.
					points[n] = points[n].Subtract(at) * scale;
				}
			}

			List<Custom.Mesh> meshes = customElement.Meshes;
			for (int m = 0; m < meshes.Count; m++)
			{
				List<XYZ> vertices = meshes[m].Vertices;
				for (int n = 0; n < vertices.Count; n++)
				{
					vertices[n] = vertices[n].Subtract(at) * scale;
				}
			}
		}
	}

	public List<XYZ> CollectPoints(IList<Custom.Element> Elements)
	{
		List<XYZ> ptList = new List<XYZ>();

		// Points are gathered per element, topologies first and then mesh vertices. Duplicates are
		// kept, so repeated points weigh more in the mean.
		for (int e = 0; e < Elements.Count; e++)
		{
			Custom.Element customElement = Elements[e];

			List<Custom.PolymeshTopology> polymeshTopologies = customElement.Topologies;
			for (int p = 0; p < polymeshTopologies.Count; p++)
			{
				Custom.PolymeshTopology polymeshTopology = polymeshTopologies[p];
				ptList.AddRange(polymeshTopology.Points);
			}

			List<Custom.Mesh> meshes = customElement.Meshes;
			for (int m = 0; m < meshes.Count; m++)
			{
				Custom.Mesh mesh = meshes[m];
				ptList.AddRange(mesh.Vertices);
			}
		}
		return ptList;
	}

	public XYZ[] CalcBounds(IEnumerable<XYZ> points)
	{
		// An empty sequence throws here, so Normalize returns before it without points.
		XYZ first = points.ElementAt(0);

		double minx = first.X;
		double maxx = minx;

		double miny = first.Y;
		double maxy = miny;

		double minz = first.Z;
		double maxz = minz;

		foreach (XYZ xyz in points)
		{
			double x = xyz.X;
			double y = xyz.Y;
			double z = xyz.Z;

			// Min never exceeds max, so a value below the minimum cannot also be above the
			// maximum. The else therefore misses nothing.
			if (minx > x)
				minx = x;
			else if (maxx < x)
				maxx = x;

			if (miny > y)
				miny = y;
			else if (maxy < y)
				maxy = y;

			if (minz > z)
				minz = z;
			else if (maxz < z)
				maxz = z;
		}

		XYZ[] results = new XYZ[2];
		results[0] = new XYZ(minx, miny, minz);
		results[1] = new XYZ(maxx, maxy, maxz);

		return results;
	}

	public XYZ CalcSpans(IEnumerable<XYZ> bounds)
	{
		double sx = bounds.ElementAt(1).X - bounds.ElementAt(0).X;
		double sy = bounds.ElementAt(1).Y - bounds.ElementAt(0).Y;
		double sz = bounds.ElementAt(1).Z - bounds.ElementAt(0).Z;

		// bounds[1] holds the maxima and bounds[0] the minima, so the differences are already
		// non-negative. Abs also covers bounds given in reverse order.
		XYZ results = new XYZ(Math.Abs(sx), Math.Abs(sy), Math.Abs(sz));

		return results;
	}

	public XYZ CalcBoundsCenter(IEnumerable<XYZ> bounds)
	{
		// Adding half the spans to the min corner gives the midpoint. Min (0,0,0) and max (10,4,2)
		// give (5,2,1).
		return bounds.ElementAt(0) + (CalcSpans(bounds) / 2.0);
	}

	public XYZ CalcCenterOfGravity(IEnumerable<XYZ> points, double scale)
	{
		XYZ first = new XYZ();
		foreach (XYZ xyz in points)
		{
			first = first + (xyz * scale);
		}

		// The scale multiplies every term and the divisor, so it cancels and the result is the
		// plain mean. Points (0,0,0) and (10,0,0) with scale 0.1 sum to (1,0,0), divided by 0.2
		// gives (5,0,0). A scale of 0 would divide by zero, and CalcScale returns either 1 or
		// 1/max with max above 0.
		XYZ results = first / (points.Count() * scale);
		return results;
	}

	public double CalcScale(IEnumerable<XYZ> points)
	{
		XYZ[] bounds = CalcBounds(points);

		XYZ spans = CalcSpans(bounds);

		double max = Math.Max(Math.Max(spans.X, spans.Y), spans.Z);

		// The reciprocal of the largest span maps that span to 1. Span 250 gives 0.004. Points that
		// all coincide have no span and keep scale 1.
		double results = max == 0 ? 1.0 : 1.0 / max;

		return results;
	}

	protected virtual void Dispose(bool disposing)
	{
		// Only the disposing path releases the native file.
		if (disposing)
		{
			ReleaseFile();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
