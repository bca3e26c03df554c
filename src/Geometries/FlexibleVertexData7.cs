/*
 * Stores one vertex as seven raw float slots, into which position, normal, tangent, color, four UV
 * sets and bone weights are packed at offsets read from the geometry group's vertex-attribute
 * dictionary. Each Set/Get pair looks up the attribute's first slot in that dictionary, then walks
 * consecutive slots through the switch-based indexer, so the group's offsets must keep every
 * component inside slots 0 to 6. GetLayout reads the same dictionary to build Unity vertex
 * attribute descriptors in a fixed order. Equals and GetHashCode both run over all seven slots in
 * index order.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
	/// <summary>Represents flexible storage for the the most common vertex components.</summary>
	public struct FlexibleVertexData7 : IVertexData, IEquatable<FlexibleVertexData7>
	{
		/// <summary>
		/// Slots carry no fixed meaning of their own; which component lands in which slot depends
		/// only on the offsets the geometry group supplies. A default instance has every slot at
		/// zero.
		/// </summary>
		private float data0;
		private float data1;
		private float data2;
		private float data3;
		private float data4;
		private float data5;
		private float data6;
		/// <summary>
		/// Maps index 0 to data0 through 6 to data6 with a switch over plain fields, so the struct
		/// holds no array reference and copies wholly by value; any other index throws a bare
		/// Exception.
		/// </summary>
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return this.data0;
					case 1:
						return this.data1;
					case 2:
						return this.data2;
					case 3:
						return this.data3;
					case 4:
						return this.data4;
					case 5:
						return this.data5;
					case 6:
						return this.data6;
					default:
						throw new Exception();
				}
			}
			set
			{
				switch (index)
				{
					case 0:
						this.data0 = value;
						return;
					case 1:
						this.data1 = value;
						return;
					case 2:
						this.data2 = value;
						return;
					case 3:
						this.data3 = value;
						return;
					case 4:
						this.data4 = value;
						return;
					case 5:
						this.data5 = value;
						return;
					case 6:
						this.data6 = value;
						return;
					default:
						throw new Exception();
				}
			}
		}
		/// <summary>
		/// Constant slot count that Equals and GetHashCode iterate over; it stays 7 no matter how
		/// many attributes the group actually uses.
		/// </summary>
		public int Length => 7;
		/// <inheritdoc />
		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			// The dictionary value is the first slot of the position, and x, y, z go to that slot
			// and the next two. With no Position entry the call silently does nothing. Example:
			// offset 4 writes slots 4, 5 and 6.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
				this[i++] = value.z;
			}
		}
		/// <inheritdoc />
		public Vector3 GetPosition(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var i))
			{
				// C# evaluates arguments left to right, so the three i++ reads take slots i, i+1
				// and i+2 in x, y, z order. A missing attribute yields a zero vector rather than
				// an error.
				return new Vector3(this[i++], this[i++], this[i++]);
			}
			return default(Vector3);
		}
		/// <inheritdoc />
		public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
		{
			// Same pattern as the position, keyed by Normal; position at offset 0 and normal at
			// offset 3 together fill slots 0 through 5.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
				this[i++] = value.z;
			}
		}
		/// <inheritdoc />
		public Vector3 GetNormal(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var i))
			{
				return new Vector3(this[i++], this[i++], this[i++]);
			}
			return default(Vector3);
		}
		/// <inheritdoc />
		public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
		{
			// Needs four consecutive slots, so the offset must be 3 or lower; at offset 4 the w
			// write reaches index 7 and the indexer throws after x, y and z are already stored.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
				this[i++] = value.z;
				this[i++] = value.w;
			}
		}
		/// <inheritdoc />
		public Vector4 GetTangent(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var i))
			{
				return new Vector4(this[i++], this[i++], this[i++], this[i++]);
			}
			return default(Vector4);
		}
		/// <inheritdoc />
		public void SetColor(Color value, IGeometryGroup geometryGroup)
		{
			// Stored as r, g, b, a in four slots, under the same offset bound as the tangent.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var i))
			{
				this[i++] = value.r;
				this[i++] = value.g;
				this[i++] = value.b;
				this[i++] = value.a;
			}
		}
		/// <inheritdoc />
		public Color GetColor(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var i))
			{
				return new Color(this[i++], this[i++], this[i++], this[i++]);
			}
			return default(Color);
		}
		/// <inheritdoc />
		public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
		{
			// UV1 is keyed by TexCoord0, and UV2 to UV4 by TexCoord1 to TexCoord3, so each UV
			// number is one above its Unity channel index; every UV set takes two slots.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
			}
		}
		/// <inheritdoc />
		public Vector2 GetUV1(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var i))
			{
				return new Vector2(this[i++], this[i++]);
			}
			return default(Vector2);
		}
		/// <inheritdoc />
		public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
			}
		}
		/// <inheritdoc />
		public Vector2 GetUV2(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var i))
			{
				return new Vector2(this[i++], this[i++]);
			}
			return default(Vector2);
		}
		/// <inheritdoc />
		public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
			}
		}
		/// <inheritdoc />
		public Vector2 GetUV3(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var i))
			{
				return new Vector2(this[i++], this[i++]);
			}
			return default(Vector2);
		}
		/// <inheritdoc />
		public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var i))
			{
				this[i++] = value.x;
				this[i++] = value.y;
			}
		}
		/// <inheritdoc />
		public Vector2 GetUV4(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var i))
			{
				return new Vector2(this[i++], this[i++]);
			}
			return default(Vector2);
		}
		/// <inheritdoc />
		public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			// Four weights are stored as values from the BlendWeight offset, then the four bone
			// indices follow in the next four slots, so this span covers eight consecutive slots
			// starting at that offset.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var i))
			{
				this[i++] = value.weight0;
				this[i++] = value.weight1;
				this[i++] = value.weight2;
				this[i++] = value.weight3;
				var i0 = value.boneIndex0;
				var i1 = value.boneIndex1;
				var i2 = value.boneIndex2;
				var i3 = value.boneIndex3;
				// The pointer cast copies each int's 32 bits into the float slot unchanged instead
				// of converting the number, so GetBoneWeight can recover the exact index; a
				// numeric conversion would round indices above 2^24.
				this[i++] = *(float*)&i0;
				this[i++] = *(float*)&i1;
				this[i++] = *(float*)&i2;
				this[i++] = *(float*)&i3;
			}
		}
		/// <inheritdoc />
		public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var i))
			{
				// Reads back in the order SetBoneWeight wrote: the four weights first, then the
				// four index slots.
				var result = new BoneWeight
				{
					weight0 = this[i++],
					weight1 = this[i++],
					weight2 = this[i++],
					weight3 = this[i++]
				};
				var i0 = this[i++];
				var i1 = this[i++];
				var i2 = this[i++];
				var i3 = this[i++];
				// Reverses the bit copy by reinterpreting each slot's bits as an int; reading
				// these slots as ordinary floats would not give the index values.
				result.boneIndex0 = *(int*)&i0;
				result.boneIndex1 = *(int*)&i1;
				result.boneIndex2 = *(int*)&i2;
				result.boneIndex3 = *(int*)&i3;
				return result;
			}
			return default(BoneWeight);
		}
		/// <inheritdoc />
		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			// Answers from the BlendIndices key alone, which is also the key GetLayout uses to
			// decide whether to emit the two skinning descriptors.
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}
		/// <summary>Gets the Vertex layout the will be used on the MeshGeometry.</summary>
		/// <param name="geometryGroup">The Geometry Group that owns this vertex data set.</param>
		public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
		{
			// First pass sizes the array with one descriptor per present attribute. Example:
			// Position and Color give a count of 2.
			var positionAttributeCount = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				positionAttributeCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// BlendIndices stands for both skinning descriptors, BlendWeight and BlendIndices,
				// hence the +2; a BlendWeight key on its own adds nothing.
				positionAttributeCount += 2;
			}
			var result = new VertexAttributeDescriptor[positionAttributeCount];
			var i = 0;
			// Second pass repeats the exact conditions and order of the count, so i ends at the
			// array length; changing one pass without the other leaves default descriptors at the
			// end or overruns the array. Example: Position and Color yield [Position Float32×3,
			// Color Float32×4], seven floats in all.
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
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// Weights are described as four Float32 values and indices as four UInt32 values,
				// which fits the raw int bits SetBoneWeight stores rather than converted floats.
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				// Last possible entry, so i is not advanced.
				result[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			return result;
		}
		/// <summary>Compares this instance to other instance and see if they are equal.</summary>
		/// <param name="other">The other element to compare.</param>
		public bool Equals(FlexibleVertexData7 other)
		{
			// Compares every slot by its 32-bit pattern rather than by float equality, so 0f and
			// -0f count as different while two NaNs with identical bits count as equal.
			var length = Length;
			for (var i = 0; i < length; i++)
			{
				var thisValue = this[i];
				var otherValue = other[i];
				if (i >= other.Length || BitConverter.ToInt32(BitConverter.GetBytes(thisValue), 0) != BitConverter.ToInt32(BitConverter.GetBytes(otherValue), 0))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>Gets the hash code of this instance.</summary>
		public override int GetHashCode()
		{
			// Seeds with slot 0's hash, then for slots 1 to 6 multiplies by 397 and XORs in the
			// next slot's hash; for two slots with hashes a and b this gives (a*397)^b. Overflow
			// wraps unless the build enables overflow checking.
			var value = data0.GetHashCode();
			for (var i = 1; i < Length; i++)
			{
				value *= 397;
				value ^= this[i].GetHashCode();
			}
			return value;
		}
	}
}
