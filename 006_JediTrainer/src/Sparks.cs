/*
 * Moves the spark effects to a hit point and sends out a burst of particles there.
 */
using UnityEngine;

namespace JediTrainer{
    public class Sparks : MonoBehaviour {
        public ParticleSystem droidSparks;
        public ParticleSystem jediSparks;
        public ParticleSystem sithSparks;
        public ParticleSystem currentUserSparks;

        public GameObject debugObject;

        void Start () {
        }
        
        void Update () {
            
        }

        public void ShowSparks(Vector3 coords) {
            transform.position = coords;
            // The user's current spark system and the droid's system each emit 20 particles at the
            // new position.
            currentUserSparks.Emit(20);
            droidSparks.Emit(20);
        }

    }
}
