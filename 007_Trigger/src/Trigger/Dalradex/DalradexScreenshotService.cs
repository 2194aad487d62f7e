using System;
using System.Collections;
using Trigger.Native;
using UnityEngine;

namespace Trigger.Dalradex
{
    /// <summary>
    /// Takes a photo by rendering the listed cameras into an offscreen buffer with IgnoreMask
    /// layers hidden, stamping the watermark, and saving the result.
    /// </summary>
    public class DalradexScreenshotService : Service<DalradexScreenshotService>
    {
        [SerializeField] private Camera[] _visibleCameras;
        public LayerMask IgnoreMask;
        private LayerMask[] _masks;

        private RenderTexture _photoBuffer;

        protected override void InitService()
        {
            _photoBuffer = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.Default);
            _masks = new LayerMask[_visibleCameras.Length];
        }

        public void TakePhoto (Action<bool> successAction)
        {
            StartCoroutine(Co_TakePhoto(successAction));
        }

        private IEnumerator Co_TakePhoto(Action<bool> successAction)
        {
            if (_photoBuffer.width != Screen.width || _photoBuffer.height != Screen.height)
            {
                _photoBuffer.Release();
                Destroy(_photoBuffer);
                _photoBuffer = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.Default);
            }
            for (var i = 0; i < _visibleCameras.Length; i++)
            {
                _visibleCameras[i].targetTexture = _photoBuffer;
                // Save each camera's own mask before stripping IgnoreMask, so the restore loop
                // puts back exactly what each camera had.
                _masks[i] = _visibleCameras[i].cullingMask;
                _visibleCameras[i].cullingMask &= ~IgnoreMask;
            }
            // Read only after the cameras have rendered this frame into the buffer.
            yield return new WaitForEndOfFrame();
            var previousBuffer = RenderTexture.active;
            RenderTexture.active = _photoBuffer;
            // Drawn after the scene into the active buffer, so the watermark sits on top.
            WaterMark.RenderToPhotoFullScreen();

            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, screenshot.width, screenshot.height), 0, 0);
            screenshot.Apply();

            var success = false;
            var saveDone = false;
            NativeShare.SavePhoto(screenshot, succeeded => { success = succeeded; saveDone = true; });
            GL.Clear(true, true, new Color(0,0,0,0));
            RenderTexture.active = previousBuffer;
            for (var i = 0; i < _visibleCameras.Length; i++)
            {
                _visibleCameras[i].targetTexture = null;
                _visibleCameras[i].cullingMask = _masks[i];
            }
            // On the phones, wait for the save callback to report its result; elsewhere SavePhoto
            // never calls back, so success stays false.
            #if (UNITY_IOS || UNITY_ANDROID) && !UNITY_EDITOR
            yield return new WaitUntil(() => saveDone);
            #else
            yield return null;
            #endif
            successAction.Invoke(success);
        }
    }
}
