/*
 * Bridges the game and the host app around it. Each implementation sends outgoing events as JSON
 * built by NativeLayerController.GenerateNativeEventData, and StartUp passes incoming startup JSON
 * to GameManager.LoadStartupConfig. The Android version calls into a Java activity through
 * AndroidJavaClass, the iOS version calls a native CallEvent function linked into the app, and the
 * editor version only logs the JSON.
 */
using UnityEngine;

namespace JediTrainer
{
	public interface INativeInterface
	{
		void CallExternEvent(string eventType, string event_data);
		void RecieveEvent(string event_json);
		void StartUp(string startup_json);
	}

	/// <summary>
	/// Envelope serialised with LitJson, holding the event name and its payload string.
	/// </summary>
	[System.Serializable]
	public class NativeEventData
	{
	    public string eventType { get; set; }
	    public string eventData { get; set; }
	}

	public class AndroidNativeInterface : INativeInterface
	{
		public AndroidNativeInterface()
		{
		}

		public void CallExternEvent(string eventType, string event_data)
		{
			Debug.Log ("Calling external event: "+eventType);
			// In the macOS editor the event is only logged and no Java call is made.
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				string json = NativeLayerController.GenerateNativeEventData(eventType, event_data);
				CallEvent(json);
			}
		}

		/// <summary>
		/// Only logs the incoming event; nothing acts on it.
		/// </summary>
		public void RecieveEvent(string event_json)
		{
			Debug.Log ("Received external event: "+event_json);

		}

		public void StartUp(string startup_json)
		{
			Debug.Log ("Startup: "+startup_json);

			((GameManager) GameObject.FindObjectOfType(typeof(GameManager))).LoadStartupConfig(startup_json);
		}

		public void CallEvent (string json)
		{
			// Reads the static mContext object from the host activity class and calls its
			// CallEvent method with the JSON. The using blocks dispose both Java handles.
			using (AndroidJavaClass jc = new AndroidJavaClass("com.disney.unitywrapper.MainActivity"))
			{
				using (AndroidJavaObject Context = jc.GetStatic<AndroidJavaObject>("mContext"))
				{
					Context.Call("CallEvent", json);
				}
			}
		}
	}

	public class EditorNativeInterface : INativeInterface
	{
		public EditorNativeInterface()
		{
		}

		public void CallExternEvent(string eventType, string event_data)
		{
			// Builds the same JSON as the device versions, so its format can be checked in the
			// log.
			string json = NativeLayerController.GenerateNativeEventData(eventType, event_data);
			Debug.Log ("Event Json Parsed To: "+json);
		}

		public void RecieveEvent(string event_json)
		{

		}

		public void StartUp(string startup_json)
		{
			GameManager gm = (GameManager) GameObject.FindObjectOfType(typeof(GameManager));
			Debug.Log("Startup json: "+startup_json);
			gm.LoadStartupConfig(startup_json);

		}
	}

	public class IOSNativeInterface : INativeInterface
	{

		/// <summary>
		/// "__Internal" binds to a function linked into the iOS app binary itself.
		/// </summary>
		[System.Runtime.InteropServices.DllImport ("__Internal")]
		 
		private static extern void CallEvent(string evt_json);

		public IOSNativeInterface()
		{
		}

		public void CallExternEvent(string eventType, string event_data)
		{
			// The native call is skipped in the macOS editor, where no app binary supplies the
			// function.
			if (Application.platform != RuntimePlatform.OSXEditor)
				CallEvent (NativeLayerController.GenerateNativeEventData(eventType, event_data));
		}

		public void RecieveEvent(string event_json)
		{

		}

		/// <summary>
		/// Like the other implementations, this uses the first GameManager in the scene.
		/// </summary>
		public void StartUp(string startup_json)
		{
			((GameManager) GameObject.FindObjectOfType(typeof(GameManager))).LoadStartupConfig(startup_json);

		}
	}

}
