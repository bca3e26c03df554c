/*
 * Computes a tangent for each vertex of a mesh from its positions, normals and first UV set. Each
 * face of every geometry derives a tangent direction from its position and UV edge differences and
 * adds it to each vertex it touches. A second pass then makes each sum unit length and
 * perpendicular to that vertex's normal. Vertices, normals and the vertex data list share the same
 * indices, so normals needs at least as many entries as vertices.
 */
using System.Collections.Generic;
using TriLibCore.Geometries;
using TriLibCore.Interfaces;
using UnityEngine;

namespace TriLibCore.Utils
{
	/// <summary>
	/// Tangent calculation support.
	/// </summary>
	internal static class TangentSolver
	{
		/// <summary>
		/// Calculates the Tangents of a Mesh.
		/// </summary>
		/// <param name="geometryGroup">The geometry group.</param>
		/// <param name="vertices">The Mesh vertices.</param>
		/// <param name="normals">The Mesh normals.</param>
		/// <param name="geometriesData">The Mesh data dictionary.</param>
		/// <param name="verticesData">The vertices data array.</param>
		/// <param name="assetLoaderContext">A <see cref="AssetLoaderContext"/> instance.</param>
		/// <returns>The calculated tangents.</returns>
		public static Vector3[] CalculateTangents<TVertexData>(IGeometryGroup geometryGroup, Vector3[] vertices,
			Vector3[] normals, 
			Dictionary<int, IGeometry> geometriesData, 
			IList<TVertexData> verticesData, AssetLoaderContext assetLoaderContext) where TVertexData : struct, IVertexData
		{
			var verticesLength = vertices.Length;
			var tangents = new Vector3[verticesLength];
			var triangleSum = new Vector3[verticesLength];
			var triangleSum2 = new Vector3[verticesLength];
			foreach (var item in geometriesData)
			{
				var geometryData = item.Value;
				var indices = geometryData.VertexDataIndices;
				var i = 0;
				// The index advances by four for quads and three otherwise, and only the first
				// three corners of each face are read.
				while (i < indices.Count)
				{
					var index1 = indices[i];
					var index2 = indices[i + 1];
					var index3 = indices[i + 2];
					var v1 = vertices[index1];
					var v2 = vertices[index2];
					var v3 = vertices[index3];
					var uv1 = verticesData[index1].GetUV1(geometryGroup);
					var uv2 = verticesData[index2].GetUV1(geometryGroup);
					var uv3 = verticesData[index3].GetUV1(geometryGroup);
					var x1 = v2.x - v1.x;
					var x2 = v3.x - v1.x;
					var y1 = v2.y - v1.y;
					var y2 = v3.y - v1.y;
					var z1 = v2.z - v1.z;
					var z2 = v3.z - v1.z;
					var s1 = uv2.x - uv1.x;
					var s2 = uv3.x - uv1.x;
					var t1 = uv2.y - uv1.y;
					var t2 = uv3.y - uv1.y;
					// Inverse of the UV edge determinant; when the three UVs are collinear this
					// divides by zero and d becomes infinite.
					var d = 1.0f / (s1 * t2 - s2 * t1);
					// Solves the UV-to-position edge system for the direction of increasing U,
					// e.g. edges (1,0,0) and (0,1,0) with UV edges (1,0) and (0,1) give d=1 and
					// sum=(1,0,0).
					var sum = new Vector3((t2 * x1 - t1 * x2) * d, (t2 * y1 - t1 * y2) * d, (t2 * z1 - t1 * z2) * d);
					var sum2 = new Vector3((s1 * x2 - s2 * x1) * d, (s1 * y2 - s2 * y1) * d, (s1 * z2 - s2 * z1) * d);
					triangleSum[index1] += sum;
					triangleSum[index2] += sum;
					triangleSum[index3] += sum;
					triangleSum2[index1] += sum2;
					triangleSum2[index2] += sum2;
					triangleSum2[index3] += sum2;
					i += geometryData.IsQuad ? 4 : 3;
				}
			}
			for (var i = 0; i < verticesLength; i++)
			{
				var n = normals[i];
				var t = triangleSum[i];
				// Normalizes n and makes t unit length and perpendicular to it, e.g. n=(0,1,0),
				// t=(1,1,0) yields t=(1,0,0).
				Vector3.OrthoNormalize(ref n, ref t);
				tangents[i] = t;
				// Cancellation is checked once per vertex, so a long pass can be aborted.
				assetLoaderContext.CancellationToken.ThrowIfCancellationRequested();
			}
			return tangents;
		}
	}
}
