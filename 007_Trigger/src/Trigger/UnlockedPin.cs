/*
 * UI entry for one unlocked collectible pin. It holds the CollectibleItem, shows the pin sprite,
 * toggles a loading background and turns its Button on or off.
 */
using static Trigger.CollectibleData;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class UnlockedPin : BaseItem
    {
        public CollectibleItem Item { get; set; }

        [SerializeField]
        private Image pinIcon;
        [SerializeField]
        private GameObject _loaderBg;

        private Button _button;

        /// <summary>
        /// Caches the Button on first enable. EnableButton depends on this having run.
        /// </summary>
        void OnEnable()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
        }

        public void SetPinIcon(Sprite sprite)
        {
            pinIcon.overrideSprite = sprite;
        }

        public void UpdateNewlyPinLabel()
        {
           

        }

        public void EnableLoader(bool enable)
        {
            _loaderBg.SetActive(enable);
        }

        public void EnableButton(bool newValue)
        {
            _button.enabled = newValue;
        }
    }
}
