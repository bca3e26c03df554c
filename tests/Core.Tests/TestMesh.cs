/*
 * Builds the fixtures the tests share. Context applies an optional callback to fresh options and
 * wraps them in a context. Group sets up a PositionNormalVertexData group named "test" from that
 * context. AddFace appends one face's vertices to a material's geometry in that group. Tests call
 * them in that order, then generate the mesh or limit weights.
 */
using System;
using TriLibCore;
using TriLibCore.Geometries;
using UnityEngine;

namespace Core.Tests
{
    /// <summary>Builds contexts and groups the way a loader joins them.</summary>
    internal static class TestMesh
    {
        public static AssetLoaderContext Context(Action<AssetLoaderOptions> configure = null)
        {
            var options = new AssetLoaderOptions();
            // A null callback leaves the options at their defaults.
            configure?.Invoke(options);
            return new AssetLoaderContext { Options = options };
        }

        public static GeometryGroup<PositionNormalVertexData> Group(AssetLoaderContext context, int bonesCapacity = 0)
        {
            var group = new GeometryGroup<PositionNormalVertexData> { Name = "test" };
            group.Setup(context, 4, 2, bonesCapacity);
            return group;
        }

        /// <summary>Adds one face to a material's geometry, numbering the original vertices from firstIndex.</summary>
        public static void AddFace(GeometryGroup<PositionNormalVertexData> group, AssetLoaderContext context, int materialIndex, int firstIndex, Vector3 normal, params Vector3[] positions)
        {
            // The flag is true only for a four-position face; triangles pass false.
            var geometry = group.GetGeometry<Geometry>(context, materialIndex, positions.Length == 4);
            for (var i = 0; i < positions.Length; i++)
            {
                // Callers pick firstIndex so that faces do not share indices; NormalTests gives
                // its second face 3, after the first face's 0 to 2.
                geometry.AddVertex(context, firstIndex + i, new PositionNormalVertexData(positions[i], normal));
            }
        }
    }
}
