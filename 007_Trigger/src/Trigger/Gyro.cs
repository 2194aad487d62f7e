/*
 * Drives this transform's rotation from the device gyroscope on each frame, unless movement is
 * disabled, and applies a yaw offset that calibration captures. Each update rebuilds the rotation
 * from the gyro attitude and remaps it through fixed rotations. It then records the resulting yaw
 * and subtracts the calibration yaw. CalibrateYAngle stores the difference between the last
 * applied gyro yaw and the yaw at Start, so the next update turns the view back to its starting
 * heading.
 */
using UnityEngine;

namespace Trigger
{
    public class Gyro : MonoBehaviour
    {
        public bool DisableMovement
        {
            set { _disableMovement = value; }
        }

        private bool _disableMovement = false;
        private Quaternion _gyroInverse = Quaternion.identity;

        private float _initialYAngle = 0f;
        private float _appliedGyroYAngle = 0f;
        private float _calibrationYAngle = 0f;
        private Vector3 _prevMousePosition;
        private float _currentPitch;
        private float _currentYaw;

        void Start()
        {
            _initialYAngle = transform.eulerAngles.y;
            Input.gyro.enabled = true;
        }

        void Update()
        {
            if (_disableMovement)
            {
                _currentPitch = 0;
                _currentYaw = 0;
                return;
            }

            UpdateRotation();
        }

        public void CalibrateYAngle()
        {
            _calibrationYAngle = _appliedGyroYAngle - _initialYAngle;
        }

        private void ApplyGyroRotation()
        {
            transform.rotation = _gyroInverse * Input.gyro.attitude;
            transform.Rotate(0f, 0f, 180f, Space.Self);
            transform.Rotate(90f, 180f, 0f, Space.World);
            _appliedGyroYAngle = transform.eulerAngles.y;
        }

        private void ApplyCalibration()
        {
            transform.Rotate(0f, -_calibrationYAngle, 0f, Space.World);
        }

        public void CalibratePressed()
        {
            CalibrateYAngle();
        }

        public float GetPitch()
        {
            // Maps Unity's 0..360 euler x to a signed angle, e.g. 350 becomes -10, so callers can
            // compare it against negative thresholds.
            float pitch = transform.eulerAngles.x > 180f ? transform.eulerAngles.x - 360f : transform.eulerAngles.x;
            return pitch;
        }

        public void UpdateRotation()
        {
            ApplyGyroRotation();
            ApplyCalibration();
        }

        public void Reset()
        {
            _currentYaw = 0f;
            _currentPitch = 0f;
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
