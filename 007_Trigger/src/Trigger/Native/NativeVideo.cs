using System;
using UnityEngine;

namespace Trigger.Native
{
    /// <summary>
    /// Wrapper around native Video Player library.
    /// </summary>
    internal class NativeVideo
    {
        #region PUBLIC_INTERFACE

        /// <summary>
        /// Constructor
        /// </summary>
        public NativeVideo()
        {
        }

        /// <summary>
        /// Initialize the video player.
        /// </summary>
        public bool Init()
        {
            // In the editor no native player exists, so initialization reports failure instead of
            // reaching the plugin call.
            if (Application.isEditor)
            {
                return false;
            }

            return videoPlayerInit();
        }

        /// <summary>
        /// Deinitialize the video player.
        /// </summary>
        public bool Deinit()
        {
            // Mirrors Init: deinitialization also reports failure in the editor, so callers see
            // the same result for both.
            if (Application.isEditor)
            {
                return false;
            }

            return videoPlayerDeinit();
        }

        /// <summary>
        /// Loads the video with the specified path.
        /// </summary>
        /// <param name="path">Video file path.</param>
        /// <param name="seekPosition">normalized seek position between 0 and 1</param>
        public bool Load(string path, float seekPosition)
        {
            // Unlike Init and Deinit, this has no editor check; the plugin call is reached in
            // every environment.
            return videoPlayerLoad(path, seekPosition);
        }

        /// <summary>
        /// Unloads the currently loaded video.
        /// </summary>
        /// <returns><c>true</c>, if video was unloaded successfully, <c>false</c> otherwise.</returns>
        public bool Unload()
        {
            return videoPlayerUnload();
        }

        /// <summary>
        /// Sets the video texture identifier.
        /// </summary>
        /// <param name="textureID">Texture ID.</param>
        public void SetVideoTextureID(IntPtr textureID)
        {
            videoPlayerSetVideoTextureID(textureID);
        }

        /// <summary>
        /// Returns the current video playback status.
        /// </summary>
        public NativeVideoStatus GetStatus()
        {
            // The raw integer is cast without range checking, so an unknown status code becomes an
            // unnamed enum value rather than an error.
            return (NativeVideoStatus)videoPlayerGetStatus();
        }

        /// <summary>
        /// Returns the current video width in pixels.
        /// </summary>
        public int GetVideoWidth()
        {
            return videoPlayerGetVideoWidth();
        }

        /// <summary>
        /// Returns the currnet video heigh in pixels
        /// </summary>
        public int GetVideoHeight()
        {
            return videoPlayerGetVideoHeight();
        }

        /// <summary>
        /// Returns the currently loaded video length in seconds.
        /// </summary>
        public float GetLength()
        {
            return videoPlayerGetLength();
        }

        /// <summary>
        /// Starts the video playback with a normalized seek position.
        /// </summary>
        /// <param name="seekPosition">normalized seek position between 0 and 1</param>
        public bool Play(float seekPosition)
        {
            // Takes a normalized position between 0 and 1, whereas SeekTo takes seconds; for a
            // 20-second video, 0.5 here matches SeekTo(10).
            return videoPlayerPlay(seekPosition);
        }

        /// <summary>
        /// Pauses the playback.
        /// </summary>
        public bool Pause()
        {
            return videoPlayerPause();
        }

        /// <summary>
        /// Stops the playback by pausing and seeking to the beginning.
        /// </summary>
        public bool Stop()
        {
            return videoPlayerStop();
        }

        /// <summary>
        /// Checks for new frames from the video playback and returns the resulting status.
        /// </summary>
        public NativeVideoStatus UpdateVideoData()
        {
            // Same unchecked cast as GetStatus; this is the call that polls for new frames, so it
            // is the one to make each update.
            return (NativeVideoStatus)videoPlayerUpdateVideoData();
        }

        /// <summary>
        /// Seeks the Video to a particular location.
        /// </summary>
        /// <param name="position">position to seek to in seconds.</param>
        public bool SeekTo(float position)
        {
            return videoPlayerSeekTo(position);
        }

        /// <summary>
        /// Returns the current video playback position in seconds.
        /// </summary>
        public float GetCurrentPosition()
        {
            return videoPlayerGetCurrentPosition();
        }

        #endregion // PUBLIC_INTERFACE

        #region NATIVE_PLUGIN_CALLS
        //
        // Native plugin calls
        //
        private bool videoPlayerInit()
		{
			// The plugin calls below return fixed values: every bool call reports failure, status
			// and dimensions are zero, and times are 0.0 seconds.
			return false;
		}

        private bool videoPlayerDeinit()
		{
			return false;
		}

        private bool videoPlayerLoad(string path, float seekPosition)
		{
			return false;
		}

        private bool videoPlayerUnload()
		{
			return false;
		}

        /// <summary>
        /// Accepts the texture pointer and does nothing with it.
        /// </summary>
        private void videoPlayerSetVideoTextureID(IntPtr textureID)
		{
		}

        private int videoPlayerGetStatus()
		{
			return 0;
		}

        private int videoPlayerGetVideoWidth()
		{
			return 0;
		}

        private int videoPlayerGetVideoHeight()
		{
			return 0;
		}

        private float videoPlayerGetLength()
		{
			return 0.0f;
		}

        private bool videoPlayerPlay(float seekPosition)
		{
			return false;
		}

        private bool videoPlayerPause()
		{
			return false;
		}

        private bool videoPlayerStop()
		{
			return false;
		}

        private int videoPlayerUpdateVideoData()
		{
			return 0;
		}

        private bool videoPlayerSeekTo(float position)
		{
			return false;
		}

        private float videoPlayerGetCurrentPosition()
		{
			return 0.0f;
		}

		#endregion // NATIVE_PLUGIN_CALLS
	}
}
