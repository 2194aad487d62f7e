using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 Angle;
	public float FrequencySeconds;

	float count;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		count += Time.deltaTime;
		// Subtracting the period instead of resetting keeps leftover time, so steps stay on
		// schedule; at most one step per frame.
		if ( count > FrequencySeconds ){
			count -= FrequencySeconds;
			transform.Rotate ( Angle );
		}
	}
}
