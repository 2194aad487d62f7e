using UnityEngine;

namespace Trigger.Util
{
    /// <summary>
    /// Each frame picks a value within Range around TargetValue (Range 1 and TargetValue 0.5 give
    /// 0 to 1; Range 0 holds TargetValue) and hands it to ApplyFlicker.
    /// </summary>
    public abstract class Flicker : MonoBehaviour
    {
        public float TargetValue;
        public float Range;

        protected float _flicker;

        protected virtual void Update()
        {
            _flicker = TargetValue + Random.Range(-0.5f, 0.5f) * Range;
            ApplyFlicker();
        }

        protected abstract void ApplyFlicker();
    }
}
