/*
 * Extends MaterialFlicker for a hotspot. It sends DistortionOverride to image materials, clamped
 * to ±DistortionCap, and to text materials unclamped. When a dodecahedron is assigned, it slowly
 * turns toward random orientations and glows red in step with HighlightFade. A core RectTransform
 * pulses in scale from Perlin noise. Init must be called first: it turns on flicker and
 * distortion, starts picking a new target every 2 seconds, and gives the mesh its own material.
 * Animation events set DistortionOverride instantly or tween it.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Trigger.Util
{
    public class DalradexHotspotAnimator : MaterialFlicker
    {
        /// <summary>
        /// `new` hides the base field, so base-class code reading DistortionCap does not see this
        /// value.
        /// </summary>
        public new float DistortionCap = 0.06f;
        public float DistortionOverride;
           
        [Header("Dodecahedron Properties")]
        public Transform DodecahedronTransform;
        public RectTransform DodecahedronCore;
        public float HighlightFade;

        private Vector3 _rotationVelocity;

        private Material _hotspotMaterial;

        private float _timeOffset;

        private Coroutine _distortionOverrideCoroutine;

        public void Init()
        {
            EnableFlicker = true;
            EnableDistortionScale = true;

            InvokeRepeating("NewRotationVelocity", 0f, 2f);

            if (DodecahedronTransform != null)
            {
                var meshRenderer = DodecahedronTransform.GetComponent<MeshRenderer>();
                // Emission changes go to this material copy, so they affect only this instance's
                // renderer.
                _hotspotMaterial = new Material(meshRenderer.material);
                meshRenderer.material = _hotspotMaterial;
                // A per-instance offset into the noise, so separate hotspots pulse out of step.
                _timeOffset = Random.Range(0f, 1000f);
            }
        }

        protected override void ApplyFlicker()
        {
            base.ApplyFlicker();
            ApplyImageMaterials(MaterialProperty.DistortionOverride,
                Mathf.Max(-DistortionCap, Mathf.Min(DistortionCap, DistortionOverride)));

            ApplyTextMaterials(MaterialProperty.DistortionOverride, DistortionOverride);
        }

        protected override void Update()
        {
            base.Update();

            if (DodecahedronTransform != null)
            {
                // A HighlightFade of 0 gives black and 1 gives half-red (0.5, 0, 0). Color.Lerp
                // clamps values outside 0..1.
                _hotspotMaterial.SetColor("_EmissionColor", Color.Lerp(Color.black, Color.red / 2f, HighlightFade));
            }
        }

        protected void OnDisable()
        {
            HighlightFade = 0f;
            if (DodecahedronTransform != null)
            {
                _hotspotMaterial.SetColor("_EmissionColor", Color.black);
            }
        }

        void NewRotationVelocity()
        {
            // A random unit vector. FixedUpdate scales it by 360 into Euler angles to form a
            // target orientation, not a spin rate.
            _rotationVelocity = Random.insideUnitSphere.normalized;
        }

        protected void FixedUpdate()
        {
            if (DodecahedronTransform != null)
            {
                // Turns only while the highlight is nearly off. Each step closes 1% of the
                // remaining angle to the target.
                if (HighlightFade < 0.01f)
                    DodecahedronTransform.rotation = Quaternion.Slerp(DodecahedronTransform.rotation,
                        Quaternion.Euler(_rotationVelocity * 360f), 0.01f);
            }

            if (DodecahedronCore != null)
            {
                var currentScale = DodecahedronCore.localScale;
                var targetTime = ((Time.time / 2f) + _timeOffset);
                // X and Y scale vary independently between 0.08 and 0.12, sampling noise along
                // separate axes at half the speed of time.
                currentScale.x = Mathf.Lerp(0.08f, 0.12f, Mathf.PerlinNoise(targetTime, 0f));
                currentScale.y = Mathf.Lerp(0.08f, 0.12f, Mathf.PerlinNoise(0f, targetTime));
                DodecahedronCore.localScale = currentScale; 
            }
        }

        /// <summary>
        /// "0.5" sets the value at once, and "0:1:0.5" tweens from 0 to 1 over 0.5 s. Two parts log
        /// an error, parts after the third are ignored, and non-numeric parts throw from
        /// float.Parse.
        /// </summary>
        public void AnimEvt_SetDistortionOverride(string value)
        {
            var values = value.Split(':');
            if (values.Length == 1)
            {
                DistortionOverride = float.Parse(values[0], CultureInfo.InvariantCulture);
                return;
            }
                
            if (values.Length < 3)
            {
                Debug.LogError("You must pass valid format 'from_value:to_value:time' ('0:1:0.5').");
                return;
            }

            var valueFrom = float.Parse(values[0], CultureInfo.InvariantCulture);
            var valueTo = float.Parse(values[1], CultureInfo.InvariantCulture);
            var time = float.Parse(values[2], CultureInfo.InvariantCulture);
            
            // Stops any running tween so two coroutines never write DistortionOverride at once.
            if (_distortionOverrideCoroutine != null)
                StopCoroutine(_distortionOverrideCoroutine);
            _distortionOverrideCoroutine = StartCoroutine(SettingDistortionOverride(valueFrom, valueTo, time));
        }
        IEnumerator SettingDistortionOverride(float valueFrom, float valueTo, float time)
        {
            var startTime = Time.time;

            for (var percent = 0f; percent < 1; ) {
                var difference = Time.time - startTime;
                // The first frame gives 0 because no time has passed. With time 0.5 and 0.25 s
                // elapsed, percent is 0.5, which is halfway. A time of 0 gives infinity on the
                // next frame, which clamps to 1 and ends the loop.
                percent = difference != 0f ? difference/time : 0f;
                DistortionOverride = Mathf.Lerp(valueFrom, valueTo, Mathf.Clamp(percent, 0, 1));
                yield return null;
            }
            // Snaps to the exact end value, since the last frame's percent may overshoot 1.
            DistortionOverride = valueTo;
        }
    }
}
