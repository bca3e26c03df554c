/*
 * Stores one mesh vertex as fifteen float slots, where the geometry group's vertex attribute map
 * decides what each slot means at run time by giving each present attribute a starting slot. Every
 * typed setter and getter looks up its attribute in that map and then walks consecutive slots
 * through the indexer. A value written by SetNormal is therefore read back by GetNormal only if
 * the map gives both the same offset. GetLayout turns the same map into Unity vertex attribute
 * descriptors in a fixed order, and Equals and GetHashCode treat the full slot set as the vertex's
 * identity. Bone indices are kept as raw int bits inside float slots.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a Flexible Vertex that has the position attribute, normal attribute, tangent attribute, color attribute, bone weight attribute and 4 UVs channels.</summary>
    public struct FlexibleVertexData15 : IVertexData, IEquatable<FlexibleVertexData15>
    {
#pragma warning disable 169
        /// <summary>
        /// The fifteen slots data0 to data14 are the struct's only state. As struct fields they sit
        /// in declaration order, and every typed accessor reaches them only through the integer
        /// indexer, so slot n is always dataN.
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
#pragma warning restore 169

        /// <inheritdoc />
        public float this[int index]
        {
            // Maps an index to its field through a switch over named fields, so the struct holds
            // only floats and no array reference. Index 0 returns data0 and index 14 returns
            // data14.
            get
            {
                switch (index)
                {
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
                    default:
                        // Any index outside 0 to 14, including a negative one, throws a plain
                        // System.Exception with no message. Offsets taken from the attribute map
                        // must therefore keep offset plus attribute width at or below 15.
                        throw new Exception();
                }
            }
            // Writes change this struct in place. Because it is a value type, a caller must write
            // through the original storage, such as the array element itself, or the change is
            // made only to a copy.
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
                    case 12:
                        data12 = value;
                        return;
                    case 13:
                        data13 = value;
                        return;
                    case 14:
                        data14 = value;
                        return;
                    default:
                        // An out-of-range write throws the same way, but slots written earlier by
                        // the same multi-slot setter stay changed. For a Vector3 at offset 13,
                        // slots 13 and 14 are set before index 15 throws.
                        throw new Exception();
                }
            }
        }

        /// <inheritdoc />
        public int Length => 15;

        /// <inheritdoc />
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Position takes three slots from the mapped offset, so with offset 0 it fills slots
            // 0, 1 and 2 with x, y and z. If the map has no Position entry, nothing is written.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
            }
        }

        /// <inheritdoc />
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            // C# evaluates constructor arguments left to right, so the three post-increments read
            // offset, offset + 1 and offset + 2 as x, y and z, the same order SetPosition writes
            // them.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out int offset))
            {
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            // A missing Position entry yields the zero vector, which cannot be told apart from a
            // stored position at the origin.
            return Vector3.zero;
        }

        /// <inheritdoc />
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Normal uses the same three-slot pattern as Position at its own mapped offset. If the
            // map gave two attributes overlapping slots, the later write would overwrite the
            // earlier one.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
            }
        }

        /// <inheritdoc />
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out int offset))
            {
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            return Vector3.zero;
        }

        /// <inheritdoc />
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            // Tangent fills four consecutive slots in x, y, z, w order, so its offset must be at
            // most 11 to fit inside the fifteen slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
                this[offset++] = value.w;
            }
        }

        /// <inheritdoc />
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out int offset))
            {
                // Reads x, y, z, w from four consecutive slots in argument order. A missing
                // Tangent entry gives Vector4.zero instead.
                return new Vector4(this[offset++], this[offset++], this[offset++], this[offset++]);
            }

            return Vector4.zero;
        }

        /// <inheritdoc />
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            // Color is stored as r, g, b, a floats with no conversion to bytes, which matches the
            // Float32 Color descriptor that GetLayout emits.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out int offset))
            {
                this[offset++] = value.r;
                this[offset++] = value.g;
                this[offset++] = value.b;
                this[offset++] = value.a;
            }
        }

        /// <inheritdoc />
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out int offset))
            {
                return new Color(this[offset++], this[offset++], this[offset++], this[offset++]);
            }

            // Color.clear has all four components at zero, so a vertex without a color entry reads
            // as transparent black.
            return Color.clear;
        }

        /// <inheritdoc />
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            // The UV method numbering is one above Unity's channel index: UV1 maps to TexCoord0.
            // Each UV pair takes two slots, x then y.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out int offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return Vector2.zero;
        }

        /// <inheritdoc />
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV2 is channel TexCoord1 and takes two slots at its own offset.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out int offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return Vector2.zero;
        }

        /// <inheritdoc />
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV3 is channel TexCoord2.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out int offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return Vector2.zero;
        }

        /// <inheritdoc />
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV4 is channel TexCoord3, the last of the four texture coordinate channels this
            // struct reads or writes.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out int offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <inheritdoc />
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out int offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return Vector2.zero;
        }

        /// <inheritdoc />
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            // Bone data takes eight consecutive slots from the BlendWeight offset: four weights
            // followed by four bone indices. The offset must therefore be at most 7.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out int offset))
            {
                this[offset++] = value.weight0;
                this[offset++] = value.weight1;
                this[offset++] = value.weight2;
                this[offset++] = value.weight3;
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // The pointer cast copies the int's 32 bits into the float slot without numeric
                // conversion. Bone index 3 is stored as a tiny subnormal float with the same bits,
                // not as 3.0f, and GetLayout declares these slots UInt32 so they read back as
                // integers.
                this[offset++] = *(float*)&boneIndex0;
                this[offset++] = *(float*)&boneIndex1;
                this[offset++] = *(float*)&boneIndex2;
                this[offset++] = *(float*)&boneIndex3;
            }
        }

        /// <inheritdoc />
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            // Reads the eight slots in the order SetBoneWeight writes them. The index slots stay
            // as float locals so their addresses can be cast back to int pointers.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out int offset))
            {
                var weight0 = this[offset++];
                var weight1 = this[offset++];
                var weight2 = this[offset++];
                var weight3 = this[offset++];
                var boneIndex0 = this[offset++];
                var boneIndex1 = this[offset++];
                var boneIndex2 = this[offset++];
                var boneIndex3 = this[offset++];
                // Reading each index slot through an int pointer restores the exact integer bits,
                // so an index written by SetBoneWeight round-trips unchanged. An ordinary (int)
                // conversion would turn those tiny floats into 0.
                return new BoneWeight
                {
                    weight0 = weight0,
                    weight1 = weight1,
                    weight2 = weight2,
                    weight3 = weight3,
                    boneIndex0 = *(int*)&boneIndex0,
                    boneIndex1 = *(int*)&boneIndex1,
                    boneIndex2 = *(int*)&boneIndex2,
                    boneIndex3 = *(int*)&boneIndex3
                };
            }

            // Without a BlendWeight entry, the result is a default BoneWeight with every weight
            // and every index zero.
            return new BoneWeight();
        }

        /// <inheritdoc />
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            // Tests the BlendIndices key, the same key GetLayout checks before adding its two bone
            // descriptors.
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <inheritdoc />
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // The first pass counts one descriptor per present attribute, and two when
            // BlendIndices is present, so the array is sized exactly before it is filled. A map
            // with Position, Normal and BlendIndices gives length 4.
            var length = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3)) length++;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices)) length += 2;
            var layout = new VertexAttributeDescriptor[length];
            var index = 0;
            // The second pass fills descriptors in a fixed order: position, normal, tangent,
            // color, the four texture coordinates, then bone data. This order holds whatever the
            // order or offsets in the map, and index advances only for attributes that are
            // present.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // The presence of BlendIndices adds both bone descriptors: four Float32 weights,
                // then four UInt32 indices whose integer format matches the raw bits SetBoneWeight
                // stores. The second write is the array's last element, so index is not advanced.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }

            return layout;
        }

        /// <inheritdoc />
        public unsafe bool Equals(FlexibleVertexData15 other)
        {
            // Compares each slot's 32-bit pattern through an int pointer rather than with float
            // equality. Two NaN slots with identical bits count as equal, while 0.0 and -0.0 count
            // as different.
            for (var i = 0; i < Length; i++)
            {
                var value = this[i];
                var otherValue = other[i];
                if (i >= other.Length || *(int*)&value != *(int*)&otherValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing if the
            // project builds with overflow checking on.
            unchecked
            {
                // Seeds the hash with slot 0's hash, then folds each later slot in as hash * 397
                // XOR slot hash. With slot hashes a, b and c the steps give a, then a*397 ^ b,
                // then (a*397 ^ b)*397 ^ c, so the order of the slots affects the result.
                var hashCode = this[0].GetHashCode();
                for (var i = 1; i < Length; i++)
                {
                    hashCode = (hashCode * 397) ^ this[i].GetHashCode();
                }

                return hashCode;
            }
        }
    }
}
