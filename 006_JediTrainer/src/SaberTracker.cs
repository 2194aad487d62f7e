/*
 * Keeps the object at the camera-relative position and rotation it had at start, easing toward
 * that pose each LateUpdate while a slow random wobble tilts its rotation.
 */
using UnityEngine;
using System;

namespace JediTrainer{
    public class SaberTracker : MonoBehaviour {
        Vector3 offset;
        Quaternion rotationOffset;

        Quaternion driftTarget;
        Quaternion driftOffset;

        void Start() {
            offset = Camera.main.transform.InverseTransformPoint(transform.position);
            rotationOffset = Quaternion.Inverse(Camera.main.transform.rotation) * transform.rotation;

            driftTarget = Quaternion.identity;
            driftOffset = Quaternion.identity;
        }

        void LateUpdate() {
            // Once the drift comes within 4 degrees of its target, a new target is picked, with
            // integer pitch and yaw from -10 to 9.
            if(Quaternion.Angle(driftOffset, driftTarget) < 4) {
                driftTarget = Quaternion.Euler(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0);
            }

            driftOffset = Quaternion.Lerp(driftOffset, driftTarget, Time.deltaTime * 0.2f);

            Quaternion r = Camera.main.transform.rotation * rotationOffset * driftOffset;

            transform.position = Vector3.Lerp(transform.position, Camera.main.transform.TransformPoint(offset), Time.deltaTime * 6);
            transform.rotation = Quaternion.Slerp(transform.rotation, r, Time.deltaTime * 5);
        }
    }
}
