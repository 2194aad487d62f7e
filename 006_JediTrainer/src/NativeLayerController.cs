/*
 * Picks the native interface for the platform and forwards outgoing events to it, logging a
 * warning when none is set. It also builds and parses the JSON event envelope. When enabled, it
 * shows a button that loads the Difficulty text resource and sends it to StartUp as the startup
 * config.
 */
using UnityEngine;
using LitJson;

namespace JediTrainer
{
	public class NativeLayerController : MonoBehaviour
	{
		public INativeInterface currentNativeInterface;
		public bool showConfigButton;

		public void Init ()
		{
			// The config button starts hidden and only appears once something sets this to true.
			showConfigButton = false;
			//platform
			if (Application.platform == RuntimePlatform.OSXEditor)
			{
				// Only the macOS editor gets the editor interface; every other platform gets the
				// Android one.
				currentNativeInterface = new EditorNativeInterface ();
			} else
			{
				currentNativeInterface = new AndroidNativeInterface ();
			}
		}
		
		public void CallExternEvent (string eventType, string event_data)
		{

			if (currentNativeInterface != null)
			{
				currentNativeInterface.CallExternEvent (eventType, event_data);
			} else
			{
				Debug.LogWarning ("No native interface defined");
			}
		}

		public static string GenerateNativeEventData (string eventType, string eventData)
		{
			NativeEventData evt = new NativeEventData()
			{
				eventType = eventType,
				eventData = eventData
			};
			
			return JsonMapper.ToJson (evt);
		} 
		
		public static NativeEventData ParseNativeEventDataJson (string evt_json)
		{
			// Reverse of GenerateNativeEventData.
			return JsonMapper.ToObject<NativeEventData> (evt_json);
		}

		void OnGUI ()
		{
			if (showConfigButton && GUI.Button (new Rect (Screen.width-100, 0, 100, 30), "send config"))
			{

				// Cleared before loading, so each press sends the config once and hides the
				// button.
				showConfigButton = false;
				string json = (Resources.Load ("Difficulty") as TextAsset).text;
				currentNativeInterface.StartUp(json);
			}
		}
	}
}
