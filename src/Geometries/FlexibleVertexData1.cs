/*
 * Stores one vertex as a fixed set of float slots (here a single slot) whose meaning comes from
 * the geometry group rather than from the struct. The group's GetVertexAttributes dictionary maps
 * each Unity VertexAttribute to its first slot, and every Set/Get pair writes or reads that
 * attribute's components at consecutive slots from there. Reads and writes must therefore use the
 * same group, or the offsets will not line up. GetLayout turns the same dictionary into Unity
 * vertex descriptors in a fixed order. Equals and GetHashCode compare and hash the raw slot
 * contents.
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
	public struct FlexibleVertexData1 : IVertexData, IEquatable<FlexibleVertexData1>
    {
        /// <summary>
        /// The only storage slot; every attribute offset reaches it through the indexer.
        /// </summary>
        private float data0;

        /// <summary>
        /// Maps a slot number to its field; any index other than 0 throws a plain Exception, so
        /// Length is the exclusive upper bound for valid indices.
        /// </summary>
        public float this[int index]
        {
            get
            {
                if (index == 0)
                {
                    return data0;
                }
                throw new Exception();
            }
            set
            {
				if (index == 0)
				{
					data0 = value;
				}
				else throw new Exception();
            }
        }

        /// <summary>
        /// Fixed slot count; Equals and GetHashCode loop up to this value.
        /// </summary>
        public int Length
        {
            get { return 1; }
        }

        /// <summary>
        /// Looks up the first slot of Position and writes x, y and z to that slot and the next two;
        /// if the group has no Position entry, nothing is written.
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
        /// The initial 0 is overwritten by TryGetValue. C# evaluates arguments left to right, so
        /// the post-increments read the start slot, start+1 and start+2 as x, y and z. A group
        /// without Position yields the zero vector.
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
        /// Uses the same scheme as SetPosition, keyed by the group's Normal offset, writing x, y
        /// and z in order.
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
        /// Reads three consecutive slots from the Normal offset; returns the zero vector when the
        /// group has no Normal entry.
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
        /// Writes four slots, including w, in x, y, z, w order, matching the four-component Tangent
        /// descriptor in GetLayout.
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
        /// Reads x, y, z and w from four consecutive slots; returns an all-zero Vector4 when
        /// Tangent is absent.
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
        /// Stores the channels as floats in r, g, b, a order, which matches the Float32
        /// four-component Color descriptor built by GetLayout.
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
        /// Absent Color falls back to default(Color), whose alpha is also 0, so the result is
        /// transparent black rather than white.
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
        /// The UV numbering is one ahead of Unity's: UV1 uses TexCoord0, UV2 uses TexCoord1, and so
        /// on up to UV4 on TexCoord3.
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
        /// Reads two consecutive slots from the TexCoord0 offset, in x then y order.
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
        /// Second UV set, stored under TexCoord1.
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
        /// Returns the zero vector when the group has no TexCoord1 entry.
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
        /// Third UV set, stored under TexCoord2.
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
        /// Fourth UV set, stored under TexCoord3, the last UV channel GetLayout describes.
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
        /// Writes eight consecutive slots starting at the BlendWeight offset: four weights first,
        /// then four bone indices. This is the same order as the BlendWeight and BlendIndices
        /// descriptors that GetLayout appends last.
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
                // Copied into locals because the address-of operator needs a variable; it cannot
                // be applied to a property result.
                var boneIndex0 = value.boneIndex0;
                var boneIndex1 = value.boneIndex1;
                var boneIndex2 = value.boneIndex2;
                var boneIndex3 = value.boneIndex3;
                // Reinterprets the int's bits as a float instead of converting the number, so each
                // index survives the round trip exactly; GetLayout declares these slots as UInt32.
                this[attributePosition++] = *(float*)&boneIndex0;
                this[attributePosition++] = *(float*)&boneIndex1;
                this[attributePosition++] = *(float*)&boneIndex2;
                this[attributePosition++] = *(float*)&boneIndex3;
            }
        }

        /// <summary>
        /// Reverses SetBoneWeight, reading four weights and then four index slots from the
        /// BlendWeight offset.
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
                // Reinterprets the stored float bits back into the original int index, mirroring
                // the write in SetBoneWeight.
                boneWeight.boneIndex0 = *(int*)&boneIndex0;
                boneWeight.boneIndex1 = *(int*)&boneIndex1;
                boneWeight.boneIndex2 = *(int*)&boneIndex2;
                boneWeight.boneIndex3 = *(int*)&boneIndex3;
                return boneWeight;
            }
            // With no BlendWeight entry, the result has all weights and indices at zero.
            return default(BoneWeight);
        }

        /// <summary>
        /// Tests for the BlendIndices key, the same key GetLayout uses to decide whether to append
        /// the two bone descriptors.
        /// </summary>
        public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
        {
            return geometryGroup.GetVertexAttributes().ContainsKey(UnityEngine.Rendering.VertexAttribute.BlendIndices);
        }

        /// <summary>
        /// Uses two passes over the same checks in the same order: the first counts descriptors to
        /// size the array exactly, and the second fills it. Both passes must stay in step, or the
        /// fill either leaves null slots or runs past the end. For example, a group with only
        /// Position and TexCoord0 gives [Position Float32×3, TexCoord0 Float32×2].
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
                // Adds two because bone data needs separate weight and index descriptors.
                length += 2;
            }
            var result = new VertexAttributeDescriptor[length];
			var attributePosition = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				// The arguments are attribute, format, dimension and stream; every per-vertex
				// attribute here goes to stream 0.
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
                // Weights are Float32×4 and indices UInt32×4, and both use the constructor's
                // default stream. The index entry is the last one, so no increment follows it.
                result[attributePosition++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
                result[attributePosition] = new VertexAttributeDescriptor(UnityEngine.Rendering.VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
            }
			return result;
        }

        /// <summary>
        /// Compares each slot by its bit pattern through an int reinterpretation, not with float
        /// ==. Identical NaN bits therefore count as equal, while 0.0 and -0.0 do not.
        /// </summary>
        public unsafe bool Equals(FlexibleVertexData1 other)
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
        /// With one slot the loop never runs, so the hash is simply the float hash of slot 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this[0].GetHashCode();
            for (int i = 1; i < Length; i++)
            {
                // Multiplication binds tighter than XOR, so each step is (hash * 397) ^ next; the
                // multiplier keeps slot order significant.
                hash = hash * 397 ^ this[i].GetHashCode();
            }
            return hash;
        }
    }
}
