/*
 * Poses the object by sampling its default animation clip at a chosen time, starting at time 0.
 */
using UnityEngine;

namespace Trigger.View
{
    [RequireComponent(typeof(Animation))]
    public class TrackbarView : MonoBehaviour
    {
        protected void Start()
        {
            SampleAnimation(0.0f);
        }

        public void SetPosition(float position)
        {
            SampleAnimation(position);
        }

        /// <summary>
        /// The state is enabled only for the duration of Sample, so that frame is applied once
        /// without the clip going on to play.
        /// </summary>
        void SampleAnimation(float time)
        {
            Animation animation = GetComponent<Animation>();
            AnimationState animState = animation[animation.clip.name];
            animState.time = time;
            animState.enabled = true;
            animation.Sample();
            animState.enabled = false;
        }
    }
}
