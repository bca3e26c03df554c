/*
 * Stores one vertex as 28 floats whose meaning is set by the geometry group's vertex-attribute
 * map. Each typed accessor looks up its attribute's starting slot in that map and reads or writes
 * consecutive floats from there through the indexer. When the attribute is absent, setters do
 * nothing and getters return the type's default. GetLayout turns the same map into Unity vertex
 * attribute descriptors. Bone indices are stored as raw integer bits inside float slots. Equality
 * and hashing walk all 28 slots.
 */
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// Represents a Flexible vertex data that can store custom data of 28 <see cref="float"/>.
    /// </summary>
    public struct FlexibleVertexData28 : IVertexData, System.IEquatable<FlexibleVertexData28>
    {
        /// <summary>
        /// The slots are plain fields, so all 28 floats sit inline in the struct. Copying a vertex
        /// copies every value, and the struct holds no heap reference. The fields are reached only
        /// through the indexer below.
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
        /// <summary>
        /// Maps index 0 to data0 through index 27 to data27. An attribute's starting offset plus
        /// its width must stay within 0..27. For example, the eight bone-weight slots starting at
        /// 20 use 20 through 27, while starting at 21 would reach 28 and throw.
        /// </summary>
        public float this[int index]
        {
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
                    default:
                        // Any index outside 0..27, including negatives, ends here with a plain
                        // System.Exception rather than an index-range exception.
                        throw new System.Exception();
                }
            }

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
                    case 16:
                        data16 = value;
                        return;
                    case 17:
                        data17 = value;
                        return;
                    case 18:
                        data18 = value;
                        return;
                    case 19:
                        data19 = value;
                        return;
                    case 20:
                        data20 = value;
                        return;
                    case 21:
                        data21 = value;
                        return;
                    case 22:
                        data22 = value;
                        return;
                    case 23:
                        data23 = value;
                        return;
                    case 24:
                        data24 = value;
                        return;
                    case 25:
                        data25 = value;
                        return;
                    case 26:
                        data26 = value;
                        return;
                    case 27:
                        data27 = value;
                        return;
                    default:
                        // Writes past the last slot fail the same way as reads. Slots written
                        // before the failing one keep their new values.
                        throw new System.Exception();
                }
            }
        }
        /// <summary>
        /// Fixed at 28 to match the field count. Equals and GetHashCode loop up to this value.
        /// </summary>
        public int Length
        {
            get
            {
                return 28;
            }
        }

        /// <summary>
        /// Writes x, y, z into three consecutive slots starting at the Position offset. For
        /// example, an offset of 0 fills slots 0, 1 and 2. If the map has no Position entry, the
        /// call leaves the vertex unchanged without reporting it.
        /// </summary>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
                this[currentIndex++] = value.z;
            }
        }

        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var currentIndex))
            {
                // C# evaluates arguments left to right, so each post-increment moves one slot
                // along. With offset 3, x comes from slot 3, y from 4 and z from 5.
                return new Vector3(this[currentIndex++], this[currentIndex++], this[currentIndex++]);
            }
            // A missing Position entry yields Vector3.zero, which cannot be told apart from a
            // stored zero position.
            return default;
        }

        /// <summary>
        /// Same three-slot pattern as SetPosition, keyed on the Normal offset. A missing entry
        /// means no write.
        /// </summary>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
                this[currentIndex++] = value.z;
            }
        }

        /// <summary>
        /// Reads three consecutive slots from the Normal offset, or returns a zero vector when the
        /// map has no Normal entry.
        /// </summary>
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var currentIndex))
            {
                return new Vector3(this[currentIndex++], this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// Tangents take four slots, with w written last, so the offset must leave room for four
        /// values.
        /// </summary>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var currentIndex))
            {

                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
                this[currentIndex++] = value.z;
                this[currentIndex++] = value.w;
            }
        }

        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var currentIndex))
            {
                // Arguments are read left to right, so slots offset..offset+3 become x, y, z, w in
                // that order.
                return new Vector4(this[currentIndex++], this[currentIndex++], this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// Channels are stored in r, g, b, a order across four consecutive slots. They are float
        /// components, not packed bytes.
        /// </summary>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var currentIndex))
            {
                this[currentIndex++] = value.r;
                this[currentIndex++] = value.g;
                this[currentIndex++] = value.b;
                this[currentIndex++] = value.a;
            }
        }

        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var currentIndex))
            {
                // Rebuilds the color from four slots in r, g, b, a order. A missing Color entry
                // returns default, which is transparent black (all zero).
                return new Color(this[currentIndex++], this[currentIndex++], this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// UV1 is keyed on TexCoord0, so each UVn accessor uses TexCoord(n-1). It fills two slots,
        /// x then y.
        /// </summary>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
            }
        }

        /// <summary>
        /// Reads the two TexCoord0 slots. A missing entry gives a zero vector.
        /// </summary>
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var currentIndex))
            {
                return new Vector2(this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// UV2 uses the TexCoord1 offset and two slots.
        /// </summary>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
            }
        }

        /// <summary>
        /// Reads the two TexCoord1 slots, or returns zero when the map has no TexCoord1 entry.
        /// </summary>
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var currentIndex))
            {
                return new Vector2(this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// UV3 uses the TexCoord2 offset and two slots.
        /// </summary>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
            }
        }

        /// <summary>
        /// Reads the two TexCoord2 slots, or returns zero when absent.
        /// </summary>
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var currentIndex))
            {
                return new Vector2(this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// UV4 uses the TexCoord3 offset and two slots.
        /// </summary>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var currentIndex))
            {
                this[currentIndex++] = value.x;
                this[currentIndex++] = value.y;
            }
        }

        /// <summary>
        /// Reads the two TexCoord3 slots, or returns zero when absent.
        /// </summary>
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var currentIndex))
            {
                return new Vector2(this[currentIndex++], this[currentIndex++]);
            }
            return default;
        }

        /// <summary>
        /// Uses eight slots from the BlendWeight offset: four weights, then four bone indices. The
        /// block needs unsafe because the indices are copied bit-for-bit instead of being converted
        /// to float.
        /// </summary>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var currentIndex))
            {
                this[currentIndex++] = value.weight0;
                this[currentIndex++] = value.weight1;
                this[currentIndex++] = value.weight2;
                this[currentIndex++] = value.weight3;
                // The indices are copied into locals because taking an address with & needs a
                // variable, not a property access on value.
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // Reinterprets the int's 32 bits as a float. Bone index 5 is therefore stored as
                // that bit pattern, not as 5.0f. The GetLayout descriptor for BlendIndices is
                // UInt32, matching these raw bits.
                this[currentIndex++] = *(float*)&boneIndex0;
                this[currentIndex++] = *(float*)&boneIndex1;
                this[currentIndex++] = *(float*)&boneIndex2;
                this[currentIndex++] = *(float*)&boneIndex3;
            }
        }

        /// <summary>
        /// Reads eight slots from the BlendWeight offset in the same order SetBoneWeight writes
        /// them. Weights come first, then indices.
        /// </summary>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var currentIndex))
            {
                var boneWeight = new BoneWeight();
                boneWeight.weight0 = this[currentIndex++];
                boneWeight.weight1 = this[currentIndex++];
                boneWeight.weight2 = this[currentIndex++];
                boneWeight.weight3 = this[currentIndex++];
                // These locals hold the index bit patterns as floats. They are not numeric values
                // and must not be rounded or cast.
                var boneIndex0 = this[currentIndex++];
                var boneIndex1 = this[currentIndex++];
                var boneIndex2 = this[currentIndex++];
                var boneIndex3 = this[currentIndex++];
                // Reverses the reinterpretation in SetBoneWeight, turning the stored float bits
                // back into the original int.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // Without a BlendWeight entry the result is a default BoneWeight, with all weights and
            // indices zero.
            return default;
        }

        /// <summary>
        /// Answers by checking for a BlendIndices key. GetLayout uses the same key to decide
        /// whether to emit the two bone descriptors.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Works in two passes over the same attribute checks. The first pass counts entries to
        /// size the array, and the second fills it in the same fixed order. Adding or reordering an
        /// attribute in one pass without the other leaves null descriptors or overruns the array.
        /// Descriptors come only from which keys are present, not from the offsets stored in the
        /// map.
        /// </summary>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            var count = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                count++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                count++;
            }
            // One key adds two descriptors, for blend weights and blend indices.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                count += 2;
            }
            // For example, a map with Position, Normal and TexCoord0 gives count 3 and an array of
            // Position(3 floats), Normal(3) and TexCoord0(2).
            var result = new VertexAttributeDescriptor[count];
            var currentIndex = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
            }
            // Weights are emitted before indices, matching the slot order used by SetBoneWeight
            // and GetBoneWeight.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                result[currentIndex++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // No post-increment here because this is the final entry and fills the last array
                // position.
                result[currentIndex] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
            return result;
        }

        /// <summary>
        /// Compares slots by their 32-bit patterns, not by float equality. Two NaNs with identical
        /// bits count as equal, while 0.0 and -0.0 count as different. The first mismatching slot
        /// returns false at once.
        /// </summary>
        public unsafe bool Equals(FlexibleVertexData28 other)
        {
            for (var i = 0; i < Length; i++)
            {
                var a = this[i];
                var b = other[i];
                // Since Length is constant, both structs always have 28 slots, so the comparison
                // runs on the bit patterns.
                if (i >= other.Length || *(int*)&a != *(int*)&b)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Seeds the hash with slot 0, then folds in slots 1 through 27 in order. Moving a value to
        /// a different slot changes the result.
        /// </summary>
        public override int GetHashCode()
        {
            var currentHashCode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                // Multiplication binds tighter than ^, so each step computes (hash * 397) XOR the
                // slot's hash. Overflow wraps silently in the default unchecked context.
                currentHashCode = currentHashCode * 397 ^ this[i].GetHashCode();
            }
            return currentHashCode;
        }
    }
}
