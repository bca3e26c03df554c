using TriLibCore.General;
using UnityEngine;
namespace TriLibCore.Mappers
{
    /// <summary>
    /// An abstract animator controller mapper used by TriLib to import an animator controller.
    /// </summary>
    public abstract class AnimatorControllerMapper : ScriptableObject
    {
        /// <summary>
        /// The method called to map an animator controller.
        /// </summary>
        /// <param name="assetLoaderContext">The current <see cref="AssetLoaderContext"/>.</param>
        /// <param name="source">The source <see cref="AnimationClip"/>.</param>
        public abstract void Map(AssetLoaderContext assetLoaderContext, AnimationClip source);
    }
}
