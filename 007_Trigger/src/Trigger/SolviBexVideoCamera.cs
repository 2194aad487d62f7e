using System;
using System.Collections;
using Trigger.Native;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Trigger
{
    /// <summary>
    /// Renders the camera view into a square texture for the native encoder, once every
    /// CaptureVideoDelay seconds while recording. It also keeps the first captured frame as a
    /// preview.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class SolviBexVideoCamera : MonoBehaviour
    {
        /// <summary>
        /// Reference to the preview image, used for first frame preview.
        /// </summary>
        public RawImage PreviewImage;

        /// <summary>
        /// Prefarably we would build our own shader to do the necessary transforms on the fly
        /// and have the output already in an ideal aspect ratio but lets just do this for now.
        /// </summary>
        public Material Copy;

        private Camera _camera;
        private Vector2 _captureCorner;
        private Vector2 _captureSize;
        private bool _recording;
        private bool _capture;
        private bool _hasSession;
        private Coroutine _recordCoroutine;

        public RenderTexture _renderTexture;
        public RenderTexture _frameTexture;

        /// <summary>
        /// First captured frame in video, used to display a nice image before video is recording/replayed.
        /// </summary>
        private Texture2D _firstFrame;

        /// <summary>
        /// Float storing how tall a single video (25% of width) frame is,
        /// used to calculate how far we're off
        /// </summary>
        private float videoAnchor;

        private Action<Vector2, Vector2, bool> _postRenderHook;

        public event Action<Vector2, Vector2, bool> PostRenderHook
        {
            add { _postRenderHook += value; }
            remove { _postRenderHook -= value; }
        }

        public float SessionLength
        {
            get { return NativeCapture.GetSessionLength(); }
        }

        void Awake()
        {
            _camera = GetComponent<Camera>();

            // Square target the encoder reads through its native pointer. Its size must match the
            // resolution passed in StartSession.
            _renderTexture = new RenderTexture(Config.CaptureResolution, Config.CaptureResolution, 0);
            // Sized from the screen as it is at Awake. The capture slice in RecordFrame assumes
            // this aspect ratio.
            _frameTexture = new RenderTexture(Screen.width, Screen.height, 0);

            // Instantiates the assigned material, so SetTexture in SafeBlit changes this copy and
            // not the shared asset.
            Copy = new Material(Copy);
        }

        public void ResetVideoFirstFrame()
        {
            if(_firstFrame != null)
                PreviewImage.texture = _firstFrame;
        }

        protected void OnPostRender()
        {
            // True only during the explicit Render in RecordFrame. Ordinary frames take the else
            // branch, and the hook then receives false.
            if (_capture)
            {
                //To cache the render target
                RenderTexture cachedTarget;

                //Cache it
                cachedTarget = RenderTexture.active;

                RenderTexture.active = _frameTexture;

                if (_postRenderHook != null)
                    _postRenderHook(Vector2.zero, Vector2.one, true);

                //restore previous render target
                RenderTexture.active = _renderTexture;

                // Draws into _renderTexture, the active target. The watermark follows, and only
                // then is the frame recorded, so the encoded frame holds both.
                SafeBlit(_frameTexture, Copy, _captureCorner, _captureSize, false);
                WaterMark.RenderToVideo();

                NativeCapture.RecordFrame();

                // Null after StartRecording, so the first frame of each recording becomes the
                // preview. ReadPixels reads the active target, so this must run before it is
                // restored.
                if (_firstFrame == null)
                {
                    _firstFrame = new Texture2D(_renderTexture.width, _renderTexture.height);
                    _firstFrame.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
                    _firstFrame.Apply();

                    PreviewImage.texture = _firstFrame;
                }
                
                RenderTexture.active = cachedTarget;
            }
            else
            {
                if (_postRenderHook != null)
                    _postRenderHook(Vector2.zero, Vector2.one, _capture);
            }
        }

        public bool StartSession()
        {
            if (_hasSession)
            {
                Debug.LogError("Error attempting to start a session but there is already one active!");
                return false;
            }

            RenderTexture cache;
            cache = RenderTexture.active;
            RenderTexture.active = _renderTexture;

            // The encoder is given the square texture's native pointer, with CaptureResolution
            // used for both width and height.
            _hasSession =
                NativeCapture.StartSession(Config.CaptureVideoPath, _renderTexture.GetNativeTexturePtr(),
                    Config.CaptureResolution, Config.CaptureResolution);

            RenderTexture.active = cache;
            
            return _hasSession;
        }

        public bool EndSession()
        {
            if (_recording || !_hasSession)
            {
                Debug.LogError("Error attempting to end a session, make sure you ended any recording [" + _recording + "] and there is an active session [" + _hasSession + "].");
                return false;
            }

            // Cleared before the native call, so a new session can be started even if EndSession
            // returns false.
            _hasSession = false;

            return NativeCapture.EndSession();
        }

        public bool StartRecording()
        {
            if (!_hasSession || _recording)
            {
                Debug.LogError("Error attempting to start recording, make sure there is an active session [" + _hasSession + "] and no active recording [" + _recording + "]!");
                return false;
            }

            // Dropped so OnPostRender captures a fresh first frame for this recording.
            if (_firstFrame != null)
            {
                PreviewImage.texture = null;
                _firstFrame = null;
            }

            _recording = true;

            var didStart = NativeCapture.StartRecording();

            if (didStart)
                _recordCoroutine = StartCoroutine(RecordFrame());

            return didStart;
        }

        public void StopRecording(Action<float> callback)
        {
            if (!_hasSession || !_recording)
            {
                Debug.LogError("Error attempting to stop recording, make sure there is an active session [" + _hasSession + "] and an active recording [" + _recording + "]!");
                return;
            }

            _recording = false;

            if (_recordCoroutine != null)
            {
                StopCoroutine(_recordCoroutine);
                _recordCoroutine = null;
            }

            NativeCapture.StopRecording(callback);
        }

        private IEnumerator RecordFrame()
        {
            while (_recording)
            {
                //For capturing purposes, the corner (0, 1) represents the top left corner (non UV conventional).

                //We are grabbing the center slice because every video must be square, and we want to stretch a larger source texture, not the entire screen resolution, avoiding blurry video.
                //Not capturing the full ABC on both sides because looks crazy, like looking through fish eye, we don't do this for camera portraits, but we should!
                //1280:960 = 4:3
                //800:600 = 4:3

                //left corner
                _captureCorner = new Vector2(0.0f, 0.2f);

                //width of entire square
                _captureSize = new Vector2(1.0f, Screen.width/(float) Screen.height);


                Matrix4x4 norm = _camera.projectionMatrix;

                Matrix4x4 capture = norm;
                // Negating row 1 flips clip-space y, so the frame lands top-down in the texture.
                // The native side expects this layout.
                capture[1, 0] *= -1;
                capture[1, 1] *= -1;
                capture[1, 2] *= -1;
                capture[1, 3] *= -1;

                //For anyone wondering why do we flip things? The projection matrix determines the capture perspective, we don't want to flip the camera because it would
                //conflict with everything else. Also note we flip the inverse projection matrix in both the C++ source and the shader.
                //e.g. OpenCV is top-bottom oriented, UV conventional is bottom top. This way we don't have to flip the texture after it has been copied to the CPU,
                // which is uber slow and still requires making a copy for GC.
                _camera.projectionMatrix = capture;

                var cache = _camera.cullingMask;
                // Layer 8 is left out of the captured render only. The mask is restored
                // afterwards.
                _camera.cullingMask &= ~(1 << 8);
                _capture = true;
                _camera.targetTexture = _frameTexture;
                _camera.Render();
                _camera.targetTexture = null;
                _capture = false;
                _camera.cullingMask = cache;

                // Restores the projection so the on-screen view is unaffected by the flip.
                _camera.projectionMatrix = norm;

                yield return new WaitForSeconds(Config.CaptureVideoDelay);
            }
        }

        /// <summary>
        /// Draws a quad over the whole target in 0..1 ortho space, sampling src from corner to
        /// corner+size. A true flip swaps the vertical vertex positions, and every pass of mat is
        /// drawn into RenderTexture.active.
        /// </summary>
        public static void SafeBlit(RenderTexture src, Material mat, Vector2 corner, Vector2 size, bool flip)
        {
            mat.SetTexture("_MainTex", src);
            GL.PushMatrix();
            GL.LoadOrtho();
            for (int i = 0; i < mat.passCount; i++)
            {
                mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.TexCoord2(corner.x, corner.y);
                GL.Vertex3(0, flip ? 1 : 0, 0);

                GL.TexCoord2(corner.x, corner.y + size.y);
                GL.Vertex3(0, flip ? 0 : 1, 0);

                GL.TexCoord2(corner.x + size.x, corner.y + size.y);
                GL.Vertex3(1, flip ? 0 : 1, 0);

                GL.TexCoord2(corner.x + size.x, corner.y);
                GL.Vertex3(1, flip ? 1 : 0, 0);
                GL.End();
            }
            GL.PopMatrix();
        }
    }
}
