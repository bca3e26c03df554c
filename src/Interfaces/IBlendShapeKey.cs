using System.Collections.Generic;
using UnityEngine;

namespace TriLibCore.Interfaces
{
    /// <summary>
    /// A blend shape: its name, frame weight and per-vertex deltas.
    /// </summary>
    public interface IBlendShapeKey
    {
        /// <summary>Gets the blend shape name.</summary>
        string Name { get; }
        /// <summary>Gets the frame weight.</summary>
        float FrameWeight { get; }
        /// <summary>Gets or sets the position deltas.</summary>
        IList<Vector3> Vertices { get; set; }
        /// <summary>Gets the normal deltas.</summary>
        IList<Vector3> Normals { get; }
        /// <summary>Gets the tangent deltas.</summary>
        IList<Vector3> Tangents { get; }
        /// <summary>Gets or sets the map from original vertex index to delta index.</summary>
        IDictionary<int, int> IndexMap { get; set; }
    }
}
