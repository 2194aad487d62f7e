/*
 * Spawns a character prefab under this object and drives it: it cycles through three animator
 * actions, plays sounds and particle effects when the character's ClipController raises events,
 * hides or freezes the character, and feeds the bauble particles' weighted centre and colour to
 * its LightmapController. Awake must run before any property or method, since all of them use the
 * spawned instance. Each sound gets its own child AudioSource, which Update removes once it is
 * done, and Frozen pauses or resumes those sources and both effects together.
 */
using System.Linq;
using UnityEngine;

using Trigger.Utils;

namespace Trigger.View
{
    public class CharacterView : MonoBehaviour
    {
        public GameObject CharacterPrefab;
        public GameObject FlameEffectPrefab;
        public GameObject BaubleEffectPrefab;

        public Light PointLight;
        public bool EnableLight;

        private GameObject _instance;
        private ParticleSystem _flameEffect;
        private ParticleSystem _baubleEffect;
        private LightmapController _lightmapController;
        /// <summary>
        /// Action to play next, from 1 to 3; Awake sets it to 1 and CycleAction rotates it.
        /// </summary>
        private int _actionIndex;
        /// <summary>
        /// True from PlayAction until Update sees the animator leave the idle state, so it also
        /// covers the delay before the trigger fires.
        /// </summary>
        private bool _actionPending;
        private bool _hidden;
        private bool _frozen;

        public int ActionIndex { get { return _actionIndex; } }
        /// <summary>
        /// Requires both the idle animator state and no pending action, so this reads false right
        /// after PlayAction, even while the delay is still running.
        /// </summary>
        public bool Idle { get { return _instance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("character-idle") && !_actionPending; } }

        /// <summary>
        /// Acts only on a change. Renderers and lights on the effects' own GameObjects are skipped,
        /// so the particles keep their own visibility. Hiding also freezes the character; showing
        /// unfreezes it and restores PointLight from EnableLight, while hiding leaves PointLight as
        /// it is.
        /// </summary>
        public bool Hidden { set { if (_hidden != value) {
                    _hidden = value;
                    foreach (var renderer in _instance.GetComponentsInChildren<Renderer>()) {
                        if (_flameEffect == null || _flameEffect != renderer.GetComponent<ParticleSystem>()) {
                            if (_baubleEffect == null || _baubleEffect != renderer.GetComponent<ParticleSystem>()) {
                                renderer.enabled = !value;
                            }
                        }
                    }
                    foreach (var light in _instance.GetComponentsInChildren<Light>()) {
                        if (_flameEffect == null || _flameEffect != light.GetComponent<ParticleSystem>()) {
                            if (_baubleEffect == null || _baubleEffect != light.GetComponent<ParticleSystem>()) {
                                light.enabled = !value;
                            }
                        }
                    }
                    Frozen = _hidden;
                    if (!_hidden) PointLight.enabled = EnableLight;
                }
            }
        }

        public bool Frozen { set { if (_frozen != value) {
                    _frozen = value;
                    // An animator speed of 0 holds the current pose, and 1 resumes normal
                    // playback.
                    _instance.GetComponent<Animator>().speed = _frozen ? 0.0f : 1.0f;
                    if (_frozen)
                        PauseCharacterSounds();
                    else
                        ResumeCharacterSounds();
                }
            }
        }

        protected void Awake()
        {
            _instance = (GameObject)Instantiate(CharacterPrefab, transform.position, transform.rotation);
            _instance.transform.parent = transform;
            _instance.name = CharacterPrefab.name;
            // SingleOrDefault throws if more than one node is named marker_flame; with none, the
            // effects are parented to null and end up at the scene root.
            var markerNode = _instance.transform.GetComponentsInChildren<Transform>().SingleOrDefault(t => t.name.Equals("marker_flame"));
            if (FlameEffectPrefab != null) {
                _flameEffect = Instantiate(FlameEffectPrefab).GetComponent<ParticleSystem>();
                _flameEffect.transform.SetParent(markerNode, false);
                _flameEffect.name = FlameEffectPrefab.name;
            }
            if (BaubleEffectPrefab != null) {
                _baubleEffect = Instantiate(BaubleEffectPrefab).GetComponent<ParticleSystem>();
                _baubleEffect.transform.SetParent(markerNode, false);
            }
            _lightmapController = _instance.GetComponent<LightmapController>();
            var clipController = _instance.GetComponent<ClipController>();
            clipController.PlaySound += ClipController_PlaySound;
            clipController.StartEffect += ClipController_StartEffect;
            clipController.StopEffect += ClipController_StopEffect;
            _actionIndex = 1;
        }

        /// <summary>
        /// Rotates 1 to 2, 2 to 3 and 3 back to 1; any other value is left unchanged.
        /// </summary>
        public void CycleAction()
        {
            switch (_actionIndex) {
            case 1:
                _actionIndex = 2;
                break;
            case 2:
                _actionIndex = 3;
                break;
            case 3:
                _actionIndex = 1;
                break;
            default:
                // NOOP
                break;
            }
        }

        public void PlayAction(float delay)
        {
            _actionPending = true;
            // The index is passed by value, so a CycleAction during the delay does not change
            // which action fires.
            StartCoroutine(Coroutine_PlayAction(_actionIndex, delay));
        }

        /// <summary>
        /// Waits for the delay in scaled game time, then fires the matching DoAction trigger; an
        /// index outside 1 to 3 fires nothing.
        /// </summary>
        System.Collections.IEnumerator Coroutine_PlayAction(int actionIndex, float delay)
        {
            yield return new WaitForSeconds(delay);
            switch (actionIndex) {
            case 1:
                _instance.GetComponent<Animator>().SetTrigger("DoAction1");
                break;
            case 2:
                _instance.GetComponent<Animator>().SetTrigger("DoAction2");
                break;
            case 3:
                _instance.GetComponent<Animator>().SetTrigger("DoAction3");
                break;
            }
        }

        protected void Update()
        {
            if (_actionPending) {
                if (!_instance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("character-idle"))
                    _actionPending = false;
            }
            // A source that is neither playing nor partway through a clip is destroyed together
            // with its GameObject; a paused source normally keeps a nonzero time and survives.
            foreach (var audioSource in GetComponentsInChildren<AudioSource>()) {
                if (!audioSource.isPlaying && Mathf.Approximately(audioSource.time, 0.0f)) {
                    Destroy(audioSource.gameObject);
                }
            }
            if (_lightmapController != null && _baubleEffect != null) {
                if (_baubleEffect.IsAlive()) {
                    // Reads the live bauble particles and computes a size-weighted mean position
                    // and colour. For example, a red particle of size 1 at x=0 and a blue one of
                    // size 3 at x=4 give position x=3, colour (0.25, 0, 0.75) and intensity 4/100
                    // = 0.04.
                    var particles = new ParticleSystem.Particle[_baubleEffect.maxParticles];
                    var count = _baubleEffect.GetParticles(particles);
                    Vector3 average = Vector3.zero;
                    Vector3 rgb = Vector3.zero;
                    float totalSize = 0.0f;
                    for (int i = 0; i < count; i++) {
                        var size = particles[i].startSize;
                        var color = (Color32)particles[i].startColor;
                        average += particles[i].position * size;
                        rgb += new Vector3(color.r / 255.0f, color.g / 255.0f, color.b / 255.0f) * size;
                        totalSize += size;
                    }
                    // With no particles, totalSize stays 0 and the division is skipped, so the
                    // light gets position zero, black and intensity 0.
                    if (totalSize > 0.0f) {
                        average /= totalSize;
                        rgb /= totalSize;
                    }
                    _lightmapController.SetLight(average, new Color(rgb.x, rgb.y, rgb.z), totalSize / 100.0f);
                } else {
                    _lightmapController.SetLight(Vector3.zero, Color.black, 0.0f);
                }
            }
        }

        /// <summary>
        /// Each clip gets a fresh child GameObject with its own AudioSource, so overlapping sounds
        /// can play at once; Update later destroys it.
        /// </summary>
        void ClipController_PlaySound(AudioClip clip)
        {
            var gameObj = new GameObject(clip.name);
            gameObj.transform.parent = transform;
            var source = gameObj.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
        }

        /// <summary>
        /// Only effects that are playing get paused, so an effect already stopped is not turned
        /// into a paused one that Resume would restart.
        /// </summary>
        void PauseCharacterSounds()
        {
            foreach (var audioSource in GetComponentsInChildren<AudioSource>()) {
                audioSource.Pause();
            }
            if (_flameEffect != null && _flameEffect.isPlaying) {
                _flameEffect.Pause();
            }
            if (_baubleEffect != null && _baubleEffect.isPlaying) {
                _baubleEffect.Pause();
            }
        }

        /// <summary>
        /// Calls Play on every child source, but resumes an effect only when it is paused, so an
        /// effect stopped by StopEffect stays stopped.
        /// </summary>
        void ResumeCharacterSounds()
        {
            foreach (var audioSource in GetComponentsInChildren<AudioSource>()) {
                audioSource.Play();
            }
            if (_flameEffect != null && _flameEffect.isPaused) {
                _flameEffect.Play();
            }
            if (_baubleEffect != null && _baubleEffect.isPaused) {
                _baubleEffect.Play();
            }
        }

        void ClipController_StartEffect()
        {
            if (_flameEffect != null) _flameEffect.Play();
            if (_baubleEffect != null) _baubleEffect.Play();
        }

        void ClipController_StopEffect()
        {
            if (_flameEffect != null) _flameEffect.Stop();
            if (_baubleEffect != null) _baubleEffect.Stop();
        }
    }
}
