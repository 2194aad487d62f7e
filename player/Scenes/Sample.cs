// Builders of the sample feature's scene ("sample", 004_SampleAppLib).
using SampleAppLib;
using UnityEngine;

namespace Player.Scenes
{
    public static class Sample
    {
        public static void Register()
        {
            // The "sample" builder creates three root objects: SampleFeature, SampleAppButton, and
            // a cube renamed SampleCube with SampleAppCube attached.
            Engine.SceneBuilders["sample"] = () =>
            {
                new GameObject("SampleFeature").AddComponent<SampleFeature>();
                new GameObject("SampleButton").AddComponent<SampleAppButton>();
                // CreatePrimitive gives the cube its mesh, renderer and box collider.
                GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                cube.name = "SampleCube";
                cube.AddComponent<SampleAppCube>();
            };
        }
    }
}
