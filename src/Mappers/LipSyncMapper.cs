using TriLibCore.General;
using TriLibCore.Interfaces;
using UnityEngine;
namespace TriLibCore.Mappers
{
    /// <summary>
    /// A lip-sync mapper used by TriLib to import lip sync data.
    /// </summary>
    public class LipSyncMapper : ScriptableObject
    {
        /// <summary>
        /// Count of visemes TriLib can map.
        /// </summary>
        public const int VisemeCount = 14;
        /// <summary>
        /// Maps every <see cref="LipSyncViseme"/> to a blend shape index.
        /// </summary>
        /// <param name="assetLoaderContext">The current asset loader context.</param>
        /// <param name="geometryGroup">The target geometry group for this mapping.</param>
        /// <param name="output">The mapped blend shape indices, one per <see cref="LipSyncViseme"/>.</param>
        /// <returns>A value indicating if any viseme is mapped or not.</returns>
        public virtual bool Map(AssetLoaderContext assetLoaderContext, IGeometryGroup geometryGroup, out int[] output)
        {
            // With no blend shape keys the output is null rather than an array of -1, so callers
            // must check the return value before indexing it.
            if (geometryGroup.BlendShapeKeys == null)
            {
                output = null;
                return false;
            }
            var isMapped = false;
            // One slot per viseme, indexed by the LipSyncViseme value cast to int, from 0 to 13.
            output = new int[VisemeCount];
            for (var i = 0; i < VisemeCount; i++)
            {
                var mappedIndex = MapViseme(assetLoaderContext, (LipSyncViseme)i, geometryGroup);
                if (mappedIndex > -1)
                {
                    output[i] = mappedIndex;
                    isMapped = true;
                }
                else
                {
                    // -1 marks an unmapped viseme so that a real blend shape index of 0 stays
                    // distinct.
                    output[i] = -1;
                }
            }
            // True if at least one viseme mapped. An output of all -1 gives false.
            return isMapped;
        }
        /// <summary>
        /// Maps a <see cref="LipSyncViseme"/> to a blend shape index.
        /// </summary>
        /// <param name="assetLoaderContext">The current asset loader context.</param>
        /// <param name="viseme">The target <see cref="LipSyncViseme"/>.</param>
        /// <param name="geometryGroup">The target geometry group for this mapping.</param>
        /// <returns>The mapped blend shape index or -1 if it wasn't mapped.</returns>
        protected virtual int MapViseme(AssetLoaderContext assetLoaderContext, LipSyncViseme viseme, IGeometryGroup geometryGroup)
        {
            // The base maps nothing, so without an override Map always returns false.
            return -1;
        }
    }
}
