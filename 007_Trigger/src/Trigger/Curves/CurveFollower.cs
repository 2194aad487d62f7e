using UnityEngine;

namespace Trigger.Curves
{
    /// <summary>
    /// Moves along a measured CatmullRom by distance, facing along the curve. On a closed loop it
    /// wraps round and counts time again from the loop's start; on an open curve it stops at the
    /// end. Either way it raises Evt_ReachedEnd with the time it got there.
    /// </summary>
    public class CurveFollower
    {
        public event System.Action<float> Evt_ReachedEnd = (float time) => { };

        public CatmullRom Curve { get; private set; }
        public float PositionAlongCurve { get; private set; }

        private float _lastTime;

        public void StartMoving(CatmullRom curve, float startTime, out Vector3 position, out Quaternion rotation)
        {
            Curve = curve;
            _lastTime = startTime;
            PositionAlongCurve = 0f;
            GetPose(out position, out rotation);
        }

        /// <summary>
        /// Advances by speed times the time since the last call and puts view there.
        /// </summary>
        public void MoveAlongCurve(float time, float speed, Transform view)
        {
            PositionAlongCurve += (time - _lastTime) * speed;
            _lastTime = time;

            var reachedEnd = PositionAlongCurve >= Curve.Length;
            if (reachedEnd)
            {
                if (Curve.CloseLoop)
                {
                    PositionAlongCurve -= Curve.Length;
                    _lastTime = 0f;
                }
                else
                {
                    PositionAlongCurve = Curve.Length;
                }
            }

            Vector3 position;
            Quaternion rotation;
            GetPose(out position, out rotation);
            view.position = position;
            view.rotation = rotation;

            if (reachedEnd)
                Evt_ReachedEnd(time);
        }

        private void GetPose(out Vector3 position, out Quaternion rotation)
        {
            var point = Curve.GetPointAtDistance(PositionAlongCurve);
            position = point.Position;
            rotation = point.Tangent == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(point.Tangent);
        }
    }
}
