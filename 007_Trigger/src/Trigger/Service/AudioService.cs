/*
 * Plays sound effects either as fire-and-forget clips through AudioSource.PlayClipAtPoint or as
 * tracked clips through PlaySound, which gives each clip its own GameObject so StopSound can later
 * find and destroy it by clip name. Glitch sounds come from an endless iterator built in
 * InitService, so PlayGlitch works only after InitService has run. On Android the shutter sound is
 * handed to NativeShare instead of a clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Service
{
    public class AudioService : Service<AudioService>
    {
        public AudioClip ClickSound;
        public AudioClip DetectSound;
        public AudioClip RevealSound;
        public AudioClip ShutterSound;
        public AudioClip HologramRevealSound;
        public AudioClip HologramHideSound;
        public AudioClip TransmittingSound;
        public AudioClip[] GlitchSounds;

        /// <summary>
        /// Readable only by this class and its subclasses; when true, PlayClick plays nothing.
        /// </summary>
        public bool MuteClick { protected get; set; }

        /// <summary>
        /// Endless glitch-clip sequence created by InitService and advanced by one clip on each
        /// PlayGlitch call.
        /// </summary>
        IEnumerator<AudioClip> _randomTraverse;
        /// <summary>
        /// Sources started by PlaySound and not yet stopped; StopSound finds them by name, which
        /// PlaySound sets to the clip name.
        /// </summary>
        List<AudioSource> _playing = new List<AudioSource>();

        protected override void InitService()
        {
            _randomTraverse = RandomTraversal(GlitchSounds, 7);
        }

        public void PlaySound(AudioClip audioClip, bool loop)
        {
            GameObject go = new GameObject(audioClip.name);
            AudioSource audioSource = go.AddComponent<AudioSource>();
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            audioSource.name = audioClip.name;
            audioSource.Play();
            _playing.Add(audioSource);

            // Looping clips stay in _playing until StopSound is called; one-shot clips are stopped
            // and their GameObject destroyed after the clip's length in seconds.
            if (!loop)
            {
                StartCoroutine(WaitToStop(audioClip.name, audioClip.length));
            }
        }

        IEnumerator WaitToStop(string clipName, float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            StopSound(clipName);
        }

        public void StopSound(AudioClip audioClip)
        {
            StopSound(audioClip.name);
        }

        public void StopSound(string clipName)
        {
            Debug.Log(clipName);
            // Only the first source with that name is removed, so if one clip was started twice
            // each StopSound call ends one copy; an unknown name does nothing.
            var audioSource = _playing.Find(clip => clip.name == clipName);
            if (audioSource != null)
            {
                _playing.Remove(audioSource);
                audioSource.Stop();
                Destroy(audioSource.gameObject);
            }
        }

        public void PlayClick()
        {
            if (!MuteClick)
                AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
        }

        public void PlayDetect()
        {
            AudioSource.PlayClipAtPoint(DetectSound, Vector3.zero);
        }

        public void PlayReveal()
        {
            AudioSource.PlayClipAtPoint(RevealSound, Vector3.zero);
        }

        public void PlayShutter()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Native.NativeShare.PlayShutterSound();
            }
            else
            {
                AudioSource.PlayClipAtPoint(ShutterSound, Vector3.zero);
            }
        }

        public void PlayHologramReveal()
        {
            AudioSource.PlayClipAtPoint(HologramRevealSound, Vector3.zero);
        }

        public void PlayHologramHide()
        {
            AudioSource.PlayClipAtPoint(HologramHideSound, Vector3.zero);
        }

        public void PlayTransmitting()
        {
            AudioSource.PlayClipAtPoint(TransmittingSound, Vector3.zero);
        }

        public void PlayGlitch()
        {
            _randomTraverse.MoveNext();
            AudioSource.PlayClipAtPoint(_randomTraverse.Current, Vector3.zero);
        }

        /// <summary>
        /// Picks indices by repeatedly adding a random step modulo prime; a step that is not a
        /// multiple of prime walks through every residue from 0 to prime minus 1, so only indices
        /// below prime can be yielded. An index at or above clips.Length ends the current run and a
        /// new step is drawn.
        /// </summary>
        IEnumerator<AudioClip> RandomTraversal(AudioClip[] clips, int prime)
        {
            var length = clips.Length;
            var skip = 0;
            var nextMember = UnityEngine.Random.Range(1, length);
            while (true)
            {
                skip = 0;
                while (skip % prime == 0)
                {
                    // With 3 clips and prime 7, draws of 1, 1, 1 give skip = 9 + 3 + 1 = 13, which
                    // is 6 mod 7 and is kept; a start of 1 gives (1 + 13) % 7 = 0, yielding
                    // clips[0], then 13 % 7 = 6, which is out of range and forces a new step.
                    skip = UnityEngine.Random.Range(1, prime) * length * length + UnityEngine.Random.Range(1, prime) * length + UnityEngine.Random.Range(1, prime);
                }
                nextMember += skip;
                nextMember %= prime;
                while (nextMember >= 0 && nextMember < length)
                {

                    yield return clips[nextMember];
                    nextMember += skip;
                    nextMember %= prime;
                }
            }

        }
    }
}
