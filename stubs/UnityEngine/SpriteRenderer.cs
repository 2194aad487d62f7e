// Stand-in for UnityEngine.SpriteRenderer (Unity engine): a rendering state holder that keeps its sprite. Nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
