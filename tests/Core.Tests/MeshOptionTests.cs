using System.Linq;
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
                o.CreateVerticesAsNativeLists = nativeLists;
            });
            var group = TestMesh.Group(context);
            TestMesh.AddFace(group, context, 0, 0, Up, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));

            var mesh = group.GenerateMesh(context);

            Assert.Equal(6, mesh.vertexCount);
            Assert.Equal(new[] { 5, 4, 3 }, mesh.GetIndices(1));
            Assert.Equal(new[] { Up, Up, Up, -Up, -Up, -Up }, group.NormalsStream.ToArray());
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

            Assert.Equal(4, mesh.vertexCount);
            Assert.Equal(4, group.VerticesDataCount);
            Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.GetIndices(0));
            Assert.Equal(new Vector3(1, 1, 0), group.VerticesStream.ElementAt(3));
        }
    }
}
