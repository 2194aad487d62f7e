using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Util
{
    /// <summary>
    /// Fades this object's graphic in while Show is set and out while it is not, over FadeTime
    /// seconds. Shown, it goes back to the alpha it started with.
    /// </summary>
    [RequireComponent(typeof(Graphic))]
    public class Crossfader : MonoBehaviour
    {
        public bool Show = true;
        public float FadeTime = 0.25f;

        private Graphic _graphic;
        private float _shownAlpha;

        protected void Awake()
        {
            _graphic = GetComponent<Graphic>();
            _shownAlpha = _graphic.color.a;
        }

        protected void Update()
        {
            var color = _graphic.color;
            color.a = Mathf.MoveTowards(color.a, Show ? _shownAlpha : 0f, _shownAlpha * Time.deltaTime / FadeTime);
            _graphic.color = color;
        }
    }
}
