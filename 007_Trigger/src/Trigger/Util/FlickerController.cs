using UnityEngine;

namespace Trigger.Util
{
    /// <summary>
    /// Drives a group of flickers together: every frame its Range and TargetValue are handed to
    /// each of Flickers.
    /// </summary>
    public class FlickerController : MonoBehaviour
    {
        public float TargetValue;
        public float Range;
        public Flicker[] Flickers;

        protected void Update()
        {
            foreach (var flicker in Flickers)
            {
                flicker.Range = Range;
                flicker.TargetValue = TargetValue;
            }
        }
    }
}
