/*
 * Builds the instructions carousel. At Awake, a serialized list of title, body and image pages is
 * handed to the base carousel. Each page asset fills its text and image from the data it is loaded
 * with and clears them on unload.
 */
using UnityEngine;
using UnityEngine.UI;

using Trigger.UI;

namespace Trigger.Dalradex {

    [System.Serializable]
    public class DalradexInstructionsData : TriggerCarousel_PageData {
        public string Title;
        public string Body;
        public Sprite Image;
    }

    public class DalradexInstructionsCarousel : TriggerCarousel {

        public System.Collections.Generic.List<DalradexInstructionsData> PageData;

        protected override void Awake() {
            base.Awake();
            // Each entry is cast to the base page type so that BuildCarousel receives a
            // List<TriggerCarousel_PageData>.
            BuildCarousel(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<TriggerCarousel_PageData>(PageData)));
        }
    }

    public class DalradexInstructionsCarouselPage : TriggerCarousel_UIAsset {

        public Text Title;
        public Text Body;
        public Image Image;

        DalradexInstructionsData _data;

        public override void Load(TriggerCarousel_PageData data) {
            _data = data as DalradexInstructionsData;

            // Data of any other page type throws, so the page is never left half filled.
            if(_data == null) {
                throw new System.Exception("Carousel Load : Wrong Data type");
            }

            Title.text = _data.Title;
            Body.text = _data.Body;
            Image.sprite = _data.Image;
            // Resizes the image to the sprite's own pixel size, so the layout follows each page's
            // sprite.
            Image.SetNativeSize();
        }

        public override void Unload() {
            _data = null;
            Title.text = string.Empty;
            Body.text = string.Empty;
            Image.sprite = null;
        }
    }
}
