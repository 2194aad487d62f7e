// Builders of the loader's scene ("Loader"), as the phone app's Unity project holds it.
using UnityEngine;
using ZallaNo;

namespace Player.Scenes
{
    public static class Loader
    {
        public static void Register()
        {
            // The scene is one CyteraLoader root with a LoadingIndicator child. The LoadingScreen
            // on the root gets a material built from the Unlit/Texture shader and takes the
            // child's transform as its indicator.
            Engine.SceneBuilders["Loader"] = () =>
            {
                GameObject loader = new GameObject("CyteraLoader");
                GameObject indicator = new GameObject("LoadingIndicator");
                // With worldPositionStays set to false, the indicator keeps the root's origin as
                // its local zero.
                indicator.transform.SetParent(loader.transform, false);
                loader.AddComponent<CyteraLoader>();
                LoadingScreen screen = loader.AddComponent<LoadingScreen>();
                screen.mat = new Material(Shader.Find("Unlit/Texture"));
                screen.loadingIndicator = indicator.transform;
            };
        }
    }
}
