/*
 * Android side of the native interface. Each call gets the current Unity activity through the
 * UnityPlayer Java class and invokes a Java method on it by name. The using blocks dispose both
 * Java handles after every call. The status bar methods do nothing on this platform.
 */
using UnityEngine;

namespace ZallaNo
{
    public class AndroidNativeController : MonoBehaviour, INativeInterface
    {

        /// <summary>
        /// The hosting activity must define a no-argument closeActivity method for this call to
        /// succeed.
        /// </summary>
        public void CloseFeature()
        {
            // Invoke Native Calls
            using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("closeActivity");
                }
            }
        }

        public void ShowOSStatusBar()
        {}

        public void HideOSStatusBar()
        {}

        /// <summary>
        /// The message string is passed unchanged to the activity's featureSendMessage method.
        /// </summary>
        public void sendFeatureMessage(string message)
        {
            Debug.Log("AndroidNativeController: sendFeatureMessage: " + message);
            using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("featureSendMessage", message);
                }
            }
        }

        /// <summary>
        /// Only the event name is logged; the JSON payload goes to featureSendAnalyticsEvent
        /// untouched.
        /// </summary>
        public void sendAnalyticsEvent(string eventName, string jsonPackage)
        {
            Debug.Log("AndroidNativeController: sendAnalyticsEvent: " + eventName);
            using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("featureSendAnalyticsEvent", eventName, jsonPackage);
                }
            }
        }
    }
}
