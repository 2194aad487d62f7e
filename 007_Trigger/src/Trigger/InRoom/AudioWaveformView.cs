using UnityEngine;
using UnityEngine.UI;

namespace Trigger.InRoom
{
    public class AudioWaveformView : MonoBehaviour
    {
        public AudioSource voiceoverSource;

        public Image[] AudioBars;
        
        // Public properties of the waveform,
        // control its overall look and feel.
        public float MaxAmplitude;
        public float MinAmplitude;
        public float Period;
        public float Speed;
        public float ActivateDuration;

        // Flag the enables / disables
        // mirroing.
        public bool Mirror;

        float _currOffset;
        float _currMaxAmplitude;
        void Update() {
          
            bool isPlaying = voiceoverSource.isPlaying;

            if(isPlaying) {
                // With ActivateDuration at zero, 1/0 gives infinity and the amplitude snaps
                // straight to the clamp limit.
                _currMaxAmplitude += Time.deltaTime *(1/ ActivateDuration) * (MaxAmplitude - MinAmplitude);
                _currMaxAmplitude = Mathf.Clamp(_currMaxAmplitude, MinAmplitude, MaxAmplitude);
            }
            else {
                _currMaxAmplitude -= Time.deltaTime * (1 / ActivateDuration) * (MaxAmplitude - MinAmplitude);
                // Only the lower bound applies while fading out; the value cannot rise here.
                _currMaxAmplitude = Mathf.Max(_currMaxAmplitude, MinAmplitude);
            }

            // Iterate over our bars.
            for (int i = 0; i < AudioBars.Length; ++i)
            {
                float t = i;

                // If mirorring is enabled,
                // we mirror the grid horizontally.
                if (Mirror)
                {
                    // Centres the index so bars mirror around the middle. For 5 bars, i = 0..4
                    // gives t = 2,1,0,1,2.
                    t -= (AudioBars.Length-1) / 2.0f;
                    t = Mathf.Abs(t);
                }

                // Add the offset to the grid
                // so that we can make the waveform
                // move along the grid.
                t += _currOffset;

                // Update the Y component of our
                // bar, based on the offseted and mirroed position. 
                Vector2 size = AudioBars[i].rectTransform.sizeDelta;
                size.y = EvaluateWaveform(t);
                AudioBars[i].rectTransform.sizeDelta = size;
            }

            // Update our offset value to
            // make the waveform flow.
            _currOffset += Speed * Time.deltaTime;
        }

        /// <summary>
        /// Evaluates the current 'waveform' system.
        /// </summary>
        /// <returns>The waveform.</returns>
        /// <param name="t">The position in the grid that is being evaluated.</param>
        float EvaluateWaveform(float t)
        {
            // Use a PerlinNoise function to create a smooth transition in the spectrum
            float amplitude = Mathf.PerlinNoise(t * Period, t * 1.61f);
            
            // Scale the value and cap it to make sure it fits it's container
            amplitude = MinAmplitude + (amplitude * (_currMaxAmplitude - MinAmplitude));
            // PerlinNoise can return slightly outside 0..1, so the result is clamped to the
            // current amplitude range.
            amplitude = Mathf.Clamp(amplitude, MinAmplitude, _currMaxAmplitude);

            // Return the evaluated y position.
            return amplitude;
        }
    }
}
