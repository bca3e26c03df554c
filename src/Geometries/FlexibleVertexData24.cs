/*
 * Stores one vertex as 24 float slots and reads or writes named vertex attributes in them at
 * offsets given by a geometry group's attribute map. Each getter and setter finds its attribute's
 * first slot in that map and steps through consecutive slots via the indexer, which routes index 0
 * to 23 to a private field. Bone weights use eight slots, four float weights followed by four
 * integer bone indices stored bit for bit as floats. GetLayout derives Unity vertex attribute
 * descriptors from the same map, while Equals and GetHashCode work over all 24 slots.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a vertex position, normal, tangent, color, uv, uv2, uv3, uv4 and bone weight position data.</summary>
    public struct FlexibleVertexData24 : IVertexData, IEquatable<FlexibleVertexData24>
    {
        /// <summary>
        /// Routes a slot number to one of data0 to data23, so accessors can treat the vertex as a
        /// 24-float array. Only indices 0 to 23 are accepted.
        /// </summary>
        public float this[int index]
        {
            // Reads one slot. An n-float attribute starting at offset o needs o+n of at most 24.
            // For example, Position, Normal, Tangent, Color, UV1 and a bone weight total
            // 3+3+4+4+2+8 = 24 slots.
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

                    case 23:
                    {
                        return data23;
                    }

                    // Indices outside 0 to 23 throw a plain Exception.
                    default:
                    {
                        throw new Exception();
                    }
                }
            }
            // Writes one slot with the same mapping and bounds as the getter.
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

                    case 23:
                    {
                        data23 = value;
                        return;
                    }

                    // A write past slot 23, or below 0, throws here on the first component that
                    // overflows.
                    default:
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Constant slot count that bounds the loops in Equals and GetHashCode. It has to agree
        /// with the indexer cases and the fields below.
        /// </summary>
        public int Length
        {
            get { return 24; }
        }

        /// <summary>
        /// Writes x, y, z to three consecutive slots from the Position offset. It has no effect
        /// when the map has no Position key.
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
        /// Gives the zero vector when the map lacks Position.
        /// </summary>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var offset))
            {
                // Arguments are evaluated left to right, so the offset++ reads fill x, y and z
                // from slots o, o+1 and o+2. An offset of 3 would read data3, data4 and data5.
                return new Vector3(this[offset++], this[offset++], this[offset++]);
            }

            return default;
        }

        /// <summary>
        /// Writes the normal into three slots from the Normal offset, skipping silently if the key
        /// is missing.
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
        /// Reads the normal in x, y, z order, or returns the zero vector when Normal is absent.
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
        /// Tangents occupy four slots, x through w, starting at the Tangent offset.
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
        /// Rebuilds the tangent from four slots, or returns the zero vector when the key is absent.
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
        /// Color is written as four raw floats in r, g, b, a order, with no clamping.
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
        /// Returns default, with every channel zero, when the map has no Color key.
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
        /// UV1 lives under the TexCoord0 key and takes two slots.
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
        /// Reads UV1 as x then y, or returns the zero vector if TexCoord0 is absent.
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
        /// UV2 maps to TexCoord1. The write is skipped when that key is missing.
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
        /// UV3 maps to TexCoord2 and takes two slots.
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
        /// UV4 maps to TexCoord3 and takes two slots.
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
        /// Fills eight slots from the BlendWeight offset: four weights, then four bone indices.
        /// This matches the BlendWeight-then-BlendIndices pair that GetLayout emits.
        /// </summary>
        public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var offset))
            {
                this[offset++] = value.weight0;
                this[offset++] = value.weight1;
                this[offset++] = value.weight2;
                this[offset++] = value.weight3;
                // Each index goes through a local int so its address can be reinterpreted as a
                // float pointer. The slot then holds the integer's exact bits, with no numeric
                // conversion. Index 2 is stored as bit pattern 2, which is not the float value
                // 2.0.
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
        /// Reads the same eight slots in the same order as SetBoneWeight. When BlendWeight is
        /// missing from the map, it returns a BoneWeight whose weights and indices are all zero.
        /// </summary>
        public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var offset))
            {
                var result = new BoneWeight {weight0 = this[offset++], weight1 = this[offset++], weight2 = this[offset++], weight3 = this[offset++]};
                unsafe
                {
                    // Casting the float's address back to an int pointer recovers the index bit
                    // for bit, undoing the store in SetBoneWeight.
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
        /// Answers from the BlendIndices key, the same key that makes GetLayout add the skinning
        /// descriptors.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Counts matching keys first to size the array, then fills it with a second identical
        /// series of checks. Any change to one series must be mirrored in the other.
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

            // Adds two because this single key produces both a BlendWeight and a BlendIndices
            // descriptor. For example, a map with Position, TexCoord0 and BlendIndices gives 1+1+2
            // = 4 entries.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                dimensions += 2;
            }

            // Entries are written in a fixed order without offsets. The slot offsets in the
            // group's map must follow the same order and component counts for the float data to
            // match this format.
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

            // The skinning pair is always last, so i is left unadvanced after the final write.
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                result[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // UInt32 matches how SetBoneWeight stores indices: their integer bits sit
                // unchanged inside the float slots.
                result[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }

            return result;
        }

        /// <summary>
        /// Slots are compared by their 32-bit patterns rather than as floats. So -0 is not equal to
        /// +0, while NaNs with identical bits compare equal.
        /// </summary>
        public bool Equals(FlexibleVertexData24 other)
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
        /// Combines every slot's float hash using result times 397, XORed with the next hash. The
        /// unchecked block allows the arithmetic to wrap on overflow.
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
        /// The 24 slots behind the indexer, with one field per index.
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
    }
}
