using System.Threading;

namespace TriLibCore
{
    /// <summary>
    /// Holds what one model load shares: its options and its cancellation token.
    /// </summary>
    public class AssetLoaderContext
    {
        /// <summary>
        /// The options used to load the model.
        /// </summary>
        public AssetLoaderOptions Options;

        /// <summary>
        /// The token that cancels the load.
        /// </summary>
        public CancellationToken CancellationToken;
    }
}
