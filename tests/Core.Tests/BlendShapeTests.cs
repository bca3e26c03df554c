/*
 * Exercise how blend shape keys become frames of a generated mesh. Either a second copy of the
 * same square, built with one vertex lifted, is transferred into a key as per-original-vertex
 * deltas, or a key is filled by hand; GenerateMesh then spreads those deltas onto the mesh
 * vertices. The checks cover the key's own arrays, the frame deltas read back from the mesh, back
 * faces under double-sided materials, computed normal deltas and repeated names.
 */
using System.Collections.Generic;
using TriLibCore.Geometries;
using TriLibCore.Interfaces;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class BlendShapeTests
    {
        private static readonly Vector3 Up = new Vector3(0, 0, 1);

        /// <summary>Two triangles over four original vertices; the shape moves original vertex 2 by lift.</summary>
        private static GeometryGroup<PositionNormalVertexData> Square(TriLibCore.AssetLoaderContext context, Vector3 lift)
        {
            var group = TestMesh.Group(context);
            var positions = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0) + lift, new Vector3(0, 1, 0) };
            var geometry = group.GetGeometry<Geometry>(context, 0, false);
            // Each of the six mesh vertices is added under the original vertex index it stands on,
            // so original vertices 0 and 2 each appear twice.
            foreach (var corner in Corners)
            {
                geometry.AddVertex(context, corner, new PositionNormalVertexData(positions[corner], Up));
            }
            return group;
        }

        private static readonly int[] Corners = { 0, 1, 2, 0, 2, 3 };

        [Fact]
        public void TransferredDeltasBecomeAFrameOfTheMesh()
        {
            var context = TestMesh.Context();
            var group = Square(context, Vector3.zero);
            var key = new BlendShapeKey { Name = "Lift", FrameWeight = 100f };

            // The lifted copy is compared with group corner by corner; only original vertex 2
            // differs, by Up, which gives the Vertices and IndexMap asserted below.
            Square(context, Up).TransferToBlendShape(group, key, Corners);
            group.BlendShapeKeys = new List<IBlendShapeKey> { key };
            var mesh = group.GenerateMesh(context);

            Assert.Equal(new[] { Vector3.zero, Vector3.zero, Up, Vector3.zero }, key.Vertices);
            Assert.Equal(new Dictionary<int, int> { [0] = 0, [1] = 1, [2] = 2, [3] = 3 }, key.IndexMap);
            Assert.Equal("Lift", mesh.GetBlendShapeName(0));
            // The frame holds one delta per mesh vertex: with Corners {0,1,2,0,2,3}, mesh vertices
            // 2 and 4 both stand on original vertex 2 and take its Up delta.
            var deltas = new Vector3[6];
            mesh.GetBlendShapeFrameVertices(0, 0, deltas, null, null);
            Assert.Equal(new[] { Vector3.zero, Vector3.zero, Up, Vector3.zero, Up, Vector3.zero }, deltas);
        }

        [Fact]
        public void BackFacesShareTheDeltasOfTheirFrontFaces()
        {
            var context = TestMesh.Context(o => o.DoubleSidedMaterials = true);
            var group = Square(context, Vector3.zero);
            var key = new BlendShapeKey { Name = "Lift", FrameWeight = 100f };
            Square(context, Up).TransferToBlendShape(group, key, Corners);
            group.BlendShapeKeys = new List<IBlendShapeKey> { key };

            var mesh = group.GenerateMesh(context);

            // Double-sided output has twelve vertices, the back copies at 6 to 11 in the same
            // order as the front ones, so 6 + 2 repeats vertex 2's delta and 6 + 1 stays zero.
            var deltas = new Vector3[12];
            mesh.GetBlendShapeFrameVertices(0, 0, deltas, null, null);
            Assert.Equal(Up, deltas[2]);
            Assert.Equal(Up, deltas[6 + 2]);
            Assert.Equal(Vector3.zero, deltas[6 + 1]);
        }

        [Fact]
        public void CalculatedNormalsAreDeltasAgainstTheBaseNormals()
        {
            var context = TestMesh.Context(o => o.CalculateBlendShapeNormals = true);
            var group = Square(context, Vector3.zero);
            // Lowering vertex 2 to the floor's y = 1 edge tilts the first triangle onto the y = 0 plane.
            var key = new BlendShapeKey { Name = "Fold", FrameWeight = 100f, Vertices = new[] { Vector3.zero, Vector3.zero, new Vector3(0, -1, 1) }, IndexMap = new Dictionary<int, int> { [0] = 0, [1] = 1, [2] = 2 } };
            group.BlendShapeKeys = new List<IBlendShapeKey> { key };

            var mesh = group.GenerateMesh(context);

            // Vertex 1 belongs only to the first triangle, which now runs (0,0,0), (1,0,0),
            // (1,0,1) in the y = 0 plane with normal (0,-1,0); less the base normal Up this leaves
            // the delta (0,-1,-1).
            var normals = new Vector3[6];
            mesh.GetBlendShapeFrameVertices(0, 0, new Vector3[6], normals, new Vector3[6]);
            Assert.Equal(new Vector3(0, -1, -1), normals[1]);

            // Turning on ImportBlendShapeNormals alongside the calculated normals must not add or
            // drop a frame: the same key still gives one blend shape.
            context.Options.ImportBlendShapeNormals = true;
            var imported = Square(context, Vector3.zero);
            imported.BlendShapeKeys = new List<IBlendShapeKey> { key };
            Assert.Equal(1, imported.GenerateMesh(context).blendShapeCount);
        }

        [Fact]
        public void ARepeatedNameIsAddedWithASuffix()
        {
            var context = TestMesh.Context();
            var group = Square(context, Vector3.zero);
            var map = new Dictionary<int, int> { [0] = 0 };
            group.BlendShapeKeys = new List<IBlendShapeKey>
            {
                new BlendShapeKey { Name = "Smile", Vertices = new[] { Up }, IndexMap = map },
                new BlendShapeKey { Name = "Smile", Vertices = new[] { Up }, IndexMap = map }
            };

            var mesh = group.GenerateMesh(context);

            // Both keys survive; the second gets the suffix (0) rather than being merged with or
            // replacing the first.
            Assert.Equal(2, mesh.blendShapeCount);
            Assert.Equal("Smile(0)", mesh.GetBlendShapeName(1));
        }
    }
}
