using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Interfaces
{
    /// <summary>
    /// A group of geometries that becomes one mesh.
    /// </summary>
    public interface IGeometryGroup : IDisposable
    {
        /// <summary>Gets or sets the mesh name.</summary>
        string Name { get; set; }
        /// <summary>Gets or sets the generated mesh.</summary>
        Mesh Mesh { get; set; }
        /// <summary>Gets or sets the pivot added to every position.</summary>
        Vector3 Pivot { get; set; }
        /// <summary>Gets or sets the blend shape keys.</summary>
        IList<IBlendShapeKey> BlendShapeKeys { get; set; }
        /// <summary>Gets the vertex positions.</summary>
        IEnumerable<Vector3> VerticesStream { get; }
        /// <summary>Gets the vertex normals.</summary>
        IEnumerable<Vector3> NormalsStream { get; }
        /// <summary>Gets the vertex attribute offsets, in floats.</summary>
        Dictionary<VertexAttribute, int> GetVertexAttributes();
        /// <summary>Gets the float count of one vertex.</summary>
        int GetFloatAttributesCount();
        /// <summary>Sets up the group storage.</summary>
        void Setup(AssetLoaderContext assetLoaderContext, int verticesCapacity, int geometriesCapacity, int bonesCapacity);
        /// <summary>Gets the geometry of a material.</summary>
        TGeometry GetGeometry<TGeometry>(AssetLoaderContext assetLoaderContext, int materialIndex, bool isQuad) where TGeometry : class, IGeometry, new();
        /// <summary>Generates the mesh.</summary>
        Mesh GenerateMesh(AssetLoaderContext assetLoaderContext, Matrix4x4[] bindPoses = null);
        /// <summary>Adds a bone weight to a vertex.</summary>
        void AddBoneWeight(int vertexIndex, BoneWeight1 boneWeight1);
        /// <summary>Keeps the four strongest bone weights of each vertex.</summary>
        void LimitBoneWeights(AssetLoaderContext assetLoaderContext);
        /// <summary>Turns this group's positions into blend shape deltas against a base group.</summary>
        void TransferToBlendShape(IGeometryGroup baseGeometryGroup, IBlendShapeKey blendShapeKey, IList<int> originalVertexIndices);
    }

    /// <summary>
    /// A geometry group holding vertices of one type.
    /// </summary>
    /// <typeparam name="TVertexData">The vertex data type.</typeparam>
    public interface IGeometryGroup<TVertexData> : IGeometryGroup where TVertexData : struct
    {
        /// <summary>Adds a vertex and returns the index where it is stored.</summary>
        int AddVertex(AssetLoaderContext assetLoaderContext, int vertexIndex, TVertexData vertexData);
    }
}
