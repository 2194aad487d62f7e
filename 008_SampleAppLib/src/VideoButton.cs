/*
 * Binds to one VideoData and redraws whenever its StateChanged event fires: UpdateState caches
 * CurrentState, localizes the title and state names, and disables the button while the video's
 * file is missing. Setup removes the old subscription before binding a new video.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A video in the menu's list: its localized title and state. Pressing an available video plays
/// it, in Cardboard mode through "transitionscene".
/// </summary>
public class VideoButton : MonoBehaviour {
	public Text Title;
	public Text StateLabel;

	VideoData data;

	public VideoData.State CurrentButtonState;

	void Start() {
		GetComponent<Button>().onClick.AddListener(OnPress);
	}

	public void Setup(VideoData video) {
		if (data != null)
			data.StateChanged -= UpdateState;
		data = video;
		name = "Video_" + data.ID;
		data.StateChanged += UpdateState;
		UpdateState();
	}

	void OnDestroy() {
		if (data != null)
			data.StateChanged -= UpdateState;
	}

	public void UpdateState() {
		CurrentButtonState = data.CurrentState;
		Title.text = Localize(data.ID);
		// The label's key is the enum name, such as "AvailablePlayedBefore".
		StateLabel.text = Localize(CurrentButtonState.ToString());
		GetComponent<Button>().interactable = CurrentButtonState != VideoData.State.NotAvailableYet;
	}

	static string Localize(string id) {
		return LocalizationManager.Instance == null ? id : LocalizationManager.Instance.GetString(id);
	}

	/// <summary>
	/// Checks the state cached by the last UpdateState, not the file itself.
	/// </summary>
	void OnPress() {
		if (CurrentButtonState == VideoData.State.NotAvailableYet)
			return;
		Settings.CurrentVideo = data;
		Application.LoadLevel(Settings.VRMode == Settings.VRModeType.Cardboard ? "transitionscene" : "videoplayback");
	}
}
