/*
 * Captures screenshots in two ways. TakePhoto renders this object's normally disabled camera into
 * a screen-sized render texture and reads it back into a Texture2D handed to a callback.
 * TakePhotoFromMain waits briefly, hides layer 8 from the main camera and turns off orthographic
 * cameras for one frame, reads the finished screen, gives the image to the photo view and plays a
 * shutter sound. The render texture is made in InitService, so TakePhoto needs the service
 * initialized first.
 */
using System;
using System.Collections;
using Trigger.Service.ExploreTheForceAudioService;
using Trigger.View;
using UnityEngine;

namespace Trigger.Service
{
    public class ExploreTheForcePictureService : Service<ExploreTheForcePictureService>
    {
        [SerializeField] private PhotoView _photoView;

        private Camera _photoCamera;
        private RenderTexture _renderTexture;

        [HideInInspector]
        public Sprite MediaSprieAsset;

        [HideInInspector]
        public Texture2D MediaScreenShotAsset;

        protected override void InitService()
        {
            // Sized to the screen at startup; recreated at the new size when a photo is taken
            // after the screen size changes.
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.Default);
            // Needs a Camera on the same GameObject; kept disabled so it renders only when a photo
            // is taken.
            _photoCamera = GetComponent<Camera>();
            _photoCamera.enabled = false;
        }

        public void TakePhoto(Action<Texture2D> onComplete)
        {
            StartCoroutine(Co_TakePhoto(onComplete));
        }

        private IEnumerator Co_TakePhoto(Action<Texture2D> onComplete)
        {
            _photoCamera.enabled = true;
            var cullingMask = _photoCamera.cullingMask;
            
            _photoCamera.targetTexture = _renderTexture;
            // Waits until the frame's rendering is done before the manual render and read-back.
            yield return new WaitForEndOfFrame();

            // If the screen size changed since creation, e.g. 1080x1920 to 1920x1080, the old
            // texture is released and destroyed and one of the current size is bound.
            if (_renderTexture.width != Screen.width || _renderTexture.height != Screen.height)
            {
                _renderTexture.Release();
                Destroy(_renderTexture);
                _renderTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.Default);
                _photoCamera.targetTexture = _renderTexture;
            }

            // ReadPixels reads from the active render texture, so this one is made active for the
            // read and the previous one is restored afterwards.
            var previousBuffer = RenderTexture.active;
            RenderTexture.active = _renderTexture;
            _photoCamera.Render();
            var screenshot = CreateScreenShot(Screen.width, Screen.height);
            RenderTexture.active = previousBuffer;

            // Unbinding the target lets the camera draw to the screen again if it is re-enabled.
            _photoCamera.targetTexture = null;
            if (onComplete != null) onComplete(screenshot);

            _photoCamera.enabled = false;
        }

        public void TakePhotoFromMain(Action onComplete)
        {
            StartCoroutine(Co_TakePhotoFromMain(onComplete));
        }

        private IEnumerator Co_TakePhotoFromMain(Action onComplete)
        {
            yield return new WaitForSeconds(0.2f);

            var cullingMask = Camera.main.cullingMask;
            // Clears bit 8 to hide layer 8 from the main camera, e.g. a mask of 0x1FF becomes
            // 0xFF.
            Camera.main.cullingMask &= ~(1 << 8);

            // Camera.allCameras lists only enabled cameras, so the same array re-enables exactly
            // the ones turned off here.
            var cameras = Camera.allCameras;
            foreach (var c in cameras)
            {
                if (c.orthographic) c.enabled = false;
            }

            // By end of frame the screen holds the image drawn without them; restoring the
            // settings before reading does not change that finished frame.
            yield return new WaitForEndOfFrame();

            Camera.main.cullingMask = cullingMask;
            foreach (var c in cameras)
            {
                if (c.orthographic) c.enabled = true;
            }

            // Reads from the screen here, since no render texture is made active in this path.
            _photoView.SetPhoto(CreateScreenShot(Screen.width, Screen.height));
            (AudioService.I as ExploreTheForceAudioService.ExploreTheForceAudioService).PlayShutter();

            if (onComplete != null) onComplete();
        }

        private Texture2D CreateScreenShot(float width, float height)
        {
            // Captures the full current screen size in RGB24, with no alpha and no mipmaps; Apply
            // uploads the read pixels.
            var screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, screenshot.width, screenshot.height), 0, 0);
            screenshot.Apply();

            return screenshot;
        }
    }
}
