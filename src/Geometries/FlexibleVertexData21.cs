/*
 * Holds one vertex as 21 float slots, where a geometry group's attribute-to-offset map decides
 * which slots belong to which attribute. Every accessor looks up its attribute's starting offset
 * in that map and reads or writes consecutive slots through the indexer. If the attribute is
 * absent, a setter writes nothing and a getter returns an all-zero value. Bone indices are stored
 * as raw integer bits inside float slots. GetLayout describes the matching Unity vertex layout,
 * and Equals and GetHashCode let identical vertices be matched by their exact bits.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

#pragma warning disable 659

namespace TriLibCore.Geometries
{
	/// <summary>
	/// Value type, so each copy carries its own 21 slots; a setter called on a copy leaves the
	/// original unchanged.
	/// </summary>
	public struct FlexibleVertexData21 : IVertexData, IEquatable<FlexibleVertexData21>
	{
		/// <summary>
		/// Generic storage slots with no fixed meaning; which attribute a slot holds depends only
		/// on the offsets supplied by the geometry group.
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

		/// <summary>
		/// Maps an index from 0 to 20 onto the matching field; any other index throws a plain
		/// Exception, so an attribute's offset plus its component count must not exceed 21.
		/// </summary>
		public float this [int index] {
			get {
				switch (index) {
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
					case 17:
						return data17;
					case 18:
						return data18;
					case 19:
						return data19;
					case 20:
						return data20;
					default:
						throw new Exception ();
				}
			}
			set {
				switch (index) {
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
					default:
						throw new Exception ();
				}
			}
		}

		/// <summary>
		/// Constant that matches the number of data fields; Equals and GetHashCode loop over
		/// exactly this many slots.
		/// </summary>
		public int Length {
			get {
				return 21;
			}
		}

		public void SetPosition (Vector3 value, IGeometryGroup geometryGroup)
		{
			// With a Position offset of 0, x, y and z land in data0, data1 and data2; with an
			// offset of 6 they land in data6 to data8.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Position, out int position)) {
				this [position + 0] = value.x;
				this [position + 1] = value.y;
				this [position + 2] = value.z;
			}
		}

		public Vector3 GetPosition (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Position, out int position)) {
				return new Vector3 (this [position + 0], this [position + 1], this [position + 2]);
			}
			// A group without Position yields (0,0,0), which a caller cannot tell apart from a
			// real origin position.
			return new Vector3 ();
		}

		public void SetNormal (Vector3 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Normal, out int normal)) {
				this [normal + 0] = value.x;
				this [normal + 1] = value.y;
				this [normal + 2] = value.z;
			}
		}

		public Vector3 GetNormal (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Normal, out int normal)) {
				return new Vector3 (this [normal + 0], this [normal + 1], this [normal + 2]);
			}
			return new Vector3 ();
		}

		public void SetTangent (Vector4 value, IGeometryGroup geometryGroup)
		{
			// Tangent takes four consecutive slots, including w.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Tangent, out int tangent)) {
				this [tangent + 0] = value.x;
				this [tangent + 1] = value.y;
				this [tangent + 2] = value.z;
				this [tangent + 3] = value.w;
			}
		}

		public Vector4 GetTangent (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Tangent, out int tangent)) {
				return new Vector4 (this [tangent + 0], this [tangent + 1], this [tangent + 2], this [tangent + 3]);
			}
			return new Vector4 ();
		}

		public void SetColor (Color value, IGeometryGroup geometryGroup)
		{
			// Color is stored as four floats in r, g, b, a order, matching the Float32 x4
			// descriptor that GetLayout emits.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Color, out int color)) {
				this [color + 0] = value.r;
				this [color + 1] = value.g;
				this [color + 2] = value.b;
				this [color + 3] = value.a;
			}
		}

		public Color GetColor (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.Color, out int color)) {
				return new Color (this [color + 0], this [color + 1], this [color + 2], this [color + 3]);
			}
			// Converts the zero Vector4 to a fully transparent black Color.
			return new Vector4 ();
		}

		public void SetUV1 (Vector2 value, IGeometryGroup geometryGroup)
		{
			// UV1 is keyed by TexCoord0, and likewise UV2 to UV4 use TexCoord1 to TexCoord3, one
			// below their own number.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord0, out int uv1)) {
				this [uv1 + 0] = value.x;
				this [uv1 + 1] = value.y;
			}
		}

		public Vector2 GetUV1 (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord0, out int uv1)) {
				return new Vector2 (this [uv1 + 0], this [uv1 + 1]);
			}
			return new Vector2 ();
		}

		public void SetUV2 (Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord1, out int uv2)) {
				this [uv2 + 0] = value.x;
				this [uv2 + 1] = value.y;
			}
		}

		public Vector2 GetUV2 (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord1, out int uv2)) {
				return new Vector2 (this [uv2 + 0], this [uv2 + 1]);
			}
			return new Vector2 ();
		}

		public void SetUV3 (Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord2, out int uv3)) {
				this [uv3 + 0] = value.x;
				this [uv3 + 1] = value.y;
			}
		}

		public Vector2 GetUV3 (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord2, out int uv3)) {
				return new Vector2 (this [uv3 + 0], this [uv3 + 1]);
			}
			return new Vector2 ();
		}

		public void SetUV4 (Vector2 value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord3, out int uv4)) {
				this [uv4 + 0] = value.x;
				this [uv4 + 1] = value.y;
			}
		}

		public Vector2 GetUV4 (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.TexCoord3, out int uv4)) {
				return new Vector2 (this [uv4 + 0], this [uv4 + 1]);
			}
			return new Vector2 ();
		}

		public unsafe void SetBoneWeight (BoneWeight value, IGeometryGroup geometryGroup)
		{
			// Uses eight slots from the BlendWeight offset: four weights, then four bone indices.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.BlendWeight, out int boneWeights)) {
				this [boneWeights + 0] = value.weight0;
				this [boneWeights + 1] = value.weight1;
				this [boneWeights + 2] = value.weight2;
				this [boneWeights + 3] = value.weight3;
				var boneIndex0 = value.boneIndex0;
				var boneIndex1 = value.boneIndex1;
				var boneIndex2 = value.boneIndex2;
				var boneIndex3 = value.boneIndex3;
				// Copies the int's bit pattern into the float slot rather than converting it, so
				// the exact integer survives the round trip; index 5 is stored as a tiny denormal
				// float, not as 5.0.
				this [boneWeights + 4] = *(float*)&boneIndex0;
				this [boneWeights + 5] = *(float*)&boneIndex1;
				this [boneWeights + 6] = *(float*)&boneIndex2;
				this [boneWeights + 7] = *(float*)&boneIndex3;
			}
		}

		public unsafe BoneWeight GetBoneWeight (IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.BlendWeight, out int boneWeight)) {
				// These floats hold int bit patterns written by SetBoneWeight and are
				// reinterpreted back to ints below, never converted numerically.
				var boneIndex0 = this [boneWeight + 4];
				var boneIndex1 = this [boneWeight + 5];
				var boneIndex2 = this [boneWeight + 6];
				var boneIndex3 = this [boneWeight + 7];
				return new BoneWeight {
					weight0 = this [boneWeight + 0],
					weight1 = this [boneWeight + 1],
					weight2 = this [boneWeight + 2],
					weight3 = this [boneWeight + 3],
					boneIndex0 = *(int*)&boneIndex0,
					boneIndex1 = *(int*)&boneIndex1,
					boneIndex2 = *(int*)&boneIndex2,
					boneIndex3 = *(int*)&boneIndex3
				};
			}
			// Without a BlendWeight offset, returns weights and indices of all zeros.
			return new BoneWeight ();
		}

		public bool GetUsesBoneWeight (IGeometryGroup geometryGroup)
		{
			// Tests the BlendIndices key, while SetBoneWeight and GetBoneWeight look up the
			// BlendWeight offset.
			return geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.BlendIndices);
		}

		public VertexAttributeDescriptor[] GetLayout (IGeometryGroup geometryGroup)
		{
			// The first pass counts the descriptors so the array can be sized exactly; the second
			// pass must test the same keys in the same order or it will under-fill the array or
			// index past its end.
			var attributesCount = 0;
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Position)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Normal)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Tangent)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Color)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord0)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord1)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord2)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord3)) {
				attributesCount++;
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.BlendIndices)) {
				// Adds two because one key produces both a BlendWeight and a BlendIndices
				// descriptor.
				attributesCount += 2;
			}
			// For example, Position, Normal and TexCoord0 give three descriptors (Float32 x3, x3,
			// x2), describing 8 floats per vertex.
			var layout = new VertexAttributeDescriptor[attributesCount];
			var attributePos = 0;
			// Descriptors are always emitted in this fixed order whatever the offsets in the map
			// are, so the packed floats line up with the layout only if the group's offsets follow
			// the same order.
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Position)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.Position, VertexAttributeFormat.Float32, 3);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Normal)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.Normal, VertexAttributeFormat.Float32, 3);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Tangent)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.Color)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.Color, VertexAttributeFormat.Float32, 4);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord0)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord1)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord2)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.TexCoord3)) {
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.TexCoord3, VertexAttributeFormat.Float32, 2);
			}
			if (geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.BlendIndices)) {
				// Weights are described as four Float32 values in the slots directly before the
				// indices, matching SetBoneWeight's order.
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				// UInt32 matches the raw int bits written into the float slots. The index is not
				// incremented because this is the last element.
				layout [attributePos] = new VertexAttributeDescriptor (VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			return layout;
		}

		/// <summary>
		/// Compares bit patterns rather than float values: a NaN equals the same NaN, 0.0 and -0.0
		/// differ, and the stored bone-index bits are matched exactly.
		/// </summary>
		public unsafe bool Equals (FlexibleVertexData21 other)
		{
			for (var i = 0; i < Length; i++) {
				var left = this [i];
				var right = other [i];
				if (i >= other.Length || *(int*)&left != *(int*)&right) {
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode ()
		{
			// Slots with identical bits always give identical float hashes, so vertices equal
			// under Equals always hash alike.
			var hashCode = this [0].GetHashCode ();
			for (var i = 1; i < Length; i++) {
				// Multiplying by the odd number 397 before XOR makes the hash depend on slot
				// order, so swapped values usually hash differently.
				hashCode = (hashCode * 397) ^ this [i].GetHashCode ();
			}
			return hashCode;
		}
	}
}

#pragma warning restore 659
