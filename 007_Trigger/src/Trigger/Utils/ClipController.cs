using System;
using UnityEngine;

namespace Trigger.Utils
{
    /// <summary>
    /// Relays a character's animation events (ClipEvent_*) to whoever listens: sounds to play and
    /// effects to start or stop.
    /// </summary>
    public class ClipController : MonoBehaviour
    {
        public event Action<AudioClip> PlaySound = (AudioClip clip) => { };
        public event Action StartEffect = () => { };
        public event Action StopEffect = () => { };

        public void ClipEvent_PlaySound(AudioClip clip)
        {
            PlaySound(clip);
        }

        public void ClipEvent_StartEffect()
        {
            StartEffect();
        }

        public void ClipEvent_StopEffect()
        {
            StopEffect();
        }

        /// <summary>
        /// Plays the clip on this object's AudioSource, adding one when there is none.
        /// </summary>
        public void ClipEvent_PlayClipOnSelf(AudioClip clip)
        {
            var source = GetComponent<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
            source.clip = clip;
            source.Play();
        }
    }
}
