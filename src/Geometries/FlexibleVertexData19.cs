/*
 * Stores one mesh vertex as 19 float slots and reads or writes named attributes in them, using
 * start offsets that the geometry group's vertex-attribute dictionary supplies. Each setter looks
 * up its attribute's offset and writes the components into consecutive slots. Each getter reads
 * the same slots back. Both do nothing, or return a zeroed value, when the attribute is absent.
 * Bone indices share the float slots by bit reinterpretation, GetLayout builds the matching Unity
 * vertex descriptors from the same dictionary, and Equals and GetHashCode work on the raw slot
 * bits.
 */
using System;

using TriLibCore.Interfaces;

using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
	/// <summary>
	/// Represents VertexData with 19 float elements.
	/// </summary>
	public struct FlexibleVertexData19 : IVertexData, IEquatable<FlexibleVertexData19>
	{
		/// <summary>
		/// Slots 0 to 18 hold the vertex, and only the geometry group's offsets decide which
		/// attribute lives where. Because this is a struct, a setter changes only the instance it
		/// runs on, so a caller working on a copy must store that copy back.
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

		/// <inheritdoc/>
		public float this[int index]
		{
			get
			{
				// Maps a flat index to its field. Any index outside 0 to 18 falls to the default
				// case, including one reached when an attribute's offset plus its component count
				// runs past the end.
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
					// An out-of-range offset from the geometry group surfaces as this message-less
					// exception.
					default: throw new Exception();
				}
			}
			set
			{
				// An out-of-range write throws here, but slots already written earlier in the same
				// setter call keep their new values. For example, SetTangent at offset 17 writes
				// slots 17 and 18, then throws on 19.
				switch (index)
				{
					case 0: this.data0 = value; break;
					case 1: this.data1 = value; break;
					case 2: this.data2 = value; break;
					case 3: this.data3 = value; break;
					case 4: this.data4 = value; break;
					case 5: this.data5 = value; break;
					case 6: this.data6 = value; break;
					case 7: this.data7 = value; break;
					case 8: this.data8 = value; break;
					case 9: this.data9 = value; break;
					case 10: this.data10 = value; break;
					case 11: this.data11 = value; break;
					case 12: this.data12 = value; break;
					case 13: this.data13 = value; break;
					case 14: this.data14 = value; break;
					case 15: this.data15 = value; break;
					case 16: this.data16 = value; break;
					case 17: this.data17 = value; break;
					case 18: this.data18 = value; break;
					default: throw new Exception();
				}
			}
		}

		/// <inheritdoc/>
		public int Length => 19;

		/// <inheritdoc/>
		public void SetPosition(Vector3 value, IGeometryGroup geometryGroup)
		{
			// The dictionary value is the attribute's first slot, so a Position offset of 0 puts
			// x, y and z in slots 0, 1 and 2. With no Position entry the vertex is left unchanged.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
				this[index++] = value.z;
			}
		}

		/// <inheritdoc/>
		public Vector3 GetPosition(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index))
			{
				// C# evaluates arguments left to right, so the three post-increments read slots
				// index, index+1 and index+2 as x, y and z.
				return new Vector3(this[index++], this[index++], this[index++]);
			}
			// A missing attribute yields a zero vector, which cannot be told apart from a stored
			// zero.
			return default;
		}

		/// <inheritdoc/>
		public void SetNormal(Vector3 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
				this[index++] = value.z;
			}
		}

		/// <inheritdoc/>
		public Vector3 GetNormal(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index))
			{
				return new Vector3(this[index++], this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetTangent(Vector4 value, IGeometryGroup geometryGroup)
		{
			// Tangent takes four slots including w, so an offset of 6 fills slots 6 to 9.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
				this[index++] = value.z;
				this[index++] = value.w;
			}
		}

		/// <inheritdoc/>
		public Vector4 GetTangent(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index))
			{
				return new Vector4(this[index++], this[index++], this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetColor(Color value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
			{
				this[index++] = value.r;
				this[index++] = value.g;
				this[index++] = value.b;
				this[index++] = value.a;
			}
		}

		/// <inheritdoc/>
		public Color GetColor(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index))
			{
				return new Color(this[index++], this[index++], this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetUV1(Vector2 value, IGeometryGroup geometryGroup)
		{
			// UV1 to UV4 are stored under TexCoord0 to TexCoord3 and take two slots each.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
			}
		}

		/// <inheritdoc/>
		public Vector2 GetUV1(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index))
			{
				return new Vector2(this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetUV2(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
			}
		}

		/// <inheritdoc/>
		public Vector2 GetUV2(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index))
			{
				return new Vector2(this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetUV3(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
			}
		}

		/// <inheritdoc/>
		public Vector2 GetUV3(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index))
			{
				return new Vector2(this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetUV4(Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
			{
				this[index++] = value.x;
				this[index++] = value.y;
			}
		}

		/// <inheritdoc/>
		public Vector2 GetUV4(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index))
			{
				return new Vector2(this[index++], this[index++]);
			}
			return default;
		}

		/// <inheritdoc/>
		public void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup)
		{
			// Bone data is found under the BlendWeight offset and fills eight consecutive slots:
			// four weights, then four bone indices.
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
			{
				this[index++] = value.weight0;
				this[index++] = value.weight1;
				this[index++] = value.weight2;
				this[index++] = value.weight3;
				// Each int bone index is copied bit for bit into a float slot rather than
				// converted. Index 1 is stored as the float whose bits equal the integer 1, not as
				// 1.0f. Every int therefore survives exactly, and the slots match the UInt32
				// BlendIndices descriptor built by GetLayout.
				unsafe
				{
					var boneIndex0 = value.boneIndex0;
					var boneIndex1 = value.boneIndex1;
					var boneIndex2 = value.boneIndex2;
					var boneIndex3 = value.boneIndex3;
					this[index++] = *(float*)&boneIndex0;
					this[index++] = *(float*)&boneIndex1;
					this[index++] = *(float*)&boneIndex2;
					this[index++] = *(float*)&boneIndex3;
				}
			}
		}

		/// <inheritdoc/>
		public BoneWeight GetBoneWeight(IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
			{
				var boneWeight = new BoneWeight
				{
					weight0 = this[index++],
					weight1 = this[index++],
					weight2 = this[index++],
					weight3 = this[index++]
				};
				// These are still raw float slots. They go into locals so that their addresses can
				// be taken below.
				var boneIndex0 = this[index++];
				var boneIndex1 = this[index++];
				var boneIndex2 = this[index++];
				var boneIndex3 = this[index++];
				unsafe
				{
					// Reading each slot's bits back as an int undoes the copy in SetBoneWeight, so
					// the original index returns exactly.
					boneWeight.boneIndex0 = *(int*)&boneIndex0;
					boneWeight.boneIndex1 = *(int*)&boneIndex1;
					boneWeight.boneIndex2 = *(int*)&boneIndex2;
					boneWeight.boneIndex3 = *(int*)&boneIndex3;
				}
				return boneWeight;
			}
			return default;
		}

		/// <inheritdoc/>
		public bool GetUsesBoneWeight(IGeometryGroup geometryGroup)
		{
			// Skinning is reported by the presence of BlendIndices, the same key GetLayout tests
			// before adding bone descriptors.
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}

		/// <inheritdoc/>
		public VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup)
		{
			// The first pass counts descriptors so the array can be sized exactly, and the second
			// fills it in the same order. For example, Position, Normal and TexCoord0 give a
			// length of 3, and an empty dictionary gives an empty array.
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

			// One BlendIndices entry accounts for two descriptors, weights and indices.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				length += 2;
			}
			var result = new VertexAttributeDescriptor[length];
			var i = 0;
			// Descriptors are added in this fixed order whatever the dictionary's offsets are.
			// Their dimensions (3, 3, 4, 4 and 2) equal the number of slots each setter writes.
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
				result[i++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				// This is the last entry, so i is not advanced. The indices are declared UInt32 so
				// that the int bits stored by SetBoneWeight are read as integers.
				result[i] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			return result;
		}

		/// <summary>
		/// Returns a value indicating if the current instance Vertex Data is equals to the specified instance Vertex Data Value.
		/// </summary>
		/// <param name="other">The instance to compare to.</param>
		/// <returns>true, if the instance are equal; otherwise, false.</returns>
		public bool Equals(FlexibleVertexData19 other)
		{
			// All 19 slots are compared by bit pattern rather than by float equality. NaN slots
			// with identical bits count as equal, while 0.0 and -0.0 do not.
			for (var i = 0; i < Length; i++)
			{
				var data0 = this[i];
				var data1 = other[i];
				unsafe
				{
					if (i >= other.Length || *(int*)&data0 != *(int*)&data1)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			// Folds in each later slot as (hash * 397) XOR slot hash, since * binds tighter than
			// ^. An overflowing multiply wraps in the default unchecked context. Identical slot
			// bits always give the same hash, which keeps this consistent with Equals.
			var hash = this[0].GetHashCode();
			for (var i = 1; i < Length; i++)
			{
				hash = hash * 397 ^ this[i].GetHashCode();
			}
			return hash;
		}
	}
}
