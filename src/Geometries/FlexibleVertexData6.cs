using System;
using UnityEngine;
using UnityEngine.Rendering;
using TriLibCore.Interfaces;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// Represents a flexible vertex holding six Vertex Data values.
    /// </summary>
    public struct FlexibleVertexData6 : IVertexData, IEquatable<FlexibleVertexData6>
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
        /// The Vertex Data 5.
        /// </summary>
        private float data5;

        /// <summary>
        /// Gives access to the Vertex Data by index.
        /// </summary>
        /// <param name="index">The Vertex Data index.</param>
        /// <returns>The Vertex Data.</returns>
        public float this[int index]
        {
            // Valid indices are 0 to 5. Anything else throws, so each accessor needs its offset
            // plus its width to be at most 6. For example, the eight-slot bone data never fits in
            // six slots.
            get
            {
                // Named fields stand in for an array so that the struct stays a plain block of six
                // floats with no heap storage.
                switch (index)
                {
                    case 0: return data0;
                    case 1: return data1;
                    case 2: return data2;
                    case 3: return data3;
                    case 4: return data4;
                    case 5: return data5;
                    default: throw new Exception();
                }
            }
            // The setter follows the same 0 to 5 rule. Writes affect only this struct copy, so
            // callers must write through a variable or array element.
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
            // This is the slot count that Equals and GetHashCode iterate over. It must equal the
            // number of cases in the indexer.
            get { return 6; }
        }

        /// <summary>
        /// Sets the vertex position.
        /// </summary>
        /// <param name="value">The vertex position.</param>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // When the group has no Position offset, nothing is written. Otherwise x, y and z fill
            // three consecutive slots starting at that offset.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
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
            // Left-to-right argument evaluation makes this read slots index, index+1 and index+2.
            // A missing entry gives the zero vector.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
            {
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
            // Normal takes three slots from its own offset, and its range must not overlap other
            // attributes the group places.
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
            // The tangent takes four slots, so in six slots its offset can be 0, 1 or 2.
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
            // Colour takes four slots in r, g, b, a order, matching the Float32 x4 Color
            // descriptor.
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
            // A missing Color entry yields transparent black, with all four channels at zero.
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
            // UV1 maps to TexCoord0, and each later UVn maps to TexCoord(n-1). Two slots are used:
            // u, then v.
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
            // UV2 reads its offset from TexCoord1.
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
            // UV3 reads its offset from TexCoord2.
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
            // UV4 reads its offset from TexCoord3.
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
            // Starting at the BlendWeight offset, the four weights are written, followed by the
            // four bone indices, for eight consecutive slots in total.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
            {
                this[index++] = value.weight0;
                this[index++] = value.weight1;
                this[index++] = value.weight2;
                this[index++] = value.weight3;
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // The int bits are copied into the float slot without numeric conversion, so an
                // index such as 7 is restored exactly by GetBoneWeight.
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
            // The read must use the same offset key and the same weights-then-indices order as
            // SetBoneWeight.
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
                // This reinterprets the bits back to int. Casting the float value instead would
                // turn stored indices into tiny denormal numbers that truncate to 0.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // A missing BlendWeight entry yields an all-zero BoneWeight.
            return new BoneWeight();
        }

        /// <summary>
        /// Gets a value specifying if geometry contains BlendIndices data.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The usesBoneWeight value.</returns>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            // The test uses BlendIndices, the same key GetLayout checks before adding the skinning
            // descriptors.
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Gets the vertex layout.
        /// </summary>
        /// <param name="geometryGroup">The IGeometryGroup.</param>
        /// <returns>The vertex layout.</returns>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // The count pass and the fill pass must test identical keys. Otherwise the array is
            // left with unfilled entries or an index runs past its end.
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
                // Skinning contributes two descriptors.
                layoutSize += 2;
            }
            var layout = new VertexAttributeDescriptor[layoutSize];
            var index = 0;
            // Entries follow the VertexAttribute declaration order, which Unity requires for the
            // attribute order of a vertex buffer layout.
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
                // Weights come before indices. Both are added only when BlendIndices is present.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                // UInt32 matches the raw integer bits that SetBoneWeight places in the float
                // slots.
                layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
            return layout;
        }

        /// <summary>
        /// Equality test between FlexibleVertexData6.
        /// </summary>
        /// <param name="other">The other FlexibleVertexData6.</param>
        /// <returns>A value indicating if the FlexibleVertexData6 instances are equals.</returns>
        public unsafe bool Equals(FlexibleVertexData6 other)
        {
            // Equality is bitwise per slot. Identical NaN bits compare equal, and 0.0 differs from
            // -0.0, unlike the == operator on floats.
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
        /// Calculates the FlexibleVertexData6 hash code.
        /// </summary>
        /// <returns>The FlexibleVertexData6 hash code.</returns>
        public override int GetHashCode()
        {
            // The order-dependent combination (hash * 397) ^ next means that swapping two slot
            // values normally changes the result. Overflow wraps silently in an unchecked context.
            var hashcode = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                hashcode = (hashcode * 397) ^ this[i].GetHashCode();
            }
            return hashcode;
        }
    }
}
