using System;

namespace Trigger.Curves
{
    /// <summary>
    /// Controls how banking is applied to the spline. Banking is only applied
    /// during segment normal generation
    /// </summary>
    [Serializable]
    public enum BankingMode
    {
        /// <summary>
        /// Banking is computed automatically
        /// </summary>
        Auto,

        /// <summary>
        /// Banking is determined using a noise function
        /// </summary>
        Manual,

        /// <summary>
        /// Banking is not applied
        /// </summary>
        Off
    }

    /// <summary>
    /// Controls which aspects of spline are debug drawn in the scene view
    /// </summary>
    [Flags]
    public enum DebugDrawLine
    {
        /// <summary>
        /// Places a line between control points
        /// </summary>
        ControlPoints = 1 << 0,

        /// <summary>
        /// Approximates the position of the spline
        /// </summary>
        Spline = 1 << 1,

        /// <summary>
        /// Shows the normal vector for points along the spline
        /// </summary>
        Normal = 1 << 2,

        /// <summary>
        /// Shows the tangent vector for points along the spline
        /// </summary>
        Tangent = 1 << 3,

        /// <summary>
        /// Shows the curvature at points along the spline
        /// </summary>
        Curvature = 1 << 4,

        /// <summary>
        /// Shows the spline's bank factor
        /// </summary>
        Bank = 1 << 5
    }
}
