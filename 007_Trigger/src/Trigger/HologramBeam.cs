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

        /// <summary>
        /// Turns the object toward Camera.main every frame, so the scene needs a camera tagged
        /// MainCamera.
        /// </summary>
        void Update()
        {
            var direction = Camera.main.transform.position;
            direction.y = transform.position.y;
            transform.LookAt(direction, Vector3.up);
        }
    }
}
