/*
 * Holds one mesh vertex as sixteen float slots, where the geometry group's attribute map assigns
 * each present vertex attribute a starting slot. Each typed accessor looks up its attribute's
 * offset in that map and reads or writes consecutive slots through the indexer, so setters and
 * getters agree only while the map stays the same between the calls. GetLayout builds Unity vertex
 * attribute descriptors from the same map in a fixed attribute order. Equality compares all
 * sixteen slots by bit pattern and the hash folds them in slot order. Bone indices are stored as
 * reinterpreted int bits rather than converted floats.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a Flexible Vertex that has the position attribute, normal attribute, tangent attribute, color attribute, bone weight attribute and 4 UVs channels.</summary>
    public struct FlexibleVertexData16 : IVertexData, IEquatable<FlexibleVertexData16>
    {
#pragma warning disable 169
        /// <summary>
        /// Sixteen float fields, data0 to data15, are all the struct stores. Struct fields keep
        /// declaration order, and the indexer maps slot n to dataN for each n from 0 to 15.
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
#pragma warning restore 169

        /// <inheritdoc />
        public float this[int index]
        {
            // Selects a field by index through a switch over named fields, so the struct holds
            // only floats and no array reference. Index 15 returns data15, the highest valid slot.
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
                    case 15:
                        return data15;
                    default:
                        // Indices below 0 or above 15 throw a plain System.Exception without a
                        // message. Every mapped offset plus its attribute's width must therefore
                        // stay at or below 16.
                        throw new Exception();
                }
            }
            // The setter changes this struct in place. As a value type, a copy made by assigning
            // to a local or by passing by value leaves the original vertex unchanged.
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
                    case 15:
                        data15 = value;
                        return;
                    default:
                        // A bad index throws after any earlier writes of the same setter have
                        // already landed. A Vector3 at offset 14 sets slots 14 and 15, then throws
                        // at 16.
                        throw new Exception();
                }
            }
        }

        /// <inheritdoc />
        public int Length => 16;

        /// <inheritdoc />
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Writes x, y and z to three slots from the mapped Position offset, so offset 0 fills
            // slots 0 to 2. Without a Position entry the vertex is left as it was.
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
            // Constructor arguments are evaluated left to right, so the post-increments read
            // offset, offset + 1 and offset + 2 as x, y and z, in SetPosition's order.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out int offset))
            {
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            // A missing Position entry returns the zero vector, which looks the same as a stored
            // position at the origin.
            return Vector3.zero;
        }

        /// <inheritdoc />
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Normal writes three slots from its own offset. Overlapping offsets for two
            // attributes would let whichever setter runs last decide the shared slots.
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
            // Tangent writes four consecutive slots in x, y, z, w order. Its offset must be at
            // most 12 for the fourth slot to fit.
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
                // Reads four consecutive slots in argument order. An absent Tangent entry gives
                // Vector4.zero instead.
                return new Vector4(this[offset++], this[offset++], this[offset++], this[offset++]);
            }

            return Vector4.zero;
        }

        /// <inheritdoc />
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            // Color components go in as r, g, b, a floats without byte packing, the same Float32
            // format GetLayout declares for Color.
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

            // With no Color entry, every component comes back zero, since that is Color.clear.
            return Color.clear;
        }

        /// <inheritdoc />
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV1 is stored under TexCoord0, so each UV method number is one above Unity's channel
            // number. The pair takes two slots, x then y.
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
            // UV2 uses channel TexCoord1 with the same two-slot pattern.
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
            // UV3 uses channel TexCoord2.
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
            // UV4 uses channel TexCoord3, the highest texture coordinate channel handled here.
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
            // Bone data takes eight slots from the BlendWeight offset, four weights then four
            // indices, so the offset must be at most 8 to end at slot 15.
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
                // Each bone index's 32 bits are copied unchanged into a float slot, so index 5
                // becomes a tiny subnormal float with those bits rather than 5.0f. The UInt32
                // BlendIndices descriptor in GetLayout reads the same bits as an integer.
                this[offset++] = *(float*)&boneIndex0;
                this[offset++] = *(float*)&boneIndex1;
                this[offset++] = *(float*)&boneIndex2;
                this[offset++] = *(float*)&boneIndex3;
            }
        }

        /// <inheritdoc />
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            // Reads the eight bone slots in the order SetBoneWeight wrote them. The index slots
            // are held as float locals so their bits can be reinterpreted.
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
                // Casting each index local's address to an int pointer restores the original
                // integer exactly. A numeric (int) conversion would instead truncate those tiny
                // floats to 0.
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

            // Missing a BlendWeight entry gives a default BoneWeight whose weights and indices are
            // all zero.
            return new BoneWeight();
        }

        /// <inheritdoc />
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            // Checks the BlendIndices key, which is also what makes GetLayout emit both bone
            // descriptors.
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <inheritdoc />
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // Counts descriptors first so the array is exactly sized, with BlendIndices adding
            // two. For example, Position, Color, TexCoord0 and BlendIndices give 1 + 1 + 1 + 2 =
            // 5.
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
            // Fills descriptors in a fixed order: position, normal, tangent, color, texture
            // coordinates 0 to 3, then bone data. Map offsets play no part here, and index moves
            // only past attributes that are present.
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
                // Bone data becomes two descriptors: four Float32 weights, then four UInt32
                // indices matching the raw bits stored by SetBoneWeight. The second write fills
                // the last array element, so index is not advanced.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }

            return layout;
        }

        /// <inheritdoc />
        public unsafe bool Equals(FlexibleVertexData16 other)
        {
            // Each slot is compared as its raw 32-bit integer pattern, not as a float value.
            // Identical NaN bits compare equal, and 0.0 against -0.0 compares unequal.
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
            // unchecked makes the repeated multiplication wrap around rather than throw when
            // overflow checking is enabled.
            unchecked
            {
                // Starts from slot 0's hash and, for slots 1 to 15, replaces the hash with hash *
                // 397 XOR that slot's hash. Swapping the values of two slots therefore usually
                // changes the result.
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
