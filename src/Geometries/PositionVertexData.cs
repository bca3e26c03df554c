/*
 * Vertex type that keeps only a position and a group index: every other setter does nothing and
 * every other getter returns zero or default. A GeometryGroup using it therefore sees no normals,
 * tangents, colors, UVs or bone weights, so the matching Has flags stay false and the
 * normal-generation paths apply. Equality and hashing use both stored values, and MergeVertices
 * relies on them to find duplicates.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using TriLibCore.Interfaces;

namespace TriLibCore.Geometries
{
    public struct PositionVertexData : IVertexData, IEquatable<PositionVertexData>
    {
        private Vector3 _position;
        private int _groupIndex;

        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup) => _position = value;

        public Vector3 GetPosition(IGeometryGroup geometryGroup) => _position;

        /// <summary>
        /// Normals are discarded, so the flipped copies made for double-sided materials equal their
        /// originals.
        /// </summary>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector3 GetNormal(IGeometryGroup geometryGroup) => Vector3.zero;

        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector4 GetTangent(IGeometryGroup geometryGroup) => Vector4.zero;

        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
        }

        public Color GetColor(IGeometryGroup geometryGroup) => default;

        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector2 GetUV1(IGeometryGroup geometryGroup) => default;

        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector2 GetUV2(IGeometryGroup geometryGroup) => default;

        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector2 GetUV3(IGeometryGroup geometryGroup) => default;

        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
        }

        public Vector2 GetUV4(IGeometryGroup geometryGroup) => default;

        public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
        }

        public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup) => default;

        public void SetGroupIndex(int value, IGeometryGroup geometryGroup) => _groupIndex = value;

        public int GetGroupIndex(IGeometryGroup geometryGroup) => _groupIndex;

        /// <summary>
        /// AddVertex skips bone weight assignment for this type.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup) => false;

        public PositionVertexData(Vector3 position, int groupIndex = 0)
        {
            _position = position;
            _groupIndex = groupIndex;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The position hash is multiplied by 397 and XORed with the group index hash;
                // unchecked lets the multiplication wrap on overflow instead of throwing. The
                // group argument is ignored, so null is passed.
                return (GetPosition(null).GetHashCode() * 397) ^ GetGroupIndex(null).GetHashCode();
            }
        }

        /// <summary>
        /// Follows the field order: three 32-bit floats for position at offset 0, then the group
        /// index as one unsigned 32-bit value in TexCoord4. That makes 16 bytes per vertex, so the
        /// structs can be copied into the vertex buffer as they are.
        /// </summary>
        static readonly VertexAttributeDescriptor[] Layout = {
                new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3),
                new VertexAttributeDescriptor(VertexAttribute.TexCoord4, VertexAttributeFormat.UInt32, 1)
            };
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup) => Layout;

        public bool Equals(PositionVertexData other)
        {
            // Vector3.Equals compares positions exactly, component by component, so vertices that
            // differ only by rounding are not merged.
            return GetPosition(null).Equals(other.GetPosition(null)) && GetGroupIndex(null).Equals(other.GetGroupIndex(null));
        }

        public override bool Equals(object obj)
        {
            if (obj is PositionVertexData other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
