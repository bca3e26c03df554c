using TriLibCore.General;

namespace TriLibCore
{
    /// <summary>
    /// The options a caller fills in to decide how meshes are built.
    /// </summary>
    public class AssetLoaderOptions
    {
        /// <summary>Loads the vertices as a point cloud, with no faces.</summary>
        public bool LoadPointClouds;
        /// <summary>Stores vertices and indices in native lists instead of managed lists.</summary>
        public bool CreateVerticesAsNativeLists;
        /// <summary>Swaps the first and second texture coordinate channels.</summary>
        public bool SwapUVs;
        /// <summary>Keeps quad faces as quads instead of triangles.</summary>
        public bool KeepQuads;
        /// <summary>Logs loading warnings.</summary>
        public bool ShowLoadingWarnings;
        /// <summary>Imports the blend shape normals and tangents.</summary>
        public bool ImportBlendShapeNormals;
        /// <summary>Calculates the blend shape normals and tangents.</summary>
        public bool CalculateBlendShapeNormals;
        /// <summary>Generates normals for meshes that have none.</summary>
        public bool GenerateNormals;
        /// <summary>Uses the engine's normal calculator instead of the library's.</summary>
        public bool UseUnityNativeNormalCalculator;
        /// <summary>Generates tangents.</summary>
        public bool GenerateTangents;
        /// <summary>Imports the model tangents.</summary>
        public bool ImportTangents;
        /// <summary>Optimizes the generated meshes.</summary>
        public bool OptimizeMeshes;
        /// <summary>Keeps the mesh data readable after it is generated.</summary>
        public bool ReadEnabled;
        /// <summary>Adds back faces to every face.</summary>
        public bool DoubleSidedMaterials;
        /// <summary>Merges equal vertices.</summary>
        public bool MergeVertices;
        /// <summary>The largest angle, in degrees, between faces whose generated normals are smoothed.</summary>
        public float SmoothingAngle;
        /// <summary>How materials with alpha are handled.</summary>
        public AlphaMaterialMode AlphaMaterialMode;
    }
}
