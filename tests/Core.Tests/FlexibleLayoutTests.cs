/*
 * Test vertex types whose attribute set is chosen at run time. A dictionary maps each attribute to
 * its starting float within the vertex, the total float count picks a FlexibleVertexData type of
 * that size, and the getters must read each attribute back from where the dictionary placed it.
 * The tests walk every size from 1 to 30 floats and every offset that fits, check that 31 floats
 * has no type, and check that vertex merging compares the whole vertex, including its last floats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TriLibCore.Geometries;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Core.Tests
{
    public class FlexibleLayoutTests
    {
        private static readonly Vector3 Position = new Vector3(1, 2, 3);
        private static readonly Vector3 Normal = new Vector3(4, 5, 6);
        private static readonly Vector4 Tangent = new Vector4(7, 8, 9, 10);
        private static readonly Color Color = new Color(0.1f, 0.2f, 0.3f, 0.4f);
        private static readonly Vector2[] Uvs = { new Vector2(11, 12), new Vector2(13, 14), new Vector2(15, 16), new Vector2(17, 18) };

        /// <summary>
        /// Float widths per attribute, in the same order as the expected and actual arrays built
        /// below; BlendWeight's 8 covers four weights plus the four bone indices placed right after
        /// them. The widths sum to 30, the largest vertex type.
        /// </summary>
        private static readonly (VertexAttribute attribute, int size)[] Sizes =
        {
            (VertexAttribute.Position, 3), (VertexAttribute.Normal, 3), (VertexAttribute.Tangent, 4), (VertexAttribute.Color, 4),
            (VertexAttribute.TexCoord0, 2), (VertexAttribute.TexCoord1, 2), (VertexAttribute.TexCoord2, 2), (VertexAttribute.TexCoord3, 2),
            (VertexAttribute.BlendWeight, 8)
        };

        /// <summary>
        /// Yields the counts from first to 30 inclusive; for example first = 2 gives 29 cases, 2
        /// through 30.
        /// </summary>
        public static IEnumerable<object[]> FloatCounts(int first) => Enumerable.Range(first, 31 - first).Select(count => new object[] { count });

        internal static IVertexData Vertex(IGeometryGroup group, int index)
        {
            // Reads the group's VerticesData list by reflection because the group is held as an
            // interface; the element comes back boxed as IVertexData.
            return (IVertexData)((IList)group.GetType().GetProperty("VerticesData").GetValue(group))[index];
        }

        private static void AddVertex(IGeometryGroup group, int vertexIndex, Vector2 uv0)
        {
            var context = TestMesh.Context();
            // Supplies a value for every attribute; those the group's dictionary does not place
            // are left out of the vertex.
            FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(group, context, vertexIndex, group.GetGeometry<Geometry>(context, 0, false), Position, Normal, Tangent, Color, uv0, Uvs[1], Uvs[2], Uvs[3]);
        }

        [Fact]
        public void LayoutPicksTheVertexTypeAndStoresEachAttributeWhereItSays()
        {
            var context = TestMesh.Context(o => o.GenerateNormals = true);
            var attributes = FlexibleVertexDataUtils.BuildVertexAttributesDictionary(context, out var floatCount, true, hasColor: true, hasUV1: true);

            // Offsets follow from the widths: position at 0 to 2, normal at 3 to 5, color at 6 to
            // 9, then TexCoord1 at 10 and 11, for 12 floats in all, which selects
            // FlexibleVertexData12.
            Assert.Equal(new Dictionary<VertexAttribute, int> { [VertexAttribute.Position] = 0, [VertexAttribute.Normal] = 3, [VertexAttribute.Color] = 6, [VertexAttribute.TexCoord1] = 10 }, attributes);
            Assert.Equal(12, floatCount);
            var group = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(attributes, floatCount);
            Assert.IsType<GeometryGroup<FlexibleVertexData12>>(group);
            group.Setup(context, 3, 1, 0);
            var geometry = group.GetGeometry<Geometry>(context, 0, false);
            FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(group, context, 0, geometry, new Vector3(0, 0, 0), color: Color, uv1: Uvs[1]);
            FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(group, context, 1, geometry, new Vector3(1, 0, 0), color: Color, uv1: Uvs[1]);
            FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(group, context, 2, geometry, new Vector3(0, 1, 0), color: Color, uv1: Uvs[1]);

            var mesh = group.GenerateMesh(context);

            Assert.Equal(new[] { VertexAttribute.Position, VertexAttribute.Normal, VertexAttribute.Color, VertexAttribute.TexCoord1 }, mesh.GetVertexAttributes().Select(descriptor => descriptor.attribute));
            Assert.Equal(new Vector3(1, 0, 0), group.VerticesStream.ElementAt(1));
            Assert.Equal(Color, Vertex(group, 1).GetColor(group));
            // The uv1 argument fills TexCoord1, the second UV channel, so it is read back with
            // GetUV2.
            Assert.Equal(Uvs[1], Vertex(group, 1).GetUV2(group));
        }

        [Fact]
        public void FloatCountWithoutAVertexTypeThrows()
        {
            var attributes = FlexibleVertexDataUtils.BuildVertexAttributesDictionary(TestMesh.Context(), out var floatCount, true, true, true, true, true, true, true, true, true);
            // Every attribute together fills 30 floats, the sum of the Sizes widths; 31 has no
            // vertex type, so building a group for it throws.
            Assert.Equal(30, floatCount);
            Assert.IsType<GeometryGroup<FlexibleVertexData30>>(FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(attributes, floatCount));
            Assert.ThrowsAny<Exception>(() => FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(new Dictionary<VertexAttribute, int>(), 31));
        }

        [Theory]
        [MemberData(nameof(FloatCounts), 1)]
        public void EveryVertexTypeStoresEachAttributeThatFitsItsSlots(int floatCount)
        {
            var context = TestMesh.Context();
            foreach (var (attribute, size) in Sizes)
            {
                // Tries each attribute alone at every offset where its whole width still lies
                // inside the vertex, e.g. a tangent in a 6-float vertex at offsets 0, 1 and 2.
                for (var offset = 0; offset + size <= floatCount; offset++)
                {
                    var attributes = new Dictionary<VertexAttribute, int> { [attribute] = offset };
                    if (attribute == VertexAttribute.BlendWeight)
                    {
                        attributes[VertexAttribute.BlendIndices] = offset + 4;
                    }
                    var group = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(attributes, floatCount);
                    group.Setup(context, 1, 1, 1);
                    // Four weights that sum to exactly 1 and are exact in binary; the expected
                    // tuple below holds them unchanged after LimitBoneWeights, so Equals can
                    // compare exactly.
                    group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 7, weight = 0.5f });
                    group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 8, weight = 0.25f });
                    group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 9, weight = 0.1875f });
                    group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 10, weight = 0.0625f });
                    group.LimitBoneWeights(context);
                    AddVertex(group, 0, Uvs[0]);
                    var vertex = Vertex(group, 0);
                    var boneWeight = vertex.GetBoneWeight(group);
                    object[] expected = { Position, Normal, Tangent, Color, Uvs[0], Uvs[1], Uvs[2], Uvs[3], (0.5f, 0.25f, 0.1875f, 0.0625f, 7, 8, 9, 10) };
                    object[] actual = { vertex.GetPosition(group), vertex.GetNormal(group), vertex.GetTangent(group), vertex.GetColor(group), vertex.GetUV1(group), vertex.GetUV2(group), vertex.GetUV3(group), vertex.GetUV4(group),
                        (boneWeight.weight0, boneWeight.weight1, boneWeight.weight2, boneWeight.weight3, boneWeight.boneIndex0, boneWeight.boneIndex1, boneWeight.boneIndex2, boneWeight.boneIndex3) };
                    // Only the entry of the attribute under test is compared; an attribute's
                    // position in Sizes is also its position in expected and actual.
                    var index = Array.FindIndex(Sizes, pair => pair.attribute == attribute);
                    Assert.True(expected[index].Equals(actual[index]), $"{attribute} at {offset}: {actual[index]}");
                }
            }
            // TexCoord0 needs two floats but starts at the last one, so writing it runs past the
            // vertex and adding must throw.
            var outside = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(new Dictionary<VertexAttribute, int> { [VertexAttribute.TexCoord0] = floatCount - 1 }, floatCount);
            outside.Setup(context, 1, 1, 0);
            Assert.ThrowsAny<Exception>(() => AddVertex(outside, 0, Uvs[0]));
        }

        [Theory]
        [MemberData(nameof(FloatCounts), 2)]
        public void MergingComparesEveryFloatOfTheVertex(int floatCount)
        {
            var context = TestMesh.Context(o => o.MergeVertices = true);
            // TexCoord0 fills the last two floats, so vertices that differ only there are told
            // apart only if equality and hashing reach the end of the vertex; counts start at 2 to
            // make room for it.
            var group = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(new Dictionary<VertexAttribute, int> { [VertexAttribute.TexCoord0] = floatCount - 2 }, floatCount);
            group.Setup(context, 3, 1, 0);
            AddVertex(group, 0, new Vector2(1, 2));
            AddVertex(group, 1, new Vector2(1, 2));
            AddVertex(group, 2, new Vector2(1, 3));

            // Dynamic binding calls the vertex type's own Equals, as the merging dictionary does.
            Assert.True(((dynamic)Vertex(group, 0)).Equals((dynamic)Vertex(group, 1)));
            Assert.Equal(Vertex(group, 0).GetHashCode(), Vertex(group, 1).GetHashCode());
            Assert.False(((dynamic)Vertex(group, 0)).Equals((dynamic)Vertex(group, 2)));
            var mesh = group.GenerateMesh(context);

            // The first two vertices merge into index 0, and the third, which differs in its UV's
            // second float, becomes index 1.
            Assert.Equal(2, mesh.vertexCount);
            Assert.Equal(new[] { 0, 0, 1 }, mesh.GetIndices(0));
        }
    }
}
