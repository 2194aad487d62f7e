// Stand-in for UnityEngine.UI.Image (Unity engine UI): keeps its sprite and fill.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
        /// <summary>
        /// Does nothing here; Unity resizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
        public float preferredWidth { get { return sprite != null ? sprite.rect.width : 0f; } }
        public float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }
    }
}
