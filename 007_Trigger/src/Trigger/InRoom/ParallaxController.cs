/*
 * Shifts UI panels with the device's gyroscope tilt to create a parallax effect. The attitude at
 * Start is the reference. Each frame the change from that reference is turned into a 2D offset and
 * applied to every panel, divided by the panel's depth. The reference is dragged along once the
 * device turns more than MaxDeltaAngle away from it, so the offset stops growing.
 */
using UnityEngine;

namespace Trigger.InRoom
{
    public class ParallaxController : MonoBehaviour
    {
        [System.Serializable]
        public class ParallaxInfo
        {
            public RectTransform PanelTransform;
            /// <summary>
            /// Divides the shared offset, so deeper panels move less. It must not be zero.
            /// </summary>
            public float Depth;

            [HideInInspector]
            public Vector2 InitialPosition;
        }

        public float				ParallaxScale;
        public float				MaxDeltaAngle;
        public Vector3				TestOrientation;
        public ParallaxInfo[]		PanelInfo;

        private Quaternion _baseOrient = Quaternion.identity;

        protected void Start()
        {
            Input.gyro.enabled = true;
            _baseOrient = Input.gyro.attitude;

            foreach (var panel in PanelInfo)
            {
                panel.InitialPosition = panel.PanelTransform.anchoredPosition;
            }
        }
		
        protected void Update()
        {
            var attitude = Input.gyro.attitude;
            // Computed before the reference is adjusted below, so this frame still uses the old
            // reference and the next frame uses the new one.
            var deltaOrient = Quaternion.Inverse(_baseOrient) * attitude;
            float currentAngle = Quaternion.Angle(_baseOrient, attitude);

            if (currentAngle > MaxDeltaAngle)
            {
                // Moves the reference to MaxDeltaAngle away from the current attitude, on the way
                // toward the old reference. This caps how far any later offset can reach.
                _baseOrient = Quaternion.RotateTowards(attitude, _baseOrient, MaxDeltaAngle);
            }
            

            // Only the x and y of the rotated forward vector are used. For example, x = 0.1 with
            // ParallaxScale 20 gives 2, and a panel of depth 2 moves by 1.
            var parallax = deltaOrient*Vector3.forward;
            var parallaxVec = new Vector2
            {
                x = parallax.x * ParallaxScale,
                y = parallax.y * ParallaxScale
            };

            foreach (ParallaxInfo panel in PanelInfo)
            {
                panel.PanelTransform.anchoredPosition = panel.InitialPosition + (parallaxVec / panel.Depth);
            }
        }

        /// <summary>
        /// Caps the magnitude of x at |len| while keeping the sign of x. For example, (5, 3) gives
        /// 3, (-5, 3) gives -3, and (2, 3) gives 2.
        /// </summary>
        private float clampMagnitude(float x, float len)
        {
            if (Mathf.Abs(x) < Mathf.Abs(len))
            {
                return x;
            }
            else
            {
                return len * Mathf.Sign(x);
            }
        }
    }
}
