/*
 * Stores one blend shape key in settable auto-properties with no validation. The lists and index
 * map start null until something assigns them.
 */
using System.Collections.Generic;
using TriLibCore.Interfaces;
using UnityEngine;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// A blend shape key a caller fills in.
    /// </summary>
    public class BlendShapeKey : IBlendShapeKey
    {
        public string Name { get; set; }
        public float FrameWeight { get; set; }
        public IList<Vector3> Vertices { get; set; }
        public IList<Vector3> Normals { get; set; }
        public IList<Vector3> Tangents { get; set; }
        public IDictionary<int, int> IndexMap { get; set; }
    }
}
