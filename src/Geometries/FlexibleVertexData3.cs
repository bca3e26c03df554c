using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;
// ReSharper disable CheckNamespace
namespace TriLibCore.Geometries
{
    /// <summary>Struct representing a custom vertex format with three flexible components.</summary>
    public struct FlexibleVertexData3 : IVertexData, System.IEquatable<FlexibleVertexData3>
    {
        /// <summary>The component data 0.</summary>
        private float data0;
        /// <summary>The component data 1.</summary>
        private float data1;
        /// <summary>The component data 2.</summary>
        private float data2;

        /// <summary>Sets and gets the struct components.</summary>
        /// <value>The component at the given index (x, y or z).</value>
        /// <exception cref="System.Exception">Invalid component index.</exception>
        public float this[int index]
        {
            // Slots are addressed by the integer the slot map stores for each attribute, so every
            // map entry plus the attribute's width must stay within 0..2, or the setter throws.
            set
            {
                // Fields are picked by a switch rather than pointer offsets, so an out-of-range
                // slot throws instead of writing past the struct.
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
                    default:
                        // Any index other than 0, 1 or 2 ends up here, including negative values
                        // and slots pushed past the end by a multi-slot attribute.
                        throw new System.Exception();
                }
            }
            // Reads follow the same 0..2 rule as writes, so a slot map that fits for setting also
            // fits for getting.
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
                    default:
                        throw new System.Exception();
                }
            }
        }

        /// <summary>Gets the number of components in this struct.</summary>
        /// <value>The number of components in this struct.</value>
        public int Length
        {
            // Fixed at three; Equals and GetHashCode walk exactly this many slots, so it must
            // match the number of data fields.
            get { return 3; }
        }

        /// <summary>Sets the vertex position.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            // With no Position entry in the slot map nothing is written and the previous slot
            // contents stay as they were.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var position))
            {
                // Position fills three consecutive slots starting at the mapped one, so with three
                // slots it can only start at 0 and then takes every slot.
                this[position++] = value.x;
                this[position++] = value.y;
                this[position] = value.z;
            }
        }

        /// <summary>Gets the vertex position.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex position.</returns>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var position))
            {
                // Arguments are evaluated left to right, so the post-increments read slots n, n+1
                // and n+2 in x, y, z order.
                return new Vector3(this[position++], this[position++], this[position]);
            }
            // A missing attribute reads as a zero vector rather than failing, so the result cannot
            // tell an absent attribute from a stored zero.
            return new Vector3();
        }

        /// <summary>Sets the vertex normal.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            // Normal also takes three consecutive slots; with only three slots it cannot share the
            // record with Position.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var normal))
            {
                this[normal++] = value.x;
                this[normal++] = value.y;
                this[normal] = value.z;
            }
        }

        /// <summary>Gets the vertex normal.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex normal.</returns>
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var normal))
            {
                // Same left-to-right order as the setter, giving x, y, z from slots n, n+1, n+2.
                return new Vector3(this[normal++], this[normal++], this[normal]);
            }
            return new Vector3();
        }

        /// <summary>Sets the vertex tangent.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
            // Tangent writes four consecutive slots from the mapped one, one more than this record
            // has, so the last write goes through the throwing default case.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var tangent))
            {
                this[tangent++] = value.x;
                this[tangent++] = value.y;
                this[tangent++] = value.z;
                this[tangent] = value.w;
            }
        }

        /// <summary>Gets the vertex tangent.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex tangent.</returns>
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var tangent))
            {
                // Reads x, y, z, w from four consecutive slots in argument order.
                return new Vector4(this[tangent++], this[tangent++], this[tangent++], this[tangent]);
            }
            return new Vector4();
        }

        /// <summary>Sets the vertex color.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            // Colour is written r, g, b, a into four consecutive slots; the getter reads them back
            // in that same order.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var color))
            {
                this[color++] = value.r;
                this[color++] = value.g;
                this[color++] = value.b;
                this[color] = value.a;
            }
        }

        /// <summary>Gets the vertex color.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex color.</returns>
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var color))
            {
                // Missing Color yields a default Color, with all four channels zero.
                return new Color(this[color++], this[color++], this[color++], this[color]);
            }
            return new Color();
        }

        /// <summary>Sets the vertex uv1.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
            // Texture coordinates take two slots; mapped at 1, x goes to slot 1 and y to slot 2.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var texCoord0))
            {
                this[texCoord0++] = value.x;
                this[texCoord0] = value.y;
            }
        }

        /// <summary>Gets the vertex UV1.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex uv1.</returns>
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var texCoord0))
            {
                // Reads x then y from slots n and n+1.
                return new Vector2(this[texCoord0++], this[texCoord0]);
            }
            return new Vector2();
        }

        /// <summary>Sets the vertex uv2.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
            // The second UV set is looked up under TexCoord1, so UV numbering runs one ahead of
            // the attribute names.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var texCoord1))
            {
                this[texCoord1++] = value.x;
                this[texCoord1] = value.y;
            }
        }

        /// <summary>Gets the vertex UV2.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex uv2.</returns>
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var texCoord1))
            {
                return new Vector2(this[texCoord1++], this[texCoord1]);
            }
            return new Vector2();
        }

        /// <summary>Sets the vertex uv3.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
            // The third UV set is looked up under TexCoord2.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var texCoord2))
            {
                this[texCoord2++] = value.x;
                this[texCoord2] = value.y;
            }
        }

        /// <summary>Gets the vertex UV3.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex uv3.</returns>
        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var texCoord2))
            {
                return new Vector2(this[texCoord2++], this[texCoord2]);
            }
            return new Vector2();
        }

        /// <summary>Sets the vertex uv4.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
            // The fourth UV set is looked up under TexCoord3.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var texCoord3))
            {
                this[texCoord3++] = value.x;
                this[texCoord3] = value.y;
            }
        }

        /// <summary>Gets the vertex uv4.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex uv4.</returns>
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var texCoord3))
            {
                return new Vector2(this[texCoord3++], this[texCoord3]);
            }
            return new Vector2();
        }

        /// <summary>Sets the vertex bone weight.</summary>
        /// <param name="value">The value to be set.</param>
        /// <param name="geometryGroup">The geometry group to apply the properties to.</param>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            // Bone data is mapped only through BlendWeight and spans eight consecutive slots: four
            // weights, then four indices.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var blendWeight))
            {
                this[blendWeight++] = value.weight0;
                this[blendWeight++] = value.weight1;
                this[blendWeight++] = value.weight2;
                this[blendWeight++] = value.weight3;
                // Each index is copied into a local first because the unsafe cast needs the
                // address of a variable.
                int boneIndex0 = value.boneIndex0;
                int boneIndex1 = value.boneIndex1;
                int boneIndex2 = value.boneIndex2;
                int boneIndex3 = value.boneIndex3;
                // The int bits are reinterpreted as a float, not converted, so the exact index
                // survives the trip; for example index 3 becomes a tiny denormal float whose bits
                // are still 3. Doing arithmetic on these slots would destroy the index.
                this[blendWeight++] = *(float*)&boneIndex0;
                this[blendWeight++] = *(float*)&boneIndex1;
                this[blendWeight++] = *(float*)&boneIndex2;
                this[blendWeight] = *(float*)&boneIndex3;
            }
        }

        /// <summary>Gets the vertex bone weight.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The vertex bone weight.</returns>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            // Reads back the eight-slot block in the same order the setter wrote it.
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var blendWeight))
            {
                var boneWeight = new BoneWeight
                {
                    weight0 = this[blendWeight++],
                    weight1 = this[blendWeight++],
                    weight2 = this[blendWeight++],
                    weight3 = this[blendWeight++]
                };
                // These floats carry raw int bits and are only held here until they are
                // reinterpreted.
                float boneIndex0 = this[blendWeight++];
                float boneIndex1 = this[blendWeight++];
                float boneIndex2 = this[blendWeight++];
                float boneIndex3 = this[blendWeight];
                // Reinterpreting the same bits restores the exact integer the setter stored.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // Without a BlendWeight entry every weight and index comes back as zero.
            return new BoneWeight();
        }

        /// <summary>Checks if this geometry uses bone weights.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>True if the geometry uses bone weights and false otherwise.</returns>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            // The answer depends on BlendIndices, while the bone accessors look up BlendWeight, so
            // the slot map decides each of them separately.
            return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
        }

        /// <summary>Gets the mesh layout.</summary>
        /// <param name="geometryGroup">The geometry group to get the properties from.</param>
        /// <returns>The layout (attributes and sizes).</returns>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
            // First pass counts descriptors so the array can be sized exactly; it must test the
            // same keys as the fill pass below, or the array ends up too short or leaves
            // null-default entries.
            var numAttributes = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                numAttributes++;
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Bone data yields two descriptors, one for the weights and one for the indices.
                numAttributes += 2;
            }

            // An empty slot map gives a zero-length layout.
            var layout = new VertexAttributeDescriptor[numAttributes];

            // Descriptors go in a fixed order whatever slot numbers the map holds, and Unity lays
            // vertex attributes out in descriptor order.
            var index = 0;
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
            {
                // The default descriptor is three 32-bit floats, which matches the three slots
                // Position uses.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Position);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Normal);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, dimension: 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Color, dimension: 4);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, dimension: 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, dimension: 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, dimension: 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, dimension: 2);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
            {
                // Weights are four floats, written at the current index, which is then advanced
                // for the indices entry.
                layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, dimension: 4);
                // Indices are declared as UInt32, so the GPU reads the raw bits stored by
                // SetBoneWeight as integers, never as float values.
                layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
            return layout;
        }

        /// <summary>Checks if two structs are equal.</summary>
        /// <param name="other">The other object to compare with.</param>
        /// <returns>True if equal and false otherwise.</returns>
        public unsafe bool Equals(FlexibleVertexData3 other)
        {
            // Comparison is per slot on raw bits, so 0 and -0 differ, while two NaNs with
            // identical bits compare equal.
            for (var i = 0; i < Length; i++)
            {
                var a = this[i];
                var b = other[i];
                // Both records are of this type, so other.Length is always 3 and this bound check
                // never ends the loop.
                if (i >= other.Length || *(int*)&a != *(int*)&b)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Gets the struct hashcode.</summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            // Hashes are built from float hash codes; with 397 as the multiplier, slots with codes
            // a, b, c give (a*397 ^ b)*397 ^ c, wrapping on overflow.
            var hash = this[0].GetHashCode();
            for (var i = 1; i < Length; i++)
            {
                hash = hash * 397 ^ this[i].GetHashCode();
            }
            return hash;
        }
    }
}
