/*
 * Plays a landmark AR sequence on an Animator. Setup falls back to the first landmark location
 * when given null, sets day or night from the hour, picks a display variant and starts a
 * coroutine. The coroutine places the object at the world camera and waits until the Gyro reports
 * a pitch below PitchThreshold. Only then does it trigger the ship sound and the two fighter
 * animations. Awake must run first, because it finds the camera, the Gyro and the World parent.
 * Cleanup stops the sound and animation, destroys the object and asks the loader service to clean
 * up.
 */
using System;
using System.Collections;
using Trigger.Service;
using UnityEngine;
using Trigger.Service.SolviBexAudioService;

namespace Trigger
{
	[ExecuteInEditMode, RequireComponent(typeof(Animator))]
	public class LandmarkAR : MonoBehaviour
	{
		public const string DebugTimeKey = "DebugCurrentHour";	
		public const int MinHour = 0;
		public const int MaxHour = 23;
		public const int EarlyNight = 6;
		public const int LateNight = 19;
		
		private const string DisplayParam = "display-{0}";
		private const string TimeParam = "is-night";
		private const string WorldName = "World";
		
		
		
		private GameObject _camera;
		private static int CurrentHour
		{
			get
			{
				var hour = PlayerPrefs.HasKey(DebugTimeKey) ? PlayerPrefs.GetInt(DebugTimeKey) : DateTime.Now.Hour;
				return Mathf.Clamp(hour, MinHour, MaxHour);
			}
		}
		
		public Animator TieFighterLeft;
		public Animator TieFighterRight;
		public float PitchThreshold = -10;
		
		private Gyro _landmarkGyro;
		private Animator _animator;
		
		private void Awake()
		{
			_animator = GetComponent<Animator> ();
			_camera = GameObject.Find ("WorldCamera");
	        _landmarkGyro = FindObjectOfType<Gyro> ();		
			transform.SetParent(GameObject.Find(WorldName).transform, false);
		}
		
		public void Setup(Location location)
		{
			if (null == location) {
				location = Service<DataService>.I.Landmarks.Locations [0];
			}

			// Night covers hours 0 to 6 and 19 to 23 inclusive, e.g. hour 6 is night and hour 7 is
			// day.
			_animator.SetBool(TimeParam, (CurrentHour <= EarlyNight || CurrentHour >= LateNight));
			_animator.SetTrigger(string.Format(DisplayParam, location.display));
			
			StartCoroutine(Play());
		}

		public void PlayShipSound(){
			(Service<AudioService> .I as SolviBexAudioService).PlayLandmarkShipSound ();
		}

		
		public void Cleanup()
		{
			(Service<AudioService> .I as SolviBexAudioService).StopLandmarkShipSound();
			_animator.Stop();
			Destroy(gameObject);	
			
			Service<LoaderService>.I.Cleanup();
		}

		private IEnumerator Play()
		{		
			yield return null;
			
			transform.position = _camera.transform.position;
			// Only the camera's yaw is copied, so the placed scene stays level however the device
			// is tilted.
			transform.rotation = Quaternion.Euler(0, _camera.transform.eulerAngles.y, 0);
			
			while (_landmarkGyro.GetPitch() > PitchThreshold) {
				yield return null;
			}

			PlayShipSound();
			
			yield return new WaitForSeconds(0.75f);
			
			TieFighterRight.SetTrigger("Play");
			
			yield return new WaitForSeconds(0.5f);
			
			TieFighterLeft.SetTrigger("Play");
		}
	}
}
