// Builders of the Trigger apps' launcher scenes (007_Trigger): each holds a SceneLauncher whose
// SceneNames is the app's scene; and the screen camera of the apps' scenes.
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

        /// <summary>The screen's own camera: orthographic, a unit a pixel (drags on the screen are measured through it).</summary>
        public static Camera UiCamera()
        {
            Camera camera = new GameObject("UICamera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = Screen.height / 2f;
            return camera;
        }
    }
}
