// Builders of the Trigger apps' launcher scenes (007_Trigger): each holds a SceneLauncher whose
// SceneNames is the app's scene.
using Trigger;
using UnityEngine;

namespace Player.Scenes
{
    public static class TriggerApps
    {
        public static void Register()
        {
            foreach (string app in new[] { "photobooth", "solvibex", "exploretheforce", "dalradex" })
            {
                string scene = app;
                Engine.SceneBuilders[app + "_launcher"] = () =>
                {
                    new GameObject("SceneLauncher").AddComponent<SceneLauncher>().SceneNames = new[] { scene };
                };
            }
        }
    }
}
