/*
 * Captures frames from a camera into an off-screen 1920x1080 render texture when the user taps
 * briefly, and fades in a quit message, then exits video playback, when a touch or the space key
 * is held. Update times each press: a release under 0.2 seconds starts the TakeScreenshot
 * coroutine, over 1 second shows the message, and over 3 seconds ends the video. Update and the
 * coroutine share the lastScreenshot cooldown and the takingScreenshot flag. Captured textures
 * pile up in ScreenshotBank, which Start creates, until Finish hands each one to the gallery.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

using VoxelBusters.NativePlugins;
using static VoxelBusters.NativePlugins.MediaLibrary;

public class ScreenshotCapture : MonoBehaviour {
	public Camera cam;
	RenderTexture shot;
	public AudioSource sound;

	RalvevikPlugin androidPlugin;

	/// <summary>
	/// Cooldown in seconds, copied into lastScreenshot on each capture and counted down by Update.
	/// </summary>
	float screnshotDelay = .5f;
	float touchLength = 0f;

	public void Finish (){
		foreach ( Texture2D screenshot in ScreenshotBank ) {
			string filename = "Screenshot_"+DateTime.UtcNow.ToString("yy-MM-dd-hh-mm-ss")+".png";
			NPBinding.MediaLibrary.SaveImageToGallery(screenshot, new SaveImageToGalleryCompletion(SaveImageCompletion));
		}
	}
	public List<Texture2D> ScreenshotBank;
	bool takingScreenshot = false;
	public CanvasGroup QuitMessage;

	float targetAlpha = 0f;
	bool exiting = false;

	// Use this for initialization
	void Awake () {
		shot = new RenderTexture( 1920 ,1080, 0 );
		// Depth 0 gives no depth buffer; with targetTexture set, the camera renders into shot
		// instead of the screen.
		cam.targetTexture = shot;
		targetAlpha = 0f;
		QuitMessage.alpha = 0f;
	}

	void Start (){
		androidPlugin = RalvevikPlugin.Instance;
		ScreenshotBank = new List<Texture2D> ();
	}

	IEnumerator TakeScreenshot (){
		// Two taps 0.3 seconds apart: the second finds lastScreenshot still near 0.2 and is
		// dropped.
		if ( lastScreenshot > 0f )
			yield break;
		if ( takingScreenshot )
			yield break;
		lastScreenshot = screnshotDelay;
		sound.Play ();
		takingScreenshot = true;
		yield return new WaitForEndOfFrame ();
		Shaderswapper[] swappers = null;
		
		// Cardboard shaders are switched to magic window for the capture and set back once pixels
		// are read.
		if(Settings.VRMode == Settings.VRModeType.Cardboard) {
			swappers = GameObject.FindObjectsOfType<Shaderswapper>();
			foreach(Shaderswapper swapper in swappers) {
				swapper.SetMode(Settings.VRModeType.MagicWindow);
			}
		}
		
		// ReadPixels reads from RenderTexture.active, so shot is made active here and the previous
		// target is put back afterwards.
		RenderTexture oldRT = RenderTexture.active;
		cam.enabled = true;		
		RenderTexture.active = shot;
		cam.Render();
		Texture2D screenShot = new Texture2D(shot.width, shot.height, TextureFormat.RGB24, false);
		screenShot.ReadPixels(new Rect(0, 0, shot.width, shot.height), 0, 0); 
		screenShot.Apply();
		ScreenshotBank.Add ( screenShot );
		cam.enabled = false;
		
		cam.enabled = false;
		RenderTexture.active = oldRT;
		if(Settings.VRMode == Settings.VRModeType.Cardboard) {
			foreach(Shaderswapper swapper in swappers) {
				swapper.SetMode(Settings.VRModeType.Cardboard);
			}
		}

		Handheld.Vibrate ();
		yield return null;
		takingScreenshot = false;
	}

	void SaveImageCompletion (bool _savedsuccessfully){
		Debug.Log ( "Save image: "+_savedsuccessfully);
	}

	void SaveImage ( byte[] screenshotData, string folder, string file ){

		//Export the captured frame
		var path = Path.Combine( folder, file );
		Directory.CreateDirectory( folder );
		File.WriteAllBytes( path, screenshotData );
	}

	float lastScreenshot;

	// Update is called once per frame
	void Update () {
		if ( lastScreenshot > 0 )
			lastScreenshot -= Time.deltaTime;
		// Reset every frame, so the message fades out as soon as the hold stops.
		targetAlpha = 0f;
		if (Input.touchCount == 1 && !exiting ) {
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
				touchLength = 0f;
			touchLength += Time.deltaTime;
			// The edge band is 10 percent of each side; on a 1920-wide screen, touches with x
			// below 192 or above 1728 never capture.
			if ( Settings.VRMode == Settings.VRModeType.MagicWindow &&
			     ( touch.position.x < Screen.width * 0.1f ||
			       touch.position.y < Screen.height * 0.1f ||
			       touch.position.x > Screen.width * 0.9f ||
			       touch.position.y > Screen.height * 0.9f ) ) {
				//don't screenshot in magic window when close to edges
			} else if ( touch.phase == TouchPhase.Ended && touchLength < .2 && !takingScreenshot ) {
				StartCoroutine ( TakeScreenshot () );
			} else if ( touchLength > 1f ){
				QuitMessage.gameObject.SetActive(true);
				targetAlpha = 1f;
				if ( touchLength > 3f && !exiting ) {
					exiting = true;
					RalvevikAnalyticsManager.sendVideoExitLongPressSelectEvent(Settings.CurrentVideo.ID, Settings.QualityMode, Settings.VRMode );
					FindObjectOfType<VideoManager>().FinishAndExit();
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			touchLength = 0f;
		}
		if (Input.GetKey(KeyCode.Space) && !exiting )
		{
			touchLength += Time.deltaTime;
			if ( touchLength > 1f ){
				QuitMessage.gameObject.SetActive(true);
				targetAlpha = 1f;
				if ( touchLength > 3f ){
					FindObjectOfType<VideoManager>().FinishAndExit();
				}
			}
		}

		if (Input.GetKeyUp(KeyCode.Space))
		{
			if ( touchLength < .2 && !takingScreenshot ) {
				StartCoroutine ( TakeScreenshot () );
			}
			touchLength = 0f;
		}
		// Lerp by deltaTime eases alpha toward the target, and the object is hidden once alpha
		// drops below 0.1.
		QuitMessage.alpha = Mathf.Lerp ( QuitMessage.alpha, targetAlpha, Time.deltaTime );
		if ( QuitMessage.alpha < .1 ){
			QuitMessage.gameObject.SetActive(false);
		}
	}
}
