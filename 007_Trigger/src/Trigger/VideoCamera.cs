/*
 * Records video from this camera through NativeCapture. A session opens on a square render
 * texture, and while recording, a coroutine repeatedly renders the camera into that texture with
 * an altered projection. During that render, OnPostRender runs the hook and the watermark, passes
 * the frame to NativeCapture and keeps the first frame as a preview. On ordinary renders it only
 * calls the hook with the full viewport, unflipped. Calls must go StartSession, StartRecording,
 * StopRecording, EndSession, and each one logs an error and refuses when called out of order.
 */
using System;
using System.Collections;
using Trigger.Native;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    [RequireComponent(typeof(Camera))]
    public class VideoCamera : MonoBehaviour
    {
        public RawImage PreviewImage;

        public event Action<Vector2, Vector2, bool> PostRenderHook { add { this._postRenderHook += value; } remove { this._postRenderHook -= value; } }

        public float SessionLength { get { return NativeCapture.GetSessionLength(); } }

        private Camera _camera;
        private Vector2 _captureCorner;
        private Vector2 _captureSize;
        private bool _recording;
        private bool _capture;
        private bool _hasSession;
        private RenderTexture _renderTexture;
        private Texture2D _firstFrame;
        private Action<Vector2, Vector2, bool> _postRenderHook;
        private Coroutine _recordCoroutine;

        private void Awake()
        {
            this._camera = this.GetComponent<Camera>();
            // A square target of Config.CaptureResolution with no depth buffer. StartSession
            // passes its native pointer to the capture code, so it must exist before a session
            // starts.
            this._renderTexture = new RenderTexture(Config.CaptureResolution, Config.CaptureResolution, 0);
        }

        public void ResetVideoFirstFrame()
        {
            // Shows the first frame of the last recording again. Does nothing until some capture
            // render has stored one.
            if (this._firstFrame != null)
            {
                this.PreviewImage.texture = this._firstFrame;
            }
        }

        protected void OnPostRender()
        {
            // True only around the Render call in RecordFrame, so this branch runs for capture
            // renders and not for the camera's normal frame.
            if (this._capture)
            {
                var savedRenderTexture = RenderTexture.active;
                // The hook, the watermark and ReadPixels all act on the active render texture. It
                // is switched to the capture texture here and restored at the end.
                RenderTexture.active = this._renderTexture;

                if (this._postRenderHook != null)
                {
                    this._postRenderHook(this._captureCorner, this._captureSize, true);
                }

                WaterMark.RenderToVideo();

                NativeCapture.RecordFrame();

                // StartRecording clears _firstFrame, so only the first capture render of each
                // recording does this readback.
                if (this._firstFrame == null)
                {
                    this._firstFrame = new Texture2D(this._renderTexture.width, this._renderTexture.height);
                    this._firstFrame.ReadPixels(new Rect(0f, 0f, this._renderTexture.width, this._renderTexture.height), 0, 0);
                    this._firstFrame.Apply();
                    this.PreviewImage.texture = this._firstFrame;
                }

                RenderTexture.active = savedRenderTexture;
            }
            else if (this._postRenderHook != null)
            {
                this._postRenderHook(Vector2.zero, Vector2.one, false);
            }
        }

        public bool StartSession()
        {
            if (this._hasSession)
            {
                Debug.LogError("Error attempting to start a session but there is already one active!");
                return false;
            }

            var savedRenderTexture = RenderTexture.active;
            RenderTexture.active = this._renderTexture;
            // _hasSession takes the native result, so a failed start leaves it false and a later
            // call can try again.
            this._hasSession = NativeCapture.StartSession(Config.CaptureVideoPath, this._renderTexture.GetNativeTexturePtr(), Config.CaptureResolution, Config.CaptureResolution);
            RenderTexture.active = savedRenderTexture;

            return this._hasSession;
        }

        public bool EndSession()
        {
            if (this._recording || !this._hasSession)
            {
                Debug.LogError("Error attempting to end a session, make sure you ended any recording [" + this._recording + "] and there is an active session [" + this._hasSession + "].");
                return false;
            }

            // Cleared before the native call, so the session counts as ended even if EndSession
            // returns false.
            this._hasSession = false;
            return NativeCapture.EndSession();
        }

        public bool StartRecording()
        {
            if (!this._hasSession || this._recording)
            {
                Debug.LogError("Error attempting to start recording, make sure there is an active session [" + this._hasSession + "] and no active recording [" + this._recording + "]!");
                return false;
            }

            if (this._firstFrame != null)
            {
                this.PreviewImage.texture = null;
                this._firstFrame = null;
            }

            this._recording = true;
            var success = NativeCapture.StartRecording();

            if (success)
            {
                // The frame loop starts only when the native side accepts the recording.
                this._recordCoroutine = this.StartCoroutine(this.RecordFrame());
            }

            return success;
        }

        public void StopRecording(Action<float> callback)
        {
            if (!this._hasSession || !this._recording)
            {
                Debug.LogError("Error attempting to stop recording, make sure there is an active session [" + this._hasSession + "] and an active recording [" + this._recording + "]!");
                return;
            }

            this._recording = false;

            if (this._recordCoroutine != null)
            {
                this.StopCoroutine(this._recordCoroutine);
                this._recordCoroutine = null;
            }
            NativeCapture.StopRecording(callback);
        }

        private IEnumerator RecordFrame()
        {
            while (this._recording)
            {
                // The capture band in viewport units: full width, with height Screen.width /
                // Screen.height. For example, on 1080x1920 the height is 0.5625 and corner.y is 1
                // - 1.1706666666 * 0.5625 ≈ 0.3415.
                this._captureCorner = new Vector2(0f, 1 - (1.1706666666f * Screen.width / Screen.height));
                this._captureSize = new Vector2(1f, (float)Screen.width / Screen.height);

                var projection = this._camera.projectionMatrix;
                var captureMatrix = projection;
                // Alters row 1, the clip-space y row, for the band. [1,1] is divided by the camera
                // aspect. The band centre, mapped to -1..1, is added to [1,2], and the sum is
                // divided by size.y. Negating the row then flips the image vertically. For
                // example, with the 1080x1920 band the centre 0.62275 maps to about 0.2455.
                captureMatrix[1, 1] /= this._camera.aspect;
                captureMatrix[1, 2] = (captureMatrix[1, 2] + (((this._captureCorner.y + (this._captureSize.y / 2)) * 2) - 1)) / this._captureSize.y;
                captureMatrix[1, 0] = captureMatrix[1, 0] * -1;
                captureMatrix[1, 1] = captureMatrix[1, 1] * -1;
                captureMatrix[1, 2] = captureMatrix[1, 2] * -1;
                captureMatrix[1, 3] = captureMatrix[1, 3] * -1;
                this._camera.projectionMatrix = captureMatrix;

                var saveMask = this._camera.cullingMask;
                // Layer 8 is left out of capture renders only. The mask and the projection are
                // restored below, so the normal frame is unchanged.
                this._camera.cullingMask &= ~(1 << 8);
                this._capture = true;
                this._camera.targetTexture = this._renderTexture;
                this._camera.Render();
                this._camera.targetTexture = null;
                this._capture = false;
                this._camera.cullingMask = saveMask;
                this._camera.projectionMatrix = projection;

                // One capture per Config.CaptureVideoDelay seconds. The band and matrix are
                // recomputed each pass, so a change in screen size applies to the next frame.
                yield return new WaitForSeconds(Config.CaptureVideoDelay);
            }
        }
    }
}
