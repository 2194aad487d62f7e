/*
 * Sets the target material's texture offset and tiling in Start, using the iOS values on iPhone
 * players and the Android values on every other platform.
 */
using UnityEngine;

public class PlatformFixerUV : MonoBehaviour {

	public Vector2 UvTilingAndroid;
	public Vector2 UvTilingIos;
	public Vector2 UvOffsetAndroid;
	public Vector2 UvOffsetIos;
	public Renderer Target;

	public void Start () {
		if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			Target.material.mainTextureOffset = UvOffsetIos;
			Target.material.mainTextureScale = UvTilingIos;
		} else {
			Target.material.mainTextureOffset = UvOffsetAndroid;
			Target.material.mainTextureScale = UvTilingAndroid;
		}
	}
}
