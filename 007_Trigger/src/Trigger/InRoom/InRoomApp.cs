/*
 * Runs an AR scan-and-quest screen. At start it waits for camera permission and the Vuforia
 * runtime, then loads a tracker data set and attaches an ARTarget to each configured image target,
 * so finding a target reports its quest index to the QuestManager. UI state lives in the required
 * Animator's bool parameters and triggers, which the button handlers and QuestManager events set.
 * The Animator's clips call back into the AnimEvent methods, which find scene objects by name and
 * set crossfader and flicker values, some in timed coroutine steps. _questIndex holds the
 * requested quest from the moment a transition is asked for until AnimEvent_OpenQuest consumes it.
 */
using ZallaNo;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Trigger.InRoom;
using Trigger.Native;
using Trigger.Service;
using Trigger.Util;
using Trigger.Utils;
using Vuforia;

namespace Trigger.InRoom
{
	/// <summary>
	/// RequireComponent makes Unity add these components, so the GetComponent&lt;Animator&gt;()
	/// calls in the helpers at the end of the class find one.
	/// </summary>
	[RequireComponent(typeof(EventSystem))]
	[RequireComponent(typeof(StandaloneInputModule))]
	[RequireComponent(typeof(Animator))]
	public class InRoomApp : MonoBehaviour
	{
		/// <summary>
		/// Parent that every found trackable is moved under by InitTarget; SetParent with
		/// worldPositionStays false keeps the trackable's local transform values.
		/// </summary>
		public Transform TargetGroup;
		public Transform BackgroundPlane;
		public Transform BackButton;
		public QuestManager QuestManager;
		public Camera ARCamera;

		/// <summary>
		/// Quest index of the last requested transition, set by TransitionToQuestShort or the
		/// OnQuestTransition handler; AnimEvent_OpenQuest reads it once and then resets it to -1.
		/// </summary>
		int _questIndex;

		private void Awake()
		{
			// The license key is assigned before InitVuforia runs. Awake runs before Start, and
			// Start waits on VuforiaManager.Instance.Initialized.
			VuforiaConfiguration.Instance.Vuforia.LicenseKey = "YOUR_VUFORIA_LICENSE_KEY";
			VuforiaRuntime.Instance.InitVuforia();
		}

		/// <summary>
		/// Unity runs an IEnumerator Start as a coroutine, so the permission and initialization
		/// waits below suspend across frames instead of blocking them.
		/// </summary>
		protected IEnumerator Start()
		{
				BackButton.gameObject.SetActive(false);

			// Polls every half second until the user has answered the camera permission prompt.
			while (NativeCamera.GetAuthorizationStatus() == NativeCamera.AuthorizationStatus.NotDetermined)
			{
				yield return new WaitForSeconds(0.5f);
			}

			NativeCamera.AuthorizationStatus cameraStatus = NativeCamera.GetAuthorizationStatus();
			Debug.Log("InRoomApp.Start: camera authorization status: " + cameraStatus);

			// Any status other than Authorized shows an alert and sends an error event. It then
			// waits one second, exits the feature and ends Start before any tracker setup happens.
			if (cameraStatus != NativeCamera.AuthorizationStatus.Authorized)
			{
				NativeCamera.ShowAlert("Camera access is required to use this feature. Please go to Settings to re-enable.");
				SceneLauncher.CyteraEvent("Error_CameraRestricted");
				yield return new WaitForSeconds(1);
				AnimEvent_ExitFeature();
				yield break;
			}
		
			// Checked once per frame; the tracker and camera calls below run only after the
			// runtime reports itself initialized.
			while (!VuforiaManager.Instance.Initialized)
				yield return null;

			Service<CameraService>.I.SetContinuousAutoFocus ();
				// The data set is loaded and then activated before InitTarget runs, so the
				// trackable lookups by name happen after activation.
				Service<TrackerService>.I.LoadPredefinedDataSet("fenlalor_rennezo_inroom_db");
				Service<TrackerService>.I.ActivatePredefinedDataSet();

				DoLoaded();
			
			// Config.InRoomTargetNames maps each target name to the quest index that finding that
			// target reports.
			foreach (KeyValuePair<string,int> pair in Config.InRoomTargetNames)
				InitTarget(pair.Key, pair.Value);

			// These subscriptions are made once, in Start, as lambdas that are never removed. A
			// QuestManager transition takes the long path (IsLongTransition true) and stores the
			// index that AnimEvent_OpenQuest later opens.
			QuestManager.OnQuestTransition += (int index) =>
			{
				SetIsQuest(true);
				SetLongTransition(true);
				_questIndex = index; //force open next element quest
			};
			QuestManager.OnNewQuestShown += () =>
			{
				SetIsWayfinder(true);
			};

			// On first run, or when a target was already scanned, element 0 is opened through the
			// short transition and an event is sent. ScannedFirstTarget is then cleared.
			if (QuestManager.IsFirstRun || QuestManager.ScannedFirstTarget)
			{
				DisneyEvent("Wayfinder_Found", 0);
				TransitionToQuestShort(0); //force open first wayfinder element
				QuestManager.ScannedFirstTarget = false;
			}
		}

		protected void Update()
		{
			// Unity also reports the Android back button as KeyCode.Escape. Pressing it opens the
			// confirmation popup rather than leaving straight away.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ButtonEvent_Back();
			}
		}

		public void AnimEvent_ExitFeature()
		{
			// The feature can close through the host only when a CyteraLoader is present.
			// Otherwise only a log line is written.
			if (FindObjectOfType<CyteraLoader>() != null)
			{
				SceneLauncher.CyteraEvent ("Button_Exit");
				gameObject.SetActive (false);
				CyteraLoader.Instance.CloseFeature ();
				NativeWrapper.QcarRendererEnd ();
			}
			else
			{
				Debug.Log("AnimEvent_ExitFeature");
			}
		}

		/// <summary>
		/// The lambda captures questIndex, so each target reports its own index when tracking is
		/// found. A name that resolves to no trackable is skipped with a log line.
		/// </summary>
		private void InitTarget(string targetName, int questIndex)
		{
			TrackableBehaviour targetBehaviour = Service<TrackerService>.I.GetTrackableBehaviour(targetName);
			if (targetBehaviour != null)
			{
				targetBehaviour.transform.SetParent(TargetGroup, false);

				ARTarget arTarget = targetBehaviour.gameObject.AddComponent<ARTarget>();
				arTarget.TrackingFound += () =>
				{
					QuestManager.ScannedQuestTarget(questIndex);
				};
			}
			else
				Debug.Log("target: " + targetName + " could not be found");
		}

		/// <summary>
		/// Clears the IsWayfinder flag that the OnNewQuestShown handler set.
		/// </summary>
		public void AnimEvent_FinishedDisplayingWayfinder()
		{
			SetIsWayfinder(false);
		}

		public void ButtonEvent_Back()
		{
			SetIsPopup(true);
		}

		public void ButtonEvent_Cancel()
		{
			SetIsPopup(false);
		}

		/// <summary>
		/// Closes the quest view first, then fires the DoCongrats trigger.
		/// </summary>
		public void ButtonEvent_Congrats()
		{
			QuestManager.View.CloseQuest();
			DoCongrats();
		}

		/// <summary>
		/// Closes the popup, plays a sound and fires DoExit. The scene change itself happens later,
		/// when the exit animation calls AnimEvent_Exit.
		/// </summary>
		public void ButtonEvent_Exit()
		{
			SetIsPopup(false);
			Service<AudioService>.I.PlayTransmitting ();
			DoExit();
		}

		public void AnimEvent_Exit()
		{
			SceneManager.LoadScene(Config.PhotoBoothSceneName);
		}

		public void ButtonEvent_Help()
		{
			SetIsHelp(true);
		}

		public void ButtonEvent_CloseHelp()
		{
			SetIsHelp(false);
		}

		/// <summary>
		/// Clears both IsQuest and IsLongTransition, so the next quest opening starts from the
		/// short-path state unless a QuestManager transition sets it again.
		/// </summary>
		public void ButtonEvent_CloseQuest()
		{
			SetIsQuest(false);
			SetLongTransition(false);

			QuestManager.View.CloseQuest();
		}

		/// <summary>
		/// Sends an event with the tray index, then opens that quest through the short transition.
		/// </summary>
		public void ButtonEvent_TrayIcon(int index)
		{
			DisneyEvent("Button_TrayIcon", index);
			TransitionToQuestShort(index);
		}

		/// <summary>
		/// Same as the OnQuestTransition handler except IsLongTransition is false; the Animator
		/// picks the transition path from that flag.
		/// </summary>
		public void TransitionToQuestShort(int index)
		{
			SetIsQuest(true);
			SetLongTransition(false);
			_questIndex = index;
		}

		public void AnimEvent_PlayPanelRevealSound()
		{
			Service<AudioService>.I.PlayHologramReveal();
		}

		public void AnimEvent_PlayPanelHideSound()
		{
			Service<AudioService>.I.PlayHologramHide();
		}

		/// <summary>
		/// Consumes the stored index. Because it is reset to -1, a later call without a new request
		/// passes -1 to TransitionToQuest.
		/// </summary>
		public void AnimEvent_OpenQuest()
		{
			QuestManager.TransitionToQuest(_questIndex);
			_questIndex = -1;
		}

		#region AnimEvents
		/// <summary>
		/// Sets the quest look: vignette shown, footer dimmer hidden, and both wayfinder groups
		/// held at 0 with Range 0. GameObject.Find only returns active objects, so every named
		/// object must be active when the animation fires this.
		/// </summary>
		public void AnimEvent_Quest()
		{
			//InRoom: Scan to Quest Transition
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = false;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = true;
			GameObject target = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker canvasGroupFlicker = target.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.TargetValue = 0;
			canvasGroupFlicker.Range = 0;
			MaterialFlicker materialFlicker = target.GetComponent<MaterialFlicker>();
			materialFlicker.Flicka = 0;
			materialFlicker.Range = 0;
			materialFlicker.TargetValue = 0;
			GameObject trayIcon = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker trayCanvasFlicker = trayIcon.GetComponent<CanvasGroupFlicker>();
			trayCanvasFlicker.Range = 0;
			trayCanvasFlicker.TargetValue = 0;
			MaterialFlicker trayMatFlicker = trayIcon.GetComponent<MaterialFlicker>();
			trayMatFlicker.Range = 0;
			trayMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// Scan look: dimmer shown, vignette hidden, large wayfinder at 0, tray icon held at a
		/// steady 0.8 canvas value.
		/// </summary>
		public void AnimEvent_Scan()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = true;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = false;
			GameObject target = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker canvasGroupFlicker = target.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.TargetValue = 0;
			canvasGroupFlicker.Range = 0;
			MaterialFlicker materialFlicker = target.GetComponent<MaterialFlicker>();
			materialFlicker.Flicka = 0;
			materialFlicker.Range = 0;
			materialFlicker.TargetValue = 0;
			GameObject trayIcon = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker trayCanvasFlicker = trayIcon.GetComponent<CanvasGroupFlicker>();
			trayCanvasFlicker.TargetValue = 0.8f;
			trayCanvasFlicker.Range = 0;
			MaterialFlicker trayMatFlicker = trayIcon.GetComponent<MaterialFlicker>();
			trayMatFlicker.Range = 0;
			trayMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// Timeline: tray icon held at 0 for 0.5 s, then set to Range 0.5 / TargetValue 0.25
		/// (canvas) and 0.2 / 0.15 (material) for 0.25 s, then back to 0 at 0.75 s.
		/// </summary>
		public IEnumerator AnimEvent_QuestToScan()
		{
			
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = true;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = false;
			GameObject grpWayfinder = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker gwGrpFlicker = grpWayfinder.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwMatFlicker = grpWayfinder.GetComponent<MaterialFlicker>();
			gwGrpFlicker.TargetValue = 0;
			gwGrpFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			yield return new WaitForSeconds(0.5f);
			gwGrpFlicker.Range = 0.5f;
			gwGrpFlicker.TargetValue = 0.25f;
			gwMatFlicker.Range = 0.2f;
			gwMatFlicker.TargetValue = 0.15f;
			yield return new WaitForSeconds(0.25f);
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
		}

		//Needed to set the Image dimmer correctly since both it and Vignette go to QUEST
		public IEnumerator AnimEvent_ScanToQuestShort()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = false;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = true;
			GameObject grpWayfinder = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker gwGrpFlicker = grpWayfinder.GetComponent<CanvasGroupFlicker>();
			gwGrpFlicker.Range = 1;
			gwGrpFlicker.TargetValue = 0.5f;
			MaterialFlicker gwMatFlicker = grpWayfinder.GetComponent<MaterialFlicker>();
			gwMatFlicker.Range = 0.4f;
			gwMatFlicker.TargetValue = 0.3f;
			yield return new WaitForSeconds(0.25f);
			gwGrpFlicker.Range = 0.5f;
			gwGrpFlicker.TargetValue = 0.25f;
			gwMatFlicker.Range = 0.2f;
			gwMatFlicker.TargetValue = 0.15f;
			yield return new WaitForSeconds(0.25f);
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// Both groups are held at 0 for 0.5 s. After that only the large wayfinder gets Range 1 /
		/// 0.5 and 0.4 / 0.3, and those values are left set when the coroutine ends.
		/// </summary>
		public IEnumerator AnimEvt_QuestToWayfinder()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = true;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = false;
			GameObject grpWayfinderBig = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker gwbGrpFlicker = grpWayfinderBig.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwbMatFlicker = grpWayfinderBig.GetComponent<MaterialFlicker>();
			GameObject grpWayfinder = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker gwGrpFlicker = grpWayfinder.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwMatFlicker = grpWayfinder.GetComponent<MaterialFlicker>();
			gwbGrpFlicker.Range = 0;
			gwbGrpFlicker.TargetValue = 0;
			gwbMatFlicker.Range = 0;
			gwbMatFlicker.TargetValue = 0;
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
			yield return new WaitForSeconds(0.5f);
			gwbGrpFlicker.Range = 1;
			gwbGrpFlicker.TargetValue = 0.5f;
			gwbMatFlicker.Range = 0.4f;
			gwbMatFlicker.TargetValue = 0.3f;
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// The large wayfinder holds a steady 0.8 canvas value for 0.25 s, uses Range 1 / 0.5 and
		/// 0.4 / 0.3 for the next 0.25 s, and everything is 0 at 0.5 s.
		/// </summary>
		public IEnumerator AnimEvt_WayfinderToQuest()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = false;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = true;
			GameObject grpWayfinderBig = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker gwbGrpFlicker = grpWayfinderBig.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwbMatFlicker = grpWayfinderBig.GetComponent<MaterialFlicker>();
			GameObject grpWayfinder = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker gwGrpFlicker = grpWayfinder.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwMatFlicker = grpWayfinder.GetComponent<MaterialFlicker>();
			gwbGrpFlicker.Range = 0;
			gwbGrpFlicker.TargetValue = 0.8f;
			gwbMatFlicker.Range = 0;
			gwbMatFlicker.TargetValue = 0;
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
			yield return new WaitForSeconds(0.25f);
			gwbGrpFlicker.Range = 1;
			gwbGrpFlicker.TargetValue = 0.5f;
			gwbMatFlicker.Range = 0.4f;
			gwbMatFlicker.TargetValue = 0.3f;
			yield return new WaitForSeconds(0.25f);
			gwbGrpFlicker.Range = 0;
			gwbGrpFlicker.TargetValue = 0;
			gwbMatFlicker.Range = 0;
			gwbMatFlicker.TargetValue = 0;
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// The large wayfinder starts with Range 1 / 0.5 at once while the tray is at 0. The tray
		/// takes the same values at 0.5 s, and the large group drops to 0 at 0.75 s, leaving the
		/// tray's values set.
		/// </summary>
		public IEnumerator AnimEvt_WayfinderToScan()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = true;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = false;
			GameObject grpWayfinderBig = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker gwbGrpFlicker = grpWayfinderBig.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwbMatFlicker = grpWayfinderBig.GetComponent<MaterialFlicker>();
			GameObject grpWayfinder = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker gwGrpFlicker = grpWayfinder.GetComponent<CanvasGroupFlicker>();
			MaterialFlicker gwMatFlicker = grpWayfinder.GetComponent<MaterialFlicker>();
			gwbGrpFlicker.Range = 1;
			gwbGrpFlicker.TargetValue = 0.5f;
			gwbMatFlicker.Range = 0.4f;
			gwbMatFlicker.TargetValue = 0.3f;
			gwGrpFlicker.Range = 0;
			gwGrpFlicker.TargetValue = 0;
			gwMatFlicker.Range = 0;
			gwMatFlicker.TargetValue = 0;
			yield return new WaitForSeconds(0.5f);
			gwGrpFlicker.Range = 1;
			gwGrpFlicker.TargetValue = 0.5f;
			gwMatFlicker.Range = 0.4f;
			gwMatFlicker.TargetValue = 0.3f;
			yield return new WaitForSeconds(0.25f);
			gwbGrpFlicker.Range = 0;
			gwbGrpFlicker.TargetValue = 0;
			gwbMatFlicker.Range = 0;
			gwbMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// Steady wayfinder state: the large group sits at a canvas value of 0.8 with Range 0, and
		/// the tray icon is at 0.
		/// </summary>
		public void AnimEvt_Wayfinder()
		{
			GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show = true;
			GameObject.Find("image-vignette").GetComponent<Crossfader>().Show = false;
			GameObject target = GameObject.Find("group-wayfinder-big");
			CanvasGroupFlicker canvasGroupFlicker = target.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.Range = 0;
			canvasGroupFlicker.TargetValue = 0.8f;
			MaterialFlicker materialFlicker = target.GetComponent<MaterialFlicker>();
			materialFlicker.Range = 0;
			materialFlicker.TargetValue = 0;
			GameObject trayIcon = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker trayCanvasFlicker = trayIcon.GetComponent<CanvasGroupFlicker>();
			trayCanvasFlicker.Range = 0;
			trayCanvasFlicker.TargetValue = 0;
			MaterialFlicker trayMatFlicker = trayIcon.GetComponent<MaterialFlicker>();
			trayMatFlicker.Range = 0;
			trayMatFlicker.TargetValue = 0;
		}

		/// <summary>
		/// Pop-up steady states are 0.8 (on) and 0 (off) with no range. The two in-between events
		/// below both set Range 1 / 0.5 and 0.4 / 0.3.
		/// </summary>
		public void AnimEvent_PopUpOn()
		{
			GameObject popupObject = GameObject.Find("panel-pop-up");
			CanvasGroupFlicker canvasGroupFlicker = popupObject.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.Range = 0;
			canvasGroupFlicker.TargetValue = 0.8f;
			MaterialFlicker materialFlicker = popupObject.GetComponent<MaterialFlicker>();
			materialFlicker.Range = 0;
			materialFlicker.TargetValue = 0;
		}

		public void AnimEvent_PopUpOffToOn()
		{
			GameObject popupObject = GameObject.Find("panel-pop-up");
			CanvasGroupFlicker canvasGroupFlicker = popupObject.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.Range = 1;
			canvasGroupFlicker.TargetValue = 0.5f;
			MaterialFlicker materialFlicker = popupObject.GetComponent<MaterialFlicker>();
			materialFlicker.Range = 0.4f;
			materialFlicker.TargetValue = 0.3f;
		}

		public void AnimEvent_PopUpOnToOff()
		{
			GameObject popupObject = GameObject.Find("panel-pop-up");
			CanvasGroupFlicker canvasGroupFlicker = popupObject.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.Range = 1;
			canvasGroupFlicker.TargetValue = 0.5f;
			MaterialFlicker materialFlicker = popupObject.GetComponent<MaterialFlicker>();
			materialFlicker.Range = 0.4f;
			materialFlicker.TargetValue = 0.3f;
		}

		public void AnimEvent_PopUpOff()
		{
			GameObject popupObject = GameObject.Find("panel-pop-up");
			CanvasGroupFlicker canvasGroupFlicker = popupObject.GetComponent<CanvasGroupFlicker>();
			canvasGroupFlicker.Range = 0;
			canvasGroupFlicker.TargetValue = 0;
			MaterialFlicker materialFlicker = popupObject.GetComponent<MaterialFlicker>();
			materialFlicker.Range = 0;
			materialFlicker.TargetValue = 0;
		}

		/// <summary>
		/// The crossfaders start opposite to their end state, with the footer shown and the
		/// vignette hidden, and both swap after 1.2 s. The tray canvas steps run 0.8 held, then
		/// Range 1 / 0.5 at 0.15 s, then 0 / 0 at 0.4 s. The material steps are 0.4 / 0.3, then 0 /
		/// 0 at the same times.
		/// </summary>
		public void AnimEvent_InRoomScanToQuestLonger()
		{
			GameObject panelDarken = GameObject.Find("panel-darken");
			Crossfader crossfadeFooter = panelDarken.transform.FindChild("image-footer-dimmer").GetComponent<Crossfader>();
			crossfadeFooter.Show = true;
			StartCoroutine(SetCrossFaderValue(1.2f, false, crossfadeFooter));
			Crossfader crossfadeVignette = panelDarken.transform.FindChild("image-vignette").GetComponent<Crossfader>();
			crossfadeVignette.Show = false;
			StartCoroutine(SetCrossFaderValue(1.2f, true, crossfadeVignette));
			GameObject trayIcon = GameObject.Find("panel-tray/group-wayfinder");
			CanvasGroupFlicker trayCanvasFlicker = trayIcon.GetComponent<CanvasGroupFlicker>();
			trayCanvasFlicker.Range = 0;
			trayCanvasFlicker.TargetValue = 0.8f;
			StartCoroutine(SetCanvasGroupFlickerValue(trayCanvasFlicker, 0.15f, 1f, 0.5f, 0.25f, 0f, 0f));
			MaterialFlicker trayMatFlicker = trayIcon.GetComponent<MaterialFlicker>();
			trayMatFlicker.Range = 0;
			trayMatFlicker.TargetValue =0;
			StartCoroutine(SetMaterialFlickerValue(trayMatFlicker, 0.15f, 0.4f, 0.3f, 0.25f, 0f, 0f));
		}

		private IEnumerator SetCrossFaderValue(float timer, bool value, Crossfader fader)
		{
			yield return new WaitForSeconds(timer);
			fader.Show = value;
		}

		/// <summary>
		/// Reads values in triples of (delay, Range, TargetValue), with each delay counted from the
		/// previous step. For example (0.15, 1, 0.5, 0.25, 0, 0) applies 1 / 0.5 at 0.15 s and 0 /
		/// 0 at 0.4 s. The length must be a multiple of three.
		/// </summary>
		private IEnumerator SetCanvasGroupFlickerValue(CanvasGroupFlicker groupFlicker, params float[] values)
		{
			for(int i = 0; i < values.Length; i += 3)
			{
				yield return new WaitForSeconds(values[i]);
				groupFlicker.Range = values[i + 1];
				groupFlicker.TargetValue = values[i + 2];
			}
		}

		/// <summary>
		/// Same triple layout as SetCanvasGroupFlickerValue, applied to a MaterialFlicker.
		/// </summary>
		private IEnumerator SetMaterialFlickerValue(MaterialFlicker materialFlicker, params float[] values)
		{
			for(int i = 0; i < values.Length; i += 3)
			{
				yield return new WaitForSeconds(values[i]);
				materialFlicker.Range = values[i + 1];
				materialFlicker.TargetValue = values[i + 2];
			}
		}

		/// <summary>
		/// Lowers the alpha by 1 per second of frame time, so starting from 1 it takes about one
		/// second. The final assignment replaces the last frame's negative overshoot with 0.
		/// </summary>
		private IEnumerator SetScanLaserAlphaToZero(ScanLaserController laserController)
		{
			while (laserController.LaserAlpha > 0)
			{
				laserController.LaserAlpha -= Time.deltaTime;
				yield return null;
			}
			laserController.LaserAlpha = 0;
		}

		/// <summary>
		/// Grows the width by 6 per second until it passes 32, then sets exactly 32. Starting from
		/// 0 this takes about 5.3 s.
		/// </summary>
		private IEnumerator SetScanLightWidth(ScanLaserController laserController)
		{
			while(laserController.LightWidth <= 32f)
			{
				laserController.LightWidth += Time.deltaTime * 6;
				yield return null;
			}
			laserController.LightWidth = 32f;
		}

		private IEnumerator SetTextelScale(ScanLaserController laserController, float timer, float value)
		{
			yield return new WaitForSeconds(timer);
			laserController.TexelScale = value;
		}

		private void AnimEvent_InRoomQuestToCongrats()
		{
			// FindChild searches only under panel-darken's transform, so only these two children
			// are looked up here. Both congrats events set the dimmer hidden and the vignette
			// shown.
			GameObject panelDarken = GameObject.Find("panel-darken");
			Crossfader crossfadeFooter = panelDarken.transform.FindChild("image-footer-dimmer").GetComponent<Crossfader>();
			crossfadeFooter.Show = false;
			Crossfader crossfadeVignette = panelDarken.transform.FindChild("image-vignette").GetComponent<Crossfader>();
			crossfadeVignette.Show = true;
		}

		private void AnimEvent_InRoomQuestCongrats()
		{
			GameObject panelDarken = GameObject.Find("panel-darken");
			Crossfader crossfadeFooter = panelDarken.transform.FindChild("image-footer-dimmer").GetComponent<Crossfader>();
			crossfadeFooter.Show = false;
			Crossfader crossfadeVignette = panelDarken.transform.FindChild("image-vignette").GetComponent<Crossfader>();
			crossfadeVignette.Show = true;
		}
		#endregion

		/// <summary>
		/// Builds a nested JSON object with eventType and eventData.wayfinder and hands its
		/// serialized text to the native side. For example, ("Button_TrayIcon", 2) sends eventType
		/// "Button_TrayIcon" and wayfinder 2. The method is static, so it needs no instance.
		/// </summary>
		public static void DisneyEvent(string eventType, int wayfinder)
		{
			Json eventData = new Json();
			eventData["wayfinder"] = wayfinder;

			Json json = new Json();
			json["eventType"] = eventType;
			json["eventData"] = eventData;

			NativeWrapper.CallEvent(json.serialized);
		}
		
		/// <summary>
		/// Each helper fetches the Animator on every call. Triggers stay set until a transition
		/// consumes them, while the bool parameters below keep their value until set again.
		/// </summary>
		private void DoExit()
		{
			GetComponent<Animator> ().SetTrigger ("DoExit");
		}

		private void DoLoaded()
		{
			GetComponent<Animator> ().SetTrigger ("DoLoaded");
		}

		private void DoCongrats()
		{
			GetComponent<Animator> ().SetTrigger ("DoCongrats");
		}

		private void SetIsHelp(bool isHelp)
		{
			GetComponent<Animator> ().SetBool ("IsHelp", isHelp);
		}

		private void SetIsQuest(bool isQuest)
		{
			GetComponent<Animator> ().SetBool ("IsQuest", isQuest);
		}

		private void SetIsPopup(bool isPopup)
		{
			GetComponent<Animator> ().SetBool ("IsPopup", isPopup);
		}

		private void SetIsWayfinder(bool isWayfinder)
		{
			GetComponent<Animator> ().SetBool ("IsWayfinder", isWayfinder);
		}

		private void SetLongTransition(bool isLongTransition)
		{
			GetComponent<Animator> ().SetBool ("IsLongTransition", isLongTransition);
		}
	}
}
