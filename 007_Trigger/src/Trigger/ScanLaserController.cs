/*
 * Scrolls a scan laser by advancing _t, easing it through EaseCurve into a Y value between YMin
 * and YMax, and writing it and the laser settings into two materials each frame.
 */
using UnityEngine;

namespace Trigger
{
    public class ScanLaserController : MonoBehaviour
    {
        public Material ScanLaserMat;
        public float YMax;
        public float YMin;
        public float ScanSpeed;
        public float LaserAlpha;
        public float LightWidth;
        public float TexelScale;
        public AnimationCurve EaseCurve;

        public bool Paused;
        public Material OutlineMaterial;

        [SerializeField]
        bool _isLooping;

        [SerializeField]
        float _startTime;

        float _t;
        float _tilingY;
        bool _flipFlag = false;

        void Start()
        {
            // The original Y tiling is cached so the texture offset can be scaled by it.
            _tilingY = ScanLaserMat.mainTextureScale.y;

            _t = _startTime;
        }

        void Update()
        {
            if (!Paused)
                _t += Time.deltaTime * ScanSpeed;

            Vector2 scrollVec = Vector2.zero;
            scrollVec.y = Mathf.Lerp(YMin, YMax, EaseCurve.Evaluate(_t));
            OutlineMaterial.SetFloat("_DistortY", scrollVec.y);

            ScanLaserMat.SetFloat("_LaserAlpha", LaserAlpha);
            ScanLaserMat.SetFloat("_LightWidth", LightWidth);
            ScanLaserMat.SetFloat("_TexelScale", TexelScale);

            if (_isLooping)
            {
                // Passing YMax going forward or YMin going back flips ScanSpeed's sign, so _t
                // moves back along the curve.
                if (!_flipFlag && scrollVec.y >= YMax || _flipFlag && scrollVec.y <= YMin)
                {
                    ScanSpeed *= -1;
                    _flipFlag = !_flipFlag;
                }
            }


            // Only the texture offset uses this scaled value; the outline distortion has already
            // been given the unscaled one.
            scrollVec.y = scrollVec.y * -_tilingY;

            ScanLaserMat.mainTextureOffset = scrollVec;
        }
    }
}
