using UnityEngine;

public class SD_Test : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Starts Vuforia initialization when this object starts.
        Vuforia.VuforiaRuntime.Instance.InitVuforia();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
