using System;
using UnityEngine;
using UnityEngine.Rendering;
using TriLibCore.Interfaces;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// Represents a flexible vertex holding five Vertex Data values.
    /// </summary>
    public struct FlexibleVertexData5 : IVertexData, IEquatable<FlexibleVertexData5>
    {
        /// <summary>
        /// The Vertex Data 0.
        /// </summary>
        private float data0;
        /// <summary>
        /// The Vertex Data 1.
        /// </summary>
        private float data1;
        /// <summary>
        /// The Vertex Data 2.
        /// </summary>
        private float data2;
        /// <summary>
        /// The Vertex Data 3.
        /// </summary>
        private float data3;
        /// <summary>
        /// The Vertex Data 4.
        /// </summary>
        private float data4;

        /// <summary>
        /// Gives access to the Vertex Data by index.
        /// </summary>
        /// <param name="index">The Vertex Data index.</param>
        /// <returns>The Vertex Data.</returns>
        public float this[int index]
        {
            // Any index outside 0 to 4 throws, so every accessor below requires its offset plus
            // its component count to stay within Length. For example, a four-float tangent fits
            // only at offset 0 or 1.
            get
            {
                // The switch maps an index to a named field because a struct cannot hold a fixed
                // array of floats without pointers. This keeps the record a plain value type of
                // five floats.
                switch (index)
                {
                    case 0: return data0;
                    case 1: return data1;
                    case 2: return data2;
                    case 3: return data3;
                    case 4: return data4;
                    default: throw new Exception();
                }
            }
            // Writes follow the same 0 to 4 rule as reads. Because this is a struct, a write
            // changes only the copy it is made on, so callers must write through a variable or an
            // array element.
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
                    default:
                        throw new Exception();
                }
            }
        }

        /// <summary>
        /// Gets the Vertex Data count.
        /// </summary>
        public int Length
        {
            // This is the fixed slot count of the record. Equals and GetHashCode loop up to it, so
            // it must match the number of fields handled by the indexer.
            get { return 5; }
        }

        /// <summary>
        /// Sets the vertex position.
        /// </summary>
        /// <param name="value">The vertex position.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // The group maps each attribute to the index of its first float. When the group has no
            // Position entry, the call does nothing and the record keeps its previous values.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
                // The post-increments place x, y and z in consecutive slots. With offset 2, they
                // land in slots 2, 3 and 4.
                this[index++] = value.x;
                this[index++] = value.y;
                this[index++] = value.z;
            }
        }

        /// <summary>
        /// Gets the vertex position.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex position.</returns>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            // When Position is absent, this returns the zero vector rather than throwing, so a
            // zero result cannot tell "absent" apart from "at the origin".
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
                // C# evaluates arguments left to right, so the post-increments read slots index,
                // index+1 and index+2 in that order.
                return new Vector3(this[index++], this[index++], this[index]);
            }
            return new Vector3();
        }

        /// <summary>
        /// Sets the vertex normal.
        /// </summary>
        /// <param name="value">The vertex normal.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Normal uses the same three-slot pattern as position, starting at the offset the
            // group gives for Normal.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
            {
                this[index++] = value.x;
                this[index++] = value.y;
                this[index++] = value.z;
            }
        }

        /// <summary>
        /// Gets the vertex normal.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex normal.</returns>
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            // A missing Normal entry yields the zero vector.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
            {
                return new Vector3(this[index++], this[index++], this[index]);
            }
            return new Vector3();
        }

        /// <summary>
        /// Sets the vertex tangent.
        /// </summary>
        /// <param name="value">The vertex tangent.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            // The tangent takes four consecutive slots, including w, so its offset must be 0 or 1
            // in a five-slot record.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
            {
                this[index++] = value.x;
                this[index++] = value.y;
                this[index++] = value.z;
                this[index++] = value.w;
            }
        }

        /// <summary>
        /// Gets the vertex tangent.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex tangent.</returns>
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            // A missing Tangent entry yields an all-zero Vector4.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
            {
                return new Vector4(this[index++], this[index++], this[index++], this[index]);
            }
            return new Vector4();
        }

        /// <summary>
        /// Sets the vertex color.
        /// </summary>
        /// <param name="value">The vertex color.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            // The colour is stored as four floats in r, g, b, a order, which matches the
            // four-component Float32 colour entry in GetLayout.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
            {
                this[index++] = value.r;
                this[index++] = value.g;
                this[index++] = value.b;
                this[index++] = value.a;
            }
        }

        /// <summary>
        /// Gets the vertex color.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex color.</returns>
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            // A missing Color entry yields a colour with every channel, including alpha, at zero.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
            {
                return new Color(this[index++], this[index++], this[index++], this[index]);
            }
            return new Color();
        }

        /// <summary>
        /// Sets the vertex UV.
        /// </summary>
        /// <param name="value">The vertex UV.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV1 is read from the TexCoord0 offset; each UVn method maps to TexCoord(n-1). Only u
            // and v are stored, in two slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <summary>
        /// Gets the vertex UV.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex UV.</returns>
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            // A missing TexCoord0 entry yields (0, 0).
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return new Vector2();
        }

        /// <summary>
        /// Sets the vertex UV.
        /// </summary>
        /// <param name="value">The vertex UV.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV2 uses the TexCoord1 offset and two slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <summary>
        /// Gets the vertex UV.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex UV.</returns>
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            // A missing TexCoord1 entry yields (0, 0).
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return new Vector2();
        }

        /// <summary>
        /// Sets the vertex UV.
        /// </summary>
        /// <param name="value">The vertex UV.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV3 uses the TexCoord2 offset and two slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <summary>
        /// Gets the vertex UV.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex UV.</returns>
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            // A missing TexCoord2 entry yields (0, 0).
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return new Vector2();
        }

        /// <summary>
        /// Sets the vertex UV.
        /// </summary>
        /// <param name="value">The vertex UV.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            // UV4 uses the TexCoord3 offset and two slots.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
            {
                this[index++] = value.x;
                this[index] = value.y;
            }
        }

        /// <summary>
        /// Gets the vertex UV.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex UV.</returns>
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            // A missing TexCoord3 entry yields (0, 0).
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
            {
                return new Vector2(this[index++], this[index]);
            }
            return new Vector2();
        }

        /// <summary>
        /// Sets the bone weight.
        /// </summary>
        /// <param name="value">The bone weight.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            // The offset comes from the BlendWeight entry. Eight consecutive slots follow it: four
            // weights, then four bone indices.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                this[index++] = value.weight0;
                this[index++] = value.weight1;
                this[index++] = value.weight2;
                this[index++] = value.weight3;
                // The indices are first copied to locals so their addresses can be taken for
                // reinterpretation.
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // Each int's bits are stored unchanged in a float slot, not converted by value.
                // For example, index 1 is kept as the bit pattern 0x00000001, so the exact integer
                // survives a round trip.
                this[index++] = *(float*)&boneIndex0;
                this[index++] = *(float*)&boneIndex1;
                this[index++] = *(float*)&boneIndex2;
                this[index] = *(float*)&boneIndex3;
            }
        }

        /// <summary>
        /// Gets the vertex BoneWeight.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The BoneWeight.</returns>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            // The read uses the same BlendWeight offset and the same eight-slot order as
            // SetBoneWeight, so the two methods must stay in step.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                var boneWeight = new BoneWeight();
                boneWeight.weight0 = this[index++];
                boneWeight.weight1 = this[index++];
                boneWeight.weight2 = this[index++];
                boneWeight.weight3 = this[index++];
                var boneIndex0 = this[index++];
                var boneIndex1 = this[index++];
                var boneIndex2 = this[index++];
                var boneIndex3 = this[index++];
                // The float bits are reinterpreted back to int, which undoes the reinterpretation
                // done in SetBoneWeight. A numeric cast here would corrupt the indices.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // A missing BlendWeight entry yields a BoneWeight with every weight and index at zero.
            return new BoneWeight();
        }

        /// <summary>
        /// Gets a value specifying if geometry contains BlendIndices data.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The usesBoneWeight value.</returns>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            // This checks BlendIndices, the same key that GetLayout uses to decide whether to emit
            // skinning entries.
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Gets the vertex layout.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex layout.</returns>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // The first pass only counts entries so the array can be sized exactly. The second
            // pass fills it, so the two passes must test the same keys.
            var layoutSize = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                layoutSize++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Skinning adds two descriptors, one for weights and one for indices.
                layoutSize += 2;
            }
            var layout = new VertexAttributeDescriptor[layoutSize];
            var index = 0;
            // Descriptors are added in the declaration order of VertexAttribute, which is the
            // order Unity expects for vertex buffer attributes.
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
                // Both skinning descriptors depend on the BlendIndices key. Weights are written
                // first, as four Float32 values.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // The indices are declared as UInt32 because the slots hold raw integer bits, as
                // stored by SetBoneWeight.
                layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
            return layout;
        }

        /// <summary>
        /// Equality test between FlexibleVertexData5.
        /// </summary>
        /// <param name="other">The other FlexibleVertexData5.</param>
        /// <returns>A value indicating if the FlexibleVertexData5 instances are equals.</returns>
        public unsafe bool Equals(FlexibleVertexData5 other)
        {
            // Values are compared by their bit patterns, not with float equality. Two NaNs with
            // the same bits count as equal, while 0.0 and -0.0 count as different.
            for (var i = 0; i < Length; i++)
            {
                var value = this[i];
                var otherValue = other[i];
                if (i >= other.Length || *(int*)&value != *(int*)&otherValue) //Compares the data value binaries.
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Calculates the FlexibleVertexData5 hash code.
        /// </summary>
        /// <returns>The FlexibleVertexData5 hash code.</returns>
        public override int GetHashCode()
        {
            // The slots are combined with multiply-by-397 and XOR, so the result depends on slot
            // order. For example, with two slots it is (h0 * 397) ^ h1, and the multiplication
            // wraps on overflow.
            var hashcode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                hashcode = (hashcode * 397) ^ this[i].GetHashCode();
            }
            return hashcode;
        }
    }
}
