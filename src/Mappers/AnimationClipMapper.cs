using UnityEngine;
namespace TriLibCore.Mappers
{
    /// <summary>
    /// An animation mapper used by TriLib to import a set of Animation Clips.
    /// </summary>
    public class AnimationClipMapper : ScriptableObject
    {
        /// <summary>
        /// The method called to map a <see cref="AnimationClip"/> array.
        /// </summary>
        /// <param name="assetLoaderContext">The current <see cref="AssetLoaderContext"/>.</param>
        /// <param name="sourceAnimationClips">The target <see cref="AnimationClip"/> array.</param>
        public virtual AnimationClip[] MapArray(AssetLoaderContext assetLoaderContext, AnimationClip[] sourceAnimationClips)
        {
            // By default the clips pass through unchanged. Subclasses override this to return a
            // filtered, reordered or replaced array.
            return sourceAnimationClips;
        }
    }
}
