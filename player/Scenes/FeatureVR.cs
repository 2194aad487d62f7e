// Builders of FeatureVR's scene ("featurevr", 003_FeatureVR).
using UnityEngine;

namespace Player.Scenes
{
    public static class FeatureVR
    {
        public static void Register()
        {
            // The global:: prefix is needed because, inside this static class, the bare name
            // FeatureVR would resolve to the class itself.
            Engine.SceneBuilders["featurevr"] = () => new GameObject("FeatureVR").AddComponent<global::FeatureVR.FeatureVR>();
        }
    }
}
