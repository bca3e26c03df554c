using System;
using System.Collections.Generic;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>
	/// Represents a Geometry for Meshes.
	/// </summary>
	public class Geometry : IGeometry, IDisposable
    {
        private bool _disposed;

        /// <summary>Gets or sets a list with the Original Vertex Indices (Vertices).</summary>
        public IList<int> OriginalVertexIndices {
            get; set;
        }

        /// <summary>Gets or sets a list with the Vertex Data Indices (Processed Vertices).</summary>
        public IList<int> VertexDataIndices {
            get; set;
        }

        /// <summary>Gets or sets the Geometry Group.</summary>
        public IGeometryGroup GeometryGroup {
            get; set;
        }
        
        /// <summary>Gets or sets the Material index.</summary>
        public int MaterialIndex {
            get; set;
        }

        /// <summary>Gets or sets if this geometry is a Quad.</summary>
        public bool IsQuad {
            get; set;
        }

        /// <summary>Gets or sets the Triangles Start Index.</summary>
        public int Index { get; set; }

        /// <summary>Gets or sets the Original Triangles Start Index.</summary>
        public int OriginalIndex { get; set; }

        /// <summary>
		/// Adds a new Vertex, Normal, UV, Tangent, Bone and other Vertex Data values.
		/// </summary>
		/// <typeparam name="TVertexData">The Vertex Data Type.</typeparam>
		/// <param name="assetLoaderContext">The Asset Loader Context instance to be used.</param>
		/// <param name="vertexIndex">The Vertex Index.</param>
		/// <param name="vertexData">The Vertex Data to be saved.</param>
		public void AddVertex<TVertexData>(AssetLoaderContext assetLoaderContext, int vertexIndex, TVertexData vertexData) where TVertexData : struct
        {
            // Point cloud loading only sends the vertex to the group and records no per-geometry
            // indices, so both index lists stay empty and a sub-mesh built from this geometry has
            // no indices.
            if (assetLoaderContext.Options.LoadPointClouds)
            {
                ((IGeometryGroup<TVertexData>)GeometryGroup).AddVertex(assetLoaderContext, vertexIndex, vertexData);
            }
            else
            {
                // The original index and the processed index are added together, so both lists
                // keep the same length and position i in each refers to the same corner.
                OriginalVertexIndices.Add(vertexIndex);
                // The group returns the index where it stored the vertex data; the cast requires
                // GeometryGroup to implement IGeometryGroup for this exact vertex type, or it
                // throws InvalidCastException.
                var vertexDataIndex = ((IGeometryGroup<TVertexData>)GeometryGroup).AddVertex(assetLoaderContext, vertexIndex, vertexData);
                VertexDataIndices.Add(vertexDataIndex);
            }
        }

        /// <summary>
        /// Gets the SubMesh Descriptor from this Geometry.
        /// </summary>
        /// <param name="indexStart">The index start value to be used.</param>
        public SubMeshDescriptor GetDescriptor(int indexStart) {
            // The index count is the number of processed vertex indices, so for quads it must be a
            // multiple of four and for triangles a multiple of three.
            return new SubMeshDescriptor(indexStart, VertexDataIndices.Count, IsQuad ? MeshTopology.Quads : MeshTopology.Triangles);
        }

        /// <summary>
        /// Call this function to dispose internal allocated data.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return early, so each list is disposed at most once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // Only lists that implement IDisposable are released; plain lists are left for the
            // garbage collector, and the references stay set after disposal.
            if (VertexDataIndices is IDisposable vertexDataIndicesIDisposable)
            {
                vertexDataIndicesIDisposable.Dispose();
            }
            if (OriginalVertexIndices is IDisposable originalVertexIndicesIDisposable)
            {
                originalVertexIndicesIDisposable.Dispose();
            }
        }
    }
}
