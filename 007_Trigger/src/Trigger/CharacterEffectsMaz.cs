/*
 * Switches a lens renderer's _Color between clearColor and glowingColor when ClipController raises
 * StartEffect or StopEffect, starting with clearColor.
 */
using UnityEngine;
using Trigger.Utils;

namespace Trigger
{
    /// <summary>
    /// Lens glow
    /// </summary>
    public class CharacterEffectsMaz : MonoBehaviour
    {
        public Color clearColor;
        public Color glowingColor;
        public Renderer lens;

        protected void Awake()
        {
            ClipController controller = gameObject.GetComponent<ClipController>();
            controller.StartEffect += StartEffect;
            controller.StopEffect += StopEffect;
            // Starts by being off
            StopEffect();
        }

        void StartEffect()
        {
            // Writes to sharedMaterial, so every renderer using that material changes colour too.
            lens.sharedMaterial.SetColor("_Color", glowingColor);
        }
        void StopEffect()
        {
            lens.sharedMaterial.SetColor("_Color", clearColor);
        }
    }
}
