// Stand-in for UnityEngine.AudioSettings (Unity engine): the audio clock follows the frames (Time.time).
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime { get { return Time.time; } }
    }
}
