/*
 * iOS side of the native interface. Each method forwards directly to a C function of the same
 * purpose declared through DllImport, and messages and analytics are logged before they cross
 * over.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace ZallaNo
{
    public class IOSNativeController : MonoBehaviour, INativeInterface
    {
        /// <summary>
        /// "__Internal" binds these declarations to native functions linked into the app binary
        /// itself, as iOS requires for plugins.
        /// </summary>
        [DllImport("__Internal")]
        static extern float Close();

        [DllImport("__Internal")]
        static extern void HideStatusBar();

        [DllImport("__Internal")]
        static extern void ShowStatusBar();

        [DllImport("__Internal")]
        static extern void FeatureSendAnalyticsEvent(string eventName, string jsonPackage);

        [DllImport("__Internal")]
        static extern void FeatureSendMessage(string message);

        /// <summary>
        /// The float returned by the native Close is discarded.
        /// </summary>
        public void CloseFeature()
        {
            // Invoke Native Calls
            Close();
        }

        public void ShowOSStatusBar()
        {
            ShowStatusBar();
        }

        public void HideOSStatusBar()
        {
            HideStatusBar();
        }

        public void sendFeatureMessage(string message)
        {
            Debug.Log("IOSNativeController: sendFeatureMessage: " + message);
            FeatureSendMessage(message);
        }

        public void sendAnalyticsEvent(string eventName, string jsonPackage)
        {
            Debug.Log("IOSNativeController: sendAnalyticsEvent: " + eventName);
            FeatureSendAnalyticsEvent(eventName, jsonPackage);
        }
    }
}
