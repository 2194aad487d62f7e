/*
 * Static extension helpers: an in-place list shuffle using one shared random generator, a clock
 * comparison, a buffered stream copy, and ways to copy or smoothly rotate a transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Trigger.Utils
{
	public static class Extensions
	{
	    private static readonly System.Random Rng = new System.Random();

	    /// <summary>
	    /// Fisher–Yates: walking n down from Count-1, it swaps slot n with a random slot k in 0..n.
	    /// Lists with 0 or 1 items are left unchanged.
	    /// </summary>
	    public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1) {
                n--;
                int k = Rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

	    public static bool IsInTheFuture(this DateTime timestamp)
        {
            // Compares against DateTime.Now, the local clock time.
            return DateTime.Now < timestamp;
        }

        public static void CopyTo(this Stream input, Stream output)
        {
            // Copies in 16 KB chunks until Read returns 0. It neither flushes the output nor
            // rewinds either stream.
            byte[] buffer = new byte[16*1024];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        public static void SetTo(this Transform thiz, Transform transform)
        {
            thiz.position = transform.position;
            thiz.rotation = transform.rotation;
            // Copies the local scale, not the world scale, so a different parent scale gives a
            // different world size.
            thiz.localScale = transform.localScale;
        }

        public static void SetToLocal(this Transform thiz, Transform transform)
        {
            thiz.localPosition = transform.localPosition;
            thiz.localRotation = transform.localRotation;
            thiz.localScale = transform.localScale;
        }

        public static void SetRotationWithSmoothing(this Transform thiz, Transform transform, Vector3 smoothing)
        {
            // Velocity restarts at zero on every call, so each call is one damped step from rest
            // using SmoothDampAngle's default Time.deltaTime.
            Vector3 velocity = Vector3.zero;
            Vector3 euler = thiz.rotation.eulerAngles;
            Vector3 targetEuler = transform.rotation.eulerAngles;
            euler.x = Mathf.SmoothDampAngle(euler.x, targetEuler.x, ref velocity.x, smoothing.x);
            euler.y = Mathf.SmoothDampAngle(euler.y, targetEuler.y, ref velocity.y, smoothing.y);
            euler.z = Mathf.SmoothDampAngle(euler.z, targetEuler.z, ref velocity.z, smoothing.z);
            thiz.rotation = Quaternion.Euler(euler);
        }
	}
}
