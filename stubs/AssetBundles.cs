// Stand-in for the engine's asset bundle loader: plain, there are no bundles to load. Initialize
// "initializes" at once and calls back.
using System;

namespace AssetBundles
{
    public class AssetBundleManager
    {
        public static void Initialize(Action onInitialized)
        {
            if (onInitialized != null)
            {
                onInitialized();
            }
        }
    }
}
