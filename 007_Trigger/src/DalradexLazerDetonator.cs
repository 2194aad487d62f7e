/*
 * On start, half the time, the object waits a random 0.3 to 0.8 seconds, spawns one randomly
 * picked explosion prefab at its position, then destroys itself.
 */
using UnityEngine;

public class DalradexLazerDetonator : MonoBehaviour {

    public GameObject[] Explosions;

    #region Constants
    const float MinDetonationTime = 0.3f;
    const float MaxDetonationTime = 0.8f;
    #endregion

    void Start() {

        // In the other half, this script leaves the object in place.
        if(Random.Range(0f,1f) <= 0.5f) {
            StartCoroutine(Detonate(Random.Range(MinDetonationTime, MaxDetonationTime)));
        }
    }

    System.Collections.IEnumerator Detonate(float waitTime) {

        yield return new WaitForSeconds(waitTime);

        if(Explosions != null && Explosions.Length > 0) {
            Instantiate(Explosions[Random.Range(0, Explosions.Length)], transform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }
}
