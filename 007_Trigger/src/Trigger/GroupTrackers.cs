/*
 * Gathers every Vuforia image-target behaviour under this object and switches them all on or off
 * together.
 */
using UnityEngine;
using Vuforia;

namespace Trigger
{
    public class GroupTrackers : MonoBehaviour
    {
        private ImageTargetAbstractBehaviour[] imageTargets;

        void Awake()
        {
            // Only children present at Awake are captured, so targets added later are not toggled.
            imageTargets = GetComponentsInChildren<ImageTargetAbstractBehaviour>();
        }

        public void EnableTrackers(bool enable)
        {
            for (int i = 0 ; i < imageTargets.Length ; i++){
                imageTargets[i].enabled = enable;
            }            
        }
    }
}
