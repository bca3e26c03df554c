/*
 * Stores one vertex as fourteen floats held directly in a struct, and reads and writes Unity
 * vertex attributes into those slots. Every accessor looks up its attribute's first slot in the
 * geometry group's vertex attribute dictionary, then writes or reads consecutive floats through
 * the indexer. If the attribute is missing, setters leave the struct untouched and getters return
 * the default value. Bone data uses eight slots, four weights followed by four indices whose
 * integer bits are stored unchanged as floats. GetLayout derives the Unity descriptor list from
 * the same dictionary, and Equals and GetHashCode operate on the raw slots.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
	/// <summary>Represents a 14 sized Vertex Buffer.</summary>
	public struct FlexibleVertexData14 : IVertexData, IEquatable<FlexibleVertexData14>
	{
		/// <summary>
		/// Fourteen individual float fields give a fixed-size value type with no separate array
		/// allocation; the indexer maps slots 0 to 13 onto them.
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
		
		/// <summary>Gets or sets the Vertex Data by index.</summary>
		public float this[int index]
		{
			get
			{
				// Every slot read goes through this switch; an index outside 0 to 13 throws a
				// plain Exception, which is what happens when an attribute's offset plus width
				// overruns the last slot.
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
					default:
						throw new Exception();
				}
			}
			set
			{
				// Matches the getter case for case: the value is stored in one field, and an
				// out-of-range index throws without changing any field.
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
					default:
						throw new Exception();
				}
			}
		}

		/// <summary>Gets the Vertex Data element count.</summary>
		public int Length
		{
			// Equal to the number of float fields; the loops in Equals and GetHashCode run up to
			// this value.
			get { return 14; }
		}


		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			int offset;
			// The dictionary gives the attribute's starting slot, and the components fill the
			// following slots, so Position at offset 0 puts x, y and z in slots 0, 1 and 2;
			// without a Position entry, nothing is written.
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
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out offset))
			{
				// Arguments are evaluated left to right in C#, so the post-increments read offset,
				// offset+1 and offset+2 as x, y and z.
				return new Vector3(this[offset++], this[offset++], this[offset++]);
			}
			// Used when Position is missing, so a zero result does not distinguish a missing
			// attribute from a stored zero vector.
			return default(Vector3);
		}

		public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
		{
			int offset;
			// Same three-slot pattern as positions, starting at the Normal offset.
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

		public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
		{
			int offset;
			// Four slots with w last; the offset needs room for four floats at or before slot 13.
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

		public void SetColor(Color value, IGeometryGroup geometryGroup)
		{
			int offset;
			// Channels go in r, g, b, a order, the order GetColor reads them back.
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

		public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
		{
			int offset;
			// UV1 maps to TexCoord0, and UV2 to UV4 map to TexCoord1 to TexCoord3, each using two
			// consecutive slots.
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

		public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			int offset;
			// Eight slots from the BlendWeight offset: weights first, then indices. With Position
			// at 0 and Normal at 3, BlendWeight at 6 covers slots 6 to 13, filling all fourteen.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				this[offset++] = value.weight0;
				this[offset++] = value.weight1;
				this[offset++] = value.weight2;
				this[offset++] = value.weight3;
				unsafe
				{
					var boneIndex0 = value.boneIndex0;
					var boneIndex1 = value.boneIndex1;
					var boneIndex2 = value.boneIndex2;
					var boneIndex3 = value.boneIndex3;
					// The pointer cast moves the index's raw 32-bit pattern into the float slot
					// with no numeric conversion, so index 5 is not 5.0f; the UInt32 BlendIndices
					// descriptor from GetLayout lets those bits be read as integers.
					this[offset++] = *(float*)&boneIndex0;
					this[offset++] = *(float*)&boneIndex1;
					this[offset++] = *(float*)&boneIndex2;
					this[offset++] = *(float*)&boneIndex3;
				}
			}
		}

		public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			int offset;
			// Reads the eight bone slots in the order SetBoneWeight wrote them.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out offset))
			{
				var result = new BoneWeight();
				result.weight0 = this[offset++];
				result.weight1 = this[offset++];
				result.weight2 = this[offset++];
				result.weight3 = this[offset++];
				unsafe
				{
					var value0 = this[offset++];
					var value1 = this[offset++];
					var value2 = this[offset++];
					var value3 = this[offset++];
					// Casting the pointer back recovers the stored integer bit for bit, which
					// converting the float numerically would not.
					result.boneIndex0 = *(int*)&value0;
					result.boneIndex1 = *(int*)&value1;
					result.boneIndex2 = *(int*)&value2;
					result.boneIndex3 = *(int*)&value3;
				}
				return result;
			}
			return default(BoneWeight);
		}

		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			// Checks BlendIndices, the key that also makes GetLayout emit both bone descriptors.
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}

		public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
		{
			// A first pass counts descriptors so the array has the exact size: one per present
			// attribute, and two for BlendIndices because a BlendWeight descriptor comes with it.
			// Position, Normal and BlendIndices give 1 + 1 + 2 = 4.
			int count = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				count++;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				count += 2;
			}
			var result = new VertexAttributeDescriptor[count]; 
			var i = 0;
			// The second pass fills entries in a fixed order independent of the dictionary
			// offsets, so those offsets are expected to follow the same order for the floats to
			// match the declared layout.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.Position, dimension: 3);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.Normal, dimension: 3);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, dimension: 4);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.Color, dimension: 4);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, dimension: 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, dimension: 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, dimension: 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, dimension: 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// Weights use the default float format and indices use UInt32 to match their
				// bit-copied storage; the final write leaves i unincremented because it is the
				// last counted entry.
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, dimension: 4);
				result[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, dimension: 4, format: VertexAttributeFormat.UInt32);
			}
			return result;
		}

		public bool Equals(FlexibleVertexData14 other)
		{
			unsafe
			{
				// Each slot is compared by its raw 32-bit pattern, not its float value, so bone
				// indices match exactly; this also makes 0.0 and -0.0 unequal and same-bit NaNs
				// equal.
				for (int i = 0; i < Length; i++)
				{
					var value1 = this[i];
					var value2 = other[i];
					if (i >= other.Length || *(int*) &value1 != *(int*) &value2)
					{
						return false;
					}
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Starts from slot 0's hash, then for each next slot multiplies by 397 and XORs in
			// that slot's hash, with overflow wrapping in the default unchecked context; two slots
			// give h0 * 397 ^ h1.
			var result = this[0].GetHashCode();
			for (int i = 1; i < Length; i++)
			{
				result = (result * 397) ^ this[i].GetHashCode();
			}
			return result;
		}
	}
}
