/*
 * Stores one vertex as a fixed block of 17 floats and reads or writes named attributes at float
 * offsets supplied by a geometry group's vertex-attribute map. Every accessor first looks up its
 * attribute's starting offset, then walks consecutive slots through the bounds-checked indexer, so
 * the group's map decides where each attribute lives and must keep each one inside 0–16. An
 * attribute missing from the map makes setters do nothing and getters return zeros. GetLayout
 * builds the matching Unity descriptor list from the same map, and Equals and GetHashCode let
 * identical vertices be compared and hashed by their raw bits.
 */
using System;
using System.Runtime.CompilerServices;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
	/// <summary>
	/// 17-element vertex data layout.
	/// </summary>
	public struct FlexibleVertexData17 : IVertexData, IEquatable<FlexibleVertexData17>
	{
		/// <summary>
		/// The 17 slots are plain floats in declaration order, so slot N of the indexer is dataN;
		/// bone indices are stored here as raw int bits, not as numeric float values.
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

		/// <summary>
		/// Maps an integer slot to its field with a switch, since separate fields cannot be indexed
		/// directly; valid indices are 0 through 16.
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
					case 2:
						return data2;
					case 3:
						return data3;
					case 4:
						return data4;
					case 5:
						return data5;
					case 6:
						return data6;
					case 7:
						return data7;
					case 8:
						return data8;
					case 9:
						return data9;
					case 10:
						return data10;
					case 11:
						return data11;
					case 12:
						return data12;
					case 13:
						return data13;
					case 14:
						return data14;
					case 15:
						return data15;
					case 16:
						return data16;
					default:
						// Any index outside 0–16 throws, so an attribute offset near the end of
						// the block fails here instead of touching other memory.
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
					case 9:
						data9 = value;
						break;
					case 10:
						data10 = value;
						break;
					case 11:
						data11 = value;
						break;
					case 12:
						data12 = value;
						break;
					case 13:
						data13 = value;
						break;
					case 14:
						data14 = value;
						break;
					case 15:
						data15 = value;
						break;
					case 16:
						data16 = value;
						break;
					default:
						throw new Exception();
				}
			}
		}

		/// <summary>
		/// A constant 17, used by Equals and GetHashCode as the loop bound over every slot.
		/// </summary>
		public int Length
		{
			get { return 17; }
		}

		/// <summary>
		/// Looks up the Position offset and writes x, y, z to offset, offset+1, offset+2; with no
		/// Position entry the call silently does nothing. As with every setter, this changes the
		/// struct in place, so calling it on a copy leaves the original unchanged.
		/// </summary>
		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out offset))
			{
				this[offset++] = value.x;
				this[offset++] = value.y;
				this[offset++] = value.z;
			}
		}

		public Vector3 GetPosition(IGeometryGroup geometryGroup)
		{
			int offset;
			// C# evaluates constructor arguments left to right, so the three offset++ reads yield
			// x, y, z from consecutive slots; for an offset of 3 they come from slots 3, 4, 5.
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out offset) ? new Vector3(this[offset++], this[offset++], this[offset++]) : Vector3.zero;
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
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out offset) ? new Vector3(this[offset++], this[offset++], this[offset++]) : Vector3.zero;
		}

		/// <summary>
		/// Tangent takes four slots; if the group places it at offset 6, it fills slots 6 through
		/// 9.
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
			// The fallback Vector3.zero converts implicitly to a Vector4 with w set to 0, so a
			// missing tangent reads back as all zeros.
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out offset) ? new Vector4(this[offset++], this[offset++], this[offset++], this[offset++]) : Vector3.zero;
		}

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
			// default(Color) has all four channels at 0, so a vertex without a Color entry reads
			// as transparent black.
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out offset) ? new Color(this[offset++], this[offset++], this[offset++], this[offset++]) : default(Color);
		}

		/// <summary>
		/// UV1 through UV4 map to TexCoord0 through TexCoord3, so the number in each method name is
		/// one higher than the channel it uses.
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
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out offset) ? new Vector2(this[offset++], this[offset++]) : Vector2.zero;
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
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out offset) ? new Vector2(this[offset++], this[offset++]) : Vector2.zero;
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
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out offset) ? new Vector2(this[offset++], this[offset++]) : Vector2.zero;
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
			return geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out offset) ? new Vector2(this[offset++], this[offset++]) : Vector2.zero;
		}

		/// <summary>
		/// Uses the BlendWeight offset for a run of eight slots: the four weights first, then the
		/// four bone indices directly after them.
		/// </summary>
		unsafe public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				this[offset++] = value.weight0;
				this[offset++] = value.weight1;
				this[offset++] = value.weight2;
				this[offset++] = value.weight3;
				var boneIndex0 = value.boneIndex0;
				var boneIndex1 = value.boneIndex1;
				var boneIndex2 = value.boneIndex2;
				var boneIndex3 = value.boneIndex3;
				// Copies each int's bit pattern into a float rather than converting its value, so
				// index 5 is not stored as 5.0f; GetLayout declares these four slots as UInt32,
				// which matches reading the raw bits back as integers.
				this[offset++] = *(float*)&boneIndex0;
				this[offset++] = *(float*)&boneIndex1;
				this[offset++] = *(float*)&boneIndex2;
				this[offset++] = *(float*)&boneIndex3;
			}
		}

		unsafe public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			int offset;
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				BoneWeight boneWeight = new BoneWeight();
				boneWeight.weight0 = this[offset++];
				boneWeight.weight1 = this[offset++];
				boneWeight.weight2 = this[offset++];
				boneWeight.weight3 = this[offset++];
				var boneIndex0 = this[offset++];
				var boneIndex1 = this[offset++];
				var boneIndex2 = this[offset++];
				var boneIndex3 = this[offset++];
				// Reverses the bit copy from SetBoneWeight, so an index written there comes back
				// unchanged.
				boneWeight.boneIndex0 = *(int*)&boneIndex0;
				boneWeight.boneIndex1 = *(int*)&boneIndex1;
				boneWeight.boneIndex2 = *(int*)&boneIndex2;
				boneWeight.boneIndex3 = *(int*)&boneIndex3;
				return boneWeight;
			}
			// Without a BlendWeight entry the result has every weight at 0 and every bone index at
			// 0.
			return new BoneWeight();
		}

		/// <summary>
		/// Checks only for a BlendIndices key, the same key GetLayout uses to decide whether to
		/// emit both blend descriptors.
		/// </summary>
		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}

		/// <summary>
		/// Makes two passes over the attribute map: the first counts the descriptors to size the
		/// array exactly, and the second fills it in the fixed order Position, Normal, Tangent,
		/// Color, TexCoord0–3, BlendWeight, BlendIndices. The two passes must test the same keys,
		/// or the array size and the number of writes would disagree.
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
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// One BlendIndices entry yields two descriptors, weights plus indices; for
				// example, Position, Normal and BlendIndices give an array of 4.
				length += 2;
			}
			var layout = new VertexAttributeDescriptor[length];
			int index = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Position);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				layout[index++] = new VertexAttributeDescriptor(VertexAttribute.Normal);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				// Descriptors without an explicit dimension use the constructor's defaults;
				// Tangent and Color name 4 components and texture coordinates name 2, matching the
				// slot counts the setters write.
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
				// index is advanced only for the weights descriptor, because the indices
				// descriptor is always the last element.
				layout[index++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, dimension: 4);
				layout[index] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32,dimension: 4);
			}
			return layout;
		}

		/// <summary>
		/// Compares slot by slot and returns false at the first mismatch.
		/// </summary>
		unsafe public bool Equals(FlexibleVertexData17 other)
		{
			for (var i = 0; i < Length; i++)
			{
				if (i < other.Length)
				{
					// Comparing the two values as ints tests exact bit equality, so two identical
					// NaN values compare equal, while 0.0f and -0.0f do not.
					var value = this[i];
					var otherValue = other[i];
					// ReSharper disable once CompareOfFloatsByEqualityOperator
					if (*((int*)&value) != *((int*)&otherValue))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Folds all 17 slot hashes into one value, so vertices that differ in any slot usually
		/// hash differently.
		/// </summary>
		public override int GetHashCode()
		{
			var hash = this[0].GetHashCode();
			for (var i = 1; i < Length; i++)
			{
				// Multiplies the running hash by 397 and XORs in the next slot; overflow wraps
				// silently because C# arithmetic is unchecked by default. Equal bit patterns give
				// equal float hashes, so vertices equal under Equals get the same hash.
				hash = (hash * 397) ^ this[i].GetHashCode();
			}
			return hash;
		}
	}
}
