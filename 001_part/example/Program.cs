// The spatializer plug-in's example (001_part is a library: nothing in the program places it). It builds one scene:
// a listener with AstoundSoundRTIListener, a source playing a generated tone through AstoundSoundRTIFilter. It
// plays the tone near the listener and far from it and prints the output levels the engine's mix reads back.
using System;
using UnityEngine;

public static class Example
{
    public static void Main()
    {
        Engine.Reset();
        GameObject listener = new GameObject("Listener");
        listener.AddComponent<AudioListener>();
        listener.AddComponent<AstoundSoundRTIListener>();

        AudioClip tone = AudioClip.Create("tone", AudioListener.OutputRate, 1, AudioListener.OutputRate, false);
        float[] samples = new float[tone.samples];
        for (int i = 0; i < samples.Length; i++) samples[i] = 0.5f * Mathf.Sin(2f * Mathf.PI * 440f * i / tone.frequency);
        tone.SetData(samples, 0);

        GameObject source = new GameObject("Source");
        AudioSource audio = source.AddComponent<AudioSource>();
        audio.clip = tone;
        audio.maxDistance = 50f;
        source.AddComponent<AstoundSoundRTIFilter>();

        Play(audio, new Vector3(1f, 0f, 2f), "near, front right");
        Play(audio, new Vector3(-30f, 0f, 10f), "far, front left");
    }

    static void Play(AudioSource audio, Vector3 at, string where)
    {
        audio.transform.position = at;
        audio.Play();
        Engine.Run(0.5f);
        Console.WriteLine(string.Format("{0} {1}: level left {2:F3}, right {3:F3}", where, at, Level(0), Level(1)));
    }

    /// <summary>The root mean square of the latest 4096 output samples of one channel.</summary>
    static float Level(int channel)
    {
        float[] data = new float[4096];
        AudioListener.GetOutputData(data, channel);
        double sum = 0;
        foreach (float s in data) sum += s * s;
        return (float)Math.Sqrt(sum / data.Length);
    }
}
