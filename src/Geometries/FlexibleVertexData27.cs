using System;
using UnityEngine;
using UnityEngine.Rendering;

// ReSharper disable InconsistentNaming
// ReSharper disable IntroduceOptionalParameters.Local
namespace TriLibCore.Geometries
{
	/// <summary>
	/// Represents a Unity Mesh vertex with 27 data values available.
	/// </summary>
	public struct FlexibleVertexData27 : IVertexData, IEquatable<FlexibleVertexData27>
	{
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
		private float data25;
		private float data26;

		/// <summary>
		/// Vertex data query by index.
		/// </summary>
		/// <param name="index">Index of the data to query.</param>
		public float this[int index]
		{
			// Only indices 0 to 26 are valid. Any other index throws a plain Exception, including
			// an attribute start offset whose run goes past slot 26.
			get => index switch
			{
				0 => data0,
				1 => data1,
				2 => data2,
				3 => data3,
				4 => data4,
				5 => data5,
				6 => data6,
				7 => data7,
				8 => data8,
				9 => data9,
				10 => data10,
				11 => data11,
				12 => data12,
				13 => data13,
				14 => data14,
				15 => data15,
				16 => data16,
				17 => data17,
				18 => data18,
				19 => data19,
				20 => data20,
				21 => data21,
				22 => data22,
				23 => data23,
				24 => data24,
				25 => data25,
				26 => data26,
				_ => throw new Exception()
			};
			set
			{
				// This must accept exactly the same indices as the getter, so a value that is set
				// can always be read back.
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
					case 17:
						data17 = value;
						break;
					case 18:
						data18 = value;
						break;
					case 19:
						data19 = value;
						break;
					case 20:
						data20 = value;
						break;
					case 21:
						data21 = value;
						break;
					case 22:
						data22 = value;
						break;
					case 23:
						data23 = value;
						break;
					case 24:
						data24 = value;
						break;
					case 25:
						data25 = value;
						break;
					case 26:
						data26 = value;
						break;
					default:
						throw new Exception();
				}
			}
		}

		/// <summary>
		/// Vertex Data length.
		/// </summary>
		public int Length => 27;

		/// <summary>
		/// Sets the vertex position.
		/// </summary>
		/// <param name="value">Position value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetPosition(Vector3 value, Interfaces.IGeometryGroup geometryGroup)
		{
			// The attribute map gives the first slot of each attribute, and the attribute then
			// fills consecutive slots. If position is absent from the layout, the call is a no-op
			// and nothing is written.
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
		}

		/// <summary>
		/// Gets the vertex position.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex position.</returns>
		public Vector3 GetPosition(Interfaces.IGeometryGroup geometryGroup)
		{
			// C# evaluates arguments left to right, so the three post-increments read slots index,
			// index+1 and index+2 as x, y and z. If the attribute is missing, this returns a zero
			// vector.
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Position, out var index) ? default : new Vector3(this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex normal.
		/// </summary>
		/// <param name="value">Vertex normal value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetNormal(Vector3 value, Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
		}

		/// <summary>
		/// Gets the vertex normal.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex normal.</returns>
		public Vector3 GetNormal(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Normal, out var index) ? default : new Vector3(this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex tangent.
		/// </summary>
		/// <param name="value">Vertex tangent value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetTangent(Vector4 value, Interfaces.IGeometryGroup geometryGroup)
		{
			// The tangent takes four consecutive slots, with w last.
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
			this[index++] = value.z;
			this[index++] = value.w;
		}

		/// <summary>
		/// Gets the vertex tangent.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex tangent.</returns>
		public Vector4 GetTangent(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Tangent, out var index) ? default : new Vector4(this[index++], this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex color.
		/// </summary>
		/// <param name="value">Vertex color value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetColor(Color value, Interfaces.IGeometryGroup geometryGroup)
		{
			// The colour is stored as four full floats, matching the Float32 x4 descriptor in
			// GetLayout.
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index)) return;
			this[index++] = value.r;
			this[index++] = value.g;
			this[index++] = value.b;
			this[index++] = value.a;
		}

		/// <summary>
		/// Gets the vertex color.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex color.</returns>
		public Color GetColor(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.Color, out var index) ? default : new Color(this[index++], this[index++], this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex uv1.
		/// </summary>
		/// <param name="value">Vertex uv1 value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetUV1(Vector2 value, Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		/// <summary>
		/// Gets the vertex uv1.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex uv1.</returns>
		public Vector2 GetUV1(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord0, out var index) ? default : new Vector2(this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex uv2.
		/// </summary>
		/// <param name="value">Vertex uv2 value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetUV2(Vector2 value, Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		/// <summary>
		/// Gets the vertex uv2.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex uv2.</returns>
		public Vector2 GetUV2(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord1, out var index) ? default : new Vector2(this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex uv3.
		/// </summary>
		/// <param name="value">Vertex uv3 value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetUV3(Vector2 value, Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		/// <summary>
		/// Gets the vertex uv3.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex uv3.</returns>
		public Vector2 GetUV3(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord2, out var index) ? default : new Vector2(this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex uv4.
		/// </summary>
		/// <param name="value">Vertex uv4 value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetUV4(Vector2 value, Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index)) return;
			this[index++] = value.x;
			this[index++] = value.y;
		}

		/// <summary>
		/// Gets the vertex uv4.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex uv4.</returns>
		public Vector2 GetUV4(Interfaces.IGeometryGroup geometryGroup)
		{
			return !geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.TexCoord3, out var index) ? default : new Vector2(this[index++], this[index++]);
		}

		/// <summary>
		/// Sets the vertex bone weight.
		/// </summary>
		/// <param name="value">Vertex bone weight value.</param>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		public void SetBoneWeight(BoneWeight value, Interfaces.IGeometryGroup geometryGroup)
		{
			// The weights occupy the first four slots from the BlendWeight offset, and the four
			// bone indices follow directly. Together they take eight slots in a row.
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index)) return;
			this[index++] = value.weight0;
			this[index++] = value.weight1;
			this[index++] = value.weight2;
			this[index++] = value.weight3;
			var boneIndex0 = value.boneIndex0;
			var boneIndex1 = value.boneIndex1;
			var boneIndex2 = value.boneIndex2;
			var boneIndex3 = value.boneIndex3;
			unsafe
			{
				// Bone indices are ints, but every slot is a float. The int's bits are copied
				// unchanged into the float slot rather than converted. Index 3 is therefore stored
				// as a tiny denormal float, not as 3.0f. GetLayout declares BlendIndices as
				// UInt32, so the mesh reads these slots back as the original integers.
				this[index++] = ((float*)&boneIndex0)[0];
				this[index++] = ((float*)&boneIndex1)[0];
				this[index++] = ((float*)&boneIndex2)[0];
				this[index++] = ((float*)&boneIndex3)[0];
			}
		}

		/// <summary>
		/// Gets the vertex bone weight.
		/// </summary>
		/// <param name="geometryGroup">Geometry data consumer.</param>
		/// <returns>Vertex bone weight.</returns>
		public BoneWeight GetBoneWeight(Interfaces.IGeometryGroup geometryGroup)
		{
			if (!geometryGroup.GetVertexAttributes().TryGetValue(VertexAttribute.BlendWeight, out var index))
			{
				return default;
			}
			BoneWeight result = default;
			result.weight0 = this[index++];
			result.weight1 = this[index++];
			result.weight2 = this[index++];
			result.weight3 = this[index++];
			// These locals hold int bit patterns in float form. Doing arithmetic on them or
			// converting them would corrupt the bone indices.
			var boneIndex0 = this[index++];
			var boneIndex1 = this[index++];
			var boneIndex2 = this[index++];
			var boneIndex3 = this[index++];
			unsafe
			{
				// This reverses the reinterpretation done in SetBoneWeight: the float slot's bits
				// become the int again. A numeric cast here would turn a stored index of 3 into 0.
				result.boneIndex0 = ((int*)&boneIndex0)[0];
				result.boneIndex1 = ((int*)&boneIndex1)[0];
				result.boneIndex2 = ((int*)&boneIndex2)[0];
				result.boneIndex3 = ((int*)&boneIndex3)[0];
			}
			return result;
		}

		/// <summary>
		/// Gets if the mesh uses bone weight resources.
		/// </summary>
		/// <returns>True if the mesh uses bone weights, otherwise returns false.</returns>
		public bool GetUsesBoneWeight(Interfaces.IGeometryGroup geometryGroup)
		{
			// This is keyed on BlendIndices, the same key GetLayout checks before emitting the
			// weight and index descriptors.
			return geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices);
		}

		/// <summary>
		/// Gets the Vertex Attribute data layout.
		/// </summary>
		/// <returns>Descriptors array.</returns>
		public VertexAttributeDescriptor[] GetLayout(Interfaces.IGeometryGroup geometryGroup)
		{
			// Every present attribute is counted first, so the array is sized exactly and has no
			// empty entries. If the map holds none of these attributes, the result is an empty
			// array.
			var descriptorCount = 0;
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				descriptorCount += 1;
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				// One key produces two descriptors here: the weights and the bone indices.
				descriptorCount += 2;
			}
			var result = new VertexAttributeDescriptor[descriptorCount];
			var descriptorIndex = 0;
			// Descriptors are emitted in a fixed order: position, normal, tangent, colour, four UV
			// sets, then the bone data. The slot offsets in the attribute map must follow this
			// same order, or the mesh will read the wrong slots. With every attribute present, a
			// layout needs 30 slots. The map must therefore select a set that fits within 27.
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Position))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Normal))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Tangent))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.Color))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord0))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord1))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord2))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.TexCoord3))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes().ContainsKey(VertexAttribute.BlendIndices))
			{
				result[descriptorIndex++] = new VertexAttributeDescriptor(VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				// This is the final entry, so the counter is not advanced.
				result[descriptorIndex] = new VertexAttributeDescriptor(VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			return result;
		}

		/// <summary>
		/// Compares this object to another one.
		/// </summary>
		/// <param name="other">Object to be compared to.</param>
		/// <returns>True if the objects are equal, otherwise returns false.</returns>
		public bool Equals(FlexibleVertexData27 other)
		{
			// Length is a constant 27 for every instance, so all slots are compared, including
			// unused ones.
			for (var index = 0; index < Length; ++index)
			{
				unsafe
				{
					var value = this[index];
					var otherValue = other[index];
					// The comparison works on raw bits, not float equality. Two NaNs with the same
					// bits count as equal, while 0.0 and -0.0 count as different. This lets the
					// struct act as an exact key when vertices are merged, and it keeps bone-index
					// slots stored as denormals from being treated as close values.
					if (index >= other.Length || ((int*)&value)[0] != ((int*)&otherValue)[0])
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Generates the instance hashcode.
		/// </summary>
		/// <returns>Generated instance hashcode.</returns>
		public override int GetHashCode()
		{
			// Every slot is mixed into the hash, including slots the layout leaves unused. Those
			// unused slots must therefore hold matching values, such as the default zero, for
			// duplicate vertices to collide. The multiply by 397 wraps silently on overflow in the
			// default unchecked context.
			var hashCode = this[0].GetHashCode();
			for (var i = 1; i < Length; i++)
			{
				// The running hash is multiplied before each new slot is XORed in, so the result
				// depends on slot order. Swapping two values changes the hash.
				hashCode = (hashCode * 397) ^ this[i].GetHashCode();
			}
			return hashCode;
		}
	}
}
