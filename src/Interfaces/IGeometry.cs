using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace TriLibCore.Interfaces
{
    /// <summary>
    /// The faces of one material in a geometry group.
    /// </summary>
    public interface IGeometry : IDisposable
    {
        /// <summary>Gets or sets the original vertex indices.</summary>
        IList<int> OriginalVertexIndices { get; set; }
        /// <summary>Gets or sets the processed vertex indices.</summary>
        IList<int> VertexDataIndices { get; set; }
        /// <summary>Gets or sets the geometry group.</summary>
        IGeometryGroup GeometryGroup { get; set; }
        /// <summary>Gets or sets the material index.</summary>
        int MaterialIndex { get; set; }
        /// <summary>Gets or sets if this geometry is made of quads.</summary>
        bool IsQuad { get; set; }
        /// <summary>Gets or sets the geometry index.</summary>
        int Index { get; set; }
        /// <summary>Gets or sets the original geometry index.</summary>
        int OriginalIndex { get; set; }
        /// <summary>Gets the sub-mesh descriptor of this geometry.</summary>
        SubMeshDescriptor GetDescriptor(int indexStart);
    }
}
