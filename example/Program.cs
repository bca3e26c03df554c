/*
 * Builds a small mesh through the library from a console entry point and prints the result. The
 * geometry is a six-vertex floor and wall. A local builder fills one flexible geometry group with
 * the corners, then fills a second group from shifted positions and turns it into a blend shape of
 * the first. Both groups come from that same builder, so they share one attribute layout, float
 * count, context and corner order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TriLibCore;
using TriLibCore.Geometries;
using TriLibCore.Interfaces;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the host's part: builds a small two-material mesh with a blend shape through the
    /// library and prints the mesh it generates.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var context = new AssetLoaderContext
            {
                Options = new AssetLoaderOptions { GenerateNormals = true, KeepQuads = true, SmoothingAngle = 60f }
            };
            // Position, normal (reserved for the generated normals) and UV0.
            var vertexAttributes = FlexibleVertexDataUtils.BuildVertexAttributesDictionary(context, out var floatCount, true, hasUV0: true);
            // A floor square of two triangles on material 0 and a wall quad on material 1.
            var positions = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 1), new Vector3(1, 0, 1) };
            // Ten corners index into positions: the first six form two triangles, the last four
            // one quad, and the builder splits them at index 6.
            var corners = new[] { 0, 1, 2, 0, 2, 3, 1, 2, 4, 5 };

            IGeometryGroup BuildGroup(Vector3[] sourcePositions)
            {
                var geometryGroup = FlexibleVertexDataUtils.BuildFlexibleGeometryGroup(vertexAttributes, floatCount);
                geometryGroup.Setup(context, corners.Length, 2, 0);
                for (var i = 0; i < corners.Length; i++)
                {
                    var isQuad = i >= 6;
                    var geometry = geometryGroup.GetGeometry<Geometry>(context, isQuad ? 1 : 0, isQuad);
                    var position = sourcePositions[corners[i]];
                    // UV0 is the position's x and y, so corner (1,1,0) gets UV (1,1). The vertex
                    // index passed is the source position index, so corner 2, used three times,
                    // passes index 2 each time.
                    FlexibleVertexDataUtils.BuildAndAddFlexibleVertexData(geometryGroup, context, corners[i], geometry, position, uv0: new Vector2(position.x, position.y));
                }
                return geometryGroup;
            }

            var group = BuildGroup(positions);
            group.Name = "Example";
            // The blend shape raises the top of the wall.
            var raised = positions.Select(position => position.z > 0 ? position + new Vector3(0, 0, 0.5f) : position).ToArray();
            var blendShapeKey = new BlendShapeKey { Name = "TallerWall", FrameWeight = 100f };
            // The shifted group is built in the same corner order and handed the same corners
            // array as the base group.
            BuildGroup(raised).TransferToBlendShape(group, blendShapeKey, corners);
            group.BlendShapeKeys = new List<IBlendShapeKey> { blendShapeKey };

            var mesh = group.GenerateMesh(context);

            Console.WriteLine($"Mesh [{mesh.name}]: {mesh.vertexCount} vertices, {mesh.subMeshCount} sub-meshes");
            for (var i = 0; i < mesh.subMeshCount; i++)
            {
                var subMesh = mesh.GetSubMesh(i);
                Console.WriteLine($"Sub-mesh {i}: {subMesh.topology}, start {subMesh.indexStart}, count {subMesh.indexCount}, indices {string.Join(" ", mesh.GetIndices(i))}");
            }
            // Normals are read by the same running index as positions, so the normals stream needs
            // at least as many entries as the vertices stream.
            var normals = group.NormalsStream.ToArray();
            var vertexIndex = 0;
            foreach (var position in group.VerticesStream)
            {
                Console.WriteLine($"Vertex {vertexIndex}: position {position}, normal {normals[vertexIndex++]}");
            }
            for (var i = 0; i < mesh.blendShapeCount; i++)
            {
                Console.WriteLine($"Blend shape {i}: {mesh.GetBlendShapeName(i)}");
            }
        }
    }
}
