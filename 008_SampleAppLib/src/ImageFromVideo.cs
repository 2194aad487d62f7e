using UnityEngine;
using UnityEngine.UI;

public class ImageFromVideo : MonoBehaviour {

	public RawImage image;

	void Start () {
		// Texture is read once at Start; later changes to the video are not picked up.
		this.image.texture = Settings.CurrentVideo.collectibleRes1024;
	}
	
	void Update () {
		
	}
}
