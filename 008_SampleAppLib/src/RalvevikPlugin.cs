using UnityEngine;
using ZallaNo;

/// <summary>
/// The feature's calls to the phone: immersive mode hides the host's status bar; the photo
/// permission prompt is the phone's own and is only logged here.
/// </summary>
public class RalvevikPlugin {
	private static RalvevikPlugin _instance;

	public static RalvevikPlugin Instance {
		get {
			if (_instance == null)
				_instance = new RalvevikPlugin();
			return _instance;
		}
	}

	public void Immersive(bool immersive) {
		Debug.Log("RalvevikPlugin - Immersive: " + immersive);
		if (immersive)
			NativeLayerController.Instance.HideStatusBar();
		else
			NativeLayerController.Instance.ShowStatusBar();
	}

	public void AskForPhotoPermission() {
		Debug.Log("RalvevikPlugin - AskForPhotoPermission");
	}
}
