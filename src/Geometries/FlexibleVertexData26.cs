/*
 * Stores one mesh vertex as 26 plain float slots and reads or writes its attributes by looking up
 * where each attribute starts. The slots are reached only through the integer indexer, which maps
 * each index to a named field. Every typed accessor asks the geometry group for its map from
 * vertex attribute to first slot index, then copies components to or from consecutive slots.
 * GetLayout builds a matching descriptor array from the same map, so the map must be identical
 * when the vertex is written, read and laid out. Equality and hashing work on all 26 slots, so
 * unused slots take part in both.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;
// ReSharper disable ArrangeModifiersOrder
// ReSharper disable CheckNamespace
// ReSharper disable ArrangeAccessorOwnerBody

#pragma warning disable 1591

namespace TriLibCore.Geometries
{
    /// <summary>
    /// A value type, so the Set methods change only the copy they are called on; a vertex read out
    /// of an array or list must be written back, or the change is lost.
    /// </summary>
    public struct FlexibleVertexData26 : IVertexData, IEquatable<FlexibleVertexData26>
    {
        /// <summary>
        /// The 26 slots hold attribute components packed by the offsets in the geometry group's
        /// attribute map; the map's offsets plus each attribute's width must stay within 0..25, or
        /// the indexer throws.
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

        /// <summary>
        /// Gives array-like access to the slots without an array, so the struct carries no
        /// reference and a vertex copy is a copy of all 26 values.
        /// </summary>
        public float this[int index]
        {
            get
            {
                // Each case maps one index to its field; index 7 reads data7, and so on up to 25.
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
                    default:
                        // A negative index or one of 26 or more ends up here, with a bare
                        // Exception that has no message, rather than an IndexOutOfRangeException.
                        throw new Exception();
                }
            }
            set
            {
                switch (index)
                {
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
                    default:
                        // Writes are bounded exactly as reads are, so a bad offset in the
                        // attribute map fails on the first write instead of corrupting a
                        // neighbouring slot.
                        throw new Exception();
                }
            }
        }

        /// <summary>
        /// Fixed at 26 whatever the geometry group uses; Equals and GetHashCode loop over this
        /// count.
        /// </summary>
        public int Length => 26;

        /// <summary>
        /// Writes x, y and z into three slots starting at the Position offset. With Position mapped
        /// to 0, slots 0, 1 and 2 receive the value; if the map has no Position entry, nothing is
        /// written and no error is raised.
        /// </summary>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
                this[startIndex + 2] = value.z;
            }
        }

        /// <summary>
        /// Reads the same three slots SetPosition fills.
        /// </summary>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var startIndex))
            {
                return new Vector3(this[startIndex + 0], this[startIndex + 1], this[startIndex + 2]);
            }
            // Reached when the map has no Position entry, so callers get a zero vector and cannot
            // tell it apart from a real origin position.
            return default(Vector3);
        }

        /// <summary>
        /// Same scheme as SetPosition, using the Normal offset and three slots.
        /// </summary>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
                this[startIndex + 2] = value.z;
            }
        }

        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var startIndex))
            {
                return new Vector3(this[startIndex + 0], this[startIndex + 1], this[startIndex + 2]);
            }
            return default(Vector3);
        }

        /// <summary>
        /// Tangent takes four consecutive slots, x, y, z and w in that order, which matches the
        /// four-component descriptor GetLayout emits for it.
        /// </summary>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
                this[startIndex + 2] = value.z;
                this[startIndex + 3] = value.w;
            }
        }

        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var startIndex))
            {
                return new Vector4(this[startIndex + 0], this[startIndex + 1], this[startIndex + 2], this[startIndex + 3]);
            }
            return default(Vector4);
        }

        /// <summary>
        /// Color is stored as four floats in r, g, b, a order, matching the Float32 by four
        /// descriptor in GetLayout rather than a packed byte color.
        /// </summary>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var startIndex))
            {
                this[startIndex + 0] = value.r;
                this[startIndex + 1] = value.g;
                this[startIndex + 2] = value.b;
                this[startIndex + 3] = value.a;
            }
        }

        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var startIndex))
            {
                return new Color(this[startIndex + 0], this[startIndex + 1], this[startIndex + 2], this[startIndex + 3]);
            }
            return default(Color);
        }

        /// <summary>
        /// UV1 is keyed by TexCoord0, UV2 by TexCoord1, and so on, so the public numbering is one
        /// higher than the attribute name; each takes two slots.
        /// </summary>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
            }
        }

        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var startIndex))
            {
                return new Vector2(this[startIndex + 0], this[startIndex + 1]);
            }
            return default(Vector2);
        }

        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
            }
        }

        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var startIndex))
            {
                return new Vector2(this[startIndex + 0], this[startIndex + 1]);
            }
            return default(Vector2);
        }

        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
            }
        }

        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var startIndex))
            {
                return new Vector2(this[startIndex + 0], this[startIndex + 1]);
            }
            return default(Vector2);
        }

        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var startIndex))
            {
                this[startIndex + 0] = value.x;
                this[startIndex + 1] = value.y;
            }
        }

        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var startIndex))
            {
                return new Vector2(this[startIndex + 0], this[startIndex + 1]);
            }
            return default(Vector2);
        }

        /// <summary>
        /// Uses the BlendWeight offset as the start of an eight-slot block: four weights in slots
        /// +0..+3, then the four bone indices in +4..+7.
        /// </summary>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var startIndex))
            {
                this[startIndex + 0] = value.weight0;
                this[startIndex + 1] = value.weight1;
                this[startIndex + 2] = value.weight2;
                this[startIndex + 3] = value.weight3;
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // The int's raw bits are copied into a float slot instead of being converted, so
                // an index such as 5 becomes a tiny denormal float rather than 5.0; GetBoneWeight
                // and the UInt32 descriptor both read those bits back as integers.
                this[startIndex + 4] = *((float*)&boneIndex0);
                this[startIndex + 5] = *((float*)&boneIndex1);
                this[startIndex + 6] = *((float*)&boneIndex2);
                this[startIndex + 7] = *((float*)&boneIndex3);
            }
        }

        /// <summary>
        /// Mirror of SetBoneWeight: weights come straight from slots +0..+3 and indices are
        /// recovered from the bit patterns in slots +4..+7.
        /// </summary>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var startIndex))
            {
                BoneWeight boneWeight = new BoneWeight
                {
                    weight0 = this[startIndex + 0],
                    weight1 = this[startIndex + 1],
                    weight2 = this[startIndex + 2],
                    weight3 = this[startIndex + 3]
                };
                var boneIndex0 = this[startIndex + 4];
                var boneIndex1 = this[startIndex + 5];
                var boneIndex2 = this[startIndex + 6];
                var boneIndex3 = this[startIndex + 7];
                // Reinterprets the float's bits as an int, undoing the write in SetBoneWeight
                // exactly; converting the float value instead would turn every stored index into
                // 0.
                boneWeight.boneIndex0 = *((int*) &boneIndex0);
                boneWeight.boneIndex1 = *((int*) &boneIndex1);
                boneWeight.boneIndex2 = *((int*) &boneIndex2);
                boneWeight.boneIndex3 = *((int*) &boneIndex3);
                return boneWeight;
            }
            return default(BoneWeight);
        }

        /// <summary>
        /// Checks for the BlendIndices key, while the weight accessors look up BlendWeight, so the
        /// map needs both entries for skinning to be detected and stored.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Makes two passes over the same checks: the first counts descriptors to size the array,
        /// the second fills it in a fixed order of position, normal, tangent, color, four texture
        /// coordinate sets, then blend data. For a map with Position, Normal and TexCoord0 the
        /// result has three descriptors covering 3 + 3 + 2 = 8 floats.
        /// </summary>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            var layoutLength = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                layoutLength++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Counts two because one BlendIndices key yields both a weight descriptor and an
                // index descriptor.
                layoutLength += 2;
            }
            // A map with none of the checked attributes gives an empty array, not null.
            VertexAttributeDescriptor[] result = new VertexAttributeDescriptor[layoutLength];
            var index = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
            }
            // The descriptor order matches the slot order only if the map's offsets rise in this
            // same order, since the emitted layout takes no offsets from the map.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Weights are described under BlendWeight even though the presence test uses
                // BlendIndices.
                result[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // The index is not advanced because this is the final entry and the array was
                // sized for exactly two blend descriptors.
                result[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
            return result;
        }

        /// <summary>
        /// Compares slots by their raw 32-bit patterns instead of with float equality, so two NaN
        /// slots with the same bits count as equal, while 0.0 and -0.0 count as different. Unused
        /// slots are compared too, so two vertices with the same attributes but different leftover
        /// values are not equal.
        /// </summary>
        public unsafe bool Equals(FlexibleVertexData26 other)
        {
            for (var i = 0; i < Length; i++)
            {
                var value = this[i];
                var otherValue = other[i];
                // Both operands always have Length 26, so the length test never decides the
                // result; the bit comparison does.
                if (i >= other.Length || *((int*) &value) != *((int*) &otherValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Folds all 26 slot hashes together, starting from slot 0, so equal vertices give equal
        /// codes as long as the bit patterns match.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                // Multiplying by 397 before the XOR makes the result depend on slot order, so
                // swapping two values usually changes the hash; the product wraps on overflow
                // instead of throwing under the default unchecked context.
                hashCode = (hashCode * 397) ^ this[i].GetHashCode();
            }
            return hashCode;
        }
    }
}
