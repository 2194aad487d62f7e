/*
 * Spawns explosion effects into a container object under World, from several ExplosionGenerator
 * sources whose coroutines run on this controller. StartExplosions starts the box and
 * camera-frustum fields plus one of the two timed lists. StopExplosions stops every source,
 * replaces the container and marks the timed entries unplayed so a later start replays them. The
 * caller keeps ExperienceTime current through UpdateExperienceTime, and the timed lists fire
 * against it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Trigger
{
	public class DalradexExplosionController : MonoBehaviour
	{
		public Transform World;
        public GameObject[] ExplosionAssets;
		public GameObject[] LaserExplosionAssets;
        /// <summary>
        /// Spawning is skipped while the container already holds more than this many effects, so
        /// with 30 it can reach 31; forced explosions ignore the cap.
        /// </summary>
        public int MaxExplosions = 30;
        public float ExplosionLifetime = 4.0f;
        public float ExperienceTime { get; private set; }
        
		public BoxExplosionField DreadnoughtExplosions;
        public CameraFrustumExplosionField CameraExplosions;
        public TimedExplosions TimedExplosions;
        public TimedExplosions TimedExplosionsSocial;
        private GameObject _explosionContainer;
        private bool _explosionsActive;
        
        public void Awake()
        {
            _explosionContainer = new GameObject("group-explosions");
            _explosionContainer.transform.parent = World;
        }
        
        /// <summary>
        /// A second call while explosions are active is ignored, even with a different isSocial
        /// value; isSocial only picks which timed list plays.
        /// </summary>
        public void StartExplosions(bool isSocial)
        {
            if (_explosionsActive)
                return;

            _explosionsActive = true;
            ExperienceTime = 0;

            DreadnoughtExplosions.Start(this);
            CameraExplosions.Start(this);

            if (!isSocial)
            {
                TimedExplosions.Start(this);
            }
            else
            {
                TimedExplosionsSocial.Start(this);
            }
        }
        
        /// <summary>
        /// All four generators are stopped whichever mode was started; Stop does nothing for one
        /// that was never started.
        /// </summary>
        public void StopExplosions()
        {
            DreadnoughtExplosions.Stop();
            CameraExplosions.Stop();
            TimedExplosions.Stop();
            TimedExplosionsSocial.Stop();
            
            _explosionsActive = false;
            
            // Destroying the container removes every spawned effect with it; a new one is made at
            // once so CreateExplosion still has a parent.
            Destroy(_explosionContainer);
            _explosionContainer = new GameObject("group-explosions");
            _explosionContainer.transform.parent = World;

            for (int i = 0; i < TimedExplosions.Explosions.Count; i++)
            {
                TimedExplosions.Explosions[i].HasPlayed = false; 
            }

            for (int i = 0; i < TimedExplosionsSocial.Explosions.Count; i++)
            {
                TimedExplosionsSocial.Explosions[i].HasPlayed = false;
            }
        }

        public void UpdateExperienceTime(float t)
        {
            ExperienceTime = t;
        }

        public void CreateExplosion(Vector3 explosionPosition, bool isFrustumExplosion = false, float scale = 1.0f, bool forceCreation = false)
        {
            if (!forceCreation && _explosionContainer.transform.childCount > MaxExplosions)
                return;

            // Frustum, cluster and timed explosions draw from LaserExplosionAssets, and the box
            // and sphere fields from ExplosionAssets. Integer Random.Range excludes its upper
            // bound, so the index always falls inside the array.
            var explosions = isFrustumExplosion == false ? ExplosionAssets : LaserExplosionAssets;
            var explosionId = Random.Range(0, explosions.Length);
            var explosionObj = (GameObject)Object.Instantiate(explosions[explosionId], explosionPosition, Quaternion.identity, _explosionContainer.transform);
            
            var explosionParticles = explosionObj.GetComponent<ParticleSystem>();
            // Each asset's root needs a ParticleSystem; its start size is multiplied by scale.
            explosionParticles.startSize *= scale;
        }

        /// <summary>
        /// Walks a short random path from point, spawning a laser explosion every 0.05 seconds
        /// until the step lengths add up to 0.3. Each step turns the heading by the acceleration
        /// and moves 0 to 0.1 along it. After 0.15, the acceleration gets one new random direction,
        /// which bends the path.
        /// </summary>
        public IEnumerator CreateClusterExplosions(Vector3 point)
        {
            float dist = 0;
            Vector3 velocity = Random.insideUnitSphere.normalized;
            // The acceleration is perpendicular to the starting direction, which is then flattened
            // so the initial heading has no vertical part.
            Vector3 acceleration = Vector3.Cross(Random.insideUnitSphere, velocity).normalized;
            velocity.y = 0;

            bool accelerationShifted = false;
            while (dist < 0.3f)
            {
                velocity += acceleration;
                var dp = velocity.normalized * Random.Range(0.0f, 0.1f);
                point += dp;
                dist += dp.magnitude;
                CreateExplosion(point, true);
                yield return new WaitForSeconds(0.05f);
                if (dist > 0.15f && !accelerationShifted)
                {
                    accelerationShifted = true;
                    acceleration = Vector3.Cross(Random.insideUnitSphere, velocity).normalized;
                }
            }
            yield return null;
        }

        private void OnDrawGizmosSelected()
        {
            DreadnoughtExplosions.DrawGizmos();
            CameraExplosions.DrawGizmos();
            TimedExplosions.DrawGizmos();
        }
    }

    /// <summary>
    /// Base for the explosion sources held as serialized fields of the controller. Start runs
    /// DoExplosions as a coroutine on the controller and keeps only the latest handle for Stop;
    /// StartExplosions' active flag keeps Start from being called twice in a row.
    /// </summary>
    [System.Serializable]
    public abstract class ExplosionGenerator
    {
        protected DalradexExplosionController Parent;

        public void Start(DalradexExplosionController parent)
        {
            Parent = parent;
            _explosionCoroutine = parent.StartCoroutine(DoExplosions());
        }

        public void Stop()
        {
            if (_explosionCoroutine != null)
                Parent.StopCoroutine(_explosionCoroutine);
        }

        protected abstract IEnumerator DoExplosions();

        private Coroutine _explosionCoroutine;

        public virtual void DrawGizmos()
        {
            
        }
    }

    [System.Serializable]
    public class SphereExplosionField : ExplosionGenerator
    {
        public Transform Center;
        public float Radius;

        [Tooltip("Explosions Per Second")]
        [Range(1, 50)]
        public float ExplosionFrequency = 50;

        /// <summary>
        /// Waits 2 seconds, then spawns one explosion every 1/ExplosionFrequency seconds (0.02 at
        /// the default 50) at a random point within Radius of Center, or of the world origin when
        /// Center is unset. A coroutine resumes at most once per frame, so the frame rate also caps
        /// the rate.
        /// </summary>
        protected override IEnumerator DoExplosions()
        {
            if (Parent.ExplosionAssets == null)
                yield break;

            yield return new WaitForSeconds(2);

            while (true)
            {
                yield return new WaitForSeconds(1/ExplosionFrequency);
                Vector3 explosionOrigin = Vector3.zero;
                if (null != Center)
                {
                    explosionOrigin = Center.position;
                }
                Vector3 explosionPosition = Random.insideUnitSphere * Radius;
                explosionPosition += explosionOrigin;
                Parent.CreateExplosion(explosionPosition);
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (Center == null)
                return;

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(Center.position, Radius);
        }
    }

    [System.Serializable]
    public class BoxExplosionField : ExplosionGenerator
    {
        public Transform Origin;
        public Vector3 Offset;

        [Tooltip("Explosions Per Second")]
        [Range(1, 50)]
        public float ExplosionFrequency = 50;

        public Vector3 Scale = new Vector3(1, 1, 1);

        protected override IEnumerator DoExplosions()
        {
            yield return new WaitForSeconds(2);

            while (true)
            {
                yield return new WaitForSeconds(1/ExplosionFrequency);
                // Random.Range spans -Scale to Scale, so halving gives a box of size Scale;
                // Scale.x 4 gives -2 to 2. The box is axis-aligned in world space and centred on
                // Origin plus Offset.
                Vector3 explosionPosition = new Vector3(Random.Range(-Scale.x, Scale.x), Random.Range(-Scale.y, Scale.y), Random.Range(-Scale.z, Scale.z)) / 2;
                explosionPosition += Origin.position;
                explosionPosition += Offset;
                Parent.CreateExplosion(explosionPosition);
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (Origin == null)
                return;

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(Origin.position + Offset, Scale);
        }
    }

    [System.Serializable]
    public class MeshExplosionField : ExplosionGenerator
    {
        public Mesh[] Meshes;
        public Transform Target;

        [Tooltip("Explosions Per Second")]
        [Range(1, 50)]
        public float ExplosionFrequency = 50;

        protected override IEnumerator DoExplosions()
        {
            if (Meshes == null || Target == null)
                yield break;

            yield return new WaitForSeconds(2);
            
            while (true)
            {
                yield return new WaitForSeconds(1/ExplosionFrequency);

                // Picks a random triangle of a random mesh, then a point on edge p1-p2, then a
                // point between that and p3, all in mesh space. TransformPoint moves the point
                // into Target's world space. Points lie in the triangle but are not spread evenly
                // over it.
                var mesh = Meshes[Random.Range(0, Meshes.Length)];

                int numTris = mesh.triangles.Length/3;
                var triIndex = Random.Range(0, numTris)*3;
                Vector3 p1 = mesh.vertices[mesh.triangles[triIndex]];
                Vector3 p2 = mesh.vertices[mesh.triangles[triIndex+1]];
                Vector3 p3 = mesh.vertices[mesh.triangles[triIndex+2]];
                Vector3 explosionPosition = Vector3.Lerp(p1, p2, Random.Range(0.0f, 1.0f));
                explosionPosition = Vector3.Lerp(explosionPosition, p3, Random.Range(0.0f, 1.0f));
                explosionPosition = Target.TransformPoint(explosionPosition);
                Parent.CreateExplosion(explosionPosition);
            }
        }
    }

    [System.Serializable]
    public class CameraFrustumExplosionField : ExplosionGenerator
    {
        public Camera TargetSpaceCamera;
        public float NearPlane;
        public float FarPlane = 30.0f;

        [Tooltip("Explosions Per Second")]
        [Range(1, 50)]
        public float ExplosionFrequency = 50;
        
        private float _fov;

        private float _nearHeight;
        private float _farHeight;

        private float _nearWidth;
        private float _farWidth;

        private Vector3 _nearCenter;
        private Vector3 _farCenter;

        protected override IEnumerator DoExplosions()
        {
            if (Parent.LaserExplosionAssets == null)
                yield break;

            // The field of view is read once when the coroutine starts.
            _fov = TargetSpaceCamera.fieldOfView * Mathf.Deg2Rad;

            yield return new WaitForSeconds(2);

            while (true)
            {
                yield return new WaitForSeconds(1/ExplosionFrequency);

                // Sizes are recomputed only when the camera's transform reports a change. Height
                // is 2 * tan(fov / 2) * distance: with a 60 degree FOV and FarPlane 30 the far
                // height is about 34.6, and width is height times aspect.
                if (TargetSpaceCamera.transform.hasChanged)
                {
                    _nearCenter = TargetSpaceCamera.transform.position + TargetSpaceCamera.transform.forward*NearPlane;
                    _farCenter = TargetSpaceCamera.transform.position + TargetSpaceCamera.transform.forward*FarPlane;

                    _nearHeight = 2*Mathf.Tan(_fov/2)*NearPlane;
                    _farHeight = 2*Mathf.Tan(_fov/2)*FarPlane;

                    _nearWidth = _nearHeight*TargetSpaceCamera.aspect;
                    _farWidth = _farHeight*TargetSpaceCamera.aspect;
                }

                var randomWidth = Random.Range(-0.5f, 0.5f);
                var randomHeight = Random.Range(-0.5f, 0.5f);
                var randomDepth = Random.Range(0.0f, 1.0f);

                // The same offsets place matching points on the near and far planes, and the depth
                // blend picks a point on the line between them, so the result stays inside the
                // frustum slice.
                var randomNear = _nearCenter + TargetSpaceCamera.transform.right*randomWidth*_nearWidth + TargetSpaceCamera.transform.up*randomHeight*_nearHeight;
                var randomFar = _farCenter + TargetSpaceCamera.transform.right*randomWidth*_farWidth + TargetSpaceCamera.transform.up*randomHeight*_farHeight;
                Vector3 randomWhereverYouAre = Vector3.Lerp(randomNear, randomFar, randomDepth);

                Parent.CreateExplosion(randomWhereverYouAre, true);

                // About one loop in five also runs a cluster, and this loop waits for the cluster
                // to finish before continuing.
                if (Random.Range(0.0f, 1.0f) > 0.8f)
                {
                    yield return Parent.StartCoroutine(Parent.CreateClusterExplosions(randomWhereverYouAre));    
                }
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (TargetSpaceCamera == null)
                return;

            Gizmos.color = Color.red;
            Gizmos.matrix = TargetSpaceCamera.transform.localToWorldMatrix;
            Gizmos.DrawFrustum(TargetSpaceCamera.transform.position, TargetSpaceCamera.fieldOfView, NearPlane, FarPlane, TargetSpaceCamera.aspect);
        }
    }

    /// <summary>
    /// Checks every frame and fires each entry once, when ExperienceTime reaches its Time less
    /// 0.016; an entry at 5.0 fires once ExperienceTime is 4.984. An empty list ends at once;
    /// otherwise the coroutine ends on the first frame in which all entries had already played.
    /// </summary>
    [System.Serializable]
    public class TimedExplosions : ExplosionGenerator
    {
        [System.Serializable]
		public class TimedExplosion
		{
			public float Time;
			public Transform Transform;
            public bool HasPlayed { get; set; }
		}

		public List<TimedExplosion> Explosions;

        protected override IEnumerator DoExplosions()
        {
            if (Explosions.Count <= 0)
                yield break;

            while (true)
            {
                yield return null;

                var playedAllExplosions = true;
                for (int i = 0; i < Explosions.Count; ++i)
                {
                    TimedExplosion explosion = Explosions[i];
                    if (!explosion.HasPlayed)
                    {
                        if (Parent.ExperienceTime >= (explosion.Time - 0.016f))
                        {
                            // Size grows with distance to the main camera and is clamped: 10 at
                            // the camera, 15 at 25.5, 20 at 51 or beyond. The explosion is forced,
                            // so the count cap is ignored.
                            var scale = Mathf.Lerp(10, 20, Vector3.Distance(explosion.Transform.position, Camera.main.transform.position)/51.00f);
                            Parent.CreateExplosion(explosion.Transform.position, true, scale, true);
                            explosion.HasPlayed = true;
                        }

                        playedAllExplosions = false;
                    }
                }

                if (playedAllExplosions)
                    yield break;
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (Explosions == null || Explosions.Count <= 0)
                return;

            Gizmos.color = Color.red;
            foreach (var e in Explosions)
            {
                Gizmos.DrawWireSphere(e.Transform.position, 0.1f);
            }
        }
    }
    
}
