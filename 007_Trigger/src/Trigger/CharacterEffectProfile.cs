/*
 * Stores per-character effect settings as a ScriptableObject asset, edited in the Inspector under
 * the Hologram, Bloom and Back Glow headers. Pass counts are whole numbers and strengths are
 * floats, and no range is enforced on any of them here.
 */
using UnityEngine;

namespace Trigger
{
    /// <summary>
    /// Per-character settings for the world camera's hologram, bloom and back-glow passes.
    /// </summary>
    public class CharacterEffectProfile : ScriptableObject
    {
        [Header("Hologram")]
        public bool DoHologram;
        public float DistortionScale;
        public float DistortionFrequency;

        [Header("Bloom")]
        public int BloomPasses;
        public float BloomThreshold;
        public float BloomSpread;
        public float BloomIntensity;

        [Header("Back Glow")]
        public int BackGlowPasses;
        public float BackGlowSpread;
        public float BackGlowIntensity;
        public float BackGlowOpacity;
        public Color BackGlowColor;
        public Color LightsaberColor;
        public bool OnlyGlowSabers;
    }
}
