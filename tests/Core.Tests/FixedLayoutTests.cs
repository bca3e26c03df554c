using TriLibCore;
using TriLibCore.Geometries;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Core.Tests
{
    public class FixedLayoutTests
    {
        [Fact]
        public void VerticesOnTwoMaterialsGiveOneSubMeshEach()
        {
            var context = new AssetLoaderContext { Options = new AssetLoaderOptions() };
            var group = new GeometryGroup<PositionNormalVertexData>();
            group.Setup(context, 8, 2, 0);
            var normal = new Vector3(0, 0, 1);
            var first = group.GetGeometry<Geometry>(context, 0, false);
            first.AddVertex(context, 0, new PositionNormalVertexData(new Vector3(0, 0, 0), normal));
            first.AddVertex(context, 1, new PositionNormalVertexData(new Vector3(1, 0, 0), normal));
            first.AddVertex(context, 2, new PositionNormalVertexData(new Vector3(0, 1, 0), normal));
            var second = group.GetGeometry<Geometry>(context, 1, false);
            second.AddVertex(context, 3, new PositionNormalVertexData(new Vector3(1, 1, 0), normal));
            second.AddVertex(context, 4, new PositionNormalVertexData(new Vector3(2, 1, 0), normal));
            second.AddVertex(context, 5, new PositionNormalVertexData(new Vector3(1, 2, 0), normal));

            var mesh = group.GenerateMesh(context);

            Assert.Equal(6, mesh.vertexCount);
            Assert.Equal(2, mesh.subMeshCount);
            Assert.Equal(0, mesh.GetSubMesh(0).indexStart);
            Assert.Equal(3, mesh.GetSubMesh(1).indexStart);
            Assert.Equal(MeshTopology.Triangles, mesh.GetSubMesh(1).topology);
            Assert.Equal(new[] { 0, 1, 2 }, mesh.GetIndices(0));
            Assert.Equal(new[] { 3, 4, 5 }, mesh.GetIndices(1));
        }
    }
}
