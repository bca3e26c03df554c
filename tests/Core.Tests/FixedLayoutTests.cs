/*
 * Check meshes built from fixed vertex types. Vertices added to two material geometries come out
 * as one submesh per material with consecutive index ranges. The KeepQuads option decides whether
 * a four-vertex face gets its own quad geometry with Quads topology or is folded into the triangle
 * geometry.
 */
using System;
using TriLibCore.Geometries;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Core.Tests
{
    public class FixedLayoutTests
    {
        private static void AssertOneSubMeshPerMaterial<TVertexData>(Func<Vector3, TVertexData> vertex) where TVertexData : struct, IVertexData
        {
            var context = TestMesh.Context();
            var group = new GeometryGroup<TVertexData>();
            // Room for six vertices over two geometries; each geometry gets three, so the second
            // submesh starts at index 3 with three indices.
            group.Setup(context, 6, 2, 0);
            var first = group.GetGeometry<Geometry>(context, 0, false);
            first.AddVertex(context, 0, vertex(new Vector3(0, 0, 0)));
            first.AddVertex(context, 1, vertex(new Vector3(1, 0, 0)));
            first.AddVertex(context, 2, vertex(new Vector3(0, 1, 0)));
            var second = group.GetGeometry<Geometry>(context, 1, false);
            second.AddVertex(context, 3, vertex(new Vector3(1, 1, 0)));
            second.AddVertex(context, 4, vertex(new Vector3(2, 1, 0)));
            second.AddVertex(context, 5, vertex(new Vector3(1, 2, 0)));

            var mesh = group.GenerateMesh(context);

            Assert.Equal(6, mesh.vertexCount);
            Assert.Equal(2, mesh.subMeshCount);
            Assert.Equal(0, mesh.GetSubMesh(0).indexStart);
            Assert.Equal(3, mesh.GetSubMesh(1).indexStart);
            Assert.Equal(3, mesh.GetSubMesh(1).indexCount);
            Assert.Equal(new[] { 0, 1, 2 }, mesh.GetIndices(0));
            Assert.Equal(new[] { 3, 4, 5 }, mesh.GetIndices(1));
            // Comparing with the layout a default vertex reports ties the mesh's attribute
            // descriptors to the vertex type, not to the vertex values.
            Assert.Equal(vertex(default).GetLayout(group), mesh.GetVertexAttributes());
        }

        [Fact]
        public void VerticesOnTwoMaterialsGiveOneSubMeshEach()
        {
            AssertOneSubMeshPerMaterial(position => new PositionNormalVertexData(position, new Vector3(0, 0, 1)));
            AssertOneSubMeshPerMaterial(position => new PositionVertexData(position));
        }

        [Theory]
        [InlineData(true, MeshTopology.Quads)]
        [InlineData(false, MeshTopology.Triangles)]
        public void QuadsStayQuadsOnlyWhenKept(bool keepQuads, MeshTopology topology)
        {
            var context = TestMesh.Context(o => o.KeepQuads = keepQuads);
            var group = TestMesh.Group(context);
            var triangles = group.GetGeometry<Geometry>(context, 0, false);
            var quads = group.GetGeometry<Geometry>(context, 0, true);

            // Asking twice for a material's triangle geometry returns the same object; a quad
            // geometry is a separate object only when KeepQuads is on.
            Assert.Same(triangles, group.GetGeometry<Geometry>(context, 0, false));
            Assert.Equal(keepQuads, !ReferenceEquals(triangles, quads));
            TestMesh.AddFace(group, context, 0, 0, new Vector3(0, 0, 1), new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0));
            var mesh = group.GenerateMesh(context);
            // The last submesh is read so the check reaches the face's submesh whether or not a
            // separate quad geometry exists.
            Assert.Equal(topology, mesh.GetSubMesh(mesh.subMeshCount - 1).topology);
            Assert.Equal(new[] { 0, 1, 2, 3 }, mesh.GetIndices(mesh.subMeshCount - 1));
        }
    }
}
