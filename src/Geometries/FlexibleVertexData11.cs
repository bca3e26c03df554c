/*
 * Stores one vertex as eleven float slots and reads and writes each vertex attribute at the slot
 * offset that the geometry group's attribute map gives for it. Every setter and getter looks up
 * its attribute's starting slot through geometryGroup.GetVertexAttributes(), then walks
 * consecutive slots through the indexer. An attribute that has no map entry is skipped on write
 * and read back as default. GetLayout builds Unity vertex attribute descriptors from the same map.
 * Equals and GetHashCode cover all eleven slots, so the struct compares and hashes by value.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>Represents a basic vertex structure.</summary>
    public struct FlexibleVertexData11 : IVertexData, IEquatable<FlexibleVertexData11>
    {
        /// <summary>
        /// Eleven float slots, addressed by the indexer as 0 through 10; which attribute sits in
        /// which slot is decided by the attribute map, not by the field names.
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

        /// <inheritdoc />
        public float this[int index]
        {
            // Maps a slot number to its backing field; any index outside 0 to 10, negative ones
            // included, falls through to a plain Exception.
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
                }
                throw new Exception();
            }
            // Writes one slot. A multi-slot setter whose run goes past slot 10 throws here only
            // after its earlier components are already stored, so the vertex is left partly
            // written.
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
                }
                throw new Exception();
            }
        }

        /// <inheritdoc />
        public int Length => 11;

        /// <inheritdoc />
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // The map value is the first slot of the attribute, and x, y and z go to three
            // consecutive slots: a Position entry of 0 fills slots 0, 1 and 2. Without an entry
            // nothing is written.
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
                // C# evaluates arguments left to right, so the post-increments read slots index,
                // index+1 and index+2 in x, y, z order.
                return new Vector3(this[index++], this[index++], this[index]);
            }
            // A vertex whose group has no Position entry reads back as the zero vector.
            return default;
        }

        /// <inheritdoc />
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Same three-slot write as the position, starting at the Normal entry; nothing here
            // checks that this run stays clear of another attribute's slots, so overlapping
            // offsets silently overwrite each other.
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
            // The tangent takes four slots including w: a Tangent entry of 3 writes slots 3
            // through 6.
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
            // Color is stored as r, g, b, a in four float slots, which matches the Float32 x4
            // descriptor that GetLayout emits for it.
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
            // UV1 reads and writes the TexCoord0 entry, so the UV numbering here runs one ahead of
            // Unity's TexCoord numbering; each UV channel takes two slots.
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
            // UV2 uses the TexCoord1 entry and the same two-slot pattern.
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
            // UV3 uses the TexCoord2 entry.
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
            // UV4 uses the TexCoord3 entry.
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
            // The BlendWeight entry starts an eight-slot run: four weights, then four bone
            // indices. With Position at 0 and BlendWeight at 3, slots 3 to 6 hold the weights and
            // slots 7 to 10 the indices, which uses all eleven slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                this[index++] = value.weight0;
                this[index++] = value.weight1;
                this[index++] = value.weight2;
                this[index++] = value.weight3;
                // Bone indices are ints. Copying their bit pattern into a float slot, rather than
                // converting the number, keeps the exact integer bits for the UInt32 BlendIndices
                // descriptor. An index of 5 stored this way is a tiny denormal float, not 5.0f.
                unsafe
                {
                    // BoneWeight exposes the indices as properties, whose address cannot be taken,
                    // so each is copied into a local first; the pointer cast then reads the
                    // local's four bytes as a float.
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
            // Reverses SetBoneWeight: the four weights are read as plain floats, and the four
            // slots after them are reinterpreted bit for bit back into ints.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                BoneWeight value = default;
                value.weight0 = this[index++];
                value.weight1 = this[index++];
                value.weight2 = this[index++];
                value.weight3 = this[index++];
                unsafe
                {
                    // Each slot is copied into a local so its address can be taken for the
                    // float-to-int bit reinterpretation.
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
            // Without a BlendWeight entry, every weight and every index comes back as zero.
            return default;
        }

        /// <inheritdoc />
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup) => geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);

        /// <inheritdoc />
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // The first pass only counts descriptors so that the array can be sized exactly. Its
            // checks must stay identical to the fill pass below; otherwise the array ends up too
            // short, and the fill throws IndexOutOfRangeException, or it ends up with trailing
            // default entries.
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
                // A single BlendIndices key yields two descriptors, one for the weights and one
                // for the indices.
                length += 2;
            }
            // The fill order is fixed: position, normal, tangent, color, the four UV channels,
            // then blend weights and indices. Every descriptor is on stream 0, and Unity packs one
            // stream's attributes consecutively in the given order, so the map's slot offsets must
            // follow the same order for the descriptors to line up with the floats.
            var terms = new VertexAttributeDescriptor[length];
            var i = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                // The dimension is the number of floats per attribute: 3 here, 4 for tangent and
                // color, and 2 per UV channel. Each one equals the number of slots the matching
                // setter writes.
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
                // Weights are declared as four Float32 values and indices as four UInt32 values.
                // The UInt32 format makes Unity read the bits that SetBoneWeight stored as
                // integers, and the two descriptors together cover the eight skinning slots.
                terms[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4, 0);
                terms[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4, 0);
            }
            return terms;
        }

        /// <inheritdoc />
        public unsafe bool Equals(FlexibleVertexData11 other)
        {
            // Compares slot by slot on raw bit patterns instead of float equality, so two NaNs
            // with the same bits count as equal, while 0.0 and -0.0 do not.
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
            // Starts from slot 0's hash and folds in each later slot by multiplying by 397 and
            // xoring, so the same values in a different slot order give a different hash.
            var hashCode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                hashCode = (hashCode * 397) ^ this[i].GetHashCode();
            }
            return hashCode;
        }
    }
}
