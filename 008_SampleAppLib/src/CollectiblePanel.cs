using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The collectibles: one grid button per video and one carousel card per video on this detail page,
/// built from the catalogue on every load. SetCollectible turns the carousel to a video's card.
/// </summary>
public class CollectiblePanel : MonoBehaviour {
	public ScrollSnap Carousel;
	public CollectibleCard CardPrefab;
	public Transform ButtonGrid;
	public GotoCollectirbleButton ButtonPrefab;
	public Text Name;

	DataProvider provider;
	VideoData shown;
	readonly List<GameObject> built = new List<GameObject>();

	void Awake() {
		provider = DataProvider.Instance;
		provider.Loaded += Build;
		CardPrefab.gameObject.SetActive(false);
		ButtonPrefab.gameObject.SetActive(false);
		Build();
	}

	void OnDestroy() {
		if (provider != null)
			provider.Loaded -= Build;
	}

	void Build() {
		// Old entries are hidden at once, so the carousel's refresh in this same load skips them.
		foreach (GameObject old in built) {
			old.SetActive(false);
			Destroy(old);
		}
		built.Clear();
		foreach (VideoData video in provider.GetVideos()) {
			GameObject button = Instantiate(ButtonPrefab.gameObject);
			button.transform.SetParent(ButtonGrid, false);
			button.SetActive(true);
			button.GetComponent<GotoCollectirbleButton>().Setup(video);
			button.name = "Collectible_" + video.ID;
			built.Add(button);

			GameObject card = Instantiate(CardPrefab.gameObject);
			card.transform.SetParent(Carousel.ItemContainer, false);
			card.GetComponent<CollectibleCard>().Setup(video);
			built.Add(card);
		}
	}

	/// <summary>
	/// The page is usually opened right after this call: the carousel turns once it is shown.
	/// </summary>
	public void SetCollectible(VideoData video) {
		shown = video;
		ShowName(video);
		if (Carousel.gameObject.activeInHierarchy)
			Carousel.SnapTo(video);
	}

	void OnEnable() {
		if (shown != null)
			Carousel.SnapTo(shown);
	}

	public void ShowName(VideoData video) {
		Name.text = LocalizationManager.Instance == null ? video.ID : LocalizationManager.Instance.GetString("collectible_" + video.ID);
	}
}
