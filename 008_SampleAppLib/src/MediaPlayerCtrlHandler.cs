/*
 * Implements IVideoHandler by passing each call to a MediaPlayerCtrl. It counts READY and PAUSED
 * as ready and only PLAYING as playing. Unload stops playback before unloading, and Load opens
 * Settings.CurrentVideo's VideoPath.
 */
using UnityEngine;

public class MediaPlayerCtrlHandler : MonoBehaviour, IVideoHandler {

	public MediaPlayerCtrl target;

	public void Goto (int msec)
	{
		// The seek position is in milliseconds.
		target.SeekTo( msec );
	}

	public int CurrentSeek ()
	{
		return target.GetSeekPosition ();
	}

	public bool IsReady ()
	{
		return ( target.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY ||
				target.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED );
	}

	public bool IsPlaying {
		get {
			return ( target.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING );
		}
	}

	public void Unload ()
	{
		target.Stop();
		target.UnLoad();
	}

	/// <summary>
	/// Loads the current video's downloaded file.
	/// </summary>
	public void Load(){ target.Load(Settings.CurrentVideo.VideoPath); }

	public void Pause ()
	{
		target.Pause ();
	}

	public void Play ()
	{
		target.Play ();
	}

	public void Stop ()
	{
		target.Stop ();
	}
}
