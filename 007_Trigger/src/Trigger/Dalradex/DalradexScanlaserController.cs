/*
 * Sweeps a scan laser over a camera image. The camera texture's material is put on the RawImage.
 * Each frame, t advances by ScanSpeed when Auto is on and not Paused, is mapped through EaseCurve
 * to a position between YMin and YMax, and that position plus the laser settings are pushed into
 * both shaders.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Dalradex {
    public class DalradexScanLaserController : MonoBehaviour {
        public bool Auto = true;

        public float YMax;
        public float YMin;
        public float ScanSpeed;
        public float LaserAlpha;
        public float LightWidth;
        public float TexelScale;
        public AnimationCurve EaseCurve;
        public bool Paused;
        public Color Color;
        public Material OutlineMaterial;
        public float t;

        float _tilingY;
        Material _scanLaserMat;

        void Start() {
            _scanLaserMat = GetComponent<Utils.CameraTexture>().CameraMaterial;
            GetComponent<RawImage>().material = _scanLaserMat;
            _tilingY = _scanLaserMat.mainTextureScale.y;
            // Copies the outline material so that setting _DistortY affects only this instance and
            // not the shared asset.
            OutlineMaterial = new Material(OutlineMaterial);
        }

        void Update() {

            if(!Paused && Auto) {
                // t is not clamped, so what happens past the curve's last key depends on the
                // curve's wrap mode.
                t += Time.deltaTime * ScanSpeed;
            }

            var vec = Vector2.zero;
            vec.y = Mathf.Lerp(YMin, YMax, EaseCurve.Evaluate(t));
            OutlineMaterial.SetFloat("_DistortY", vec.y);
            _scanLaserMat.SetFloat("_LaserAlpha", LaserAlpha);
            _scanLaserMat.SetFloat("_LightWidth", LightWidth);
            _scanLaserMat.SetFloat("_TexelScale", TexelScale);
            _scanLaserMat.SetColor("_Color", Color);

            // Scaling by the tiling read once at Start puts the position into texture units. Later
            // changes to the tiling are not picked up.
            vec.y *= -_tilingY;
            _scanLaserMat.mainTextureOffset = vec;
        }
    }
}
