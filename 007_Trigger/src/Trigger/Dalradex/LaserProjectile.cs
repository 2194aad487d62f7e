/*
 * At start, spawns the projectile's particle effect as a child, moves every child onto the
 * projectile's layer, and multiplies the effect's particle start size and trail widths by scale.
 */
using UnityEngine;

namespace Trigger.Dalradex {

    public class LaserProjectile : MonoBehaviour {

        public GameObject projectileParticle;
        public float scale;

        void Start() {

            projectileParticle = Instantiate(projectileParticle, transform, false) as GameObject;

            // GetComponentsInChildren includes the root and the just-spawned effect, so the layer
            // copy reaches the effect too.
            foreach(Transform child in gameObject.GetComponentsInChildren<Transform>()) {
                child.gameObject.layer = gameObject.layer;
            }

            projectileParticle.transform.localScale = Vector3.one;

            var particles = projectileParticle.GetComponentInChildren<ParticleSystem>();
            var trail = projectileParticle.GetComponentInChildren<TrailRenderer>();

            if(particles) {
                particles.startSize *= scale;
                particles.Play();
            }

            if(trail) {
                trail.startWidth *= scale;
                trail.endWidth *= scale;
            }

        }
    }
}
