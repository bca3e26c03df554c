/*
 * Holds one vertex as 25 float slots whose meaning is set per geometry group: each accessor asks
 * the group's vertex attribute map for the first slot of its attribute, then reads or writes the
 * following slots in order. When the attribute is absent, setters do nothing and getters return a
 * default value. Bone data takes eight slots: four weights, then four indices stored as raw int
 * bits. GetLayout builds Unity vertex descriptors from the same map, and Equals and GetHashCode
 * compare and hash all 25 slots.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;
namespace TriLibCore.Geometries
{
	/// <summary>
	/// Because this is a struct, the slots travel by value, so calling a setter on a copy changes
	/// only that copy.
	/// </summary>
	public struct FlexibleVertexData25 : IVertexData, IEquatable<FlexibleVertexData25>
	{
		/// <summary>
		/// Separate fields instead of an array keep the vertex a fixed 100-byte value with no heap
		/// allocation. Slots are reached only through the indexer.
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
		/// <summary>
		/// Maps indices 0 to 24 onto the fields. Any other index, including a negative one, throws
		/// a plain Exception. So an attribute whose offset plus width runs past slot 24 fails
		/// partway through.
		/// </summary>
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return this.data0;
					case 1: return this.data1;
					case 2: return this.data2;
					case 3: return this.data3;
					case 4: return this.data4;
					case 5: return this.data5;
					case 6: return this.data6;
					case 7: return this.data7;
					case 8: return this.data8;
					case 9: return this.data9;
					case 10: return this.data10;
					case 11: return this.data11;
					case 12: return this.data12;
					case 13: return this.data13;
					case 14: return this.data14;
					case 15: return this.data15;
					case 16: return this.data16;
					case 17: return this.data17;
					case 18: return this.data18;
					case 19: return this.data19;
					case 20: return this.data20;
					case 21: return this.data21;
					case 22: return this.data22;
					case 23: return this.data23;
					case 24: return this.data24;
					default: throw new Exception();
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
					case 7:
						this.data7 = value;
						return;
					case 8:
						this.data8 = value;
						return;
					case 9:
						this.data9 = value;
						return;
					case 10:
						this.data10 = value;
						return;
					case 11:
						this.data11 = value;
						return;
					case 12:
						this.data12 = value;
						return;
					case 13:
						this.data13 = value;
						return;
					case 14:
						this.data14 = value;
						return;
					case 15:
						this.data15 = value;
						return;
					case 16:
						this.data16 = value;
						return;
					case 17:
						this.data17 = value;
						return;
					case 18:
						this.data18 = value;
						return;
					case 19:
						this.data19 = value;
						return;
					case 20:
						this.data20 = value;
						return;
					case 21:
						this.data21 = value;
						return;
					case 22:
						this.data22 = value;
						return;
					case 23:
						this.data23 = value;
						return;
					case 24:
						this.data24 = value;
						return;
					// Slots written before the throw stay written. For example, SetTangent at
					// offset 23 stores x and y in slots 23 and 24, then throws on slot 25.
					default: throw new Exception();
				}
			}
		}
		/// <summary>
		/// Always 25, one past the highest indexer case. The loops in Equals and GetHashCode rely
		/// on this bound.
		/// </summary>
		public int Length
		{
			get
			{
				return 25;
			}
		}
		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out offset))
			{
				// Slots are written in order starting at the mapped offset, so position uses slots
				// offset to offset+2.
				this[offset++] = value.x;
				this[offset++] = value.y;
				this[offset++] = value.z;
			}
		}
		/// <summary>
		/// C# evaluates arguments left to right, so the three offset++ reads take x, y and z from
		/// consecutive slots in order. An absent attribute yields the zero vector.
		/// </summary>
		public Vector3 GetPosition(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out offset))
			{
				return new Vector3(this[offset++], this[offset++], this[offset++]);
			}
			return default(Vector3);
		}
		public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
				this[offset++] = value.z;
			}
		}
		public Vector3 GetNormal(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out offset))
			{
				return new Vector3(this[offset++], this[offset++], this[offset++]);
			}
			return default(Vector3);
		}
		/// <summary>
		/// A tangent takes four slots, including w.
		/// </summary>
		public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
				this[offset++] = value.z;
				this[offset++] = value.w;
			}
		}
		public Vector4 GetTangent(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out offset))
			{
				return new Vector4(this[offset++], this[offset++], this[offset++], this[offset++]);
			}
			return default(Vector4);
		}
		/// <summary>
		/// Stored as four float channels r, g, b, a, which matches the Float32 x4 color descriptor
		/// built in GetLayout.
		/// </summary>
		public void SetColor(Color value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out offset))
			{
				this[offset++] = value.r;
				this[offset++] = value.g;
				this[offset++] = value.b;
				this[offset++] = value.a;
			}
		}
		public Color GetColor(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out offset))
			{
				return new Color(this[offset++], this[offset++], this[offset++], this[offset++]);
			}
			return default(Color);
		}
		/// <summary>
		/// UV1 through UV4 map to TexCoord0 through TexCoord3. Each takes two slots.
		/// </summary>
		public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
			}
		}
		public Vector2 GetUV1(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out offset))
			{
				return new Vector2(this[offset++], this[offset++]);
			}
			return default(Vector2);
		}
		public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
			}
		}
		public Vector2 GetUV2(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out offset))
			{
				return new Vector2(this[offset++], this[offset++]);
			}
			return default(Vector2);
		}
		public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
			}
		}
		public Vector2 GetUV3(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out offset))
			{
				return new Vector2(this[offset++], this[offset++]);
			}
			return default(Vector2);
		}
		public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
			}
		}
		public Vector2 GetUV4(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out offset))
			{
				return new Vector2(this[offset++], this[offset++]);
			}
			return default(Vector2);
		}
		/// <summary>
		/// Keyed on the BlendWeight offset, this writes eight consecutive slots. Indices are
		/// reinterpreted, not converted: index 3 is stored as the float whose bit pattern is the
		/// integer 3, not as 3.0f. This keeps the exact integer bits that GetLayout describes as
		/// UInt32.
		/// </summary>
		public unsafe void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				this[offset++] = value.weight0;
				this[offset++] = value.weight1;
				this[offset++] = value.weight2;
				this[offset++] = value.weight3;
				// Each index is copied into a local because its address must be taken for the
				// reinterpreting cast.
				int boneIndex0 = value.boneIndex0;
				int boneIndex1 = value.boneIndex1;
				int boneIndex2 = value.boneIndex2;
				int boneIndex3 = value.boneIndex3;
				this[offset++] = *(float*)(&boneIndex0);
				this[offset++] = *(float*)(&boneIndex1);
				this[offset++] = *(float*)(&boneIndex2);
				this[offset++] = *(float*)(&boneIndex3);
			}
		}
		/// <summary>
		/// Reverses SetBoneWeight using the same eight slots from the BlendWeight offset. If the
		/// map lacks BlendWeight, the result has all weights and indices at zero.
		/// </summary>
		public unsafe BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				BoneWeight result = default(BoneWeight);
				result.weight0 = this[offset++];
				result.weight1 = this[offset++];
				result.weight2 = this[offset++];
				result.weight3 = this[offset++];
				float boneIndex0 = this[offset++];
				float boneIndex1 = this[offset++];
				float boneIndex2 = this[offset++];
				float boneIndex3 = this[offset++];
				// Reading the float's bits back as an int restores the original index exactly, so
				// index 3 comes back as 3.
				result.boneIndex0 = *(int*)(&boneIndex0);
				result.boneIndex1 = *(int*)(&boneIndex1);
				result.boneIndex2 = *(int*)(&boneIndex2);
				result.boneIndex3 = *(int*)(&boneIndex3);
				return result;
			}
			return default(BoneWeight);
		}
		/// <summary>
		/// Checks the BlendIndices key, the same key GetLayout uses to decide whether to add the
		/// two bone descriptors.
		/// </summary>
		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}
		/// <summary>
		/// Works in two passes: the first counts present attributes to size the array exactly, and
		/// the second fills it. For example, a map with Position, Normal, TexCoord0 and
		/// BlendIndices gives 1+1+1+2 = 5 descriptors.
		/// </summary>
		public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
		{
			int descriptorCount = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				descriptorCount++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				descriptorCount++;
			}
			// BlendIndices counts twice because it produces both a weight descriptor and an index
			// descriptor.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				descriptorCount += 2;
			}
			VertexAttributeDescriptor[] array = new VertexAttributeDescriptor[descriptorCount];
			int descriptorIndex = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				// All descriptors use stream 0. They always come in the fixed order position,
				// normal, tangent, color, TexCoord0 to 3, weights, indices, regardless of the
				// offsets stored in the map.
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2, 0);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// Weights are Float32 x4 and indices UInt32 x4, matching how SetBoneWeight stores
				// the index bits. The index write skips the increment because it fills the last
				// element.
				array[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4, 0);
				array[descriptorIndex] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4, 0);
			}
			return array;
		}
		/// <summary>
		/// Compares raw bit patterns through an int reinterpretation instead of float equality. So
		/// 0.0f and -0.0f count as different, while two NaNs with identical bits count as equal.
		/// This also matches the bit-exact storage of bone indices.
		/// </summary>
		public unsafe bool Equals(FlexibleVertexData25 other)
		{
			for (int i = 0; i < this.Length; i++)
			{
				float value = this[i];
				float otherValue = other[i];
				if (i >= other.Length || *(int*)(&value) != *(int*)(&otherValue))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Seeds the hash with slot 0. For each later slot, it multiplies by 397 and then XORs in
		/// that slot's hash, since * binds tighter than ^. For example, slot hashes 1 and 2 give
		/// 1*397 ^ 2 = 399. Overflow wraps in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = this[0].GetHashCode();
			for (int i = 1; i < this.Length; i++)
			{
				hashCode = (hashCode * 397 ^ this[i].GetHashCode());
			}
			return hashCode;
		}
	}
}
