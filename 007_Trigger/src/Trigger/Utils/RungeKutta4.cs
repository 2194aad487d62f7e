using System;

namespace Trigger.Utils
{
    /// <summary>
    /// Fourth-order Runge-Kutta step for a 1-D body: accel(x, v) gives the acceleration at
    /// position x and velocity v.
    /// </summary>
    public static class RungeKutta4
    {
        public static void Integrate(ref float x, ref float v, float dt, Func<float, float, float> accel)
        {
            float x1 = x, v1 = v, a1 = accel(x1, v1);
            float x2 = x + 0.5f * v1 * dt, v2 = v + 0.5f * a1 * dt, a2 = accel(x2, v2);
            float x3 = x + 0.5f * v2 * dt, v3 = v + 0.5f * a2 * dt, a3 = accel(x3, v3);
            float x4 = x + v3 * dt, v4 = v + a3 * dt, a4 = accel(x4, v4);

            x += dt / 6f * (v1 + 2f * v2 + 2f * v3 + v4);
            v += dt / 6f * (a1 + 2f * a2 + 2f * a3 + a4);
        }
    }
}
