// Stand-in for UnityEngine.AudioClip (Unity engine): a blank clip that keeps its name and length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
