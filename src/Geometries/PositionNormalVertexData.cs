using System;

#pragma warning disable 660,661

namespace TriLibCore.Geometries
{
    /// <summary>
    ///     Declares a vertex with position, normal, tangent attributes.
    /// </summary>
    public struct PositionNormalVertexData : IVertexData, IEquatable<PositionNormalVertexData>
    {
        /// <summary>
        ///     Layout data.
        /// </summary>
        private static readonly UnityEngine.Rendering.VertexAttributeDescriptor[] Layout = new UnityEngine.Rendering.VertexAttributeDescriptor[]
        {
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Position),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Normal),
            new UnityEngine.Rendering.VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.Tangent, UnityEngine.Rendering.VertexAttributeFormat.Float32, 4),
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
            // Every accessor here ignores the geometryGroup argument. That is why GetHashCode and
            // Equals can pass null. Anything that makes an accessor read the group would break
            // those calls.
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
        }

        /// <summary>
        ///     Gets the Vertex color.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>Color value.</returns>
        public UnityEngine.Color GetColor(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // The layout has no colour slot, so SetColor discards its value and this always
            // returns zero in all four channels.
            return default;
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
            // UV1 to UV4 have no slot in this layout. Their setters discard the value and every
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
        ///     Sets the BoneWeight.
        /// </summary>
        /// <param name="value">BoneWeight value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetBoneWeight(UnityEngine.BoneWeight value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
        }

        /// <summary>
        ///     Gets the BoneWeight.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>BoneWeight value.</returns>
        public UnityEngine.BoneWeight GetBoneWeight(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // No bone data is stored. This returns a weight with every index and weight at zero,
            // in line with GetUsesBoneWeight returning false.
            return default;
        }

        /// <summary>
        ///     Sets the group index.
        /// </summary>
        /// <param name="value">Group index value.</param>
        /// <param name="geometryGroup">Geometry group.</param>
        public void SetGroupIndex(int value, TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // The int is written to the vertex buffer through the TexCoord4 UInt32 entry, so the
            // same four bytes are read there as unsigned.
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
        ///     Returns True whenever uses BoneWeights.
        /// </summary>
        /// <param name="geometryGroup">Geometry group.</param>
        /// <returns>True whenever uses BoneWeights.</returns>
        public bool GetUsesBoneWeight(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // Stays false while the layout declares no blend weight or blend index attributes and
            // GetBoneWeight returns zero.
            return false;
        }

        /// <summary>
        ///     Creates a new PositionNormalVertexData for the given Vertex attributes.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="normal">Normal.</param>
        /// <param name="tangent">Tangent.</param>
        /// <param name="groupIndex">Group index.</param>
        public PositionNormalVertexData(UnityEngine.Vector3 position, UnityEngine.Vector3 normal = default(UnityEngine.Vector3), UnityEngine.Vector4 tangent = default(UnityEngine.Vector4), int groupIndex = 0)
        {
            // Every field is assigned, as a struct constructor must do. Omitted arguments leave
            // normal and tangent at zero, with tangent w at 0 too, and the group index at 0.
            _position = position;
            _normal = normal;
            _tangent = tangent;
            _groupIndex = groupIndex;
        }

        /// <summary>
        ///     Gets Class HashCode.
        /// </summary>
        /// <returns>HashCode.</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap instead of throwing when overflow checking
            // is on. Each step multiplies by 397 and then XORs in the next field. For example,
            // position hash 10 and normal hash 3 give (10 * 397) ^ 3 = 3969. The hashed fields
            // must be exactly the ones Equals compares, or equal vertices could fall into
            // different buckets and never be merged.
            unchecked
            {
                var hashCode = (GetPosition(null).GetHashCode() * 397) ^ GetNormal(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetTangent(null).GetHashCode();
                hashCode = (hashCode * 397) ^ GetGroupIndex(null).GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        ///     Gets the Vertex Attribute Layout.
        /// </summary>
        /// <returns>Vertex Attribute Layout.</returns>
        public UnityEngine.Rendering.VertexAttributeDescriptor[] GetLayout(TriLibCore.Interfaces.IGeometryGroup geometryGroup)
        {
            // The entries follow the field declaration order, which a struct keeps sequentially.
            // Position is 12 bytes (the descriptor default of three Float32), normal 12, tangent
            // 16 and group index 4, a 44-byte stride. Reordering fields, or adding one without a
            // matching entry, shifts every attribute after it. The same array is returned on every
            // call, so callers must not modify it.
            return Layout;
        }

        #region IEquatable

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(PositionNormalVertexData other)
        {
            // Unity vector Equals compares components exactly, unlike their tolerant == operator.
            // Vertices that differ by one rounding step therefore stay separate.
            return GetPosition(null).Equals(other.GetPosition(null)) && GetNormal(null).Equals(other.GetNormal(null)) && GetTangent(null).Equals(other.GetTangent(null)) && GetGroupIndex(null).Equals(other.GetGroupIndex(null));
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null, or a boxed vertex of another type, is never equal, even when it holds the same
            // position, normal and tangent.
            if (obj is PositionNormalVertexData vertexData)
            {
                return Equals(vertexData);
            }

            return false;
        }

        #endregion
    }
}
