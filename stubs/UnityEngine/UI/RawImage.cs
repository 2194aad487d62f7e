// Stand-in for UnityEngine.UI.RawImage (Unity engine UI): keeps its texture and UV rect.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return texture; } }
    }
}
