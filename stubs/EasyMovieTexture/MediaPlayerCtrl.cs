// Stands in for EasyMovieTexture's MediaPlayerCtrl, a phone video player. It can't decode: it keeps
// the player's state and a seek position that advances with (scaled) frame time while playing, and
// ends at the video's length, read from the file's MP4 movie header (mvhd box).
using System;
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public string m_strFileName = "";
    public MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;

    float seekMs;
    float durationMs;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        seekMs = 0;
        string path = strFileName.StartsWith("file://") ? new Uri(strFileName).LocalPath : strFileName;
        if (!File.Exists(path))
        {
            Debug.LogError("MediaPlayerCtrl: no video at " + strFileName);
            m_CurrentState = MEDIAPLAYER_STATE.ERROR;
            return;
        }
        durationMs = ReadDurationMs(File.ReadAllBytes(path));
        m_CurrentState = MEDIAPLAYER_STATE.READY;
    }

    /// <summary>
    /// The movie header's duration over its timescale, in milliseconds; 0 when the file has none.
    /// </summary>
    static float ReadDurationMs(byte[] bytes)
    {
        for (int i = 4; i + 32 <= bytes.Length; i++)
        {
            if (bytes[i] != 'm' || bytes[i + 1] != 'v' || bytes[i + 2] != 'h' || bytes[i + 3] != 'd')
                continue;
            bool version1 = bytes[i + 4] == 1;
            int at = i + 8 + (version1 ? 16 : 8);
            ulong timescale = ReadBigEndian(bytes, at, 4);
            ulong duration = ReadBigEndian(bytes, at + 4, version1 ? 8 : 4);
            return timescale == 0 ? 0 : duration * 1000f / timescale;
        }
        return 0;
    }

    static ulong ReadBigEndian(byte[] bytes, int at, int count)
    {
        ulong value = 0;
        for (int i = 0; i < count && at + i < bytes.Length; i++)
            value = (value << 8) | bytes[at + i];
        return value;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return m_CurrentState;
    }

    public void Play()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.END)
            seekMs = 0;
        if (m_CurrentState != MEDIAPLAYER_STATE.NOT_READY && m_CurrentState != MEDIAPLAYER_STATE.ERROR)
            m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING)
            m_CurrentState = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.NOT_READY || m_CurrentState == MEDIAPLAYER_STATE.ERROR)
            return;
        m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
        seekMs = 0;
    }

    public void UnLoad()
    {
        m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
        seekMs = 0;
        durationMs = 0;
    }

    public void SeekTo(int iSeek)
    {
        seekMs = Mathf.Clamp(iSeek, 0, durationMs > 0 ? durationMs : float.MaxValue);
    }

    public int GetSeekPosition()
    {
        return (int)seekMs;
    }

    void Update()
    {
        if (m_CurrentState != MEDIAPLAYER_STATE.PLAYING)
            return;
        // Unlike the real player, which reports the position its decoder has reached, this one
        // advances by Time.deltaTime, so a change to Time.timeScale slows, speeds or stops
        // playback here.
        seekMs += Time.deltaTime * 1000f;
        if (durationMs > 0 && seekMs >= durationMs)
        {
            seekMs = durationMs;
            m_CurrentState = MEDIAPLAYER_STATE.END;
        }
    }
}
