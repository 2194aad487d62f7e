using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A collectible in the detail page's carousel, shown only once unlocked.
/// </summary>
public class CollectibleCard : MonoBehaviour {
	public VideoData data;
	public RawImage Image;

	public void Setup(VideoData video) {
		data = video;
		name = "Card_" + data.ID;
		data.StateChanged += UpdateState;
		UpdateState();
	}

	void OnDestroy() {
		if (data != null)
			data.StateChanged -= UpdateState;
	}

	public void UpdateState() {
		Image.texture = data.collectibleRes1024;
		gameObject.SetActive(data.CollectibleUnlocked);
	}

	/// <summary>
	/// The carousel settled on this card: the page names its collectible.
	/// </summary>
	public void Selected() {
		GetComponentInParent<CollectiblePanel>().ShowName(data);
	}
}
