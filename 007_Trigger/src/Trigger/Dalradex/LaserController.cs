/*
 * Fires laser prefabs at random. Starting after one second and then every 0.2 s, each shot
 * succeeds with probability Frequency. A successful shot spawns from a random muzzle, gets a unit
 * impulse along its forward axis, is reparented under the app's laser container and is destroyed
 * after LaserLifetime.
 */
using UnityEngine;

namespace Trigger.Dalradex {

    public class LaserController : MonoBehaviour {

        public Transform[] Muzzels;
        public GameObject Laser;
        public float LaserVelocity;
        public float LaserLifetime;
        [Range(0, 1)]
        public float Frequency;
        public bool Activate;

        Transform _laserParent;

        void Awake() {
            DalradexApp app = FindObjectOfType<DalradexApp>();
            _laserParent = app.LaserContainer;
        }

        void Start() {
            InvokeRepeating("Fire", 1f, 0.2f);
        }

        void Fire() {
            if(Random.Range(0f, 1f) < Frequency) {
                var muzzel = Muzzels[Random.Range(0, Muzzels.Length)];
                // Spawning under the muzzle gives the laser the muzzle's pose. SetParent with true
                // then keeps that world pose under the container, so it does not follow the
                // muzzle.
                var laser = (GameObject)Instantiate(Laser, muzzel, false);
                laser.transform.localScale = Vector3.one;
                laser.GetComponent<Rigidbody>().AddForce(laser.transform.forward, ForceMode.Impulse);
                laser.transform.SetParent(_laserParent, true);
                Destroy(laser, LaserLifetime);
            }
        }
    }
}
