// Stand-in for UnityEngine.TrailRenderer (Unity engine): a state holder; nothing is drawn.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }
}
