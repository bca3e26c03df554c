using System;

#pragma warning disable 660,661

namespace TriLibCore.Geometries
{
    /// <summary>
    ///     Declares a vertex with position, normal, tangent, color and UV1 attributes.
    /// </summary>
    public struct PositionNormalColorUV1VertexData : IVertexData, IEquatable<PositionNormalColorUV1VertexData>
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
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.TexCoord0, UnityEngine.Rendering.VertexAttributeFormat.Float32, 2),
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
        ///     The vertex UV1 coordinate.
        /// </summary>
        private UnityEngine.Vector2 _uv1;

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
            // geometryGroup is ignored by all accessors here. GetHashCode and Equals depend on
            // that when they pass null.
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
            return _color;
        }

        /// <summary>
        ///     Sets the Vertex UV1 coordinate.
        /// </summary>
        /// <param name="value">UV value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetUV1(UnityEngine.Vector2 value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // UV1 occupies the TexCoord0 entry of the layout, one index below its own number.
            _uv1 = value;
        }

        /// <summary>
        ///     Gets the Vertex UV1 coordinate.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>UV value.</returns>
        public UnityEngine.Vector2 GetUV1(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return _uv1;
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
            // UV2 to UV4 have no slot in this layout. Their setters drop the value and their
            // getters return (0, 0).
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
            // The group index is laid out as the TexCoord4 UInt32 entry, so the same four bytes
            // are read as unsigned.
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
        /// No bone data exists in this layout, so the value is discarded.
        /// </summary>
        public void SetBoneWeight(UnityEngine.BoneWeight value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        /// Always an all-zero weight, consistent with GetUsesBoneWeight returning false.
        /// </summary>
        public UnityEngine.BoneWeight GetBoneWeight(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            return default;
        }

        /// <summary>
        ///     Creates a new PositionNormalColorUV1VertexData for the given Vertex attributes.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="normal">Normal.</param>
        /// <param name="tangent">Tangent.</param>
        /// <param name="color">Color.</param>
        /// <param name="uv1">UV1.</param>
        /// <param name="groupIndex">Group index.</param>
        public PositionNormalColorUV1VertexData(UnityEngine.Vector3 position, UnityEngine.Vector3 normal = default(UnityEngine.Vector3), UnityEngine.Vector4 tangent = default(UnityEngine.Vector4),
            UnityEngine.Color color = default(UnityEngine.Color), UnityEngine.Vector2 uv1 = default(UnityEngine.Vector2), int groupIndex = 0)
        {
            // A struct constructor must assign every field. Omitted arguments leave normal,
            // tangent, colour and UV1 at zero and the group at 0.
            _position = position;
            _normal = normal;
            _tangent = tangent;
            _color = color;
            _uv1 = uv1;
            _groupIndex = groupIndex;
        }

        /// <summary>
        ///     Gets Class HashCode.
        /// </summary>
        /// <returns>HashCode.</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiplications by 397 wrap instead of throwing under overflow
            // checking. For example, position hash 10 and normal hash 3 give (10 * 397) ^ 3 = 3969
            // before tangent, colour, UV1 and group index are folded in the same way. The fields
            // here must match those compared in Equals, or equal vertices could hash differently
            // and escape merging.
            unchecked
            {
                var hashCode = (((GetPosition(null).GetHashCode() * 397) ^ GetNormal(null).GetHashCode()));
                hashCode = (hashCode * 397) ^ GetTangent(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetColor(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetUV1(null).GetHashCode();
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
            // False because the layout declares no blend weight or blend index entries.
            return false;
        }

        /// <summary>
        ///     Gets the Vertex Attribute Layout.
        /// </summary>
        /// <returns>Vertex Attribute Layout.</returns>
        public UnityEngine.Rendering.VertexAttributeDescriptor[] GetLayout(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // Entries mirror the field order: position 12 bytes, normal 12, tangent 16, colour 16,
            // UV1 8 as TexCoord0, group index 4, a 68-byte stride. Moving or adding a field
            // without the matching entry shifts every later attribute. Every call returns the same
            // array, so callers must leave it unchanged.
            return Layout;
        }

        #region IEquatable

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(PositionNormalColorUV1VertexData other)
        {
            // Unity Equals compares vector and colour components exactly, unlike ==. UVs one
            // rounding step apart keep two vertices distinct, as a UV seam needs.
            return GetPosition(null).Equals(other.GetPosition(null)) && GetNormal(null).Equals(other.GetNormal(null)) && GetTangent(null).Equals(other.GetTangent(null)) &&
                   GetColor(null).Equals(other.GetColor(null)) && GetUV1(null).Equals(other.GetUV1(null)) && GetGroupIndex(null).Equals(other.GetGroupIndex(null));
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null, or a boxed vertex of another struct type, is never equal, even if every shared
            // attribute matches.
            if (obj is PositionNormalColorUV1VertexData vertexData)
            {
                return Equals(vertexData);
            }

            return false;
        }

        #endregion
    }
}
