using System;

#pragma warning disable 660,661

namespace TriLibCore.Geometries
{
    /// <summary>
    ///     Declares a vertex with position, normal, tangent and color attributes.
    /// </summary>
    public struct PositionNormalColorVertexData : IVertexData, IEquatable<PositionNormalColorVertexData>
    {
        /// <summary>
        ///     Layout data.
        /// </summary>
        private static readonly UnityEngine.Rendering.VertexAttributeDescriptor[] Layout = new UnityEngine.Rendering.VertexAttributeDescriptor[]
        {
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Position),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Normal),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Tangent, UnityEngine.Rendering.VertexAttributeFormat.Float32, 4),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Color, UnityEngine.Rendering.VertexAttributeFormat.Float32, 4),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.TexCoord4, UnityEngine.Rendering.VertexAttributeFormat.UInt32, 1)
        };

        /// <summary>
        ///     The vertex position.
        /// </summary>
        private UnityEngine.Vector3 _position;

        /// <summary>
        ///     The vertex normal.
        /// </summary>
        private UnityEngine.Vector3 _normal;

        /// <summary>
        ///     The vertex tangent.
        /// </summary>
        private UnityEngine.Vector4 _tangent;

        /// <summary>
        ///     The vertex color.
        /// </summary>
        private UnityEngine.Color _color;

        /// <summary>
        ///     The group index.
        /// </summary>
        private int _groupIndex;

        /// <summary>
        ///     Sets the Vertex position.
        /// </summary>
        /// <param name="value">Position value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetPosition(UnityEngine.Vector3 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // Every accessor ignores geometryGroup, which is why hashing and equality pass null.
            // An accessor that starts using the group would break them.
            _position = value;
        }

        /// <summary>
        ///     Gets the Vertex position.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Position value.</returns>
        public UnityEngine.Vector3 GetPosition(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return _position;
        }

        /// <summary>
        ///     Sets the Vertex normal.
        /// </summary>
        /// <param name="value">Normal value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetNormal(UnityEngine.Vector3 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            _normal = value;
        }

        /// <summary>
        ///     Gets the Vertex normal.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Normal value.</returns>
        public UnityEngine.Vector3 GetNormal(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return _normal;
        }

        /// <summary>
        ///     Sets the Vertex tangent.
        /// </summary>
        /// <param name="value">Tangent value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetTangent(UnityEngine.Vector4 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            _tangent = value;
        }

        /// <summary>
        ///     Gets the Vertex tangent.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Tangent value.</returns>
        public UnityEngine.Vector4 GetTangent(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return _tangent;
        }

        /// <summary>
        ///     Sets the Vertex color.
        /// </summary>
        /// <param name="value">Color value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetColor(UnityEngine.Color value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            _color = value;
        }

        /// <summary>
        ///     Gets the Vertex color.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Color value.</returns>
        public UnityEngine.Color GetColor(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // Colour is kept as four floats, matching the Float32 x4 Color entry in the layout.
            return _color;
        }

        /// <summary>
        ///     Sets the Vertex UV1 coordinate.
        /// </summary>
        /// <param name="value">UV value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetUV1(UnityEngine.Vector2 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        ///     Gets the Vertex UV1 coordinate.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>UV value.</returns>
        public UnityEngine.Vector2 GetUV1(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // This layout has no texture coordinates. The UV setters drop their value and each
            // getter returns (0, 0).
            return default;
        }

        /// <summary>
        ///     Sets the Vertex UV2 coordinate.
        /// </summary>
        /// <param name="value">UV value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetUV2(UnityEngine.Vector2 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        ///     Gets the Vertex UV2 coordinate.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>UV value.</returns>
        public UnityEngine.Vector2 GetUV2(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return default;
        }

        /// <summary>
        ///     Sets the Vertex UV3 coordinate.
        /// </summary>
        /// <param name="value">UV value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetUV3(UnityEngine.Vector2 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        ///     Gets the Vertex UV3 coordinate.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>UV value.</returns>
        public UnityEngine.Vector2 GetUV3(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return default;
        }

        /// <summary>
        ///     Sets the Vertex UV4 coordinate.
        /// </summary>
        /// <param name="value">UV value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetUV4(UnityEngine.Vector2 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        ///     Gets the Vertex UV4 coordinate.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>UV value.</returns>
        public UnityEngine.Vector2 GetUV4(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return default;
        }

        /// <summary>
        ///     Sets the group index.
        /// </summary>
        /// <param name="value">Group index value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetGroupIndex(int value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // The group index travels in the TexCoord4 UInt32 entry, so its four bytes are read
            // back as unsigned on the GPU side.
            _groupIndex = value;
        }

        /// <summary>
        ///     Gets the group index.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Group index value.</returns>
        public int GetGroupIndex(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return _groupIndex;
        }

        /// <summary>
        /// No bone data is stored, so the value is dropped.
        /// </summary>
        public void SetBoneWeight(UnityEngine.BoneWeight value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        /// Returns an all-zero weight, consistent with GetUsesBoneWeight returning false.
        /// </summary>
        public UnityEngine.BoneWeight GetBoneWeight(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return default;
        }

        /// <summary>
        ///     Creates a new PositionNormalColorVertexData for the given Vertex attributes.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="normal">Normal.</param>
        /// <param name="tangent">Tangent.</param>
        /// <param name="color">Color.</param>
        /// <param name="groupIndex">Group index.</param>
        public PositionNormalColorVertexData(UnityEngine.Vector3 position, UnityEngine.Vector3 normal = default(UnityEngine.Vector3), UnityEngine.Vector4 tangent = default(UnityEngine.Vector4),
            UnityEngine.Color color = default(UnityEngine.Color), int groupIndex = 0)
        {
            // A struct constructor must assign every field. Omitted arguments give zero normal,
            // zero tangent, transparent black colour (all four channels 0) and group 0.
            _position = position;
            _normal = normal;
            _tangent = tangent;
            _color = color;
            _groupIndex = groupIndex;
        }

        /// <summary>
        ///     Gets Class HashCode.
        /// </summary>
        /// <returns>HashCode.</returns>
        public override int GetHashCode()
        {
            // unchecked keeps the multiply-by-397 steps wrapping on overflow rather than throwing.
            // With position hash 10 and normal hash 3, the first step gives (10 * 397) ^ 3 = 3969,
            // and each later field is folded in the same way. Keep this list identical to the
            // fields Equals compares, or equal vertices may hash apart and not be merged.
            unchecked
            {
                var hashCode = ((GetPosition(null).GetHashCode() * 397) ^ GetNormal(null).GetHashCode());
                hashCode = (hashCode * 397) ^ GetTangent(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetColor(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetGroupIndex(null).GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        ///     Returns True whenever uses BoneWeights.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>True whenever uses BoneWeights.</returns>
        public bool GetUsesBoneWeight(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // False because the layout declares no blend weights or indices.
            return false;
        }

        /// <summary>
        ///     Gets the Vertex Attribute Layout.
        /// </summary>
        /// <returns>Vertex Attribute Layout.</returns>
        public UnityEngine.Rendering.VertexAttributeDescriptor[] GetLayout(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // Layout entries follow field order: position 12 bytes, normal 12, tangent 16, colour
            // 16, group index 4, a 60-byte stride. A field moved or added without the same change
            // here misplaces every later attribute. The array is shared by every call and must not
            // be modified.
            return Layout;
        }

        #region IEquatable

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(PositionNormalColorVertexData other)
        {
            // Unity Equals on vectors and colours compares components exactly, not with the
            // tolerance of ==. Colours that differ only slightly keep vertices apart.
            return GetPosition(null).Equals(other.GetPosition(null)) && GetNormal(null).Equals(other.GetNormal(null)) && GetTangent(null).Equals(other.GetTangent(null)) && GetColor(null).Equals(other.GetColor(null)) &&
                   GetGroupIndex(null).Equals(other.GetGroupIndex(null));
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null, or a boxed vertex of a different struct type, always compares unequal, even
            // with identical attribute values.
            if (obj is PositionNormalColorVertexData vertexData)
            {
                return Equals(vertexData);
            }

            return false;
        }

        #endregion
    }
}
