/*
 * Runs one video session from fade-in to exit. Awake resolves the video handler and helpers, and
 * Start fades in and prepares video and audio. Start then launches a sync coroutine that waits
 * until the video is ready, StartVideo has been called and every clip is ready, and only then
 * starts audio and video together. FixedUpdate jumps from the loop end back to the loop start,
 * both measured in milliseconds. Replay, exit to menu and switching to another video all go
 * through FinishVideo, which fades sound and picture out, stops tracking, unloads the video and
 * then runs a callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class VideoManager : MonoBehaviour 
{
    public AnalyticHeadTracker  HeadTracker;
    public ScreenshotCapture    ScreenshotCap;
    public AudioSource[]        AudioSources;
    public AudioSource[]        AudioLoopSources;
    /// <summary>
    /// Must carry a component that implements IVideoHandler; Awake resolves Video from it.
    /// </summary>
    public MonoBehaviour        VideoHandlerObj;
    public IVideoHandler        Video;
    public CanvasGroup          fader;
    /// <summary>
    /// Loop points in milliseconds, set in Start from the video's seconds, so 12.5 becomes 12500; a
    /// LoopFrom of 0 turns looping off.
    /// </summary>
    public int LoopFrom        = 0;
    public int LoopTo          = 0;
    public string TransitionCanvas = "TransitionCanvas";
    public float fadeTime       = 0.5f;
    public float waitTime       = 0f;
    /// <summary>
    /// Set by every Finish method and cleared only inside its callback, so calls made while a fade
    /// is running are ignored.
    /// </summary>
    private bool exiting        = false;
    /// <summary>
    /// Keeps the loop jump from firing on every physics step while the seek position stays past the
    /// trigger point.
    /// </summary>
    private bool doingLoop      = false;
    /// <summary>
    /// Set by StartVideo; StartSync holds playback until it becomes true.
    /// </summary>
    private bool started        = false;

    /// <summary>
    /// A false argument means the app is resuming, so coming back to the app ends the session and
    /// returns to the menu.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
		if(bPause==false)
		{
        FinishAndExit();
		}
    }


    IEnumerator FinishVideo(Action onFinish)
    {
        fader.gameObject.SetActive(true);

        // Uses unscaled time so a zero timeScale cannot stall the fade. With fadeTime 0.5 and a
        // frame at t = 0.25, progress is 0.5, which sets every volume to 0.5 and the alpha to 0.5.
        // If fadeTime is 0 the body never runs.
        for(var t = 0.0f; t < fadeTime; t += Time.unscaledDeltaTime)
        {
            var progress  = t / fadeTime;

            foreach (var source in AudioSources)
            {
                source.volume = 1.0f - progress;
            }
            foreach (var source in AudioLoopSources)
            {
                source.volume = 1.0f - progress;
            }
            fader.alpha = progress;
            yield return null;
        }

        // The loop exits before t reaches fadeTime, so the final values are forced here.
        fader.alpha = 1.0f;
        foreach (var source in AudioSources)
        {
            source.Stop();
        }
        foreach (var source in AudioLoopSources)
        {
            source.Stop();
        }

        ScreenshotCap.Finish();
        HeadTracker.Finish();

        Debug.Log("Unloading video");

        yield return null;
        
        Video.Unload();

        Debug.Log("Video unloaded?");

        // The callback, which changes scene, runs only after waitTime seconds plus two more frames
        // following the unload.
        yield return new WaitForSeconds(waitTime);

        yield return null;
        yield return null;
        
        Debug.Log("Finishing");

        onFinish();
    }


    public void FinishAndReplay()
    {
        if(!exiting)
        {
            exiting = true;

            StartCoroutine(
                FinishVideo(
                    () =>
                    {
                        Application.LoadLevel("videoplayback");

                        exiting = false;
                    }
                )
            );
        }
    }


    public void FinishAndExit()
    {
        if(!exiting)
        {
            exiting = true;

            StartCoroutine(
                FinishVideo(
                    () =>
                    {
                        UnloadTransition.Goto("ralvevikmenu");

							exiting = false;
                    }
                )
            );
        }
    }


    public void FinishAndGoto(VideoButtonVR videoBtn)
    {
        FinishAndGoto(videoBtn.data);
    }


    public void FinishAndGoto(VideoData video)
    {
        if(!exiting)
        {
            exiting = true;

            StartCoroutine(
                FinishVideo(
                    () =>
                    {
                        // The chosen video is stored before the reload, so Start in the new
                        // playback scene reads it from Settings.CurrentVideo.
                        Settings.CurrentVideo = video;
                        exiting         = false;

                        Application.LoadLevel("videoplayback");
                    }
                )
            );
        }
    }


    public void Resume()
    {
        Video.Play();
    }


    void Awake()
    {
        // Resolves the handler by its interface type instead of by a concrete class.
        Video               = (IVideoHandler)VideoHandlerObj.GetComponent(typeof(IVideoHandler));
        HeadTracker         = FindObjectOfType<AnalyticHeadTracker>();
        ScreenshotCap       = FindObjectOfType<ScreenshotCapture>();
        // Capture stays off until StartVideo enables it after the transition.
        ScreenshotCap.enabled = false;

        foreach(var audio in AudioSources)
        {
            // With playOnAwake off, no clip starts before StartSync schedules them all together.
            audio.playOnAwake = false;
        }

        foreach(var audio in AudioLoopSources)
        {
            audio.playOnAwake = false;
        }

    }


    IEnumerator Start()
    {   
        fader.gameObject.SetActive(true);
        fader.alpha = 1.0f;

        // Converts seconds to whole milliseconds; the cast truncates any fraction.
        LoopFrom            = (int)(Settings.CurrentVideo.LoopFrom * 1000f);
        LoopTo              = (int)(Settings.CurrentVideo.LoopTo * 1000f);
        Application.targetFrameRate = 60;

        Debug.Log("Prepping video...");
        yield return StartCoroutine(Prep());

        Debug.Log("Starting sync...");
        // Not awaited, so the sync runs alongside the rest of Start and the fade-in continues.
        StartCoroutine(StartSync());

        RalvevikAnalyticsManager.sendVideoStartEvent(Settings.CurrentVideo.ID, Settings.QualityMode, Settings.VRMode);

        var transitonCanvas = GameObject.Find(TransitionCanvas);

        // With no transition canvas the video starts at once; otherwise started stays false and
        // StartSync waits until StartVideo is called.
        if(transitonCanvas == null)
        {
            StartCoroutine(StartVideo());    
        }

        // The screen stays black for 0.3 seconds after prep before the fader is hidden.
        yield return new WaitForSeconds(0.3f);

        fader.alpha = 0.0f;
        fader.gameObject.SetActive(false);
    }

	public float CurrentTime
	{
		get
		{
			// CurrentSeek is in milliseconds, so 12500 reads as 12.5 seconds.
			return Video.CurrentSeek() /1000.0f;
		}
	}

    void FixedUpdate()
    {
        // Fires 33 ms before LoopFrom: with LoopFrom 12500 it fires at seek 12467 and jumps to
        // LoopTo + 100. On iPhone the video is paused instead. Once the seek drops back below the
        // threshold, doingLoop clears so a later pass can loop again.
        if(LoopFrom > 0f)
        if(Video.CurrentSeek() >= LoopFrom - 33)
        {
            if(!doingLoop)
            {
                doingLoop = true;

                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Video.Pause();
                }
                else
                {
                    Debug.LogWarning("DO LOOP!");
                    Video.Goto(LoopTo + 100);
                    
                    if(!Video.IsPlaying)
                        Video.Play();
                }
            }
        }
        else
        {
            doingLoop = false;
        }
    }

    IEnumerator Prep()
    {
        // Loading starts first. Each audio setup is then awaited in turn and its source paused, so
        // nothing sounds before the sync.
        Video.Load();

        foreach(var audioSource in AudioSources)
        {
            yield return StartCoroutine(audioSource.GetComponent<RalvevikAudio>().Setup(Settings.CurrentVideo));
            audioSource.Pause();
        }

        foreach(var audioSource in AudioLoopSources)
        {
            yield return StartCoroutine(audioSource.GetComponent<RalvevikAudio>().Setup(Settings.CurrentVideo));
            audioSource.Pause();
        }
    }

    IEnumerator StartSync()
    {
        Debug.Log("Waiting for video ready");

        // Gates run in order: video ready, then started, then every non-null clip ready to play.
        while(!Video.IsReady())
        {
            yield return null;
        }

        Debug.Log("Waiting for video start");

        while(!started)
        {
            yield return null;
        }

        Debug.Log("Waiting on audio...");

        foreach(var audioSource in AudioSources)
        {
            while(audioSource.clip != null && !audioSource.clip.isReadyToPlay)
                yield return null;
        }

        foreach(var audioSource in AudioLoopSources)
        {
            while(audioSource.clip != null && !audioSource.clip.isReadyToPlay)
                yield return null;
        }

        Debug.Log("Go!");

        // Recenters head tracking at the moment playback begins.
        Cardboard.SDK.Recenter();

        Debug.Log("playing audio");

        // Each main source starts now on the DSP clock, and the loop source with the same index is
        // scheduled for the moment that clip ends, so a 30 s clip schedules its loop at dspTime +
        // 30. AudioLoopSources is indexed by the same i and needs at least as many entries.
        for(var i = 0; i < AudioSources.Length; ++i)
        {
            AudioSources[i].PlayScheduled(AudioSettings.dspTime);
            if(AudioSources[i].clip != null)
                AudioLoopSources[i].PlayScheduled(AudioSettings.dspTime + AudioSources[i].clip.length);
            else
                Debug.LogWarning("NO LOOP CLIP! VIDEO: " + Settings.CurrentVideo.ID + " CLIP NUM: " + i);
        }

        Video.Play();

        Debug.Log("Started!");

        yield return null;
        yield return null;
    }

    void Update()
    {

        // GetKey is true on every held frame, but the exiting flag turns repeated calls into
        // no-ops.
        if(Input.GetKey(KeyCode.Escape))
            FinishAndExit();
    }

    public IEnumerator StartVideo()
    {
        Debug.Log("StartVideo!");

        // Releases StartSync's wait on started.
        started = true;

        var transitonCanvas = GameObject.Find(TransitionCanvas);
        
        // The canvas is found first and hidden 0.33 seconds plus one frame later.
        yield return new WaitForSeconds(0.33f);
            
        yield return null;

        if(transitonCanvas != null)
        {
            transitonCanvas.SetActive(false);    
        }

        // Screenshot capture starts only after the transition is gone.
        ScreenshotCap.enabled = true;
    }
}
