using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A next-video button in playback: pressing it finishes this video and plays its own.
/// </summary>
public class VideoButtonVR : MonoBehaviour {
	public VideoData data;
	public Text Title;

	void Start() {
		GetComponent<Button>().onClick.AddListener(OnPress);
	}

	public void Setup(VideoData video) {
		data = video;
		name = "VideoVR_" + data.ID;
		Title.text = LocalizationManager.Instance == null ? data.ID : LocalizationManager.Instance.GetString(data.ID);
	}

	void OnPress() {
		FindObjectOfType<VideoManager>().FinishAndGoto(this);
	}
}
