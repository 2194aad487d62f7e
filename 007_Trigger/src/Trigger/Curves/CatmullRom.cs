/*
 * Turns control transforms into a table indexed by length along the curve. MeasureCurve samples
 * every segment at doubling rates until the chord length settles, leaving the finest samples and
 * Length. GetPointAtDistance then binary-searches those samples and blends the two neighbours.
 * Positions are read only while measuring, so a moved control point needs MeasureCurve again
 * before lookups show it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Curves
{
    /// <summary>
    /// A Catmull-Rom spline through the positions of ControlPoints, in their order; with
    /// CloseLoop the last point joins back to the first. MeasureCurve samples it into points
    /// with their distance along the curve, so it can be walked by distance.
    /// </summary>
    public class CatmullRom
    {
        public Transform[] ControlPoints;
        public bool CloseLoop;
        /// <summary>
        /// MeasureCurve doubles its samples until the length changes by less than this.
        /// </summary>
        public double Epsilon = 0.001;

        public float Length { get; private set; }

        /// <summary>
        /// Caps refinement: from 8 samples per segment the rates run 16, 32 and so on up to 1024,
        /// and stop there even if the length has not settled.
        /// </summary>
        private const int MaxSamplesPerSegment = 1024;

        private readonly int _samplesPerSegment;
        private readonly List<CurvePoint> _points = new List<CurvePoint>();

        public CatmullRom(int samplesPerSegment, Transform[] controlPoints)
        {
            _samplesPerSegment = samplesPerSegment;
            ControlPoints = controlPoints;
        }

        public void Clear()
        {
            _points.Clear();
            Length = 0f;
        }

        public void MeasureCurve()
        {
            var samples = _samplesPerSegment;
            var length = Sample(samples);
            while (samples < MaxSamplesPerSegment)
            {
                samples *= 2;
                var finer = Sample(samples);
                // Convergence is tested before length is replaced, so Length always comes from the
                // last Sample call, whose points are the ones left in _points.
                var converged = System.Math.Abs(finer - length) < Epsilon;
                length = finer;
                if (converged)
                    break;
            }
            Length = length;
        }

        /// <summary>
        /// The point at distance along the measured curve, clamped to its ends.
        /// </summary>
        public CurvePoint GetPointAtDistance(float distance)
        {
            // Reached when the curve was never measured, was cleared, or has no control points; a
            // new default CurvePoint comes back.
            if (_points.Count == 0)
                return new CurvePoint();

            if (_points.Count == 1)
                return _points[0];

            // The first sample at or past distance, found by halving.
            int lower = 1, upper = _points.Count - 1;
            while (lower < upper)
            {
                var middle = (lower + upper) / 2;
                if (_points[middle].DistanceOnCurve < distance)
                    lower = middle + 1;
                else
                    upper = middle;
            }

            // A negative distance ends on the first segment with t 0, and a distance beyond Length
            // ends on the last with t 1. Example: sample distances 0, 1, 2.5 and a query of 2 give
            // upper 2 and t = (2 - 1) / 1.5 ≈ 0.67.
            var a = _points[upper - 1];
            var b = _points[upper];
            var span = b.DistanceOnCurve - a.DistanceOnCurve;
            var t = span > 0f ? Mathf.Clamp01((distance - a.DistanceOnCurve) / span) : 0f;
            return new CurvePoint
            {
                Position = Vector3.Lerp(a.Position, b.Position, t),
                Tangent = Vector3.Lerp(a.Tangent, b.Tangent, t).normalized,
                DistanceOnCurve = Mathf.Clamp(distance, 0f, Length),
            };
        }

        private float Sample(int samplesPerSegment)
        {
            // Each call rebuilds the table. Distances are running sums of chords, which approach
            // the true arc length as the rate rises.
            _points.Clear();
            var count = ControlPoints == null ? 0 : ControlPoints.Length;
            // Example: 4 points give 3 open segments or 4 closed ones. Fewer than 2 points give
            // none, which leaves only the start point.
            var segments = count < 2 ? 0 : (CloseLoop ? count : count - 1);
            var length = 0f;

            if (count > 0)
                _points.Add(new CurvePoint { Position = ControlPoints[0].position, Tangent = TangentAt(0, 0f) });

            for (var segment = 0; segment < segments; segment++)
            {
                for (var i = 1; i <= samplesPerSegment; i++)
                {
                    var t = (float)i / samplesPerSegment;
                    var position = PositionAt(segment, t);
                    length += Vector3.Distance(_points[_points.Count - 1].Position, position);
                    _points.Add(new CurvePoint { Position = position, Tangent = TangentAt(segment, t), DistanceOnCurve = length });
                }
            }
            return length;
        }

        private Vector3 Point(int index)
        {
            var count = ControlPoints.Length;
            // Loop indices wrap in both directions. Open indices clamp, so an end segment reuses
            // its end point as the outer neighbour. Example with 4 points: index -1 becomes 3 when
            // closed and 0 when open.
            index = CloseLoop ? ((index % count) + count) % count : Mathf.Clamp(index, 0, count - 1);
            return ControlPoints[index].position;
        }

        private Vector3 PositionAt(int segment, float t)
        {
            Vector3 p0 = Point(segment - 1), p1 = Point(segment), p2 = Point(segment + 1), p3 = Point(segment + 2);
            // At t 0 this gives p1 and at t 1 it gives p2, so the curve passes through each
            // control point.
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t
                + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
        }

        private Vector3 TangentAt(int segment, float t)
        {
            // Returns the t-derivative of PositionAt, normalized; a single point has no direction.
            if (ControlPoints.Length < 2)
                return Vector3.zero;
            Vector3 p0 = Point(segment - 1), p1 = Point(segment), p2 = Point(segment + 1), p3 = Point(segment + 2);
            return (0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * t
                + 3f * (3f * p1 - p0 - 3f * p2 + p3) * t * t)).normalized;
        }
    }
}
