// Stand-in for UnityEngine.AudioSource (Unity engine): a state holder; isPlaying stays true for the
// clip's length (or until stopped, when looping). While it plays, AudioListener's mix reads the clip's samples.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float startedAt = -1f;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spread { get; set; }
        public float panLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float time { get { return startedAt < 0 ? 0f : Time.time - startedAt; } set { startedAt = Time.time - value; } }
        public bool isPlaying
        {
            get { return startedAt >= 0f && clip != null && Time.time >= startedAt && (loop || Time.time - startedAt < clip.length); }
        }
        public void Play() { startedAt = Time.time; AudioListener.StartMixing(); }
        public void Play(ulong delay) { Play(); }
        /// <summary>Plays from the given audio clock time (AudioSettings.dspTime) on.</summary>
        public void PlayScheduled(double time) { startedAt = (float)time; AudioListener.StartMixing(); }
        public void Stop() { startedAt = -1f; }
        public void Pause() { startedAt = -1f; }
        public void UnPause() { if (clip != null && startedAt < 0f) startedAt = Time.time; }
        /// <summary>Plays the clip on a new "One shot audio" object, destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0f);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { if (clip == null) clip = oneShot; startedAt = Time.time; }

        /// <summary>Stand-in only: the clip's stereo frames from the given time on (0 before the start, past the end).</summary>
        internal void Read(float at, float[] stereo, int frames, int rate)
        {
            float[] frame = new float[clip.channels];
            for (int f = 0; f < frames; f++)
            {
                long i = (long)((at - startedAt + (double)f / rate) * clip.frequency);
                bool inside = i >= 0 && (loop || i < clip.samples) && clip.samples > 0;
                if (inside) clip.GetData(frame, (int)(i % clip.samples));
                stereo[2 * f] = inside && !mute ? frame[0] * volume : 0f;
                stereo[2 * f + 1] = inside && !mute ? frame[clip.channels > 1 ? 1 : 0] * volume : 0f;
            }
        }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
}
