/*
 * Stores one vertex as 23 float slots and reads or writes named vertex attributes in them at
 * offsets supplied by a geometry group. Every accessor looks up the attribute's starting slot in
 * the group's vertex-attribute map and then walks consecutive slots through the indexer, which
 * routes each index to one private field. Bone weights take eight slots: four weights as floats,
 * then four bone indices whose integer bits are reinterpreted as floats. GetLayout turns the same
 * map into Unity vertex attribute descriptors, and Equals and GetHashCode compare and hash
 * vertices slot by slot.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a vertex position, normal, tangent, color, uv, uv2, uv3, uv4 and bone weight position data.</summary>
    public struct FlexibleVertexData23 : IVertexData, IEquatable<FlexibleVertexData23>
    {
        /// <summary>
        /// Maps a slot number to one of the fields data0 to data22. This lets attribute accessors
        /// address the struct like a small float array starting at an offset. Valid indices are 0
        /// to 22 inclusive.
        /// </summary>
        public float this[int index]
        {
            // Reads one slot. An attribute of n floats starting at offset o touches slots o
            // through o+n-1, so o+n must not exceed 23. For example, a bone weight at offset 15
            // fills slots 15 to 22 exactly.
            get
            {
                switch (index)
                {
                    case 0:
                    {
                        return data0;
                    }

                    case 1:
                    {
                        return data1;
                    }

                    case 2:
                    {
                        return data2;
                    }

                    case 3:
                    {
                        return data3;
                    }

                    case 4:
                    {
                        return data4;
                    }

                    case 5:
                    {
                        return data5;
                    }

                    case 6:
                    {
                        return data6;
                    }

                    case 7:
                    {
                        return data7;
                    }

                    case 8:
                    {
                        return data8;
                    }

                    case 9:
                    {
                        return data9;
                    }

                    case 10:
                    {
                        return data10;
                    }

                    case 11:
                    {
                        return data11;
                    }

                    case 12:
                    {
                        return data12;
                    }

                    case 13:
                    {
                        return data13;
                    }

                    case 14:
                    {
                        return data14;
                    }

                    case 15:
                    {
                        return data15;
                    }

                    case 16:
                    {
                        return data16;
                    }

                    case 17:
                    {
                        return data17;
                    }

                    case 18:
                    {
                        return data18;
                    }

                    case 19:
                    {
                        return data19;
                    }

                    case 20:
                    {
                        return data20;
                    }

                    case 21:
                    {
                        return data21;
                    }

                    case 22:
                    {
                        return data22;
                    }

                    // Any index below 0 or above 22 ends up here and throws a plain Exception
                    // rather than returning a default.
                    default:
                    {
                        throw new Exception();
                    }
                }
            }
            // Writes one slot, using the same index-to-field mapping and range as the getter
            // above.
            set
            {
                switch (index)
                {
                    case 0:
                    {
                        data0 = value;
                        return;
                    }

                    case 1:
                    {
                        data1 = value;
                        return;
                    }

                    case 2:
                    {
                        data2 = value;
                        return;
                    }

                    case 3:
                    {
                        data3 = value;
                        return;
                    }

                    case 4:
                    {
                        data4 = value;
                        return;
                    }

                    case 5:
                    {
                        data5 = value;
                        return;
                    }

                    case 6:
                    {
                        data6 = value;
                        return;
                    }

                    case 7:
                    {
                        data7 = value;
                        return;
                    }

                    case 8:
                    {
                        data8 = value;
                        return;
                    }

                    case 9:
                    {
                        data9 = value;
                        return;
                    }

                    case 10:
                    {
                        data10 = value;
                        return;
                    }

                    case 11:
                    {
                        data11 = value;
                        return;
                    }

                    case 12:
                    {
                        data12 = value;
                        return;
                    }

                    case 13:
                    {
                        data13 = value;
                        return;
                    }

                    case 14:
                    {
                        data14 = value;
                        return;
                    }

                    case 15:
                    {
                        data15 = value;
                        return;
                    }

                    case 16:
                    {
                        data16 = value;
                        return;
                    }

                    case 17:
                    {
                        data17 = value;
                        return;
                    }

                    case 18:
                    {
                        data18 = value;
                        return;
                    }

                    case 19:
                    {
                        data19 = value;
                        return;
                    }

                    case 20:
                    {
                        data20 = value;
                        return;
                    }

                    case 21:
                    {
                        data21 = value;
                        return;
                    }

                    case 22:
                    {
                        data22 = value;
                        return;
                    }

                    default:
                    {
                        // An out-of-range write throws here, so an attribute offset that runs past
                        // slot 22 fails on its first overflowing component.
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Fixed slot count used by Equals and GetHashCode to bound their loops. It must stay in
        /// step with the indexer cases and the field list.
        /// </summary>
        public int Length
        {
            get { return 23; }
        }

        /// <summary>
        /// Writes x, y, z into three consecutive slots starting at the Position offset. If the
        /// group's map has no Position entry, the call does nothing.
        /// </summary>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
            }
        }

        /// <summary>
        /// Returns the zero vector when the group's map has no Position entry.
        /// </summary>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var offset))
            {
                // C# evaluates arguments left to right, so the three offset++ reads yield slots o,
                // o+1, o+2 as x, y, z. For example, offset 0 gives data0, data1, data2.
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// Writes the normal into three slots from the Normal offset, or does nothing if the map
        /// lacks Normal.
        /// </summary>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
            }
        }

        /// <summary>
        /// Reads the three normal slots in x, y, z order, or returns the zero vector when Normal is
        /// absent.
        /// </summary>
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var offset))
            {
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// Tangents take four slots, with w written last at offset+3.
        /// </summary>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
                this[offset++] = value.z;
                this[offset++] = value.w;
            }
        }

        /// <summary>
        /// Reads four slots as x, y, z, w, or returns the zero vector when Tangent is absent.
        /// </summary>
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var offset))
            {
                return new Vector4(this[offset++], this[offset++], this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// Stores the color as four floats in r, g, b, a order. No clamping or conversion is done.
        /// </summary>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var offset))
            {
                this[offset++] = value.r;
                this[offset++] = value.g;
                this[offset++] = value.b;
                this[offset++] = value.a;
            }
        }

        /// <summary>
        /// Rebuilds the color from four slots, or returns default, which is transparent black with
        /// all channels zero, when Color is absent.
        /// </summary>
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var offset))
            {
                return new Color(this[offset++], this[offset++], this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// UV1 is stored under the TexCoord0 key. Each UV set uses two slots.
        /// </summary>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <summary>
        /// Reads two slots from the TexCoord0 offset as x and y, or returns the zero vector when
        /// that key is absent.
        /// </summary>
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// UV2 maps to TexCoord1. Like the other UV setters, it silently skips when the key is
        /// missing.
        /// </summary>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <summary>
        /// Reads UV2 from the TexCoord1 offset, returning the zero vector if absent.
        /// </summary>
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// UV3 maps to TexCoord2 and uses two slots.
        /// </summary>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <summary>
        /// Reads UV3 from the TexCoord2 offset, returning the zero vector if absent.
        /// </summary>
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// UV4 maps to TexCoord3 and uses two slots.
        /// </summary>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var offset))
            {
                this[offset++] = value.x;
                this[offset++] = value.y;
            }
        }

        /// <summary>
        /// Reads UV4 from the TexCoord3 offset, returning the zero vector if absent.
        /// </summary>
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var offset))
            {
                return new Vector2(this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// Uses eight slots starting at the BlendWeight offset: weights 0 to 3, then bone indices 0
        /// to 3. This is the order GetLayout declares: a four-float BlendWeight followed by a
        /// four-component BlendIndices.
        /// </summary>
        public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var offset))
            {
                this[offset++] = value.weight0;
                this[offset++] = value.weight1;
                this[offset++] = value.weight2;
                this[offset++] = value.weight3;
                // The index is copied into a local int so its address can be taken. The pointer
                // cast then stores the same 32 bits in a float slot without numeric conversion.
                // Bone index 5, for instance, is kept as bit pattern 5, not as 5.0f.
                int indices;
                unsafe
                {
                    indices = value.boneIndex0;
                    this[offset++] = *(float*) (&indices);
                    indices = value.boneIndex1;
                    this[offset++] = *(float*) (&indices);
                    indices = value.boneIndex2;
                    this[offset++] = *(float*) (&indices);
                    indices = value.boneIndex3;
                    this[offset++] = *(float*) (&indices);
                }
            }
        }

        /// <summary>
        /// Reverses SetBoneWeight over the same eight slots. It returns a default BoneWeight, with
        /// all weights and indices zero, when the map has no BlendWeight entry.
        /// </summary>
        public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var offset))
            {
                var result = new BoneWeight {weight0 = this[offset++], weight1 = this[offset++], weight2 = this[offset++], weight3 = this[offset++]};
                unsafe
                {
                    // Each index slot is reinterpreted back to int bit for bit. A float stored by
                    // SetBoneWeight therefore returns exactly the original index.
                    var indices = this[offset++];
                    result.boneIndex0 = *(int*) (&indices);
                    indices = this[offset++];
                    result.boneIndex1 = *(int*) (&indices);
                    indices = this[offset++];
                    result.boneIndex2 = *(int*) (&indices);
                    indices = this[offset++];
                    result.boneIndex3 = *(int*) (&indices);
                }

                return result;
            }

            return default;
        }

        /// <summary>
        /// Skinning is reported from the BlendIndices key. This is the same key GetLayout checks
        /// before adding the two skinning descriptors.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Builds descriptors in two passes over the same key checks. The first pass sizes the
        /// array and the second fills it, so both passes must test the same keys in the same order.
        /// </summary>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            var dimensions = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                dimensions++;
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                dimensions++;
            }

            // BlendIndices counts twice because it yields both a BlendWeight and a BlendIndices
            // descriptor. For example, Position, Normal, TexCoord0 and BlendIndices give 1+1+1+2 =
            // 5 descriptors.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                dimensions += 2;
            }

            // Descriptors carry no offsets and are emitted in a fixed order. The group's slot
            // offsets need to follow this order and these component counts for the struct's floats
            // to line up with the declared vertex format.
            var result = new VertexAttributeDescriptor[dimensions];
            var i = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
            }

            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
            }

            // The BlendIndices key alone drives both skinning entries, and i is not advanced after
            // the second one because it is the last possible entry.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // Declared as UInt32 because the index slots hold the integer bit patterns written
                // by SetBoneWeight, not float values.
                result[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }

            return result;
        }

        /// <summary>
        /// Compares each slot by its raw 32-bit pattern instead of by float equality. As a result,
        /// +0 and -0 differ, and two identical NaN patterns are equal.
        /// </summary>
        public bool Equals(FlexibleVertexData23 other)
        {
            unsafe
            {
                for (var i = 0; i < Length; i++)
                {
                    var value = this[i];
                    var otherValue = other[i];
                    if (i >= other.Length || (*(int*) (&value)) != (*(int*) (&otherValue)))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Folds the per-slot float hashes with multiply-by-397 and XOR. The unchecked block lets
        /// the multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = this[0].GetHashCode();
                for (var i = 1; i < Length; i++)
                {
                    result = (result * 397) ^ this[i].GetHashCode();
                }

                return result;
            }
        }

        /// <summary>
        /// Backing storage for the 23 slots, addressed only through the indexer.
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
    }
}
