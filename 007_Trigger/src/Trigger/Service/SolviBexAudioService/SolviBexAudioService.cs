/*
 * Extends AudioService with named sound effects, each played only when MuteClick is false. Seven
 * of them play one-shot clips at the main camera's position through AudioSource.PlayClipAtPoint.
 * The ambience and swipe sounds instead instantiate the audio-source prefab, assign a clip and
 * play it. Only the ambience returns that source, and it returns null when muted. The landmark
 * ship sound goes through the base class's PlaySound and StopSound.
 */
using UnityEngine;

namespace Trigger.Service.SolviBexAudioService
{
	public class SolviBexAudioService : AudioService
	{
		[SerializeField] private AudioClip _arRevealedSound;
		[SerializeField] private AudioClip _backToSWAppSound;
		[SerializeField] private AudioClip _buttonClickSound;
		[SerializeField] private AudioClip _cameraSound;
		[SerializeField] private AudioClip _hologramOpenSound;
		[SerializeField] private AudioClip _landmarkARActiveSound;
		[SerializeField] private AudioClip _landmarkARAmbience;
		[SerializeField] private AudioClip _pinUnlockedSound;
		[SerializeField] private AudioClip _swipeLeftSound;
		[SerializeField] private AudioClip _swipeRightSound;
		[SerializeField] private AudioClip _landmarkShipSound;

		[SerializeField] private GameObject audioSourcePrefab;

		protected override void InitService()
		{
			base.InitService ();
		}


		public void PlayLandmarkShipSound(){
			if (!MuteClick) {
				PlaySound (_landmarkShipSound, false);
			}
		}
		public void StopLandmarkShipSound(){
			// Stopping is not gated on MuteClick, so it runs even while muted.
			StopSound (_landmarkShipSound);
		}
	
		public void PlayARReveal()
		{
			// Playing at the main camera's position places the clip right at the listener's
			// viewpoint.
			if(!MuteClick) AudioSource.PlayClipAtPoint(_arRevealedSound, Camera.main.transform.position);
		}
		public void PlayBackToSWApp()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_backToSWAppSound, Camera.main.transform.position);
		}
		public void PlayButtonClick()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_buttonClickSound, Camera.main.transform.position);
		}
		public void PlayCamera()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_cameraSound, Camera.main.transform.position);
		}
		public void PlayHologramOpen()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_hologramOpenSound, Camera.main.transform.position);
		}
		public void PlayLandmarkARActive()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_landmarkARActiveSound, Camera.main.transform.position);
		}
		public AudioSource PlayLandmarkAmbience()
		{				
			AudioSource src = null;
			if(!MuteClick)
			{				
				// Each call spawns a new prefab instance at the origin, and the returned
				// AudioSource is the only handle this method gives back to it.
				GameObject newObject = (GameObject)Instantiate(audioSourcePrefab, Vector3.zero, Quaternion.identity);
				src = newObject.GetComponent<AudioSource>();
				src.clip = _landmarkARAmbience;			
				src.Play();
			}
			return src;
		}
		public void PlayPinUnlocked()
		{
			if(!MuteClick) AudioSource.PlayClipAtPoint(_pinUnlockedSound, Camera.main.transform.position);
		}
		public void PlaySwipeLeft()
		{
			if (!MuteClick) {
				// Unlike the clip-at-point sounds, this plays through a fresh prefab instance, so
				// whatever settings the prefab's AudioSource carries apply.
				GameObject newObject = (GameObject)Instantiate (audioSourcePrefab, Vector3.zero, Quaternion.identity);
				AudioSource src = newObject.GetComponent<AudioSource> ();

				src.clip = _swipeLeftSound;
				src.Play ();
			}
		}
		public void PlaySwipeRight()
		{
			if (!MuteClick) {				
				GameObject newObject = (GameObject)Instantiate(audioSourcePrefab, Vector3.zero, Quaternion.identity);
				AudioSource src = newObject.GetComponent<AudioSource>();

				src.clip = _swipeRightSound;
				src.Play();
			}
			}
	}
}
