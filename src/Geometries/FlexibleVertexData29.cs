using System;
using System.Linq;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a Flexible vertex data for meshes.29</summary>
    public struct FlexibleVertexData29 : IVertexData, IEquatable<FlexibleVertexData29>
    {
        /// <summary>
        /// The 29 slots are laid out by the geometry group's vertex attribute map, which gives each
        /// present attribute its first slot; a full layout is 3 position, 3 normal, 4 tangent, 4
        /// color, 4 x 2 texture coordinates and 8 skinning values, 3+3+4+4+8+8 = 30, so a group
        /// must leave out at least one attribute or share slots to fit.
        /// </summary>
        private float data0;
        private float data1;
        private float data2;
        private float data3;
        private float data4;
        private float data5;
        private float data6;
        private float data7;
        private float data8;
        private float data9;
        private float data10;
        private float data11;
        private float data12;
        private float data13;
        private float data14;
        private float data15;
        private float data16;
        private float data17;
        private float data18;
        private float data19;
        private float data20;
        private float data21;
        private float data22;
        private float data23;
        private float data24;
        private float data25;
        private float data26;
        private float data27;
        private float data28;

        /// <summary>
        /// Gets or sets a value to the Flexible vertex data given an index.
        /// </summary>
        /// <param name="index">The index to be used.</param>
        /// <returns>A float value.</returns>
        public float this[int index] {
            // Fields are reached by index through a switch so the struct stays a flat block of
            // floats with no array reference, which keeps it blittable and copyable by value.
            get {
                switch (index) {
                    case 0:
                        return data0;
                    case 1:
                        return data1;
                    case 2:
                        return data2;
                    case 3:
                        return data3;
                    case 4:
                        return data4;
                    case 5:
                        return data5;
                    case 6:
                        return data6;
                    case 7:
                        return data7;
                    case 8:
                        return data8;
                    case 9:
                        return data9;
                    case 10:
                        return data10;
                    case 11:
                        return data11;
                    case 12:
                        return data12;
                    case 13:
                        return data13;
                    case 14:
                        return data14;
                    case 15:
                        return data15;
                    case 16:
                        return data16;
                    case 17:
                        return data17;
                    case 18:
                        return data18;
                    case 19:
                        return data19;
                    case 20:
                        return data20;
                    case 21:
                        return data21;
                    case 22:
                        return data22;
                    case 23:
                        return data23;
                    case 24:
                        return data24;
                    case 25:
                        return data25;
                    case 26:
                        return data26;
                    case 27:
                        return data27;
                    case 28:
                        return data28;
                    // Any index outside 0 to 28 throws, so an attribute offset placed too close to
                    // the end fails at the first out-of-range component instead of writing past
                    // the struct.
                    default:
                        throw new Exception();
                }
            }
            set {
                switch (index) {
                    case 0:
                        data0 = value;
                        break;
                    case 1:
                        data1 = value;
                        break;
                    case 2:
                        data2 = value;
                        break;
                    case 3:
                        data3 = value;
                        break;
                    case 4:
                        data4 = value;
                        break;
                    case 5:
                        data5 = value;
                        break;
                    case 6:
                        data6 = value;
                        break;
                    case 7:
                        data7 = value;
                        break;
                    case 8:
                        data8 = value;
                        break;
                    case 9:
                        data9 = value;
                        break;
                    case 10:
                        data10 = value;
                        break;
                    case 11:
                        data11 = value;
                        break;
                    case 12:
                        data12 = value;
                        break;
                    case 13:
                        data13 = value;
                        break;
                    case 14:
                        data14 = value;
                        break;
                    case 15:
                        data15 = value;
                        break;
                    case 16:
                        data16 = value;
                        break;
                    case 17:
                        data17 = value;
                        break;
                    case 18:
                        data18 = value;
                        break;
                    case 19:
                        data19 = value;
                        break;
                    case 20:
                        data20 = value;
                        break;
                    case 21:
                        data21 = value;
                        break;
                    case 22:
                        data22 = value;
                        break;
                    case 23:
                        data23 = value;
                        break;
                    case 24:
                        data24 = value;
                        break;
                    case 25:
                        data25 = value;
                        break;
                    case 26:
                        data26 = value;
                        break;
                    case 27:
                        data27 = value;
                        break;
                    case 28:
                        data28 = value;
                        break;
                    default:
                        throw new Exception();
                }
            }
        }

        /// <summary>The vertex data array length.</summary>
        public int Length => 29;

        /// <summary>
        /// Sets a Vector3 position value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup) {
            // The offset comes from the group's attribute map; when the group has no position
            // attribute, nothing is written and the vertex keeps its previous values.
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
                this[arrayIndex++] = value.z;
            }
        }

        /// <summary>
        /// Gets a Vector3 position value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector3 GetPosition(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out arrayIndex)) {
                // C# evaluates arguments left to right, so the three post-increments read x, y and
                // z from consecutive slots in order.
                return new Vector3(this[arrayIndex++], this[arrayIndex++], this[arrayIndex++]);
            }
            // A missing position reads as zero rather than throwing, so a caller cannot tell an
            // absent attribute from a vertex at the origin.
            return Vector3.zero;
        }

        /// <summary>
        /// Sets a Vector3 normal value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
                this[arrayIndex++] = value.z;
            }
        }

        /// <summary>
        /// Gets a Vector3 normal value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector3 GetNormal(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out arrayIndex)) {
                return new Vector3(this[arrayIndex++], this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Sets a Vector4 tangent value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
                this[arrayIndex++] = value.z;
                this[arrayIndex++] = value.w;
            }
        }

        /// <summary>
        /// Gets a Vector4 tangent value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector4 GetTangent(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out arrayIndex)) {
                return new Vector4(this[arrayIndex++], this[arrayIndex++], this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector4.zero;
        }

        /// <summary>
        /// Sets a Colo4 color value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetColor(Color value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out arrayIndex)) {
                this[arrayIndex++] = value.r;
                this[arrayIndex++] = value.g;
                this[arrayIndex++] = value.b;
                this[arrayIndex++] = value.a;
            }
        }

        /// <summary>
        /// Gets a Colo4 color value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Color GetColor(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out arrayIndex)) {
                return new Color(this[arrayIndex++], this[arrayIndex++], this[arrayIndex++], this[arrayIndex++]);
            }
            // The default Color has all four channels at zero, including alpha, so an absent color
            // reads as fully transparent black.
            return new Color();
        }

        /// <summary>
        /// Sets a Vector2 TexCoord1 value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup) {
            // UV1 is stored under TexCoord0, and UV2 to UV4 under TexCoord1 to TexCoord3, so the
            // method number is always one above the channel number.
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
            }
        }

        /// <summary>
        /// Gets a Vector2 TexCoord1 value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector2 GetUV1(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out arrayIndex)) {
                return new Vector2(this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Sets a Vector2 TexCoord2 value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
            }
        }

        /// <summary>
        /// Gets a Vector2 TexCoord2 value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector2 GetUV2(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out arrayIndex)) {
                return new Vector2(this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Sets a Vector2 TexCoord3 value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
            }
        }

        /// <summary>
        /// Gets a Vector2 TexCoord3 value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector2 GetUV3(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out arrayIndex)) {
                return new Vector2(this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Sets a Vector2 TexCoord4 value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out arrayIndex)) {
                this[arrayIndex++] = value.x;
                this[arrayIndex++] = value.y;
            }
        }

        /// <summary>
        /// Gets a Vector2 TexCoord4 value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public Vector2 GetUV4(IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out arrayIndex)) {
                return new Vector2(this[arrayIndex++], this[arrayIndex++]);
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Sets a BoneWeight value to the internal array.
        /// </summary>
        /// <param name="value">The value to be saved.</param>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup) {
            var arrayIndex = 0;
            // Skinning is keyed on BlendWeight here, while GetUsesBoneWeight and GetLayout test
            // BlendIndices, so the attribute map has to carry both keys for skinning data to be
            // written and described.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out arrayIndex)) {
                this[arrayIndex++] = value.weight0;
                this[arrayIndex++] = value.weight1;
                this[arrayIndex++] = value.weight2;
                this[arrayIndex++] = value.weight3;
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // Bone indices are ints stored bit for bit in float slots, not converted by value,
                // so index 5 keeps its exact bits and comes back as 5 in the getter; a numeric
                // cast would lose that round trip.
                this[arrayIndex++] = *(float*)&boneIndex0;
                this[arrayIndex++] = *(float*)&boneIndex1;
                this[arrayIndex++] = *(float*)&boneIndex2;
                this[arrayIndex++] = *(float*)&boneIndex3;
            }
        }

        /// <summary>
        /// Gets a BoneWeight value from the internal array.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup) {
            // The four weights come first and the four bone indices after them, matching the order
            // SetBoneWeight writes and the BlendWeight then BlendIndices order in GetLayout.
            var arrayIndex = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out arrayIndex)) {
                var result = new BoneWeight();
                result.weight0 = this[arrayIndex++];
                result.weight1 = this[arrayIndex++];
                result.weight2 = this[arrayIndex++];
                result.weight3 = this[arrayIndex++];
                var boneIndex0 = this[arrayIndex++];
                var boneIndex1 = this[arrayIndex++];
                var boneIndex2 = this[arrayIndex++];
                var boneIndex3 = this[arrayIndex++];
                // The float bits are read back as ints, undoing the reinterpretation in
                // SetBoneWeight; they are never treated as numeric floats in between.
                result.boneIndex0 = *(int*)&boneIndex0;
                result.boneIndex1 = *(int*)&boneIndex1;
                result.boneIndex2 = *(int*)&boneIndex2;
                result.boneIndex3 = *(int*)&boneIndex3;
                return result;
            }
            return new BoneWeight();
        }

        /// <summary>
        /// Checks if Vertex Data uses BoneWeights.
        /// </summary>
        /// <param name="geometryGroup">The Geometry Group used.</param>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup) {
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Gets the Vertex Data array layout.
        /// </summary>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup) {
            // The array is sized in a first pass and filled in a second; both passes must test the
            // same attributes in the same order or the fill will overrun or leave null entries.
            var descriptorCount = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2)) descriptorCount++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3)) descriptorCount++;
            // Skinning adds two descriptors, four Float32 weights and four UInt32 indices, both
            // taken from the eight consecutive slots written by SetBoneWeight.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices)) descriptorCount += 2;
            var result = new VertexAttributeDescriptor[descriptorCount];
            int descriptorIndex = 0;
            // Every descriptor uses stream 0, so all attributes are interleaved in one vertex
            // buffer in this order; the order of these checks sets the byte layout the mesh
            // expects.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3)) { result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2, 0); }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4, 0);
                // The UInt32 format matches the raw int bits stored in the float slots, so the GPU
                // reads the bone indices unchanged.
                result[descriptorIndex] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4, 0);
            }
            return result;
        }

        /// <summary>
        /// Checks if this Vertex Data instance is equals with other.
        /// </summary>
        /// <param name="other">The other Vertex Data to be used.</param>
        /// <returns>True or false.</returns>
        public unsafe bool Equals(FlexibleVertexData29 other) {
            // All 29 slots are compared, including any a group does not use, so two vertices match
            // only when unused slots also agree.
            for (var i = 0; i < Length; ++i) {
                var thisValue = this[i];
                var otherValue = other[i];
                // Slots are compared by their bit patterns, so NaN equals a NaN with the same
                // bits, while 0.0 and -0.0 count as different; this also compares bone indices
                // exactly.
                if (i >= other.Length || *(int*)&thisValue != *(int*)&otherValue) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the Hash Code for this Vertex Data.
        /// </summary>
        public override int GetHashCode() {
            // The hash uses float.GetHashCode, which can treat 0.0 and -0.0 alike even though
            // Equals tells them apart; that is allowed, since equal bit patterns still hash the
            // same.
            var result = this[0].GetHashCode();
            for (var i = 1; i < Length; ++i) {
                // Each step multiplies by 397 and then XORs, because multiplication binds tighter
                // than XOR; overflow wraps in the default unchecked context.
                result = result * 397 ^ this[i].GetHashCode();
            }
            return result;
        }
    }
}
