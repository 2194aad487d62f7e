/*
 * Plain data for one sampled point on a curve: its position, direction vectors, bank, and distance
 * along the curve.
 */
using UnityEngine;

namespace Trigger.Curves
{
    public class CurvePoint
    {
        public Vector3 Position;
        public Vector3 Tangent;
        public Vector3 Curvature;
        public Vector3 Normal;
        public float Bank;
        public float DistanceOnCurve;
    }
}
