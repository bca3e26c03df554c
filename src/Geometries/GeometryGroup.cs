/*
 * Collects the vertices of one mesh, split by material into index lists, and turns them into a
 * Unity Mesh. A loader calls Setup first to create the vertex, geometry and bone-weight
 * collections, then fills them through AddBoneWeight, LimitBoneWeights, AddVertex and GetGeometry.
 * Each added vertex updates sticky flags that record which attributes any vertex carries.
 * GenerateMesh then runs InitialMeshSetup (normal generation, vertex merging, back-face
 * duplication, pivot offset), uploads the vertices and one submesh per geometry, and finishes with
 * FinalMeshSetup, which recalculates data, adds blend shapes and clears unused channels. The
 * CreateVerticesAsNativeLists option picks native or managed lists, and it must not change between
 * calls, since later code casts to the matching type.
 */
using System;
using System.Collections.Generic;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Utils;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// Represents the <see cref="IGeometryGroup{TVertexData}"/> implementation.
    /// </summary>
    /// <typeparam name="TVertexData">The virtual copy vertex data type.</typeparam>
    public class GeometryGroup<TVertexData> : IGeometryGroup<TVertexData> where TVertexData : struct, IVertexData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has normals.
        /// </summary>
        public bool HasNormals { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has tangents.
        /// </summary>
        public bool HasTangents { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has colors.
        /// </summary>
        public bool HasColors { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has Uv1.
        /// </summary>
        public bool HasUv1 { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has Uv2.
        /// </summary>
        public bool HasUv2 { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has Uv3.
        /// </summary>
        public bool HasUv3 { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has Uv4.
        /// </summary>
        public bool HasUv4 { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has bones.
        /// </summary>
        public bool HasBones { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the geometry has invalid normals.
        /// </summary>
        public bool HasInvalidNormals { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="UnityEngine.Mesh"/> name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the asset is used.
        /// </summary>
        public bool Used { get; set; }
        /// <summary>
        /// Gets or sets the geometry raw bone weights.
        /// </summary>
        public IDictionary<int, IList<BoneWeight1>> RawBoneWeights { get; set; }
        /// <summary>
        /// Gets or sets the geometry processed bone weights.
        /// </summary>
        public IList<BoneWeight> ProcessedBoneWeights { get; set; }
        /// <summary>
        /// Gets the <see cref="TVertexData"/> collection.
        /// </summary>
        public IList<TVertexData> VerticesData { get; private set; }
        /// <summary>
        /// Gets the <see cref="VerticesData"/> count.
        /// </summary>
        public int VerticesDataCount => VerticesData.Count;
        /// <summary>
        /// Set by the first Dispose call, so a repeated call returns before disposing the
        /// geometries and lists a second time.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Starting capacity of each per-vertex list created by AddBoneWeight; LimitBoneWeights
        /// also keeps at most four weights per vertex.
        /// </summary>
        private const int BoneWeightVerticesCapacity = 4;

        /// <summary>
        /// Stored by SetVertexAttributes and returned as is by GetVertexAttributes; nothing else in
        /// this class reads it.
        /// </summary>
        Dictionary<VertexAttribute, int> _vertexAttributes;
        /// <summary>
        /// Stored by SetFloatAttributesCount and returned by GetFloatAttributesCount; nothing else
        /// in this class reads it.
        /// </summary>
        private int _floatAttributesCount;

        /// <summary>
        /// Gets the vertex attributes.
        /// </summary>
        /// <returns>The vertex attributes.</returns>
        public Dictionary<VertexAttribute, int> GetVertexAttributes()
        {
            return _vertexAttributes;
        }
        /// <summary>
        /// Gets or sets the material index based <see cref="TriLibCore.Interfaces.IGeometry"/> implementations.
        /// </summary>
        public Dictionary<int, IGeometry> GeometriesData { get; private set; }
        /// <summary>
        /// Gets or sets the <see cref="TriLibCore.Interfaces.IGeometryGroup{TVertexData}"/> blend shapes.
        /// </summary>
        public IList<IBlendShapeKey> BlendShapeKeys { get; set; }
        /// <summary>
        /// Gets or sets the merged vertices capacity.
        /// </summary>
        public int VerticesCapacity { get; set; }
        /// <summary>
        /// Gets or sets the merged geometries capacity.
        /// </summary>
        public int GeometriesCapacity { get; set; }
        /// <summary>
        /// Gets or sets the merged bones capacity.
        /// </summary>
        public int BonesCapacity { get; set; }
        /// <summary>
        /// Gets the geometry vertices collection.
        /// </summary>
        public IEnumerable<Vector3> VerticesStream
        {
            // Positions are produced lazily from VerticesData on each enumeration;
            // TransferToBlendShape walks this in step with another group's vertex list.
            get
            {
                for (var i = 0; i < VerticesData.Count; i++)
                {
                    yield return VerticesData[i].GetPosition(this);
                }
            }
        }
        /// <summary>
        /// Gets the geometry normals collection.
        /// </summary>
        public IEnumerable<Vector3> NormalsStream
        {
            // Same lazy walk as VerticesStream, but yields normals; for PositionVertexData every
            // item is a zero vector.
            get
            {
                for (var i = 0; i < VerticesData.Count; i++)
                {
                    yield return VerticesData[i].GetNormal(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets the geometry pivot.
        /// </summary>
        public Vector3 Pivot { get; set; }

        /// <summary>
        /// Disposes the current <see cref="GeometryGroup{TVertexData}"/>.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return here, so geometries and buffers are released only once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // Each geometry releases its own index lists.
            foreach (var geometry in GeometriesData.Values)
            {
                geometry.Dispose();
            }
            // A managed List does not implement IDisposable and is skipped here; any other
            // collection that does is released.
            if (VerticesData is IDisposable vertexDataDisposable)
            {
                vertexDataDisposable.Dispose();
            }
            // ProcessedBoneWeights is either a native list or a plain array from LimitBoneWeights;
            // an array is not IDisposable and is skipped.
            if (ProcessedBoneWeights is IDisposable boneWeightDisposable)
            {
                boneWeightDisposable.Dispose();
            }
        }

        /// <summary>
        /// Setup the geometry.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to load the <see cref="IGeometryGroup"/>.</param>
        /// <param name="verticesCapacity">The vertices capacity.</param>
        /// <param name="geometriesCapacity">The geometries capacity.</param>
        /// <param name="bonesCapacity">The bones capacity.</param>
        public virtual void Setup(AssetLoaderContext assetLoaderContext, int verticesCapacity, int geometriesCapacity, int bonesCapacity)
        {
            // Setup must run before any other call that touches VerticesData, GeometriesData or
            // RawBoneWeights, since they start out null. The option checked here must stay the
            // same afterwards, because GenerateMesh casts to NativeList or List based on that same
            // option.
            if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
            {
                VerticesData = new NativeList<TVertexData>(verticesCapacity, Allocator.Persistent);
            }
            else
            {
                VerticesData = new List<TVertexData>(verticesCapacity);
            }
            GeometriesData = new Dictionary<int, IGeometry>(geometriesCapacity);
            // With no bones, RawBoneWeights stays null; otherwise it is sized by vertex count,
            // since it is keyed by vertex index rather than by bone.
            RawBoneWeights = bonesCapacity == 0 ? null : new Dictionary<int, IList<BoneWeight1>>(verticesCapacity);
            // GetGeometry sizes each new geometry's index lists from VerticesCapacity.
            VerticesCapacity = verticesCapacity;
            GeometriesCapacity = geometriesCapacity;
            BonesCapacity = bonesCapacity;
        }

        /// <summary>
        /// Adds a new bone weight to the geometry.
        /// </summary>
        /// <param name="vertexIndex">The vertex index.</param>
        /// <param name="boneWeight1">The bone weight (1).</param>
        public void AddBoneWeight(int vertexIndex, BoneWeight1 boneWeight1)
        {
            // A vertex may receive several weights: the first call for a vertex index creates its
            // list, and later calls append to it. Example: two calls for vertex 7 with bones 1 and
            // 3 leave one list of two entries under key 7. RawBoneWeights is null when Setup got a
            // bones capacity of zero, so this relies on a non-zero bones capacity.
            if (!RawBoneWeights.TryGetValue(vertexIndex, out var boneWeightList))
            {
                boneWeightList = new List<BoneWeight1>(BoneWeightVerticesCapacity);
                RawBoneWeights.Add(vertexIndex, boneWeightList);
            }
            boneWeightList.Add(boneWeight1);
            RawBoneWeights[vertexIndex] = boneWeightList;
            // Marks the group as skinned, which LimitBoneWeights and FinalMeshSetup check.
            HasBones = true;
        }

        /// <summary>
        /// Adds a vertex to the current group.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to load the geometry.</param>
        /// <param name="vertexIndex">The vertex index.</param>
        /// <param name="vertexData">The vertex data to add.</param>
        /// <returns>The vertex data index.</returns>
        public int AddVertex(AssetLoaderContext assetLoaderContext, int vertexIndex, TVertexData vertexData)
        {
            // Skinned vertex types take their weight from ProcessedBoneWeights, which
            // LimitBoneWeights builds from the raw weights, so that step has to come before such
            // vertices are added.
            if (vertexData.GetUsesBoneWeight(this))
            {
                vertexData.SetBoneWeight(ListUtils.FixIndex(vertexIndex, ProcessedBoneWeights), this);
            }
            // Swapping happens before the UV flags below are updated, so HasUv1 and HasUv2
            // describe the swapped channels.
            if (assetLoaderContext.Options.SwapUVs)
            {
                var uv1 = vertexData.GetUV1(this);
                vertexData.SetUV1(vertexData.GetUV2(this), this);
                vertexData.SetUV2(uv1, this);
            }
            // A normal counts as invalid when any component exceeds 1 in magnitude, e.g. (0, 1.5,
            // 0). That makes InitialMeshSetup and FinalMeshSetup regenerate normals as if none
            // were given.
            HasInvalidNormals = HasInvalidNormals || Mathf.Abs(vertexData.GetNormal(this).x) > 1 || Mathf.Abs(vertexData.GetNormal(this).y) > 1 || Mathf.Abs(vertexData.GetNormal(this).z) > 1;
            // Flags only ever turn on: each is true once at least one vertex has a non-default
            // value for that attribute, and later vertices cannot clear it. An all-zero normal,
            // tangent, color or UV counts as absent.
            HasNormals = HasNormals || vertexData.GetNormal(this) != default;
            HasTangents = HasTangents || (Vector3)vertexData.GetTangent(this) != default(Vector3);
            HasColors = HasColors || vertexData.GetColor(this) != default;
            HasUv1 = HasUv1 || vertexData.GetUV1(this) != default;
            HasUv2 = HasUv2 || vertexData.GetUV2(this) != default;
            HasUv3 = HasUv3 || vertexData.GetUV3(this) != default;
            HasUv4 = HasUv4 || vertexData.GetUV4(this) != default;
            // Vertices are appended in call order, so the returned index is the new last position;
            // the third vertex added returns 2. Geometry index lists refer to VerticesData by
            // these indices.
            VerticesData.Add(vertexData);
            return VerticesData.Count - 1;
        }

        /// <summary>
        /// Gets a material index based <see cref="IGeometry"/> from the current <see cref="IGeometryGroup"/>.
        /// </summary>
        /// <typeparam name="TGeometry">The <see cref="IGeometry"/> type.</typeparam>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to load the geometry.</param>
        /// <param name="materialIndex">The material index.</param>
        /// <param name="isQuad">Indicates whether the model has quads.</param>
        /// <returns>The <see cref="IGeometry"/>.</returns>
        public virtual TGeometry GetGeometry<TGeometry>(AssetLoaderContext assetLoaderContext, int materialIndex, bool isQuad) where TGeometry : class, IGeometry, new()
        {
            // A separate quad geometry is only kept when KeepQuads is on; otherwise quads share
            // the triangle geometry of their material.
            isQuad &= assetLoaderContext.Options.KeepQuads;
            // Quad geometries are keyed 1073741823 above their material index, so they never share
            // an entry with the triangle geometry of the same material. Material 2 gives key 2 for
            // triangles and 1073741825 for quads. Later calls with the same key return the same
            // geometry.
            var geometryHashCode = isQuad ? 1073741823 + materialIndex : materialIndex;
            if (!GeometriesData.TryGetValue(geometryHashCode, out var geometry))
            {
                // Index and OriginalIndex both take the insertion position, so geometries are
                // numbered 0, 1, 2 in the order they are first requested.
                geometry = new TGeometry
                {
                    GeometryGroup = this,
                    IsQuad = isQuad,
                    Index = GeometriesData.Count,
                    OriginalIndex = GeometriesData.Count,
                    MaterialIndex = materialIndex
                };
                // Index lists follow the same native-or-managed choice as VerticesData, because
                // GenerateMesh casts them based on that option.
                if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
                {
                    geometry.VertexDataIndices = new NativeList<int>(VerticesCapacity, Allocator.Persistent);
                    geometry.OriginalVertexIndices = new NativeList<int>(VerticesCapacity, Allocator.Persistent);
                }
                else
                {
                    geometry.VertexDataIndices = new List<int>(VerticesCapacity);
                    geometry.OriginalVertexIndices = new List<int>(VerticesCapacity);
                }
                GeometriesData.Add(geometryHashCode, geometry);
            }
            return (TGeometry)geometry;
        }

        /// <summary>
        /// Gets or sets the  resulting <see cref="Mesh"/> instance.
        /// </summary>
        public Mesh Mesh { get; set; }

        /// <summary>
        /// Generates <see cref="TVertexData"/> vertex layout.
        /// </summary>
        /// <returns>The layout.</returns>
        public VertexAttributeDescriptor[] GetVerticesDataLayout()
        {
            // The layout comes from the first vertex, so the group must hold at least one vertex;
            // GenerateMesh only calls this when VerticesData is not empty.
            return VerticesData[0].GetLayout(this);
        }

        /// <summary>
        /// Generates the <see cref="UnityEngine.Mesh"/>.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to load the geometry.</param>
        /// <param name="bindPoses">The geometry bind poses.</param>
        /// <returns>The <see cref="UnityEngine.Mesh"/>.</returns>
        public Mesh GenerateMesh(AssetLoaderContext assetLoaderContext, Matrix4x4[] bindPoses = null)
        {
            // The mesh is built once and cached; later calls return the same instance even if the
            // vertices have changed since.
            if (Mesh != null)
            {
                return Mesh;
            }
            var mesh = new Mesh { name = Name };
            // Assigned before setup because InitialMeshSetup, FinalMeshSetup and
            // ProcessBlendShapeKey all work on the Mesh property. An empty group yields an empty
            // mesh that has only a name.
            Mesh = mesh;
            if (VerticesData.Count > 0)
            {
                // InitialMeshSetup must come first, because it can add, merge and move vertices
                // and add back-face geometries; the buffer sizes below are read after it.
                InitialMeshSetup(assetLoaderContext);
                Mesh.SetVertexBufferParams(VerticesData.Count, GetVerticesDataLayout());
                if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
                {
                    // The vertex structs are copied straight into the vertex buffer, so the field
                    // order of TVertexData has to match the layout from GetVerticesDataLayout.
                    Mesh.SetVertexBufferData(((NativeList<TVertexData>)VerticesData).NativeArray, 0, 0, VerticesData.Count);
                }
                else
                {
                    Mesh.SetVertexBufferData((List<TVertexData>)VerticesData, 0, 0, VerticesData.Count);
                }
                // All geometries share one 32-bit index buffer, so vertex indices above 65535 are
                // allowed. Example: geometries with 6 and 3 indices give an index count of 9, and
                // the second submesh starts at index 6.
                var indexCount = GetIndexCount();
                Mesh.SetIndexBufferParams(indexCount, IndexFormat.UInt32);
                Mesh.subMeshCount = GeometriesData.Count;
                var indexStart = 0;
                var subMeshIndex = 0;
                // Submeshes follow the dictionary's enumeration order. Each geometry's indices are
                // written at the running offset indexStart, and its descriptor records that start.
                foreach (var geometry in GeometriesData.Values)
                {
                    if (geometry == null)
                    {
                        continue;
                    }
                    // GetDescriptor receives the offset, so the submesh points at its own slice of
                    // the shared index buffer.
                    SubMeshDescriptor subMeshDescriptor = geometry.GetDescriptor(indexStart);
                    if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
                    {
                        Mesh.SetIndexBufferData(((NativeList<int>)geometry.VertexDataIndices).NativeArray, 0, indexStart, subMeshDescriptor.indexCount);
                    }
                    else
                    {
                        Mesh.SetIndexBufferData((List<int>)geometry.VertexDataIndices, 0, indexStart, subMeshDescriptor.indexCount);
                    }
                    Mesh.SetSubMesh(subMeshIndex++, subMeshDescriptor);
                    indexStart += subMeshDescriptor.indexCount;
                }
                FinalMeshSetup(assetLoaderContext, bindPoses);
            }
            return Mesh;
        }

        /// <summary>
        /// Gets the IndexCount.
        /// </summary>
        /// <returns>The index count.</returns>
        public int GetIndexCount()
        {
            // Sums the index list lengths of all non-null geometries, which is the space
            // GenerateMesh fills in the shared index buffer.
            var indexCount = 0;
            foreach (var geometry in GeometriesData.Values)
            {
                if (geometry != null)
                {
                    indexCount += geometry.VertexDataIndices.Count;
                }
            }
            return indexCount;
        }

        /// <summary>
        /// Finishes the <see cref="Mesh"/> setup.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to load the assets.</param>
        /// <param name="bindPoses">The mesh bind poses.</param>
        public void FinalMeshSetup(AssetLoaderContext assetLoaderContext, Matrix4x4[] bindPoses)
        {
            // Point clouds skip normals, tangents and blend shapes, and later lose their extra
            // channels.
            if (!assetLoaderContext.Options.LoadPointClouds)
            {
                // Counterpart of the branch in InitialMeshSetup: with
                // UseUnityNativeNormalCalculator on, Unity computes normals here after upload;
                // otherwise NormalSolver already ran before upload.
                if (!HasNormals || HasInvalidNormals)
                {
                    if (assetLoaderContext.Options.GenerateNormals && assetLoaderContext.Options.UseUnityNativeNormalCalculator)
                    {
                        if (assetLoaderContext.Options.ShowLoadingWarnings)
                        {
                            Debug.Log($"Mesh [{Name}] has no normals. TriLib will calculate them using Unity builtin normals calculator.");
                        }
                        Mesh.RecalculateNormals();
                    }
                }
                // Tangents are rebuilt when no vertex had one, or when generation is requested and
                // importing is off. This comes after the normal step, since Unity derives tangents
                // from normals and UVs.
                if (!HasTangents || (assetLoaderContext.Options.GenerateTangents && !assetLoaderContext.Options.ImportTangents))
                {
                    Mesh.RecalculateTangents();
                }
                // Each key becomes one blend shape frame on the mesh.
                if (BlendShapeKeys != null)
                {
                    for (var i = 0; i < BlendShapeKeys.Count; i++)
                    {
                        ProcessBlendShapeKey(assetLoaderContext, BlendShapeKeys[i]);
                    }
                }
            }
            // Bounds are refreshed from the final vertex positions, which include any pivot
            // offset.
            Mesh.RecalculateBounds();
            Mesh.bindposes = bindPoses;
            // Channels that no vertex used are cleared, so the mesh keeps no empty data; point
            // clouds also drop bone weights and the second to fourth UV sets.
            if (assetLoaderContext.Options.LoadPointClouds || !HasBones)
            {
                Mesh.boneWeights = null;
            }
            if (!HasUv1)
            {
                Mesh.uv = null;
            }
            if (assetLoaderContext.Options.LoadPointClouds || !HasUv2)
            {
                Mesh.uv2 = null;
            }
            if (assetLoaderContext.Options.LoadPointClouds || !HasUv3)
            {
                Mesh.uv3 = null;
            }
            if (assetLoaderContext.Options.LoadPointClouds || !HasUv4)
            {
                Mesh.uv4 = null;
            }
            if (!HasColors)
            {
                Mesh.colors = null;
            }
            // uv5 is always cleared. It is the TexCoord4 channel, which PositionVertexData's
            // layout uses for its group index.
            Mesh.uv5 = null;
            if (!assetLoaderContext.Options.LoadPointClouds)
            {
                if (assetLoaderContext.Options.OptimizeMeshes)
                {
                    Mesh.Optimize();
                }
                // Mesh data is released from CPU memory only when nothing later needs to read it:
                // not when reading is enabled, not for double-sided materials, and not in
                // CutoutAndTransparent alpha mode.
                if (!assetLoaderContext.Options.ReadEnabled && !assetLoaderContext.Options.DoubleSidedMaterials && assetLoaderContext.Options.AlphaMaterialMode != AlphaMaterialMode.CutoutAndTransparent)
                {
                    Cleanup();
                }
            }
        }

        /// <summary>
        /// Prepares the <see cref="Mesh"/> to use the given <see cref="AssetLoaderContext"/> options.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to prepare the <see cref="Mesh"/>.</param>
        public void InitialMeshSetup(AssetLoaderContext assetLoaderContext)
        {
            // Runs before the vertex buffer is filled, so every change made here ends up in the
            // mesh.
            if (!assetLoaderContext.Options.LoadPointClouds)
            {
                if (!HasNormals || HasInvalidNormals)
                {
                    // NormalSolver writes normals into VerticesData before upload; the Unity
                    // calculator path runs later, in FinalMeshSetup.
                    if (assetLoaderContext.Options.GenerateNormals && !assetLoaderContext.Options.UseUnityNativeNormalCalculator)
                    {
                        if (assetLoaderContext.Options.ShowLoadingWarnings)
                        {
                            Debug.Log($"Mesh [{Name}] has no normals. TriLib will calculate them.");
                        }
                        NormalSolver.CalculateNormals(this, VerticesData, GeometriesData, assetLoaderContext);
                    }
                }
                // Merging comes before back-face duplication, so the duplicated vertices are never
                // merged into their originals.
                if (assetLoaderContext.Options.MergeVertices)
                {
                    MergeVertices(assetLoaderContext);
                }
                if (assetLoaderContext.Options.DoubleSidedMaterials)
                {
                    // Every vertex is appended again with its normal negated. The copies start at
                    // originalVerticesCount, so the back copy of vertex i sits at
                    // originalVerticesCount + i.
                    var originalVerticesCount = VerticesData.Count;
                    for (var i = 0; i < originalVerticesCount; i++)
                    {
                        var vertexData = VerticesData[i];
                        vertexData.SetNormal(-vertexData.GetNormal(this), this);
                        VerticesData.Add(vertexData);
                    }
                    // max becomes one past the highest original vertex index in any geometry. Back
                    // faces get their original indices shifted by it, so they never collide with
                    // front ones. Example: if the highest original index is 9, front index 4
                    // becomes 14 on the back face.
                    var geometriesCount = GeometriesData.Count;
                    var max = 0;
                    // Keys are copied first because GeometriesData gains entries inside the next
                    // loop, and adding to a Dictionary while enumerating it throws.
                    var keys = new List<int>(geometriesCount);
                    foreach (var pair in GeometriesData)
                    {
                        var geometry = pair.Value;
                        for (var i = 0; i < geometry.OriginalVertexIndices.Count; i++)
                        {
                            int originalIndex = geometry.OriginalVertexIndices[i];
                            max = Mathf.Max(max, originalIndex);
                        }
                        keys.Add(pair.Key);
                    }
                    max++;
                    foreach (var key in keys)
                    {
                        var geometry = GeometriesData[key];
                        // Back geometries are plain Geometry objects numbered after the front
                        // ones: with three front geometries, front Index 1 gets back Index 4.
                        var newGeometry = new Geometry
                        {
                            GeometryGroup = geometry.GeometryGroup,
                            IsQuad = geometry.IsQuad,
                            MaterialIndex = geometry.MaterialIndex,
                            Index = geometriesCount + geometry.Index,
                            OriginalIndex = geometry.OriginalIndex,
                            VertexDataIndices = assetLoaderContext.Options.CreateVerticesAsNativeLists ? new NativeList<int>(geometry.VertexDataIndices.Count, Allocator.Persistent) : new List<int>(geometry.VertexDataIndices.Count),
                            OriginalVertexIndices = assetLoaderContext.Options.CreateVerticesAsNativeLists ? new NativeList<int>(geometry.OriginalVertexIndices.Count, Allocator.Persistent) : new List<int>(geometry.OriginalVertexIndices.Count)
                        };
                        // Each face's vertex order is reversed so the back face winds the other
                        // way. Example: with 10 original vertices, triangle (0, 1, 2) becomes (12,
                        // 11, 10), and quad (0, 1, 2, 3) becomes (13, 12, 11, 10).
                        if (geometry.IsQuad)
                        {
                            for (var j = 0; j < geometry.VertexDataIndices.Count; j += 4)
                            {
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j + 3]);
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j + 2]);
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j + 1]);
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j + 3]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j + 2]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j + 1]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j]);
                            }
                        }
                        else
                        {
                            for (var j = 0; j < geometry.VertexDataIndices.Count; j += 3)
                            {
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j + 2]);
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j + 1]);
                                newGeometry.VertexDataIndices.Add(originalVerticesCount + geometry.VertexDataIndices[j]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j + 2]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j + 1]);
                                newGeometry.OriginalVertexIndices.Add(max + geometry.OriginalVertexIndices[j]);
                            }
                        }
                        // Back faces are keyed below every material key, so none takes a front key.
                        GeometriesData.Add(int.MinValue + newGeometry.Index, newGeometry);
                    }
                    // Each blend shape index entry is duplicated under the shifted original index,
                    // so back-face vertices read the same displacement as their front twins. The
                    // map is copied to a list first because entries are added to it inside the
                    // loop.
                    if (BlendShapeKeys != null)
                    {
                        for (var i = 0; i < BlendShapeKeys.Count; i++)
                        {
                            var blendShapeKey = BlendShapeKeys[i];
                            foreach (var pair in new List<KeyValuePair<int, int>>(blendShapeKey.IndexMap))
                            {
                                blendShapeKey.IndexMap.Add(max + pair.Key, pair.Value);
                            }
                        }
                    }
                }
            }
            // The pivot offset is added to every position, including the back-face copies. It
            // applies to point clouds too, since it sits outside the point-cloud check.
            if (Pivot != Vector3.zero)
            {
                for (var i = 0; i < VerticesData.Count; i++)
                {
                    var vertexData = VerticesData[i];
                    vertexData.SetPosition(vertexData.GetPosition(this) + Pivot, this);
                    VerticesData[i] = vertexData;
                }
            }
        }

        /// <summary>
        /// Merges the vertices data in case of vertex reuse.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> used to merge the vertices.</param>
        public void MergeVertices(AssetLoaderContext assetLoaderContext)
        {
            // Vertices that compare equal as TVertexData values, through their Equals and
            // GetHashCode, collapse into one. Example: vertices A, B, A, C map to 0, 1, 0, 2, and
            // the list shrinks from 4 to 3 entries.
            if (VerticesData == null || VerticesData.Count == 0)
            {
                return;
            }
            var verticesCount = VerticesData.Count;
            var verticesDataUniqueness = new Dictionary<TVertexData, int>(VerticesData.Count);
            var vertexIndexMapping = new Dictionary<int, int>(VerticesData.Count);
            for (var i = 0; i < VerticesData.Count; i++)
            {
                var vertexData = VerticesData[i];
                if (!verticesDataUniqueness.TryGetValue(vertexData, out var value))
                {
                    // Each new unique vertex is numbered by how many unique vertices came before
                    // it.
                    value = verticesDataUniqueness.Count;
                    vertexIndexMapping.Add(i, value);
                    verticesDataUniqueness.Add(vertexData, value);
                }
                else
                {
                    vertexIndexMapping.Add(i, value);
                }
            }
            // Only VertexDataIndices are rewritten. OriginalVertexIndices still name the source
            // vertices, which ProcessBlendShapeKey uses to look up IndexMap.
            foreach (var pair in GeometriesData)
            {
                var geometry = pair.Value;
                for (var i = 0; i < geometry.VertexDataIndices.Count; i++)
                {
                    var value = geometry.VertexDataIndices[i];
                    if (vertexIndexMapping.TryGetValue(value, out var newValue))
                    {
                        geometry.VertexDataIndices[i] = newValue;
                    }
                }
            }
            var k = 0;
            // Unique vertices are written over the front of VerticesData, in the order the
            // dictionary enumerates its keys, and the rest is dropped.
            foreach (var vertexCached in verticesDataUniqueness.Keys)
            {
                VerticesData[k++] = vertexCached;
            }
            // Trailing entries are removed one at a time from the end.
            while (VerticesData.Count > k)
            {
                VerticesData.RemoveAt(VerticesData.Count - 1);
            }
            if (assetLoaderContext.Options.ShowLoadingWarnings)
            {
                Debug.Log($"Merged vertices from mesh [{Name}]. Before: {verticesCount}. After: {VerticesData.Count}");
            }
        }

        /// <summary>
        /// Processes the given blend shape keys.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> user to process the blend shape key.</param>
        /// <param name="blendShapeKey">The blend shape key to process.</param>
        public void ProcessBlendShapeKey(AssetLoaderContext assetLoaderContext, IBlendShapeKey blendShapeKey)
        {
            // A key without vertex deltas adds no frame.
            if (blendShapeKey.Vertices == null)
            {
                return;
            }
            // Deltas are stored per mesh vertex; a vertex whose original index is missing from
            // IndexMap keeps a zero delta.
            var vertices = new Vector3[VerticesData.Count];
            // Normal and tangent delta arrays exist only when those deltas will be calculated or
            // imported; otherwise null is passed to Unity, which then adds position deltas only.
            var normals = assetLoaderContext.Options.CalculateBlendShapeNormals || (assetLoaderContext.Options.ImportBlendShapeNormals && blendShapeKey.Normals != null) ? new Vector3[VerticesData.Count] : null;
            var tangents = assetLoaderContext.Options.CalculateBlendShapeNormals || (assetLoaderContext.Options.ImportBlendShapeNormals && blendShapeKey.Tangents != null) ? new Vector3[VerticesData.Count] : null;
            foreach (var geometry in GeometriesData.Values)
            {
                if (geometry == null)
                {
                    continue;
                }
                // OriginalVertexIndices and VertexDataIndices run in parallel, so position j links
                // a source vertex to its mesh vertex. When several mesh vertices come from one
                // source vertex, each receives its delta.
                for (var j = 0; j < geometry.OriginalVertexIndices.Count; j++)
                {
                    int originalIndex = geometry.OriginalVertexIndices[j];
                    if (!blendShapeKey.IndexMap.TryGetValue(originalIndex, out var blendShapeVertexIndex))
                    {
                        continue;
                    }
                    var index = geometry.VertexDataIndices[j];
                    vertices[index] = blendShapeKey.Vertices[blendShapeVertexIndex];
                    if (assetLoaderContext.Options.ImportBlendShapeNormals)
                    {
                        if (blendShapeKey.Normals != null)
                        {
                            normals[index] = blendShapeKey.Normals[blendShapeVertexIndex];
                        }
                        if (blendShapeKey.Tangents != null)
                        {
                            tangents[index] = blendShapeKey.Tangents[blendShapeVertexIndex];
                        }
                    }
                }
            }
            // The calculated normals are whole normals for the displaced shape; subtracting the
            // base normal turns them into the deltas Unity expects. Example: base (0, 1, 0) and
            // displaced (0, 0.8, 0.6) give the delta (0, -0.2, 0.6).
            if (!assetLoaderContext.Options.ImportBlendShapeNormals && assetLoaderContext.Options.CalculateBlendShapeNormals)
            {
                var geometryVertices = new Vector3[VerticesData.Count];
                for (var k = 0; k < geometryVertices.Length; k++)
                {
                    geometryVertices[k] = VerticesData[k].GetPosition(this) + vertices[k];
                }
                normals = NormalSolver.CalculateNormals(geometryVertices, GeometriesData, assetLoaderContext);
                // Tangents are only solved when some UV set exists; otherwise the tangent array
                // stays all zeros.
                if (HasUv1 || HasUv2 || HasUv3 || HasUv4)
                {
                    tangents = TangentSolver.CalculateTangents(this, geometryVertices, normals, GeometriesData, VerticesData, assetLoaderContext);
                    for (var k = 0; k < tangents.Length; k++)
                    {
                        tangents[k] = tangents[k] - (Vector3)VerticesData[k].GetTangent(this);
                    }
                }
                for (var k = 0; k < normals.Length; k++)
                {
                    normals[k] = normals[k] - VerticesData[k].GetNormal(this);
                }
            }
            var blendShapeKeyName = blendShapeKey.Name;
            // A name already on the mesh gets (0) appended, so a second key named Smile is added
            // as Smile(0).
            if (Mesh.GetBlendShapeIndex(blendShapeKeyName) >= 0)
            {
                blendShapeKeyName += "(0)";
            }
            Mesh.AddBlendShapeFrame(blendShapeKeyName, blendShapeKey.FrameWeight, vertices, normals, tangents);
        }

        /// <summary>
        /// Limits the bone weights.
        /// </summary>
        /// <param name="assetLoaderContext">The <see cref="AssetLoaderContext"/> to limit the bone weights.</param>
        public void LimitBoneWeights(AssetLoaderContext assetLoaderContext)
        {
            // Turns each vertex's raw weight list into one BoneWeight that keeps the four heaviest
            // influences, rescaled to sum to 1. Example: weights 0.5, 0.3, 0.2, 0.1 and 0.05 keep
            // the first four, which sum to 1.1, and those become about 0.455, 0.273, 0.182 and
            // 0.091.
            if (!HasBones)
            {
                return;
            }
            // The array is filled by vertex index, the native list by appending in vertex order;
            // both end with one entry per vertex.
            if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
            {
                ProcessedBoneWeights = new NativeList<BoneWeight>(RawBoneWeights.Count, Allocator.Persistent);
            }
            else
            {
                ProcessedBoneWeights = new BoneWeight[RawBoneWeights.Count];
            }
            for (var i = 0; i < RawBoneWeights.Count; i++)
            {
                // Vertices are looked up by consecutive index from 0, so this relies on the raw
                // weights being keyed 0 to Count - 1.
                IList<BoneWeight1> weight1List = RawBoneWeights[i];
                if (weight1List == null)
                {
                    continue;
                }
                // The cast relies on the list having been created by AddBoneWeight as a List.
                // Sorting runs in descending weight order, so the heaviest influences come first.
                var list = (List<BoneWeight1>)weight1List;
                list.Sort((a, b) => b.weight.CompareTo(a.weight));
                var bonesCount = Mathf.Min(4, weight1List.Count);
                float totalWeight = 0;
                for (var j = 0; j < bonesCount; j++)
                {
                    totalWeight += list[j].weight;
                }
                // A zero total skips normalizing, which avoids a division by zero; the weights are
                // kept as they are.
                if (Mathf.Abs(totalWeight) >= Single.Epsilon)
                {
                    var inverseTotalWeight = 1f / totalWeight;
                    for (var j = 0; j < bonesCount; j++)
                    {
                        var value = list[j];
                        value.weight *= inverseTotalWeight;
                        list[j] = value;
                    }
                }
                // Unused slots keep bone index 0 and weight 0.
                var boneWeight = new BoneWeight();
                if (bonesCount >= 1)
                {
                    boneWeight.boneIndex0 = list[0].boneIndex;
                    boneWeight.weight0 = list[0].weight;
                }
                if (bonesCount >= 2)
                {
                    boneWeight.boneIndex1 = list[1].boneIndex;
                    boneWeight.weight1 = list[1].weight;
                }
                if (bonesCount >= 3)
                {
                    boneWeight.boneIndex2 = list[2].boneIndex;
                    boneWeight.weight2 = list[2].weight;
                }
                if (bonesCount >= 4)
                {
                    boneWeight.boneIndex3 = list[3].boneIndex;
                    boneWeight.weight3 = list[3].weight;
                }
                if (assetLoaderContext.Options.CreateVerticesAsNativeLists)
                {
                    ProcessedBoneWeights.Add(boneWeight);
                }
                else
                {
                    ProcessedBoneWeights[i] = boneWeight;
                }
            }
        }

        /// <summary>
        /// Uploads the current <see cref="Mesh"/> data to the GPU and releases the redundant buffers.
        /// </summary>
        public void Cleanup()
        {
            // Passing true makes the mesh non-readable after upload, so scripts can no longer read
            // or change its vertex data.
            Mesh.UploadMeshData(true);
        }

        public void SetVertexAttributes(Dictionary<VertexAttribute, int> vertexAttributes)
        {
            _vertexAttributes = vertexAttributes;
        }

        public int GetFloatAttributesCount()
        {
            return _floatAttributesCount;
        }

        public void SetFloatAttributesCount(int count)
        {
            _floatAttributesCount = count;

        }

        /// <summary>
        /// Builds a blend shape with this group as the target shape and baseGeometryGroup as the
        /// rest pose, walking both vertex lists in step. Each delta is this position minus the base
        /// position, and only the first vertex for each original index is kept. Example: original
        /// indices 5, 7, 5 store deltas for vertices 0 and 1, with an IndexMap of 5 to 0 and 7 to
        /// 1. This group and originalVertexIndices need at least as many entries as the base group.
        /// </summary>
        public void TransferToBlendShape(IGeometryGroup baseGeometryGroup, IBlendShapeKey blendShapeKey, IList<int> originalVertexIndices)
        {
            var vertices = new List<Vector3>(this.VerticesData.Count);
            var indexMap = new Dictionary<int, int>(this.VerticesData.Count);
            var vertexIndex = 0;
            foreach(var originalVertex in baseGeometryGroup.VerticesStream)
            {
                var originalIndex = originalVertexIndices[vertexIndex];
                if(!indexMap.ContainsKey(originalIndex))
                {
                    vertices.Add(this.VerticesData[vertexIndex].GetPosition(this) - originalVertex);
                    indexMap.Add(originalIndex, indexMap.Count);
                }
                vertexIndex++;
            }
            blendShapeKey.Vertices = vertices;
            blendShapeKey.IndexMap = indexMap;
        }
    }
}
