/*
 * Holds one vertex in two float slots, with no fixed meaning of its own. The geometry group
 * supplies a map from each Unity VertexAttribute to its starting slot. Each setter writes an
 * attribute's components to consecutive slots from that start, and each getter reads them back in
 * the same order, so the same group must be used for both. GetLayout derives the matching Unity
 * descriptor array from that map in a set attribute order. Bit-level Equals and an order-sensitive
 * GetHashCode let two vertices be compared and hashed.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using TriLibCore.Interfaces;

namespace TriLibCore.Geometries
{
	/// <summary>
	/// Represents an arbitrary format vertex data.
	/// </summary>
	public struct FlexibleVertexData2 : IVertexData, IEquatable<FlexibleVertexData2>
    {
        /// <summary>
        /// Slot 0; it holds an attribute's first component when that attribute's offset is 0.
        /// </summary>
        private float data0;
        /// <summary>
        /// Slot 1, the last valid index.
        /// </summary>
        private float data1;

        /// <summary>
        /// The switch routes 0 to data0 and 1 to data1; any other index, including negatives,
        /// throws a plain Exception.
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
                    default:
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
					default:
						throw new Exception();
				}
            }
        }

        /// <summary>
        /// Fixed slot count; Equals and GetHashCode iterate up to this value.
        /// </summary>
        public int Length
        {
            get { return 2; }
        }

        /// <summary>
        /// Finds the Position start slot and writes x, y and z to it and the following two slots;
        /// nothing is written when Position is missing from the group.
        /// </summary>
        public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
        {
            int attributePosition;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out attributePosition))
            {
                this[attributePosition++] = value.x;
                this[attributePosition++] = value.y;
                this[attributePosition++] = value.z;
            }
        }

        /// <summary>
        /// The initial 0 is replaced by TryGetValue. Left-to-right argument evaluation makes the
        /// three post-increments read start, start+1 and start+2. A missing entry returns the zero
        /// vector.
        /// </summary>
        public Vector3 GetPosition(IGeometryGroup geometryGroup)
        {
            var attributePosition = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out attributePosition))
            {
                return new Vector3(this[attributePosition++], this[attributePosition++], this[attributePosition++]);
            }
            return default(Vector3);
        }

        /// <summary>
        /// Keyed by the Normal offset, this writes x, y and z in that order.
        /// </summary>
        public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
        {
            int attributePosition;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out attributePosition))
            {
                this[attributePosition++] = value.x;
                this[attributePosition++] = value.y;
                this[attributePosition++] = value.z;
            }
        }

        /// <summary>
        /// Returns the zero vector when the group has no Normal entry.
        /// </summary>
        public Vector3 GetNormal(IGeometryGroup geometryGroup)
        {
            var attributePosition = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out attributePosition))
            {
                return new Vector3(this[attributePosition++], this[attributePosition++], this[attributePosition++]);
            }
            return default(Vector3);
        }

        /// <summary>
        /// Writes x, y, z and w into four consecutive slots, matching the four-component Tangent
        /// descriptor.
        /// </summary>
        public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
        {
			int attributePosition;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out attributePosition))
			{
				this[attributePosition++] = value.x;
				this[attributePosition++] = value.y;
				this[attributePosition++] = value.z;
				this[attributePosition++] = value.w;
			}
        }

        /// <summary>
        /// Reads four slots from the Tangent offset; returns an all-zero Vector4 when absent.
        /// </summary>
        public Vector4 GetTangent(IGeometryGroup geometryGroup)
        {
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out attributePosition))
			{
				return new Vector4(this[attributePosition++], this[attributePosition++], this[attributePosition++], this[attributePosition++]);
			}
            return default(Vector4);
        }

        /// <summary>
        /// Writes channels as floats in r, g, b, a order, as described by the Float32×4 Color
        /// descriptor.
        /// </summary>
        public void SetColor(Color value, IGeometryGroup geometryGroup)
        {
            int attributePosition;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out attributePosition))
            {
				this[attributePosition++] = value.r;
				this[attributePosition++] = value.g;
				this[attributePosition++] = value.b;
				this[attributePosition++] = value.a;
            }
        }

        /// <summary>
        /// default(Color) has alpha 0, so a missing Color entry reads as transparent black.
        /// </summary>
        public Color GetColor(IGeometryGroup geometryGroup)
        {
            var attributePosition = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out attributePosition))
            {
                return new Color(this[attributePosition++], this[attributePosition++], this[attributePosition++], this[attributePosition++]);
            }
            return default(Color);
        }

        /// <summary>
        /// UV1 maps to TexCoord0. With a TexCoord0 offset of 0, x goes to data0 and y to data1.
        /// </summary>
        public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
        {
			int attributePosition;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out attributePosition))
			{
				this[attributePosition++] = value.x;
				this[attributePosition++] = value.y;
			}
        }

        /// <summary>
        /// Reads x then y; with offset 0 this returns (data0, data1).
        /// </summary>
        public Vector2 GetUV1(IGeometryGroup geometryGroup)
        {
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out attributePosition))
			{
				return new Vector2(this[attributePosition++], this[attributePosition++]);
			}
            return default(Vector2);
        }

        /// <summary>
        /// UV2 maps to TexCoord1.
        /// </summary>
        public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
        {
			int attributePosition;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out attributePosition))
			{
				this[attributePosition++] = value.x;
				this[attributePosition++] = value.y;
			}
        }

        /// <summary>
        /// Returns the zero vector when TexCoord1 is absent.
        /// </summary>
        public Vector2 GetUV2(IGeometryGroup geometryGroup)
        {
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out attributePosition))
			{
				return new Vector2(this[attributePosition++], this[attributePosition++]);
			}
            return default(Vector2);
        }

        /// <summary>
        /// UV3 maps to TexCoord2.
        /// </summary>
        public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
        {
			int attributePosition;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out attributePosition))
			{
				this[attributePosition++] = value.x;
				this[attributePosition++] = value.y;
			}
        }

        public Vector2 GetUV3(IGeometryGroup geometryGroup)
        {
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out attributePosition))
			{
				return new Vector2(this[attributePosition++], this[attributePosition++]);
			}
			return default(Vector2);
        }

        /// <summary>
        /// UV4 maps to TexCoord3, the last UV channel GetLayout emits.
        /// </summary>
        public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
        {
			int attributePosition;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out attributePosition))
			{
				this[attributePosition++] = value.x;
				this[attributePosition++] = value.y;
			}
        }

        /// <summary>
        /// Reads two consecutive slots from the TexCoord3 offset.
        /// </summary>
        public Vector2 GetUV4(IGeometryGroup geometryGroup)
        {
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out attributePosition))
			{
				return new Vector2(this[attributePosition++], this[attributePosition++]);
			}
            return default(Vector2);
        }

        /// <summary>
        /// Writes eight slots from the BlendWeight offset, four weights followed by four bone
        /// indices, in the order of GetLayout's final two descriptors.
        /// </summary>
        public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
        {
            int attributePosition;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out attributePosition))
            {
                this[attributePosition++] = value.weight0;
                this[attributePosition++] = value.weight1;
                this[attributePosition++] = value.weight2;
                this[attributePosition++] = value.weight3;
                // The indices are copied to locals so their addresses can be taken; a property
                // value has no address.
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // Stores the index's raw bits in a float slot rather than its numeric value, so
                // reading it back through an int pointer restores it exactly.
                this[attributePosition++] = *(float*)&boneIndex0;
                this[attributePosition++] = *(float*)&boneIndex1;
                this[attributePosition++] = *(float*)&boneIndex2;
                this[attributePosition++] = *(float*)&boneIndex3;
            }
        }

        /// <summary>
        /// Reads weights and indices back in the same eight-slot order that SetBoneWeight writes.
        /// </summary>
        public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
        {
            var attributePosition = 0;
            if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out attributePosition))
            {
                var boneWeight = new BoneWeight();
                boneWeight.weight0 = this[attributePosition++];
                boneWeight.weight1 = this[attributePosition++];
                boneWeight.weight2 = this[attributePosition++];
                boneWeight.weight3 = this[attributePosition++];
                var boneIndex0 = this[attributePosition++];
                var boneIndex1 = this[attributePosition++];
                var boneIndex2 = this[attributePosition++];
                var boneIndex3 = this[attributePosition++];
                // Turns the float bit pattern back into the original int index.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // Without a BlendWeight entry, all four weights and indices come back as zero.
            return default(BoneWeight);
        }

        /// <summary>
        /// Reports bone data by checking for BlendIndices, the same check GetLayout uses for its
        /// last two descriptors.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(UnityEngine.Rendering.VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Counts descriptors in a first pass and fills them in a second pass, using identical
        /// checks in identical order. Changing one pass without the other leaves null entries or
        /// overruns the array. A group with Position, Normal and BlendIndices yields four entries:
        /// Position×3, Normal×3, BlendWeight×4 and BlendIndices×4.
        /// </summary>
        public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
        {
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
            if (geometryGroup.GetVertexAttributes().ContainsKey(UnityEngine.Rendering.VertexAttribute.BlendIndices))
            {
                // Adds two because weights and indices are described separately.
                length += 2;
            }
            var result = new VertexAttributeDescriptor[length];
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				// The last argument places the attribute in stream 0.
				result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
            {
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2, 0);
            }
            if (geometryGroup.GetVertexAttributes().ContainsKey(UnityEngine.Rendering.VertexAttribute.BlendIndices))
            {
                // Indices are described as UInt32 because their slots hold raw int bits. The
                // stream argument is left to the constructor's default, and the final write needs
                // no increment.
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                result[attributePosition] = new VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
			return result;
        }

        /// <summary>
        /// Compares slots by int-reinterpreted bits, so equal NaN patterns match while 0.0 and -0.0
        /// differ.
        /// </summary>
        public unsafe bool Equals(FlexibleVertexData2 other)
        {
            for (int i = 0; i < Length; i++)
            {
                var value = this[i];
                var otherValue = other[i];
                if (i >= other.Length || *((int*)&value) != *((int*)&otherValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Seeds with slot 0's hash and folds in slot 1 as (hash * 397) ^ next. For example, with
        /// slot hashes 1 and 2 the result is 397 ^ 2 = 399, and swapping the slots gives a
        /// different value.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this[0].GetHashCode();
            for (int i = 1; i < Length; i++)
            {
                hash = hash * 397 ^ this[i].GetHashCode();
            }
            return hash;
        }
    }
}
