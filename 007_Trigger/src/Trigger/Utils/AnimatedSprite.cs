using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Utils
{
    /// <summary>
    /// Shows Frames on this object's Image one after another, in a loop.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class AnimatedSprite : MonoBehaviour
    {
        public Sprite[] Frames;
        public float FramesPerSecond = 15f;

        private float _time;

        protected void OnEnable()
        {
            _time = 0f;
        }

        protected void Update()
        {
            if (Frames == null || Frames.Length == 0)
            {
                return;
            }

            _time += Time.deltaTime;
            GetComponent<Image>().sprite = Frames[(int)(_time * FramesPerSecond) % Frames.Length];
        }
    }
}
