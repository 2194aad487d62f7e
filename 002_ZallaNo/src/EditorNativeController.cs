using UnityEngine;

namespace ZallaNo
{
    public class EditorNativeController : MonoBehaviour, INativeInterface
    {
        public void CloseFeature()
        {
            Debug.Log("EditorNativeInterface - Closed the feature");
        }

        public void ShowOSStatusBar()
        {
            Debug.Log("EditorNativeInterface - Show Status");
        }

        public void HideOSStatusBar()
        {
            Debug.Log("EditorNativeInterface - Hide Status");
        }

        public void Start()
        {
            // The shared disk cache is cleared each time this controller starts.
            ResourceDiskCache.getSharedInstance().clearCache();
        }

        public void sendAnalyticsEvent(string eventName, string jsonPackage)
        {
            Debug.Log("EditorNativeController: sendAnalyticsEvent: " + eventName);
            AnalyticsManager.handleAnalyticsEvent(eventName, jsonPackage);
        }

        public void sendFeatureMessage(string message)
        {
            ResourceManager.Instance.handleResourceEvent(message);
        }

        public void Update()
        {
            ResourceManager manager = ResourceManager.Instance;
            // At most one queued message is delivered per frame, so a burst of replies is spread
            // over several frames.
            if (manager.loaderQueue.Count > 0)
            {
                string message = manager.loaderQueue.Dequeue();
                CyteraLoader.Instance.receiveFeatureMessage(message);
            }
        }
    }
}
