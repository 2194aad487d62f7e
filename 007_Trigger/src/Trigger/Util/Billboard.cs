/*
 * Each physics step, copies the main camera's rotation, then zeroes the selected local-rotation
 * quaternion components.
 */
using UnityEngine;

namespace Trigger.Util
{
    [ExecuteInEditMode]
    public class Billboard : MonoBehaviour
    {
        public bool LockX;
        public bool LockY;
        public bool LockZ;

        private void FixedUpdate()
        {
            transform.rotation = Camera.main.transform.rotation;

            var localRotation = transform.localRotation;
            // These are raw quaternion components, not Euler angles, and they are not renormalized
            // here.
            localRotation.x *= LockX ? 0 : 1;
            localRotation.y *= LockY ? 0 : 1;
            localRotation.z *= LockZ ? 0 : 1;
            transform.localRotation = localRotation;
        }
    }
}
