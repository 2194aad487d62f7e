using UnityEngine;

namespace Trigger.Utils
{
    /// <summary>
    /// Lights this character's materials from one moving point light: its position, colour and
    /// intensity go to every renderer under this object.
    /// </summary>
    public class LightmapController : MonoBehaviour
    {
        public void SetLight(Vector3 position, Color color, float intensity)
        {
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetVector("_LightPosition", position);
                renderer.material.SetColor("_LightColor", color);
                renderer.material.SetFloat("_LightIntensity", intensity);
            }
        }
    }
}
