// A plain stand-in for the Unity engine (the host, which cannot run here): the engine types this
// library names, the console log, and a Mesh that keeps what it is given so a caller can read it
// back. RecalculateNormals, RecalculateTangents, RecalculateBounds, Optimize and UploadMeshData
// are engine work and do nothing here.
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, whereas Unity sends the message to its console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class ScriptableObject
    {
    }

    public class AnimationClip
    {
    }

    public enum MeshTopology
    {
        Triangles,
        Quads
    }

    public struct BoneWeight
    {
        public float weight0;
        public float weight1;
        public float weight2;
        public float weight3;
        public int boneIndex0;
        public int boneIndex1;
        public int boneIndex2;
        public int boneIndex3;
    }

    public struct BoneWeight1
    {
        public float weight { get; set; }
        public int boneIndex { get; set; }
    }

    public class Mesh
    {
        private readonly List<SubMeshDescriptor> _subMeshes = new List<SubMeshDescriptor>();
        private readonly List<string> _blendShapeNames = new List<string>();
        private readonly List<Vector3[][]> _blendShapeFrames = new List<Vector3[][]>();
        private int[] _indices = new int[0];
        private VertexAttributeDescriptor[] _layout;
        private Array _vertices;

        public string name { get; set; }
        public int vertexCount { get; private set; }
        public Matrix4x4[] bindposes { get; set; }
        public BoneWeight[] boneWeights { get; set; }
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
        public Vector2[] uv3 { get; set; }
        public Vector2[] uv4 { get; set; }
        public Vector2[] uv5 { get; set; }
        public Color[] colors { get; set; }
        public int blendShapeCount => _blendShapeNames.Count;

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                _subMeshes.Clear();
                _subMeshes.AddRange(new SubMeshDescriptor[value]);
            }
        }

        public void SetVertexBufferParams(int count, params VertexAttributeDescriptor[] layout)
        {
            vertexCount = count;
            _layout = layout;
        }

        public void SetVertexBufferData<T>(List<T> data, int dataStart, int meshBufferStart, int count) where T : struct
        {
            SetVertexBufferData(data.ToArray(), dataStart, meshBufferStart, count);
        }

        public void SetVertexBufferData<T>(NativeArray<T> data, int dataStart, int meshBufferStart, int count) where T : struct
        {
            SetVertexBufferData(data.Array, dataStart, meshBufferStart, count);
        }

        private void SetVertexBufferData<T>(T[] data, int dataStart, int meshBufferStart, int count)
        {
            var buffer = _vertices as T[] ?? new T[vertexCount];
            System.Array.Copy(data, dataStart, buffer, meshBufferStart, count);
            _vertices = buffer;
        }

        public VertexAttributeDescriptor[] GetVertexAttributes() => _layout;

        public void SetIndexBufferParams(int indexCount, IndexFormat format)
        {
            // The format argument is ignored and indices are always kept as int, whereas Unity
            // lays out a 16-bit or 32-bit index buffer according to the format.
            _indices = new int[indexCount];
        }

        public void SetIndexBufferData(List<int> data, int dataStart, int meshBufferStart, int count)
        {
            data.CopyTo(dataStart, _indices, meshBufferStart, count);
        }

        public void SetIndexBufferData(NativeArray<int> data, int dataStart, int meshBufferStart, int count)
        {
            System.Array.Copy(data.Array, dataStart, _indices, meshBufferStart, count);
        }

        public void SetSubMesh(int index, SubMeshDescriptor desc) => _subMeshes[index] = desc;

        public SubMeshDescriptor GetSubMesh(int index) => _subMeshes[index];

        public int[] GetIndices(int submesh)
        {
            var subMesh = _subMeshes[submesh];
            return new ArraySegment<int>(_indices, subMesh.indexStart, subMesh.indexCount).ToArray();
        }

        public int GetBlendShapeIndex(string blendShapeName) => _blendShapeNames.IndexOf(blendShapeName);

        public string GetBlendShapeName(int shapeIndex) => _blendShapeNames[shapeIndex];

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            // Each call adds a new shape and frameWeight is dropped, whereas Unity adds the frame
            // to an existing shape of the same name and keeps its weight.
            _blendShapeNames.Add(shapeName);
            _blendShapeFrames.Add(new[] { deltaVertices, deltaNormals, deltaTangents });
        }

        /// <summary>Copies the deltas of a shape's frame; this stand-in keeps one frame per shape.</summary>
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var frame = _blendShapeFrames[shapeIndex];
            frame[0]?.CopyTo(deltaVertices, 0);
            frame[1]?.CopyTo(deltaNormals, 0);
            frame[2]?.CopyTo(deltaTangents, 0);
        }

        public void RecalculateNormals()
        {
        }

        public void RecalculateTangents()
        {
        }

        public void RecalculateBounds()
        {
        }

        public void Optimize()
        {
        }

        public void UploadMeshData(bool markNoLongerReadable)
        {
        }
    }
}
