/*
 * Every frame, copies the followed transform's world position and rotation onto this object, along
 * with its local scale.
 */
using Trigger.Curves;
using Trigger.Utils;
using UnityEngine;

namespace Trigger.Dalradex
{
    public class TransformFollower : MonoBehaviour
    {
        public Transform TransformToFollow;
        
        void Update()
        {
            transform.SetTo(TransformToFollow);
        }
    }
}
