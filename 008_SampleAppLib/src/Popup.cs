using UnityEngine;

/// <summary>
/// The menu's popup: showing is its Panel being active; cancelling hides it.
/// </summary>
public class Popup : MonoBehaviour {
	private static Popup _instance;

	public static Popup Instance {
		get { return _instance; }
	}

	public GameObject Panel;

	void Awake() {
		_instance = this;
	}

	public bool IsShowing() {
		return Panel.activeSelf;
	}

	public void ResultCancel() {
		Panel.SetActive(false);
	}
}
