using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// One vertex of a geometry group. Each member takes the group, which may hold the attribute
    /// offsets the vertex reads and writes through.
    /// </summary>
    public interface IVertexData
    {
        void SetPosition(Vector3 value, IGeometryGroup geometryGroup);
        Vector3 GetPosition(IGeometryGroup geometryGroup);
        void SetNormal(Vector3 value, IGeometryGroup geometryGroup);
        Vector3 GetNormal(IGeometryGroup geometryGroup);
        void SetTangent(Vector4 value, IGeometryGroup geometryGroup);
        Vector4 GetTangent(IGeometryGroup geometryGroup);
        void SetColor(Color value, IGeometryGroup geometryGroup);
        Color GetColor(IGeometryGroup geometryGroup);
        void SetUV1(Vector2 value, IGeometryGroup geometryGroup);
        Vector2 GetUV1(IGeometryGroup geometryGroup);
        void SetUV2(Vector2 value, IGeometryGroup geometryGroup);
        Vector2 GetUV2(IGeometryGroup geometryGroup);
        void SetUV3(Vector2 value, IGeometryGroup geometryGroup);
        Vector2 GetUV3(IGeometryGroup geometryGroup);
        void SetUV4(Vector2 value, IGeometryGroup geometryGroup);
        Vector2 GetUV4(IGeometryGroup geometryGroup);
        void SetBoneWeight(BoneWeight value, IGeometryGroup geometryGroup);
        BoneWeight GetBoneWeight(IGeometryGroup geometryGroup);
        /// <summary>Gets whether the vertex takes its bone weight from the group.</summary>
        bool GetUsesBoneWeight(IGeometryGroup geometryGroup);
        /// <summary>Gets the vertex buffer layout.</summary>
        VertexAttributeDescriptor[] GetLayout(IGeometryGroup geometryGroup);
    }
}
