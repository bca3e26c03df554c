/*
 * Check how import options change GenerateMesh output for small hand-built faces: double-sided
 * back faces, vertex merging, pivot shifts, point clouds, native versus plain vertex lists and
 * swapped UV channels. Two of the tests run twice, once with CreateVerticesAsNativeLists, to show
 * that both storage paths give the same result.
 */
using System.Linq;
using TriLibCore.Geometries;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class MeshOptionTests
    {
        private static readonly Vector3 Up = new Vector3(0, 0, 1);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DoubleSidedAddsReversedBackFacesWithNegatedNormals(bool nativeLists)
        {
            var context = TestMesh.Context(o =>
            {
                o.DoubleSidedMaterials = true;
                o.KeepQuads = true;
                o.CreateVerticesAsNativeLists = nativeLists;
            });
            var group = TestMesh.Group(context);
            TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            TestMesh.AddFace(group, context, 1, 3, Up, new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 1, 1), new Vector3(0, 1, 1));

            var mesh = group.GenerateMesh(context);

            // A triangle plus a quad is 7 vertices; the back copies add 7 more at 7 to 13, and the
            // two back submeshes come after the two front ones.
            Assert.Equal(14, mesh.vertexCount);
            // Back faces list their copies in reverse order: front triangle 0,1,2 becomes 9,8,7,
            // i.e. 7 + 2, 7 + 1, 7 + 0, which flips the winding.
            Assert.Equal(new[] { 9, 8, 7 }, mesh.GetIndices(2));
            Assert.Equal(new[] { 13, 12, 11, 10 }, mesh.GetIndices(3));
            // The back copies' normals are the negated front normals, in the same vertex order.
            Assert.Equal(Enumerable.Repeat(Up, 7).Concat(Enumerable.Repeat(-Up, 7)), group.NormalsStream);

            var fromMaterialOne = TestMesh.Group(context);
            TestMesh.AddFace(fromMaterialOne, context, 1, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            TestMesh.AddFace(fromMaterialOne, context, 2, 3, Up, new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(0, 1, 1));
            // Materials 1 and 2 still give four submeshes, so the count follows the materials used
            // rather than the highest material index.
            Assert.Equal(4, fromMaterialOne.GenerateMesh(context).subMeshCount);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MergeVerticesKeepsOnlyTheUniqueVertices(bool nativeLists)
        {
            var context = TestMesh.Context(o =>
            {
                o.MergeVertices = true;
                o.CreateVerticesAsNativeLists = nativeLists;
            });
            var group = TestMesh.Group(context);
            TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            TestMesh.AddFace(group, context, 0, 3, Up, new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0));

            var mesh = group.GenerateMesh(context);

            // The six added vertices share (1,0,0) and (0,1,0), which leaves four unique ones; the
            // new (1,1,0) takes index 3 and the shared corners reuse 1 and 2.
            Assert.Equal(4, mesh.vertexCount);
            // The group's own vertex store is reduced too, not only the mesh.
            Assert.Equal(4, group.VerticesDataCount);
            Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.GetIndices(0));
            Assert.Equal(new Vector3(1, 1, 0), group.VerticesStream.ElementAt(3));
        }

        [Fact]
        public void PivotShiftsEveryPosition()
        {
            var context = TestMesh.Context();
            var group = TestMesh.Group(context);
            group.Pivot = new Vector3(0, 1, 0);
            TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 1, 0));

            group.GenerateMesh(context);

            // The pivot is added to each position: (2,0,0) plus (0,1,0) gives (2,1,0).
            Assert.Equal(new[] { new Vector3(0, 1, 0), new Vector3(2, 1, 0), new Vector3(0, 2, 0) }, group.VerticesStream.ToArray());
        }

        [Fact]
        public void PointCloudsKeepTheVerticesAndNoIndices()
        {
            var context = TestMesh.Context(o => o.LoadPointClouds = true);
            var group = TestMesh.Group(context);
            TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));

            var mesh = group.GenerateMesh(context);

            Assert.Equal(3, mesh.vertexCount);
            // The triangle's three vertices survive as points, while the face's indices are
            // dropped.
            Assert.Empty(mesh.GetIndices(0));
        }

        [Fact]
        public void NativeListsGiveTheSameMeshAsPlainLists()
        {
            Mesh Generate(bool nativeLists)
            {
                var context = TestMesh.Context(o =>
                {
                    o.KeepQuads = true;
                    o.CreateVerticesAsNativeLists = nativeLists;
                });
                var group = TestMesh.Group(context);
                TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
                TestMesh.AddFace(group, context, 1, 3, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0));
                return group.GenerateMesh(context);
            }

            var plain = Generate(false);
            var native = Generate(true);

            Assert.Equal(plain.vertexCount, native.vertexCount);
            Assert.Equal(plain.subMeshCount, native.subMeshCount);
            for (var i = 0; i < plain.subMeshCount; i++)
            {
                // Submesh descriptors and indices must match one by one, so native lists change
                // only the storage, not the layout.
                Assert.Equal(plain.GetSubMesh(i), native.GetSubMesh(i));
                Assert.Equal(plain.GetIndices(i), native.GetIndices(i));
            }
        }

        [Fact]
        public void SwapUVsExchangesTheFirstTwoChannels()
        {
            var context = TestMesh.Context(o => o.SwapUVs = true);
            var group = new GeometryGroup<PositionNormalColorUV1UV2VertexData>();
            group.Setup(context, 1, 1, 0);

            group.GetGeometry<Geometry>(context, 0, false).AddVertex(context, 0, new PositionNormalColorUV1UV2VertexData(Vector3.zero, Up, uv1: new Vector2(1, 2), uv2: new Vector2(3, 4)));

            // No mesh is generated, so the swap already happens when the vertex is added: uv1
            // (1,2) reads back as UV2 and uv2 (3,4) as UV1.
            Assert.Equal(new Vector2(3, 4), group.VerticesData[0].GetUV1(group));
            Assert.Equal(new Vector2(1, 2), group.VerticesData[0].GetUV2(group));
        }
    }
}
