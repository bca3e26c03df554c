/*
 * Checks that LimitBoneWeights keeps the four heaviest bone influences of a vertex and rescales
 * them to sum to one, and that an all-zero set is left untouched. The first test drives the full
 * path for both settings of CreateVerticesAsNativeLists: it builds the attribute layout and group,
 * adds weights, limits them, builds the vertex, then reads the weight back from the vertex data.
 */
using TriLibCore.Geometries;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class SkinningTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheFourStrongestWeightsAreKeptScaledAndCarriedByTheVertex(bool nativeLists)
        {
            var context = TestMesh.Context(o => o.CreateVerticesAsNativeLists = nativeLists);
            // floatCount is set by this call and sizes the vertex layout that the next call
            // builds.
            var attributes = FlexibleVertexDataUtils.BuildVertexAttributesDictionary(context, out var floatCount, true, hasBoneWeight: true);
            var group = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(attributes, floatCount);
            // The last argument is the bone capacity, which matches the five weights added below.
            group.Setup(context, 1, 1, 5);
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 1, weight = 0.04f });
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 2, weight = 0.5f });
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 3, weight = 0.06f });
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 4, weight = 0.3f });
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 5, weight = 0.1f });

            // Weights 0.5, 0.3, 0.1 and 0.06 survive and 0.04 is dropped. Each survivor is divided
            // by their sum of 0.96, so 0.5 becomes about 0.5208 and the four add to 1.
            group.LimitBoneWeights(context);
            FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(group, context, 0, group.GetGeometry<Geometry>(context, 0, false), Vector3.zero);

            // The cast relies on the builder having produced FlexibleVertexData11 storage for this
            // attribute set.
            var boneWeight = ((GeometryGroup<FlexibleVertexData11>)group).VerticesData[0].GetBoneWeight(group);
            // The expected slots run heaviest first: bone 2 (0.5), 4 (0.3), 5 (0.1), 3 (0.06).
            Assert.Equal(new[] { 2, 4, 5, 3 }, new[] { boneWeight.boneIndex0, boneWeight.boneIndex1, boneWeight.boneIndex2, boneWeight.boneIndex3 });
            Assert.Equal(0.5f / 0.96f, boneWeight.weight0, 5);
            Assert.Equal(0.06f / 0.96f, boneWeight.weight3, 5);
            Assert.Equal(1f, boneWeight.weight0 + boneWeight.weight1 + boneWeight.weight2 + boneWeight.weight3, 5);
        }

        [Fact]
        public void WeightsWithAZeroTotalAreLeftUnscaled()
        {
            var context = TestMesh.Context();
            var group = TestMesh.Group(context, 1);
            // The only weight is zero, so the total is zero; no division happens, and the bone
            // index and weight stay as given.
            group.AddBoneWeight(0, new BoneWeight1 { boneIndex = 3, weight = 0f });

            group.LimitBoneWeights(context);

            Assert.Equal(3, group.ProcessedBoneWeights[0].boneIndex0);
            Assert.Equal(0f, group.ProcessedBoneWeights[0].weight0);
        }
    }
}
