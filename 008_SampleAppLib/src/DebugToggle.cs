using UnityEngine;

public class DebugToggle : MonoBehaviour
{
	public GameObject DbgMenu;	

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		// Counts only the third finger landing, so resting two fingers then tapping a third
		// toggles once per tap.
		if ((Input.touchCount > 2 && Input.touches [2].phase == TouchPhase.Began)
		    || Input.GetKeyDown (KeyCode.F1)) {
			// Flips the menu's current visibility and needs DbgMenu assigned.
			DbgMenu.gameObject.SetActive (!DbgMenu.gameObject.activeInHierarchy);
		}
	}
}
