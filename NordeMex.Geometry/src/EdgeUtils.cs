/*
 * Converts Revit edges into lists of lines, curves or edges. Each method builds a new list, logs
 * any exception through DebugUtils and returns whatever it had collected before the failure, so
 * callers never receive null. GetEgdesFromEdgeArray turns an EdgeArray into the List<Edge> that
 * GetEdgesAsLines takes.
 */
namespace NordeMex.Geometry
{
	using System.Collections.Generic;
	using NordeMex.DebugUtilities;
	using Autodesk.Revit.DB;

	public class EdgeUtils
	{
		/// <summary>
		/// Only straight edges are kept; curved edges are skipped, and when t is given each line is
		/// replaced by its transformed copy.
		/// </summary>
		public static List<Line> GetEdgesAsLines(Document doc, List<Edge> edges, Transform t)
		{
			var lines = new List<Line>();
			try
			{
				// A null document or edge list skips all work and yields an empty list.
				if (doc is object && edges is object)
				{
					foreach (var edge in edges)
					{
						if (edge is object)
						{
							Curve curve = edge.AsCurve();
							if (curve is object)
							{
								if (curve is Line)
								{
									var line = curve as Line;
									if (t is object)
									{
										line = TransformUtils.GetLineTransformed(doc, t, line);
									}

									// The transformed result is checked again because the helper
									// may return null.
									if (line is object)
									{
										lines.Add(line);
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				DebugUtils.WriteLine($"  GetEdgesAsLines(Document doc, List<Edge> faceEdges, Transform t)  ", e);
			}

			return lines;
		}

		public static List<Curve> GetEdgesAsCurves(EdgeArray edges)
		{
			var curves = new List<Curve>();
			try
			{
				if (edges is object)
				{
					foreach (Edge edge in edges)
					{
						if (edge is object)
						{
							// Unlike GetEdgesAsLines, every non-null curve is kept, whether it is
							// a line, an arc or a spline.
							Curve curve = edge.AsCurve();
							if (curve is object)
							{
								curves.Add(curve);
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				DebugUtils.WriteLine($"  GetEdgesAsLines(Document doc, List<Edge> faceEdges, Transform t)  ", e);
			}

			return curves;
		}

		public static List<Edge> GetEgdesFromEdgeArray(EdgeArray ea)
		{
			var edges = new List<Edge>();

			try
			{
				// A null array throws here and is caught, so the caller gets an empty list.
				foreach (Edge edge in ea)
				{
					edges.Add(edge);
				}
			}
			catch (System.Exception e)
			{
				DebugUtils.WriteLine($" GetEgdesFromEdgeArray(EdgeArray ea)  ", e);
			}
			return edges;
		}
	}
}
