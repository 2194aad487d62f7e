/*
 * Plays a video file through a native player into a texture shown by a RawImage. Load only stores
 * the path; LateUpdate then moves through three stages: initialise the player and start loading,
 * wait for the first usable status, then pull new frame data every frame. Reset or an app pause
 * tears the player down and the stages start again. On a pause the position is saved, so the
 * reloaded video seeks back to it.
 */
using UnityEngine;
using UnityEngine.UI;

using Trigger.Native;

namespace Trigger.View {

    [RequireComponent(typeof(RawImage))]
    public class VideoView : MonoBehaviour {

        //General Setup
        private NativeVideo _videoPlayer;

        /// <summary>
        /// Set once the player is initialised and loading; Play and Pause are ignored until then.
        /// </summary>
        private bool _inited;
        private bool _prepared;

        private bool _paused;

        private string _path;
        /// <summary>
        /// Position saved on app pause, sought to once the reloaded video is ready; Reset clears
        /// it.
        /// </summary>
        private float _seekPosition;

        public NativeVideoStatus PlayerStatus { get { return _videoPlayer.GetStatus(); } }
        public float PlayerProgress {
            get {
                switch (_videoPlayer.GetStatus ()) {
                    case NativeVideoStatus.Stopped:
                    case NativeVideoStatus.Paused:
                    case NativeVideoStatus.Playing:
                        // Fraction of the length already played; for example, position 30 of
                        // length 120 gives 0.25.
                        return _videoPlayer.GetCurrentPosition() / _videoPlayer.GetLength();
                    case NativeVideoStatus.ReachedEnd:
                        return 1.0f;
                    default:
                        return 0.0f;
                }
            }
        }

        void Awake () {
            _videoPlayer = new NativeVideo();
        }

        void Start () {
            GetComponent<RawImage> ().color = Color.white;
        }

        void OnDestroy () {
            _videoPlayer.Deinit ();
        }

        void OnApplicationPause (bool pause)
        {
            // The flag is set before the init check, so LateUpdate halts during a pause even if
            // the player was never initialised.
            _paused = pause;
            if (!_inited)
                return;
            if (pause) {
                _seekPosition = _videoPlayer.GetCurrentPosition();
                _videoPlayer.Deinit();
                _inited = false;
                _prepared = false;
            }
        }

        public void Reset () {
            _path = null;
            _seekPosition = 0.0f;
            _videoPlayer.Deinit ();
            _inited = false;
            _prepared = false;
            GetComponent<RawImage> ().texture = null;
        }

        public void Load(string path) {
            if (!string.IsNullOrEmpty(_path))
                Reset();
            _path = path;
        }

        public void Play(float seekPosition) {
            if (!_inited)
                return;
            _videoPlayer.Play (seekPosition);
        }

        public void Pause() {
            if (!_inited)
                return;
            _videoPlayer.Pause ();
        }

        void LateUpdate () {
            if (_paused)
                return;
            if (!_inited) {
                if (!string.IsNullOrEmpty(_path)) {
                    if (!_videoPlayer.Init()) {
                        Debug.LogError("VideoView: could not initialize video player");
                        Reset ();
                        return;
                    }
                    // A small placeholder texture whose native handle is given to the player
                    // before Load.
                    var videoTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                    videoTexture.filterMode = FilterMode.Bilinear;
                    videoTexture.wrapMode = TextureWrapMode.Clamp;
                    GetComponent<RawImage>().texture = videoTexture;
                    var nativeTexturePtr = videoTexture.GetNativeTexturePtr();
                    _videoPlayer.SetVideoTextureID(nativeTexturePtr);
                    // The video loads from its start.
                    const float seekPosition = 0.0f;
                    if (!_videoPlayer.Load(_path, seekPosition)) {
                        Debug.LogError("VideoView: could not load video for playback on texture");
                        Reset ();
                        return;
                    }
                    _inited = true;
                }
            } else if (!_prepared) {
                // NotReady matches no case, so this branch simply tries again on the next frame.
                switch (_videoPlayer.GetStatus()) {
                    case NativeVideoStatus.Error:
                        Debug.LogError("VideoView: could not load video for playback on texture");
                        Reset ();
                        break;
                    case NativeVideoStatus.Ready:
                    case NativeVideoStatus.Playing:
                    case NativeVideoStatus.Stopped:
                    case NativeVideoStatus.Paused:
                    case NativeVideoStatus.ReachedEnd:
                        // The native player may change graphics state outside Unity, so Unity's
                        // cached render state is invalidated.
                        GL.InvalidateState ();
                        if (_seekPosition > 0.0f)
                            _videoPlayer.SeekTo(_seekPosition);
                        _prepared = true;
                        break;
                }
            } else {
                // Once the video is prepared, the player is asked every frame to refresh the video
                // data.
                var videoStatus = _videoPlayer.UpdateVideoData();
                // Video plugin support — Texture updated.
                if (videoStatus == NativeVideoStatus.Playing)
                    GL.InvalidateState();
            }
        }

    }

}
