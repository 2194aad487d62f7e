// Stand-in for UnityEngine.Caching (Unity engine): the asset bundle cache. Bundles open straight from their
// folders here, so there is nothing cached to clean.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool CleanCache() { return true; }
    }
}
