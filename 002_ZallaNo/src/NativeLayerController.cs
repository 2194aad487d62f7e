/*
 * Singleton that hides which platform bridge is in use. Awake picks an iOS, Android or editor
 * controller by runtime platform and adds it to the same GameObject. Each public method then
 * forwards to that controller. On any other platform no controller is set: close and status bar
 * calls do nothing, while message and analytics calls need a controller to exist.
 */
using UnityEngine;
using LitJson;

namespace ZallaNo {
    public class NativeLayerController : MonoBehaviour
    {
        
        //////////////////////////////////////////////////////////////////
        // Singleton Instance implementation /////////////////////////////
        //////////////////////////////////////////////////////////////////
        static NativeLayerController _instance;
        
        /// <summary>
        /// Creating the GameObject and adding this component runs Awake at once, so the platform
        /// controller is chosen before Instance returns.
        /// </summary>
        public static NativeLayerController Instance {
            get {
                if (_instance == null) {
                    GameObject obj = new GameObject("NativeLayerController");
                    _instance = obj.AddComponent<NativeLayerController>();
                }
                return _instance;
            }
        
        }
        /// <summary>
        /// Remains null when the platform matches none of the branches in Awake.
        /// </summary>
        public INativeInterface currentController;

        /* In Awake, use the platform determination to load a specific 
		 * platform interface for that instance
		 */

        public void Awake()
        {

            // The controller is added as a component, so it shares this GameObject's lifetime.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                currentController = this.gameObject.AddComponent<IOSNativeController>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                currentController = this.gameObject.AddComponent<AndroidNativeController>();
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                currentController = this.gameObject.AddComponent<EditorNativeController>();
            }
        }

        public void CloseFeature()
        {
            Debug.Log("Native controller: Closing feature");
            // The null check makes this a no-op on platforms without a controller.
            if (currentController != null)
            {
                currentController.CloseFeature();
            }
        }

        public void ShowStatusBar()
        {
            if (currentController != null)
            {
                currentController.ShowOSStatusBar();
            }
        }

        public void HideStatusBar()
        {
            if (currentController != null)
            {
                currentController.HideOSStatusBar();
            }
        }

        public void sendAnalyticsEvent(string eventName, string jsonPackage)
        {
            Debug.Log("NativeLayerController: sendAnalyticsEvent: " + eventName);
            Debug.Log("controller: " + this.currentController);
            // Unlike the close and status bar methods, there is no null check here, so
            // currentController must have been set by Awake.
            this.currentController.sendAnalyticsEvent(eventName, jsonPackage);
        }

        public void sendFeatureMessage(string message)
        {
            this.currentController.sendFeatureMessage(message);
        }
    }
}
