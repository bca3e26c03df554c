using System.Collections.Generic;
using TriLibCore.Geometries;
using TriLibCore.Interfaces;
using UnityEngine;
using Debug = UnityEngine.Debug;

// ReSharper disable InconsistentNaming
// ReSharper disable ParameterHidesMember

namespace TriLibCore.Utils
{
	/// <summary>
	/// Normal calculation support.
	/// </summary>
	internal static class NormalSolver
	{
		/// <summary>
		/// Represents a vertex key.
		/// </summary>
		private struct VertexKey
		{
			/// <summary>
			/// The position X coordinate.
			/// </summary>
			private readonly long _x;

			/// <summary>
			/// The position Y coordinate.
			/// </summary>
			private readonly long _y;

			/// <summary>
			/// The position Z coordinate.
			/// </summary>
			private readonly long _z;

			/// <summary>
			/// Position tolerance.
			/// </summary>
			private const int Tolerance = 100000;

			/// <summary>
			/// Creates a new <see cref="VertexKey"/> instance.
			/// </summary>
			/// <param name="position">The vertex position.</param>
			public VertexKey(Vector3 position)
			{
				// Positions are quantized to 1/100000 units so near-identical points share a key:
				// 0.1234501 and 0.1234549 both map to 12345. Points straddling a rounding boundary
				// still get different keys.
				_x = (long) Mathf.Round(position.x * Tolerance);
				_y = (long) Mathf.Round(position.y * Tolerance);
				_z = (long) Mathf.Round(position.z * Tolerance);
			}

			/// <summary>
			/// Returns if the current instance has the same values of the input one.
			/// </summary>
			/// <param name="obj">The input <see cref="VertexKey"/> instance.</param>
			/// <returns><see langword="true"/>, if the values match; <see langword="false"/>, otherwise.</returns>
			public override bool Equals(object obj)
			{
				// The unboxing cast assumes obj is a VertexKey; the only caller is the dictionary
				// keyed by this type.
				var key = (VertexKey) obj;
				return _x == key._x && _y == key._y && _z == key._z;
			}

			/// <summary>
			/// Returns a hash code for the current instance.
			/// </summary>
			/// <returns>The hash code.</returns>
			public override int GetHashCode()
			{
				unchecked
				{
					// Unchecked lets the long products wrap instead of throwing. Equal keys always
					// produce equal hashes, which the dictionary requires.
					return ((_x * 7) ^ (_y * 13) ^ (_z * 27)).GetHashCode();
				}
			}
		}

		/// <summary>
		/// Represents a vertex entry.
		/// </summary>
		private struct VertexEntry
		{
			/// <summary>
			/// The mesh index where the vertex is present.
			/// </summary>
			public int MeshIndex;

			/// <summary>
			/// The mesh element index where the vertex is present.
			/// </summary>
			public int ElementIndex;

			/// <summary>
			/// The vertex index.
			/// </summary>
			public int VertexIndex;

			/// <summary>
			/// Creates a new <see cref="VertexEntry"/> instance.
			/// </summary>
			/// <param name="meshIndex">The mesh index.</param>
			/// <param name="elementIndex">The mesh element index.</param>
			/// <param name="vertexIndex">The vertex index.</param>
			public VertexEntry(int meshIndex, int elementIndex, int vertexIndex)
			{
				MeshIndex = meshIndex;
				ElementIndex = elementIndex;
				VertexIndex = vertexIndex;
			}
		}

		/// <summary>
		/// Calculates normals on a mesh data.
		/// </summary>
		/// <param name="verticesData">A <see cref="List{T}"/> of <see cref="Vector3"/>, containing the Vertex Data.</param>
		/// <param name="geometriesData">A <see cref="Dictionary{TKey,TValue}"/> containing the Geometry indices and the indices where the data is present on the Vertex Data list.</param>
		/// <param name="assetLoaderContext">a <see cref="AssetLoaderContext"/> instance.</param>
		/// <returns>A <see cref="Vector3"/> array containing the calculated normals.</returns>
		public static Vector3[] CalculateNormals(IList<Vector3> verticesData,
			Dictionary<int, IGeometry> geometriesData, AssetLoaderContext assetLoaderContext)
		{
			// One normal is stored per vertex-data entry. Entries that no face references stay at
			// the zero vector.
			var normals = new Vector3[verticesData.Count];
			// Entries are grouped by quantized position, so split vertices at one spot (for
			// example, with different UVs) can be smoothed together.
			var dictionary = new Dictionary<VertexKey, List<VertexEntry>>(verticesData.Count);

			void AddToDictionary(int vertexIndex, int geometryIndex, int elementIndex)
			{
				var key = new VertexKey(verticesData[vertexIndex]);
				if (!dictionary.TryGetValue(key, out var entries))
				{
					entries = new List<VertexEntry>(4);
					dictionary.Add(key, entries); //Create a new entry with the current vertex position, so other faces that use the same vertex position are merged
				}
				var vertexEntry = new VertexEntry(geometryIndex, elementIndex, vertexIndex);
				// A vertex gets one entry per face that uses it, so a vertex shared by three faces
				// appears three times in its group.
				entries.Add(vertexEntry);
			}

			// Faces blend when the angle between their normals is at most SmoothingAngle.
			// Comparing cosines avoids an arccosine per pair. At 60 degrees the threshold is 0.5.
			var cosThreshold = Mathf.Cos(assetLoaderContext.Options.SmoothingAngle * Mathf.Deg2Rad);
			// Arrays are indexed by geometry Index, so Index values must cover 0..Count-1 without
			// gaps.
			var triangleNormals = new Vector3[geometriesData.Count][];
			foreach (var geometryData in geometriesData.Values)
			{
				var index = geometryData.Index;
				var faceIndices = geometryData.VertexDataIndices;
				// Quads store four indices per face and triangles three: 12 indices make 3 quads
				// or 4 triangles.
				triangleNormals[index] = new Vector3[geometryData.IsQuad ? faceIndices.Count / 4 : faceIndices.Count / 3];
				for (var i = 0; i < faceIndices.Count; i += geometryData.IsQuad ? 4 : 3)
				{
					var idx0 = faceIndices[i];
					var idx1 = faceIndices[i + 1];
					var idx2 = faceIndices[i + 2];
					// Only the first three corners define the face normal, so a non-planar quad
					// takes the normal of its first triangle.
					var direction1 = (verticesData[idx1] - verticesData[idx0]).normalized;
					var direction2 = (verticesData[idx2] - verticesData[idx0]).normalized;
					var faceIndex = i / (geometryData.IsQuad ? 4 : 3);
					// The winding idx0, idx1, idx2 decides which side the normal faces. A
					// degenerate face gives a zero normal, which adds nothing when accumulated.
					triangleNormals[index][faceIndex] = Vector3.Cross(direction1, direction2).normalized;
					AddToDictionary(idx0, index, faceIndex);
					AddToDictionary(idx1, index, faceIndex);
					AddToDictionary(idx2, index, faceIndex);
					if (geometryData.IsQuad)
					{
						// The fourth quad corner shares the face normal computed from the first
						// three corners.
						AddToDictionary(faceIndices[i + 3], index, faceIndex);
					}
				}
			}

			// Every pair in a group is compared, so the cost grows with the square of the faces
			// sharing one position.
			foreach (var vertexEntries in dictionary.Values)
			{
				//We're iterating the vertices with the same positions as one
				for (var i = 0; i < vertexEntries.Count; i++)
				{
					var vertexEntry = vertexEntries[i];
					Vector3 normalAccumulator = default;
					for (var j = 0; j < vertexEntries.Count; j++)
					{
						// Checked inside the inner loop so cancellation is still noticed while
						// processing a position shared by very many faces.
						assetLoaderContext.CancellationToken.ThrowIfCancellationRequested();

						//Add all the faces of vertices where the position is the same together, so we obtain smooth normals
						var otherVertexEntry = vertexEntries[j];
						// Entries with this vertex index are faces that actually use the vertex,
						// so they are always added regardless of angle.
						if (vertexEntry.VertexIndex == otherVertexEntry.VertexIndex)
						{
							normalAccumulator += triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
						}
						else
						{
							var normalA = triangleNormals[vertexEntry.MeshIndex][vertexEntry.ElementIndex];
							var normalB = triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
							var cosAngle = Vector3.Dot(normalA, normalB);
							// Other vertices at the same spot contribute only when their face lies
							// within the smoothing angle of this entry's face, which keeps hard
							// edges sharp.
							if (cosAngle >= cosThreshold)
							{
								normalAccumulator += triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
							}
						}
					}
					// A vertex with several entries is written once per entry, so the value
					// computed for its last entry in the group is the one kept.
					normals[vertexEntry.VertexIndex] = normalAccumulator.normalized;
				}
			}
			return normals;
		}

		/// <summary>
		/// Calculates normals on a Mesh Data.
		/// </summary>
		/// <typeparam name="T">The vertex data struct type.</typeparam>
		/// <param name="geometryGroup">The geometry group.</param>
		/// <param name="verticesData">A <see cref="List{T}"/> of <see cref="Vector3"/>, containing the Vertex Data.</param>
		/// <param name="geometriesData">A <see cref="Dictionary{TKey,TValue}"/> containing the Geometry indices and the indices where the data is present on the Vertex Data list.</param>
		/// <param name="assetLoaderContext">The <see cref="AssetLoaderContext" /> instance.</param>
		public static void CalculateNormals<T>(IGeometryGroup geometryGroup, 
			IList<T> verticesData, Dictionary<int, IGeometry> geometriesData, AssetLoaderContext assetLoaderContext) where T : IVertexData
		{
			// This is the same algorithm as the Vector3 overload, except positions are read
			// through GetPosition and results are written back through SetNormal.
			var dictionary = new Dictionary<VertexKey, List<VertexEntry>>(verticesData.Count);

			void AddToDictionary(int vertexIndex, int geometryIndex, int elementIndex)
			{
				var key = new VertexKey(verticesData[vertexIndex].GetPosition(geometryGroup));
				if (!dictionary.TryGetValue(key, out var entries))
				{
					entries = new List<VertexEntry>(4);
					dictionary.Add(key, entries); //Create a new entry with the current vertex position, so other faces that use the same vertex position are merged
				}
				var vertexEntry = new VertexEntry(geometryIndex, elementIndex, vertexIndex);
				entries.Add(vertexEntry);
			}
			
			var cosThreshold = Mathf.Cos(assetLoaderContext.Options.SmoothingAngle * Mathf.Deg2Rad);
			var triangleNormals = new Vector3[geometriesData.Count][];
			foreach (var geometryData in geometriesData.Values)
			{
				var index = geometryData.Index;
				var faceIndices = geometryData.VertexDataIndices;
				triangleNormals[index] = new Vector3[geometryData.IsQuad ? faceIndices.Count / 4 : faceIndices.Count / 3];
				for (var i = 0; i < faceIndices.Count; i += geometryData.IsQuad ? 4 : 3)
				{
					var idx0 = faceIndices[i];
					var idx1 = faceIndices[i + 1];
					var idx2 = faceIndices[i + 2];
					var position0 = verticesData[idx0].GetPosition(geometryGroup);
					var position1 = verticesData[idx1].GetPosition(geometryGroup);
					var position2 = verticesData[idx2].GetPosition(geometryGroup);
					var direction1 = (position1 - position0).normalized;
					var direction2 = (position2 - position0).normalized;
					var faceIndex = i / (geometryData.IsQuad ? 4 : 3);
					// A degenerate face yields a zero normal here too, and it adds nothing to the
					// sums.
					triangleNormals[index][faceIndex] = Vector3.Cross(direction1, direction2).normalized;
					AddToDictionary(idx0, index, faceIndex);
					AddToDictionary(idx1, index, faceIndex);
					AddToDictionary(idx2, index, faceIndex);
					if (geometryData.IsQuad)
					{
						AddToDictionary(faceIndices[i + 3], index, faceIndex);
					}
				}
			}
			foreach (var vertexEntries in dictionary.Values)
			{
				//We're iterating the vertices with the same positions as one
				for (var i = 0; i < vertexEntries.Count; i++)
				{
					var vertexEntry = vertexEntries[i];
					Vector3 normalAccumulator = default;
					for (var j = 0; j < vertexEntries.Count; j++)
					{
						assetLoaderContext.CancellationToken.ThrowIfCancellationRequested();

						//Add all the faces of vertices where the position is the same together, so we obtain smooth normals
						var otherVertexEntry = vertexEntries[j];
						if (vertexEntry.VertexIndex == otherVertexEntry.VertexIndex)
						{
							normalAccumulator += triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
						}
						else
						{
							var normalA = triangleNormals[vertexEntry.MeshIndex][vertexEntry.ElementIndex];
							var normalB = triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
							var cosAngle = Vector3.Dot(normalA, normalB);
							if (cosAngle >= cosThreshold)
							{
								normalAccumulator += triangleNormals[otherVertexEntry.MeshIndex][otherVertexEntry.ElementIndex];
							}
						}
					}
					// If T is a value type this is a copy, so it must be stored back or the new
					// normal is lost.
					var vertexData = verticesData[vertexEntry.VertexIndex];
					vertexData.SetNormal(normalAccumulator.normalized, geometryGroup);
					verticesData[vertexEntry.VertexIndex] = vertexData;
				}
			}
		}
	}
}
