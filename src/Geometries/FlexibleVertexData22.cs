/*
 * Stores one vertex as 22 float slots whose meaning comes from the geometry group passed to each
 * call. The group's vertex attribute map gives each attribute its first slot, and each accessor
 * looks that attribute up, then reads or writes its components from there through the switch-based
 * indexer. A missing attribute makes setters do nothing and getters return a zero or default
 * value. GetLayout turns the keys of that same map into the engine's vertex attribute descriptors
 * in a fixed order. Equals and GetHashCode work over the raw slots, so whole vertices can be
 * compared and hashed.
 */
using System;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

#pragma warning disable 659

namespace TriLibCore.Geometries
{
	public struct FlexibleVertexData22 : IVertexData, IEquatable<FlexibleVertexData22>
	{
		/// <summary>
		/// Twenty-two float slots with no fixed meaning of their own; the attribute map decides
		/// which attribute starts at which slot.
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

		/// <summary>
		/// Maps an index to one named field through a switch, because separate fields cannot be
		/// indexed directly; valid indices are 0 to 21.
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
					case 21:
						return data21;
					// Any index outside 0 to 21 throws. An attribute whose offset plus width
					// passes 22 fails at its first out-of-range component, after a setter may
					// already have written the earlier ones.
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
					case 21:
						data21 = value;
						break;
					default:
						throw new Exception ();
				}
			}
		}

		public int Length {
			get {
				// Fixed at 22 and used as the loop bound by Equals and GetHashCode.
				return 22;
			}
		}

		/// <summary>
		/// Looks up the Position offset in the group's map and writes x, y, z to that slot and the
		/// next two, so offset 0 fills slots 0, 1, 2; with no Position entry nothing is written.
		/// </summary>
		public void SetPosition (Vector3 value, IGeometryGroup geometryGroup)
		{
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
			// With no Position entry the result is the zero vector, which looks the same as a
			// stored origin.
			return new Vector3 ();
		}

		/// <summary>
		/// Same pattern as SetPosition, keyed by Normal. The map alone decides where normals sit,
		/// so overlapping position and normal offsets would overwrite each other.
		/// </summary>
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

		/// <summary>
		/// Writes four components, so the tangent offset needs three more slots after it, which
		/// makes 18 the highest usable offset.
		/// </summary>
		public void SetTangent (Vector4 value, IGeometryGroup geometryGroup)
		{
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
			// The zero Vector4 is converted to a Color with all components zero, that is,
			// transparent black.
			return new Vector4 ();
		}

		/// <summary>
		/// UV1 through UV4 are keyed by TexCoord0 through TexCoord3, so SetUV1 writes the slot pair
		/// that GetLayout reports as TexCoord0.
		/// </summary>
		public void SetUV1 (Vector2 value, IGeometryGroup geometryGroup)
		{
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

		/// <summary>
		/// Keyed by BlendWeight: four weights go at offset +0 to +3 and four bone indices at +4 to
		/// +7, eight slots in all, so the offset can be 14 at most.
		/// </summary>
		public unsafe void SetBoneWeight (BoneWeight value, IGeometryGroup geometryGroup)
		{
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.BlendWeight, out int boneWeights)) {
				this [boneWeights + 0] = value.weight0;
				this [boneWeights + 1] = value.weight1;
				this [boneWeights + 2] = value.weight2;
				this [boneWeights + 3] = value.weight3;
				var boneIndex0 = value.boneIndex0;
				var boneIndex1 = value.boneIndex1;
				var boneIndex2 = value.boneIndex2;
				var boneIndex3 = value.boneIndex3;
				// Each int index is copied bit for bit into a float slot through a pointer, not
				// converted numerically. GetBoneWeight's reverse pointer read then restores the
				// same int, and the float value in the slot is not the bone number.
				this [boneWeights + 4] = *(float*)&boneIndex0;
				this [boneWeights + 5] = *(float*)&boneIndex1;
				this [boneWeights + 6] = *(float*)&boneIndex2;
				this [boneWeights + 7] = *(float*)&boneIndex3;
			}
		}

		public unsafe BoneWeight GetBoneWeight (IGeometryGroup geometryGroup)
		{
			// Reads the eight slots in the order SetBoneWeight wrote them; with no BlendWeight
			// entry it returns a default BoneWeight.
			if (geometryGroup.GetVertexAttributes ().TryGetValue (VertexAttribute.BlendWeight, out int boneWeight)) {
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
			return new BoneWeight ();
		}

		/// <summary>
		/// Reports skinning from the BlendIndices key, the same key GetLayout checks before adding
		/// its two skinning descriptors.
		/// </summary>
		public bool GetUsesBoneWeight (IGeometryGroup geometryGroup)
		{
			return geometryGroup.GetVertexAttributes ().ContainsKey (VertexAttribute.BlendIndices);
		}

		public VertexAttributeDescriptor[] GetLayout (IGeometryGroup geometryGroup)
		{
			// Counts first so the array is sized exactly, then fills it; both passes check
			// attributes in the same order, and skinning adds two descriptors.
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
				attributesCount += 2;
			}
			// For a map holding Position, Normal and TexCoord0 the count is 3, and the layout is
			// Position x3, Normal x3, TexCoord0 x2, eight floats per vertex.
			var layout = new VertexAttributeDescriptor[attributesCount];
			var attributePos = 0;
			// Descriptors come out in this fixed order, independent of the slot offsets stored in
			// the map.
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
				// Weights are four Float32 values and indices four UInt32 values, matching the
				// slots SetBoneWeight fills with bit-copied ints.
				layout [attributePos++] = new VertexAttributeDescriptor (VertexAttribute.BlendWeight, VertexAttributeFormat.Float32, 4);
				layout [attributePos] = new VertexAttributeDescriptor (VertexAttribute.BlendIndices, VertexAttributeFormat.UInt32, 4);
			}
			return layout;
		}

		public unsafe bool Equals (FlexibleVertexData22 other)
		{
			// Compares all 22 slots by raw bits through an int view. So 0 and -0 differ, two NaNs
			// with identical bits are equal, and unused slots must agree too.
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
			// Starts from slot 0's hash and folds each later slot in as hash * 397 XOR slot hash.
			// Equal bits give equal float hashes, so vertices that Equals matches hash alike.
			var hashCode = this [0].GetHashCode ();
			for (var i = 1; i < Length; i++) {
				hashCode = (hashCode * 397) ^ this [i].GetHashCode ();
			}
			return hashCode;
		}
	}
}

#pragma warning restore 659
