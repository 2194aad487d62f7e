using Trigger.Util;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Dalradex
{
    /// <summary>
    /// One hotspot on the ship: its title, body text (decoded in by TextAnimator), picture and
    /// flicker. IsOn opens and closes it through the Animator bool "IsOn".
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class DalradexHotspotView : MonoBehaviour
    {
        public Text TitleText;
        public DecodeController TextAnimator;
        public Image ContentImage;
        public DalradexHotspotAnimator HotspotAnimator;

        private bool _isOn;

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                _isOn = value;
                GetComponent<Animator>().SetBool("IsOn", value);
            }
        }
    }
}
