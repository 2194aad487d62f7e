/*
 * Turns the object each frame to face the main camera about the vertical axis only, since the look
 * target keeps the object's own height.
 */
using UnityEngine;

namespace Trigger
{
    public class HologramBeam : MonoBehaviour
    {
        [Range(0f, 3f)]
        public float Speed;

        [Range(0f, 90f)]
        public float Angle;

        [Range(0f, (float) System.Math.PI * 2)]
        public float AngleOffset;

        void Update()
        {
            var lookTarget = Camera.main.transform.position;
            lookTarget.y = transform.position.y;
            transform.LookAt(lookTarget, Vector3.up);
        }
    }
}
