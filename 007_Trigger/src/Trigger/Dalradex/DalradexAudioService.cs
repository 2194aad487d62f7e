/*
 * Plays the app's UI and event sound effects and its looping ambience. Each one-shot sound gets
 * its own child emitter, which is destroyed after the clip's length. Loops get one emitter per
 * LoopingSFXType, kept in _loopingSources, and fade in over 0.5 s on start or resume and fade out
 * on pause or stop. Buttons and carousels are wired by subscribing PlaySFX to their events, so
 * each Register call should be paired with an Unregister. _fades tracks one running fade per
 * source, so a new fade cancels the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Trigger.UI;

namespace Trigger.Dalradex {

    public class DalradexAudioService : Service<DalradexAudioService> {

        #region Serialized Members
        [SerializeField]
        AudioClip _button_camera_up;

        [SerializeField]
        AudioClip _button_exit_down;

        [SerializeField]
        AudioClip _button_ui_down;

        [SerializeField]
        AudioClip _swipe_left;

        [SerializeField]
        AudioClip _swipe_right;

        [SerializeField]
        AudioClip _evt_ar_reveal;

        [SerializeField]
        AudioClip _evt_end_whoosh;

        [SerializeField]
        AudioClip[] _hotspot_down;

        [SerializeField]
        AudioClip _loop_ar_explore;

        [SerializeField]
        AudioClip _loop_ar_battle;

        [SerializeField]
        AudioClip _loop_ar_social;
        #endregion

        const float SFXFadeTime = 0.5f;

        /// <summary>
        /// Holds an entry for each loop that is playing or paused. StopLoop removes the entry, and
        /// PlayLoop uses its presence to decide whether to resume or create.
        /// </summary>
        Dictionary<LoopingSFXType, AudioSource> _loopingSources;

        Dictionary<AudioSource, Coroutine> _fades = new Dictionary<AudioSource, Coroutine>();

        protected override void InitService() {
            _loopingSources = new Dictionary<LoopingSFXType, AudioSource>();
        }

        #region Public Methods

        /// <summary>
        /// Registering the same button twice adds PlaySFX twice, so each event would then play its
        /// sound twice.
        /// </summary>
        public void RegisterButton(TriggerButton button) {
            button.OnDownSFX += PlaySFX;
            button.OnUpSFX += PlaySFX;
        }

        public void UnregisterButton(TriggerButton button) {
            button.OnDownSFX -= PlaySFX;
            button.OnUpSFX -= PlaySFX;
        }

        public void RegisterCarousel(TriggerCarousel carousel) {
            carousel.OnSwipeLeft += PlaySFX;
            carousel.OnSwipeRight += PlaySFX;
        }

        public void UnregisterCarousel(TriggerCarousel carousel) {
            carousel.OnSwipeLeft -= PlaySFX;
            carousel.OnSwipeRight -= PlaySFX;
        }

        public void PlaySFX(SFXType sfxType) {

            switch(sfxType) {
                case SFXType.None:
                    break;
                case SFXType.Dalradex_UI_Down:
                    PlaySound(_button_ui_down);
                    break;
                case SFXType.Dalradex_Camera_Up:
                    PlaySound(_button_camera_up);
                    break;
                case SFXType.Dalradex_Exit_Down:
                    PlaySound(_button_exit_down);
                    break;
                case SFXType.Dalradex_Swipe_Left:
                    PlaySound(_swipe_left);
                    break;
                case SFXType.Dalradex_Swipe_Right:
                    PlaySound(_swipe_right);
                    break;
                case SFXType.Dalradex_Evt_ArReveal:
                    PlaySound(_evt_ar_reveal);
                    break;
                case SFXType.Dalradex_Evt_EndCard:
                    PlaySound(_evt_end_whoosh);
                    break;
                case SFXType.Dalradex_Hotspot_Down:
                    PlaySound(GetRandomClip(_hotspot_down));
                    break;
                // Any enum value added later without a case here throws instead of playing
                // nothing.
                default:
                    throw new Exception("Unhandled Sound enum");
            }
        }

        public void PlayLoop(LoopingSFXType loopType) {

            // Resuming reuses the paused emitter and rewinds it by the fade time so the fade-in
            // covers what was faded out. For example, a clip paused at 0.3 s restarts at 0 s,
            // because the value is clamped.
            if(_loopingSources.ContainsKey(loopType)) {
                var activeSource = _loopingSources[loopType];
                activeSource.time = Mathf.Clamp(activeSource.time - SFXFadeTime, 0f, activeSource.clip.length);
                activeSource.UnPause();
                StartFade(activeSource, true, () => { });
                return;
            }

            AudioClip clip = null;
            switch(loopType) {
                case LoopingSFXType.None:
                    return;
                case LoopingSFXType.Dalradex_AR_Explore:
                    clip = _loop_ar_explore;
                    break;
                case LoopingSFXType.Dalradex_AR_Battle:
                    clip = _loop_ar_battle;
                    break;
                case LoopingSFXType.Dalradex_AR_Social:
                    clip = _loop_ar_social;
                    break;
                default:
                    throw new Exception("Unhandled Sound enum");
            }

            // A new loop starts at volume 1 for the frame before its fade coroutine first sets the
            // volume.
            var source = PlaySound(clip, true);
            StartFade(source, true, () => { });
            _loopingSources.Add(loopType, source);
        }

        public void PauseLoop(LoopingSFXType loopType) {
            if(!_loopingSources.ContainsKey(loopType)) { return; }
            // The key is checked again in the callback because StopLoop may have removed it while
            // the fade was running.
            StartFade(_loopingSources[loopType], false, () => {
                if(_loopingSources.ContainsKey(loopType)) {
                    _loopingSources[loopType].Pause();
                }
            });
        }

        public void StopLoop(LoopingSFXType loopType, bool withFade = true) {
            if(!_loopingSources.ContainsKey(loopType)) { return; }
            var source = _loopingSources[loopType];

            // The entry is removed at once, so PlayLoop within the fade starts a new source while
            // the dying one fades out.
            _loopingSources.Remove(loopType);
            Action callback = () => {
                _fades.Remove(source);
                Destroy(source.gameObject);
            };

            if(withFade) {
                StartFade(source, false, callback);
            } else {
                // Without a fade, any fade already running on this source is not stopped here. It
                // ends by itself on its next step, once the destroyed source compares equal to
                // null.
                callback();
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Creates a child emitter named after the clip. One-shots are destroyed after the clip's
        /// length, while loops stay until StopLoop destroys them. A null clip fails at clip.name.
        /// </summary>
        AudioSource PlaySound(AudioClip clip, bool loop = false) {
            var soundEmitter = new GameObject();
            soundEmitter.transform.parent = this.transform;
            soundEmitter.name = "SoundEmitter_" + clip.name;

            var source = soundEmitter.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            source.Play();
            if(!loop) {
                Destroy(soundEmitter, clip.length);
            }

            return source;
        }

        /// <summary>
        /// Only one fade runs per source, and starting a new one stops the old coroutine, so the
        /// old onComplete never runs. For example, PauseLoop followed by PlayLoop within 0.5 s
        /// never pauses the source.
        /// </summary>
        void StartFade(AudioSource source, bool fadeIn, Action onComplete) {
            Coroutine running;
            if(_fades.TryGetValue(source, out running) && running != null) { StopCoroutine(running); }
            _fades[source] = StartCoroutine(FadeSource(source, SFXFadeTime, fadeIn, onComplete));
        }

        AudioClip GetRandomClip(AudioClip[] clipGroup) {
            // A null or empty group throws rather than playing nothing.
            if(clipGroup == null || clipGroup.Length == 0) { throw new Exception("Did you forget to initialize the clip group?"); }
            return clipGroup[UnityEngine.Random.Range(0, clipGroup.Length)];
        }

        /// <summary>
        /// Fades linearly from the fixed endpoint, not from the current volume. A fade-out 0.25 s
        /// into 0.5 s gives volume 0.5. The final lines snap to the exact end value and then run
        /// the callback. If the source is destroyed, the fade exits without calling onComplete.
        /// </summary>
        IEnumerator FadeSource(AudioSource source, float fadeTime, bool fadeIn, Action onComplete) {

            var t = 0f;
            var from = fadeIn ? 0f : 1f;
            var to = fadeIn ? 1f : 0f;
            while(t < fadeTime) {
                yield return null;
                if(source == null) { yield break; }
                t += Time.deltaTime;
                source.volume = Mathf.Lerp(from, to, t / fadeTime);
            }
            source.volume = fadeIn ? 1f : 0f;
            onComplete();
        }
        #endregion


    }
}
