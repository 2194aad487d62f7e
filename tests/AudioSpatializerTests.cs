// The spatializer plug-in's scripts (001_part) in a scene built as its example builds it, through the engine's mix
// and the native library's stand-in.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Harness;

public class AudioSpatializerTests
{
    /// <summary>
    /// The RMS of a sine with peak 0.5 is 0.5/√2 ≈ 0.3536, so a channel carrying the tone unchanged
    /// measures this through Level.
    /// </summary>
    const float Dry = 0.3536f; // the level of the 0.5 tone

    /// <summary>
    /// Builds one listener and one looping source that carries the filter; passing false leaves the
    /// RTI listener component off, so the filter's no-listener path can be reached.
    /// </summary>
    static AudioSource Scene(bool rtiListener = true)
    {
        Boot(false);
        // The flag is static and outlives each test; clearing it first keeps the listener added
        // below from being seen as a second one, the duplicate case tested in the listener test.
        AstoundSoundRTIListener.listnerExist = false;
        GameObject listener = new GameObject("Listener");
        listener.AddComponent<AudioListener>();
        if (rtiListener) listener.AddComponent<AstoundSoundRTIListener>();
        // One second of mono audio, with length equal to frequency, so the 440 Hz sine below fills
        // a whole number of cycles and loops without a seam.
        AudioClip tone = AudioClip.Create("tone", AudioListener.OutputRate, 1, AudioListener.OutputRate, false);
        float[] samples = new float[tone.samples];
        for (int i = 0; i < samples.Length; i++) samples[i] = 0.5f * Mathf.Sin(2f * Mathf.PI * 440f * i / tone.frequency);
        tone.SetData(samples, 0);
        AudioSource audio = new GameObject("Source").AddComponent<AudioSource>();
        audio.clip = tone;
        audio.loop = true;
        // The far position in the first test is √(30² + 10²) ≈ 31.6 units away, which stays inside
        // this range.
        audio.maxDistance = 50f;
        audio.gameObject.AddComponent<AstoundSoundRTIFilter>();
        return audio;
    }

    /// <summary>
    /// Gives the RMS of the last 4096 output samples of one channel (0 left, 1 right): a silent
    /// channel gives 0 and the plain tone gives Dry.
    /// </summary>
    static float Level(int channel)
    {
        float[] data = new float[4096];
        AudioListener.GetOutputData(data, channel);
        double sum = 0;
        foreach (float s in data) sum += s * s;
        return (float)Math.Sqrt(sum / data.Length);
    }

    /// <summary>
    /// Moves the source before starting it, then runs the engine, so the measured block already
    /// reflects the new position.
    /// </summary>
    static void Play(AudioSource audio, Vector3 at, float seconds = 0.5f)
    {
        audio.transform.position = at;
        audio.Play();
        Engine.Run(seconds);
    }

    [Fact]
    public void FilterSpatializesTheSourceRelativeToTheListener()
    {
        AudioSource audio = Scene();
        // With the listener at the origin facing +z, the point (1, 0, 2) lies ahead and to the
        // right, so the right channel must be the louder one.
        Play(audio, new Vector3(1f, 0f, 2f));
        float nearLeft = Level(0), nearRight = Level(1);
        Assert.True(nearRight > nearLeft && nearLeft > 0.1f, nearLeft + " " + nearRight);
        Transform listener = GameObject.Find("Listener").transform;
        // A 180° yaw puts +x on the listener's left without moving the source, so the louder
        // channel swaps.
        listener.rotation = Quaternion.Euler(0f, 180f, 0f);
        Engine.Run(0.5f);
        Assert.True(Level(0) > Level(1), "turned away, the source is on the listener's left");
        listener.rotation = Quaternion.identity;
        // (-30, 0, 10) lies far to the left; farRight being under a third of nearLeft shows
        // distance attenuation on top of the panning.
        Play(audio, new Vector3(-30f, 0f, 10f));
        float farRight = Level(1);
        Assert.True(farRight < nearLeft / 3 && Level(0) > farRight);
        // A wide source fades to the dry signal, 0.05 a FixedUpdate.
        audio.spread = 90f;
        Engine.Run(0.2f);
        // After 0.2 s only part of the fade has run: the right side has already risen, but the
        // left side is still under the dry level.
        Assert.True(Level(1) > farRight * 3 && Level(0) < Dry);
        Engine.Run(1f);
        // The weight stops at the last step above 0.05 (in float, 0.04999984): 5% stays wet.
        Assert.InRange(Level(0), 0.95f * Dry, Dry);
        Assert.InRange(Level(1), 0.95f * Dry, Dry);
    }

    [Fact]
    public void FilterBypassesWithoutListenerWhenDisabledAndForMonoBlocks()
    {
        AudioSource audio = Scene(rtiListener: false);
        Play(audio, new Vector3(3f, 0f, 0f), 1f);
        // Without the RTI listener the tone passes through unchanged, so both channels read Dry to
        // two decimals wherever the source is, and the warning appears once rather than once for
        // each block.
        Assert.Equal(Dry, Level(0), 2);
        Assert.Equal(Dry, Level(1), 2);
        Assert.Equal(1, LogCount("Missing AstoundSound RTI Listener, bypassing all RTI effects"));

        audio = Scene();
        AstoundSoundRTIFilter filter = audio.GetComponent<AstoundSoundRTIFilter>();
        // With the filter off and spatialBlend at its default, the engine mixes the source without
        // panning, so both channels match.
        filter.enabled = false;
        Play(audio, new Vector3(3f, 0f, 0f));
        Assert.Equal(Level(0), Level(1), 3);
        filter.enabled = true;
        Engine.Run(0.5f);
        Assert.True(Level(1) > Level(0) * 2);
        float[] mono = { 0.5f, 0.25f, -0.5f, 1f };
        // Calls the private audio callback with one channel: mono data must come back unchanged,
        // and no missing-listener warning may appear.
        typeof(AstoundSoundRTIFilter).GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(filter, new object[] { mono, 1 });
        Assert.Equal(new[] { 0.5f, 0.25f, -0.5f, 1f }, mono);
        Assert.Equal(0, LogCount("Missing AstoundSound RTI Listener"));
    }

    [Fact]
    public void ListenerHoldsTheSceneSettingsAndTheVoiceLimit()
    {
        AudioSource audio = Scene();
        AstoundSoundRTIListener listener = Find<AstoundSoundRTIListener>();
        Assert.Same(listener, AstoundSoundRTIListener.globalListener);
        // Both values lie out of range; the assertions after Play show them clamped: -5 to 0, 150
        // to 100, and later 300 to 256.
        listener.reverbCofactor = 150f;
        // No full-3D voice: the native side only attenuates, both sides alike.
        listener.maxFull3DVoiceCount = -5;
        Play(audio, new Vector3(3f, 0f, 0f));
        Assert.Equal(0, listener.maxFull3DVoiceCount);
        Assert.Equal(100f, listener.reverbCofactor);
        Assert.Equal(Level(0), Level(1), 3);
        Assert.True(Level(0) < 0.95f * Dry);
        listener.maxFull3DVoiceCount = 300;
        Engine.Run(0.5f);
        Assert.Equal(256, listener.maxFull3DVoiceCount);
        Assert.True(Level(1) > Level(0) * 2);
        // A second listener only logs the warning; the first one stays the global listener.
        new GameObject("Second").AddComponent<AstoundSoundRTIListener>();
        Assert.True(Logged("Please make sure only one AstoundSoundRTIListner exists in the scene."));
        Assert.Same(listener, AstoundSoundRTIListener.globalListener);
        // Disabling the listener clears the global reference, and the filter then passes the dry
        // tone through.
        listener.enabled = false;
        Assert.Null(AstoundSoundRTIListener.globalListener);
        Engine.Run(0.5f);
        Assert.Equal(Dry, Level(1), 2);
    }

    [Fact]
    public void ApisComponentHoldsOneNativeInstanceForItsLifetime()
    {
        Boot(false);
        AstoundSoundRTIAPIs apis = new GameObject("Apis").AddComponent<AstoundSoundRTIAPIs>();
        // Reads the private native handle; stopping it returns 0 while the component lives and -1
        // once the component has been destroyed.
        IntPtr instance = (IntPtr)typeof(AstoundSoundRTIAPIs).GetField("instance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(apis);
        MethodInfo stop = typeof(AstoundSoundRTIAPIs).GetNestedType("AstoundSoundRTIDynamicAPIs", BindingFlags.NonPublic).GetMethod("AstoundSound_RTI_StopInstance");
        Assert.NotEqual(IntPtr.Zero, instance);
        Assert.Equal(0, stop.Invoke(null, new object[] { instance }));
        UnityEngine.Object.DestroyImmediate(apis.gameObject);
        Assert.Equal(-1, stop.Invoke(null, new object[] { instance }));
    }
}
