// A plain stand-in for the Unity engine's rendering and native-collection types (the host, which
// cannot run here). Only the members this library calls.
using System;

namespace UnityEngine.Rendering
{
    public enum VertexAttribute
    {
        Position,
        Normal,
        Tangent,
        Color,
        TexCoord0,
        TexCoord1,
        TexCoord2,
        TexCoord3,
        TexCoord4,
        BlendWeight,
        BlendIndices
    }

    public enum VertexAttributeFormat
    {
        Float32,
        UInt32
    }

    public enum IndexFormat
    {
        UInt32
    }

    public struct VertexAttributeDescriptor
    {
        /// <summary>
        /// The stream argument is ignored here, unlike Unity, whose descriptor keeps it in a stream
        /// property.
        /// </summary>
        public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position, VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
        {
            this.attribute = attribute;
            this.format = format;
            this.dimension = dimension;
        }

        public VertexAttribute attribute { get; }
        public VertexAttributeFormat format { get; }
        public int dimension { get; }
    }

    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart;
            this.indexCount = indexCount;
            this.topology = topology;
        }

        public int indexStart { get; }
        public int indexCount { get; }
        public MeshTopology topology { get; }
    }
}

namespace Unity.Collections
{
    public enum Allocator
    {
        Persistent
    }

    /// <summary>A fixed-length buffer over a managed array.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        internal T[] Array;

        /// <summary>
        /// Backed by a managed array with the allocator ignored, unlike Unity, which allocates
        /// native memory.
        /// </summary>
        public NativeArray(int length, Allocator allocator)
        {
            Array = new T[length];
        }

        public int Length => Array.Length;

        public T this[int index]
        {
            get => Array[index];
            set => Array[index] = value;
        }

        public void Dispose()
        {
            Array = null;
        }
    }
}
