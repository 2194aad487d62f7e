/*
 * Plays the end-of-video hologram: it scales the hologram in, shows its message and sends a
 * video-complete event. Then it either waits for playback to pass a cancel time or waits five
 * seconds. If the current video's collectible is still locked, the card replaces the text and the
 * collectible unlocks. Only then is a play counted and the buttons revealed. Start reads the text
 * and times from Settings.CurrentVideo, and the sequence starts from OnEnable and from Show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HologramHandler : MonoBehaviour {

	public CanvasGroup Text;
	public Text HologramText;
	public CanvasGroup Card;
	public CanvasGroup Buttons;
	public Transform VidSelectButtons;
	public VideoManager VideoMan;

	public float targetScale = 3000;
	public float animateInLength = 1;

	public float CancelTime = 0;
	public float LoopStartTime = 0;

	void Setup( VideoData data )
	{
		// A video whose HasHologram is zero or less deactivates this object.
		gameObject.SetActive (data.data.HasHologram > 0);

		// The select buttons stay at zero scale until ShowButtons grows them.
		VidSelectButtons.transform.localScale = Vector3.zero;
		HologramText.text = data.data.HoloMessageText;
		CancelTime = data.data.HoloCancelTime;
		LoopStartTime = data.data.LoopTargetTime;
	}

	void Update () {

	}

	void OnEnable(){
		StartCoroutine (HologramUpdate ());
	}

	void Start () {
		Setup (Settings.CurrentVideo);
	}

	public void Show(){		
		StartCoroutine (HologramUpdate ());
	}

	public IEnumerator HologramUpdate(){

		/// Show text
		yield return StartCoroutine(AnimateIn ());

		RalvevikAnalyticsManager.sendVideoCompleteEvent (Settings.CurrentVideo.ID, Settings.QualityMode, Settings.VRMode);

		/// Either unlock, move to card, then show buttons
		if( CancelTime > 0 ){
			Debug.Log("Cancelgram!");
			while( VideoMan.CurrentTime<CancelTime ) yield return null;
			
			Debug.Log("Hide that holo!");		
			yield return StartCoroutine(FadeOutHolo());
			while( VideoMan.CurrentTime<LoopStartTime ) yield return null;
			Debug.Log("Bring it back now!");		

		} else {
			yield return new WaitForSeconds (5);
		}

		// The card step runs only while the collectible is still locked, and UnlockCollectible
		// runs after the card is fully shown.
		if( !Settings.CurrentVideo.CollectibleUnlocked ) {
			yield return StartCoroutine (ChangeToCard ());
			Settings.CurrentVideo.UnlockCollectible ();
			yield return new WaitForSeconds (2);
			if( CancelTime > 0 ){
				yield return StartCoroutine (HideCard ());
			} else {			
				yield return StartCoroutine (ChangeToText ());
			}
		}
		Settings.CurrentVideo.AddPlay ();
		yield return StartCoroutine(ShowButtons ());
	}

	IEnumerator ChangeToCard(){
		float fadeTime = .25f;

		float textAlpha = Text.alpha;
		for( float t=0; t < fadeTime; t+=Time.deltaTime )
		{
			Text.alpha = Mathf.Lerp( textAlpha, 0, Mathf.SmoothStep(0,1,t/fadeTime) );
			yield return null;
		}
		Text.alpha = 0;

		float canvasShowTime = 1f;
		for( float t=0; t < canvasShowTime; t+=Time.deltaTime )
		{
			// SmoothStep clamps its input, so dividing by fadeTime makes the card finish growing
			// at 0.25 s and then hold for the rest of the second.
			Card.alpha = Mathf.Lerp( 0, 1, Mathf.SmoothStep(0,1,t/fadeTime) );
			Card.transform.localScale  = Vector3.one * Mathf.Lerp( 0, 1, Mathf.SmoothStep(0,1,t/fadeTime) );
			yield return null;
		}
		Card.alpha = 1;
		Card.transform.localScale = Vector3.one;
	}

	IEnumerator ChangeToText(){
		float fadeTime = .25f;

		for( float t=0; t < fadeTime; t+=Time.deltaTime )
		{
			Card.alpha = Mathf.Lerp( 1, 0, Mathf.SmoothStep(0,1,t/fadeTime) );
			yield return null;
		}
		Card.alpha = 0;

		float canvasShowTime = 1f;
		for( float t=0; t < canvasShowTime; t+=Time.deltaTime )
		{
			Text.alpha = Mathf.Lerp( 0, 1, Mathf.SmoothStep(0,1,t/fadeTime) );
			Text.transform.localScale  = Vector3.one * Mathf.Lerp( 0, 1, Mathf.SmoothStep(0,1,t/fadeTime) );
			yield return null;
		}
		Text.alpha = 1;
		Text.transform.localScale = Vector3.one;
	}

	IEnumerator HideCard(){

		for( float fadeTime = .25f, t=0; t<fadeTime; t+=Time.deltaTime )
		{
			Card.alpha = Mathf.Lerp( 1, 0, Mathf.SmoothStep(0,1,t/fadeTime) );
			yield return null;
		}
		Card.alpha = 0;
		Text.alpha = 0;
	}

	IEnumerator ShowButtons(){

		Buttons.gameObject.SetActive( true );
		float buttonShowTime = 1f;
		for( float t=0; t<buttonShowTime; t+=Time.deltaTime )
		{
			Buttons.alpha = (t/buttonShowTime);
			// Alpha and scale rise linearly; at half a second the select buttons are at scale 75,
			// ending at 150.
			VidSelectButtons.transform.localScale = Vector3.one * (t/buttonShowTime) * 150;
			yield return null;
		}
		VidSelectButtons.transform.localScale = Vector3.one * 150;
		Buttons.alpha = 1;
	}

	IEnumerator FadeOutHolo(){
		float fadeoutLength = .25f;
		
		for( float t=0; t < fadeoutLength; t+=Time.deltaTime )
		{
			Text.alpha = 1 - (t/fadeoutLength);
			yield return null;
		}
		Text.alpha = 0;
		Buttons.alpha = 0;
		Card.alpha = 0;
		Text.alpha = 0;

		// Deactivating Buttons keeps them hidden until ShowButtons reactivates them.
		Buttons.gameObject.SetActive( false );

	}

	IEnumerator AnimateIn(){
		
		Buttons.alpha = 0;
		Card.alpha = 0;
		Text.alpha = 0;
		Buttons.gameObject.SetActive( false );

		// There are two stages, each a third of animateInLength. First X grows to targetScale
		// while Y reaches only targetScale/50 (60 with the default 3000), giving a thin strip.
		// Then Y grows to match X as the text fades in, and Z stays at targetScale throughout.
		float origXScale = 0;
		float targetXScale = targetScale;
		float origYScale = 0;
		float targetYScale = targetScale/50;

		float initialAnimInTime = animateInLength/3f;
		for( float t=0; t < initialAnimInTime; t+=Time.deltaTime )
		{	
			transform.localScale = new Vector3( Mathf.Lerp( origXScale, targetXScale, Mathf.SmoothStep(0,1,t/initialAnimInTime)),
			                                   Mathf.Lerp( origYScale, targetYScale, Mathf.SmoothStep(0,1,t/initialAnimInTime)),
			                                   targetScale);
			yield return null;
		}
		transform.localScale = new Vector3( targetXScale, targetYScale, targetScale);

		float scaleUpAnimTime = animateInLength/3f;
		origXScale = targetXScale;
		origYScale = targetYScale;
		targetXScale = targetScale;
		targetYScale = targetScale;

		for( float t=0; t < scaleUpAnimTime; t+=Time.deltaTime )
		{	
			transform.localScale = new Vector3( Mathf.Lerp( origXScale, targetXScale, Mathf.SmoothStep(0,1,t/scaleUpAnimTime)),
											   Mathf.Lerp( origYScale, targetYScale, Mathf.SmoothStep(0,1,t/scaleUpAnimTime)),
											   targetScale);
			Text.alpha = t/scaleUpAnimTime;
			yield return null;
		}
		transform.localScale = new Vector3( targetXScale, targetYScale, targetScale);
		Text.alpha = 1;
	}
}
