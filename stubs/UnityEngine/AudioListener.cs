// Stand-in for UnityEngine.AudioListener (Unity engine) and the engine's audio mix: at the end of each frame the
// time that passed is mixed in blocks of 1024 stereo frames at 44100 Hz. Each playing AudioSource's clip samples go
// through OnAudioFilterRead(float[], int) of the behaviours on its GameObject, the blocks are summed, the sum goes
// through the listener's own filters, and GetOutputData reads the latest output back. Nothing is heard.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public const int OutputRate = 44100, BlockFrames = 1024;
        const int History = 16384;
        static readonly float[][] output = { new float[History], new float[History] };
        static long mixed;

        /// <summary>The latest output samples of one channel (0 left, 1 right), oldest first.</summary>
        public static void GetOutputData(float[] samples, int channel)
        {
            for (int i = 0; i < samples.Length; i++)
                samples[i] = output[channel][(int)((mixed - samples.Length + i + History * 4L) % History)];
        }

        /// <summary>Stand-in only: has the engine mix at each frame's end (called when a source plays).</summary>
        internal static void StartMixing() { Engine.FrameEnding -= Mix; Engine.FrameEnding += Mix; }

        static void Mix()
        {
            long target = (long)(Time.time * (double)OutputRate);
            if (target < mixed || target - mixed > OutputRate) { mixed = target; Array.Clear(output[0]); Array.Clear(output[1]); }
            AudioListener listener = FindObjectOfType<AudioListener>();
            bool hearing = listener != null && listener.enabled;
            float[] sum = new float[BlockFrames * 2], block = new float[BlockFrames * 2];
            for (; target - mixed >= BlockFrames; mixed += BlockFrames)
            {
                Array.Clear(sum);
                foreach (AudioSource source in FindObjectsOfType<AudioSource>())
                {
                    if (!hearing || !source.enabled || !source.isPlaying) continue;
                    source.Read((float)((double)mixed / OutputRate), block, BlockFrames, OutputRate);
                    Filter(source.gameObject, block);
                    for (int i = 0; i < sum.Length; i++) sum[i] += block[i];
                }
                if (hearing) Filter(listener.gameObject, sum);
                for (int f = 0; f < BlockFrames; f++)
                {
                    output[0][(mixed + f) % History] = sum[2 * f];
                    output[1][(mixed + f) % History] = sum[2 * f + 1];
                }
            }
        }

        static void Filter(GameObject go, float[] data)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                MethodInfo m = c is MonoBehaviour b && b.enabled ? c.GetType().GetMethod("OnAudioFilterRead",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(float[]), typeof(int) }, null) : null;
                try { m?.Invoke(c, new object[] { data, 2 }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }
}
