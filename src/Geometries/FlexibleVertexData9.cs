/*
 * Stores a single vertex in nine inline float slots and places each attribute at the float offset
 * the geometry group's attribute map gives for it. Every accessor starts with a TryGetValue lookup
 * on that map. An absent attribute turns a setter into a no-op and makes a getter return a zeroed
 * value. GetLayout derives Unity vertex attribute descriptors from the same map, declaring bone
 * indices as UInt32 because their slots hold int bit patterns. Equals compares slot bits and
 * GetHashCode mixes slot hashes, so duplicate vertices can be detected.
 */
using System;
using System.Runtime.CompilerServices;
using TriLibCore.Interfaces;
using TriLibCore.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
	/// <summary>
	/// Represents a vertex storing Position, Normal, Tangent, Color, UV1, UV2, UV3, UV4 and Bone Weight.
	/// This information directly impacts 	the performance, use only the minimum required.
	/// </summary>
	public unsafe struct FlexibleVertexData9 : IVertexData, IEquatable<FlexibleVertexData9>
	{
		/// <summary>
		/// Nine slots laid out in declaration order; the attribute map decides which attribute
		/// occupies which slot.
		/// </summary>
		float data0;
		float data1;
		float data2;
		float data3;
		float data4;
		float data5;
		float data6;
		float data7;
		float data8;

		/// <summary>
		/// Switches an offset onto one of the nine fields and throws for anything outside 0 to 8.
		/// Every attribute's offset plus its width must therefore stay within 9.
		/// </summary>
		public float this[int index]
		{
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
					default: throw new Exception();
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
					case 6:
						data6 = value;
						break;
					case 7:
						data7 = value;
						break;
					case 8:
						data8 = value;
						break;
					default: throw new Exception();
				}
			}
		}

		/// <summary>
		/// Slot count used as the loop bound in Equals and GetHashCode.
		/// </summary>
		public int Length => 9;

		/// <summary>
		/// Stores x, y and z in three slots from the Position offset; an offset of 6 fills data6 to
		/// data8, the last slots available.
		/// </summary>
		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
		}

		public Vector3 GetPosition(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out index)) return new Vector3();
			// Arguments are evaluated left to right, so the post-increments yield x, y and z from
			// offset, offset+1 and offset+2.
			return new Vector3(this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Uses three slots from the Normal offset, written in the same x, y, z order that
		/// GetNormal reads.
		/// </summary>
		public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
		}

		public Vector3 GetNormal(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out index)) return new Vector3();
			return new Vector3(this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Tangent needs four slots. An offset of 6 reaches slot 9, which throws after x, y and z
		/// have been written.
		/// </summary>
		public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
			this[index++] = value.w;
		}

		public Vector4 GetTangent(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out index)) return new Vector4();
			return new Vector4(this[index++], this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Color occupies four slots as r, g, b, a; an offset of 5 fits exactly, ending at data8.
		/// </summary>
		public void SetColor(Color value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out index)) return;
			this[index++] = value.r;
			this[index++] = value.g;
			this[index++] = value.b;
			this[index++] = value.a;
		}

		public Color GetColor(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out index)) return new Color();
			return new Color(this[index++], this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// UV sets use two slots each, looked up under TexCoord0 through TexCoord3 for UV1 through
		/// UV4.
		/// </summary>
		public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		public Vector2 GetUV1(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out index)) return new Vector2();
			return new Vector2(this[index++], this[index++]);
		}

		public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		public Vector2 GetUV2(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out index)) return new Vector2();
			return new Vector2(this[index++], this[index++]);
		}

		public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		public Vector2 GetUV3(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out index)) return new Vector2();
			return new Vector2(this[index++], this[index++]);
		}

		public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		public Vector2 GetUV4(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out index)) return new Vector2();
			return new Vector2(this[index++], this[index++]);
		}

		/// <summary>
		/// Fills eight consecutive slots, four weights followed by four bone indices, so the
		/// BlendWeight offset must be 0 or 1 in this nine-slot struct. The indices keep their int
		/// bits unchanged inside float slots; index 3, for example, is stored as the float whose
		/// bit pattern is 3.
		/// </summary>
		public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out index)) return;
			this[index++] = value.weight0;
			this[index++] = value.weight1;
			this[index++] = value.weight2;
			this[index++] = value.weight3;
			var boneIndex0 = value.boneIndex0;
			var boneIndex1 = value.boneIndex1;
			var boneIndex2 = value.boneIndex2;
			var boneIndex3 = value.boneIndex3;
			this[index++] = *(float*)&boneIndex0;
			this[index++] = *(float*)&boneIndex1;
			this[index++] = *(float*)&boneIndex2;
			this[index++] = *(float*)&boneIndex3;
		}

		/// <summary>
		/// Reads the four weights directly, then reinterprets the next four slots' bits as ints to
		/// rebuild the bone indices written by SetBoneWeight.
		/// </summary>
		public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			int index;
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out index)) return new BoneWeight();
			var boneWeight = new BoneWeight
			{
				weight0 = this[index++],
				weight1 = this[index++],
				weight2 = this[index++],
				weight3 = this[index++]
			};
			var boneIndex0 = this[index++];
			var boneIndex1 = this[index++];
			var boneIndex2 = this[index++];
			var boneIndex3 = this[index++];
			boneWeight.boneIndex0 = *(int*)&boneIndex0;
			boneWeight.boneIndex1 = *(int*)&boneIndex1;
			boneWeight.boneIndex2 = *(int*)&boneIndex2;
			boneWeight.boneIndex3 = *(int*)&boneIndex3;
			return boneWeight;
		}

		/// <summary>
		/// Skinning is reported by the BlendIndices key, which also controls whether GetLayout
		/// emits the weight and index descriptors.
		/// </summary>
		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}

		/// <summary>
		/// Counts present attributes to size the array, then fills it in a fixed order: Position,
		/// Normal, Tangent, Color, the four TexCoords, weights, then indices. Offsets in the map
		/// need to follow this order and these widths so the declared layout matches the float
		/// slots.
		/// </summary>
		public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
		{
			var count = 0;
			
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				++count;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				++count;
			}
			// Weights and indices are two separate descriptors, so skinning adds 2. With Position,
			// Normal and BlendIndices present, the array has 4 entries.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				count += 2;
			}
			
			var vertexAttributeDescriptors = new VertexAttributeDescriptor[count];
			
			var index = 0;
			
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
			}
			
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
			}

			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
			}
			
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
			}
			
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
			}

			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
			}

			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
			}

			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
			}

			// The index descriptor uses UInt32 to match the int bits stored in its slots. It is
			// the last entry, so index is not advanced after it.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				vertexAttributeDescriptors[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				vertexAttributeDescriptors[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			
			return vertexAttributeDescriptors;
		}

		/// <summary>
		/// Compares each slot by reinterpreting its float bits as an int, so -0 and 0 are unequal
		/// while bitwise-identical NaNs are equal. It stops at the first mismatch.
		/// </summary>
		public bool Equals(FlexibleVertexData9 other)
		{
			for (var i = 0; i < this.Length; i++)
			{
				var t = this[i];
				var o = other[i];
				if (i >= other.Length || *(int*)&t != *(int*)&o)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Seeds with slot 0's hash, then for each remaining slot multiplies by 0x18d (397) and
		/// XORs in that slot's hash. For three slots with hashes a, b and c the result is (a*397 ^
		/// b)*397 ^ c, and overflow wraps in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
			var result = this[0].GetHashCode();
			for (var i = 1; i < this.Length; i++)
			{
				result = (result * (int)0x18d) ^ this[i].GetHashCode();
			}
			return result;
		}
	}
}
