using System.IO;
using UnityEngine;
namespace TriLibCore.Mappers
{
    /// <summary>
    /// An abstract external data mapper used by TriLib to access resources present on external files.
    /// </summary>
    public abstract class ExternalDataMapper : ScriptableObject
    {
        /// <summary>
        /// The method called to access a <see cref="Stream"/>.
        /// </summary>
        /// <param name="assetLoaderContext">The current <see cref="AssetLoaderContext"/>.</param>
        /// <param name="originalFilename">The data original filename.</param>
        /// <param name="finalPath">The final path of this resource.</param>
        /// <returns>The data <see cref="Stream"/>.</returns>
        public abstract Stream Map(AssetLoaderContext assetLoaderContext, string originalFilename, out string finalPath);
    }
}
