/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HologramCard : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
