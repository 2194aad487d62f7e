/*
 * Every minRange to maxRange seconds (the first time after 4 s), fires a random Animator trigger,
 * and routes ClipController's PlaySound event to its own clip player.
 */
using UnityEngine;
using Trigger.Utils;

namespace Trigger
{
    public class CharacterEffectsLegacy : MonoBehaviour
    {
        float countdown = 4;
        public float minRange = 11;
        public float maxRange = 15;

        protected void Awake()
        {
            ClipController controller = gameObject.GetComponent<ClipController>();
            controller.PlaySound += controller.ClipEvent_PlayClipOnSelf;
        }

        void Update()
        {
            countdown -= Time.deltaTime;
            if (countdown < 0)
            {
                // The integer Range excludes its maximum, so the trigger name is DoAction1,
                // DoAction2 or DoAction3.
                int action_number = UnityEngine.Random.Range(1, 4);
                countdown = UnityEngine.Random.Range(minRange, maxRange);
                Animator animator = GetComponent<Animator>();
                if (animator != null)
                {
                    animator.SetTrigger("DoAction" + action_number.ToString());
                }
            }
        }
    }
}
