// Stand-in for UnityEngine.AudioClip (Unity engine): a clip's samples held in memory (interleaved floats), written
// and read with SetData/GetData; a blank clip keeps its name and length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data = new float[0];
        public float length { get; set; } = 1f;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool isReadyToPlay { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                length = (float)lengthSamples / frequency, data = new float[lengthSamples * channels] };
        }

        /// <summary>Writes interleaved samples from offsetSamples (a frame index) on, wrapping at the clip's end.</summary>
        public bool SetData(float[] values, int offsetSamples)
        {
            if (data.Length == 0) return false;
            for (int i = 0; i < values.Length; i++) data[(offsetSamples * channels + i) % data.Length] = values[i];
            return true;
        }

        /// <summary>Reads interleaved samples from offsetSamples (a frame index) on, wrapping at the clip's end.</summary>
        public bool GetData(float[] values, int offsetSamples)
        {
            if (data.Length == 0) return false;
            for (int i = 0; i < values.Length; i++) values[i] = data[(offsetSamples * channels + i) % data.Length];
            return true;
        }
    }
}
