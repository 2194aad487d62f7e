/*
 * A button that shows one video's collectible image and follows that video's StateChanged event to
 * refresh it. On click it opens the collectible panel for that video and sends a
 * collectible-select analytics event.
 */
using UnityEngine;

public class GotoCollectirbleButton : MonoBehaviour {

	public VideoData data;
	public UnityEngine.UI.RawImage image;
	public CollectiblePanel panel;

	public void Setup( VideoData data){
		this.data = data;
		this.image.texture = data.collectibleRes1024;
		UpdateState ();

		// Removing before adding keeps a repeated Setup from subscribing twice.
		data.StateChanged -= UpdateState;
		data.StateChanged += UpdateState;
	}

	void OnDestroy(){
		data.StateChanged -= UpdateState;
	}

	public void UpdateState(){
		// A non-null texture is assigned and shown; a missing one hides the image.
		if( data.collectibleRes1024 != null ) {
			image.texture = data.collectibleRes1024;
			image.gameObject.SetActive(true);
		}
		if( data.collectibleRes1024 == null ) {
			image.gameObject.SetActive(false);
		}
	}

	void OnPress(){
		panel.SetCollectible (data);
		UINav.Instance.GotoPage (panel.gameObject);

        RalvevikAnalyticsManager.sendCollectibleSelectEvent(data.ID);
    }

	void Start()
	{
		GetComponent<UnityEngine.UI.Button> ().onClick.AddListener(OnPress);
	}
}
