// Stand-in for UnityEngine's physics types (Unity engine): Ray, RaycastHit, Collider, BoxCollider, Rigidbody.
// There is no physics here: bodies hold state, and a raycast hits the nearest active box collider.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public float distance { get; set; }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Where the ray enters the box (in the box's local space, then back in the world), if it does.</summary>
        internal bool Hit(Ray ray, out Vector3 point)
        {
            point = default(Vector3);
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformVector(ray.direction);
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Mathf.Abs(d[i]) < 1e-9f) { if (Mathf.Abs(o[i]) > half) return false; continue; }
                float a = (-half - o[i]) / d[i], b = (half - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(a, b));
                far = Mathf.Min(far, Mathf.Max(a, b));
            }
            // A ray that starts inside the box hits it at its origin, at distance 0. Unity's
            // Raycast ignores colliders that contain the ray's origin.
            if (far < Mathf.Max(near, 0f)) return false;
            point = transform.TransformPoint(o + d * Mathf.Max(near, 0f) + center);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// Force and Acceleration change nothing here, and Impulse adds force straight to velocity
        /// without dividing by mass, unlike Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) velocity += force; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 point;
                if (!box.enabled || !box.Hit(ray, out point)) continue;
                float distance = Vector3.Distance(ray.origin, point);
                if (distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = point, collider = box, distance = distance };
                found = true;
            }
            return found;
        }
    }
}
