/*
 * Holds one vertex in twelve float slots and stores each vertex attribute at the starting slot
 * that the geometry group's attribute map assigns to it. Each accessor asks
 * geometryGroup.GetVertexAttributes() for its attribute's offset and then reads or writes a run of
 * consecutive slots through the indexer. An attribute that is missing from the map is not written
 * and reads back as default. GetLayout turns the same map into Unity vertex attribute descriptors.
 * Equality and hashing run over all twelve slots.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a basic vertex structure.</summary>
    public struct FlexibleVertexData12 : IVertexData, IEquatable<FlexibleVertexData12>
    {
        /// <summary>
        /// Twelve float slots reached through the indexer as 0 through 11; the attribute map
        /// decides which attribute lives where.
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

        /// <inheritdoc />
        public float this[int index]
        {
            // Returns the backing field for a slot number; an index below 0 or above 11 ends in a
            // plain Exception.
            get
            {
                switch (index)
                {
                    case 0: return data0;
                    case 1: return data1;
                    case 2: return data2;
                    case 3: return data3;
                    case 4: return data4;
                    case 5: return data5;
                    case 6: return data6;
                    case 7: return data7;
                    case 8: return data8;
                    case 9: return data9;
                    case 10: return data10;
                    case 11: return data11;
                }
                throw new Exception();
            }
            // Stores one slot. If an attribute's run extends past slot 11, the earlier components
            // are written before this throws, so the vertex is left partially updated.
            set
            {
                switch (index)
                {
                    case 0:
                        data0 = value;
                        return;
                    case 1:
                        data1 = value;
                        return;
                    case 2:
                        data2 = value;
                        return;
                    case 3:
                        data3 = value;
                        return;
                    case 4:
                        data4 = value;
                        return;
                    case 5:
                        data5 = value;
                        return;
                    case 6:
                        data6 = value;
                        return;
                    case 7:
                        data7 = value;
                        return;
                    case 8:
                        data8 = value;
                        return;
                    case 9:
                        data9 = value;
                        return;
                    case 10:
                        data10 = value;
                        return;
                    case 11:
                        data11 = value;
                        return;
                }
                throw new Exception();
            }
        }

        /// <inheritdoc />
        public int Length => 12;
        /// <inheritdoc />
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // x, y and z go to the Position entry's slot and the two after it: an entry of 0 fills
            // slots 0 to 2. If there is no Position entry, the vertex is left unchanged.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
                this[index++] = value.x;
                this[index++] = value.y;
                this[index] = value.z;
            }
        }

        /// <inheritdoc />
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
                // Arguments are evaluated left to right, so the three post-increments read the
                // slots in x, y, z order.
                return new Vector3(this[index++], this[index++], this[index]);
            }
            // With no Position entry, the zero vector is returned.
            return default;
        }

        /// <inheritdoc />
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Normals use three consecutive slots from their map entry. With Position at 0, Normal
            // at 3, Color at 6 and TexCoord0 at 10, the twelve slots are filled exactly.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
            {
                this[index++] = value.x;
                this[index++] = value.y;
                this[index] = value.z;
            }
        }

        /// <inheritdoc />
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
            {
                return new Vector3(this[index++], this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            // Four slots, x through w: a Tangent entry of 6 writes slots 6 to 9.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
            {
                this[index++] = value.x;
                this[index++] = value.y;
                this[index++] = value.z;
                this[index] = value.w;
            }
        }

        /// <inheritdoc />
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
            {
                return new Vector4(this[index++], this[index++], this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            // Color components are written in r, g, b, a order into four slots, matching the
            // Float32 x4 Color descriptor from GetLayout.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
            {
                this[index++] = value.r;
                this[index++] = value.g;
                this[index++] = value.b;
                this[index] = value.a;
            }
        }

        /// <inheritdoc />
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
            {
                return new Color(this[index++], this[index++], this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV1 is keyed by TexCoord0, so each UV name is one ahead of its TexCoord key; every
            // UV channel occupies two slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV2 is keyed by TexCoord1.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV3 is keyed by TexCoord2.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV4 is keyed by TexCoord3.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return default;
        }

        /// <inheritdoc />
        public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            // From the BlendWeight entry, eight slots are used: four weights, then four bone
            // indices. With Position at 0 and BlendWeight at 3, weights fill slots 3 to 6, indices
            // fill 7 to 10, and slot 11 is not touched.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                this[index++] = value.weight0;
                this[index++] = value.weight1;
                this[index++] = value.weight2;
                this[index++] = value.weight3;
                // Bone indices keep their integer bits by pointer reinterpretation rather than
                // numeric conversion, so the UInt32 BlendIndices descriptor reads back the same
                // integers. Stored this way, an index of 5 looks like a denormal float rather than
                // 5.0f.
                unsafe
                {
                    // Taking the address of a property is not allowed, so each bone index is first
                    // copied to a local whose four bytes the cast then reads as a float.
                    var boneIndex0 = value.boneIndex0;
                    var boneIndex1 = value.boneIndex1;
                    var boneIndex2 = value.boneIndex2;
                    var boneIndex3 = value.boneIndex3;
                    this[index++] = *(float*) &boneIndex0;
                    this[index++] = *(float*) &boneIndex1;
                    this[index++] = *(float*) &boneIndex2;
                    this[index] = *(float*) &boneIndex3;
                }
            }
        }

        /// <inheritdoc />
        public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            // Mirror of SetBoneWeight: weights come back as floats, and the next four slots are
            // reinterpreted into int bone indices.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                BoneWeight value = default;
                value.weight0 = this[index++];
                value.weight1 = this[index++];
                value.weight2 = this[index++];
                value.weight3 = this[index++];
                unsafe
                {
                    // Each slot goes into a local so its address can be used for the float-to-int
                    // bit copy.
                    var boneIndex = this[index++];
                    value.boneIndex0 = *(int*) &boneIndex;
                    boneIndex = this[index++];
                    value.boneIndex1 = *(int*) &boneIndex;
                    boneIndex = this[index++];
                    value.boneIndex2 = *(int*) &boneIndex;
                    boneIndex = this[index];
                    value.boneIndex3 = *(int*) &boneIndex;
                }
                return value;
            }
            // No BlendWeight entry means a BoneWeight with every weight and index at zero.
            return default;
        }

        /// <inheritdoc />
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup) => geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);

        /// <inheritdoc />
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // Counting first lets the descriptor array be allocated at its exact size. Any change
            // to these checks must be matched in the fill pass, or the fill throws
            // IndexOutOfRangeException or leaves default descriptors at the end.
            var length = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                length++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // A BlendIndices key contributes two descriptors: blend weights and blend indices.
                length += 2;
            }
            // Descriptors are written in the fixed order position, normal, tangent, color, four UV
            // channels, weights, indices, all on stream 0. Unity lays out one stream's attributes
            // back to back in this order, so the map offsets have to follow it for the layout to
            // describe the struct's floats.
            var terms = new VertexAttributeDescriptor[length];
            var i = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                // Dimensions count floats per attribute (3, 3, 4, 4, then 2 per UV channel), the
                // same as the slot counts the setters write.
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Four Float32 weights followed by four UInt32 indices; the UInt32 format has
                // Unity interpret the stored bit patterns as integers, and the pair spans the
                // eight skinning slots.
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4, 0);
                terms[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4, 0);
            }
            return terms;
        }

        /// <inheritdoc />
        public unsafe bool Equals(FlexibleVertexData12 other)
        {
            // Each slot is compared by its raw bits rather than by float equality, so identical
            // NaNs match, while 0.0 and -0.0 are treated as different.
            for (var i = 0; i < Length; i++)
            {
                var value = this[i];
                var otherValue = other[i];
                if (i >= other.Length || *(int*) &value != *(int*) &otherValue)
                {
                    return false;
                }
            }
            return true;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash begins with slot 0's hash, and each later slot is mixed in by multiplying
            // by 397 and xoring, so swapping two slot values changes the hash.
            var hashCode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                hashCode = (hashCode * 397) ^ this[i].GetHashCode();
            }
            return hashCode;
        }
    }
}
