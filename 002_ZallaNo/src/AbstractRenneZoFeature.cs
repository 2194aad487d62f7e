/*
 * Base component that a loaded feature's scene provides. The loader finds it after the start scene
 * loads and passes in startup JSON and messages. It sends messages, analytics and its loaded
 * signal back through the loader singleton.
 */
using UnityEngine;

namespace ZallaNo
{
    public class AbstractRenneZoFeature : MonoBehaviour
    {
        public virtual void HandleFeatureStartup(string json)
        {
            Debug.LogWarning("AbstractRenneZoFeature - HandleFeatureStartup not implemented");
        }

        /// <summary>
        /// Call this once the feature is ready; it hides the loader's loading screen. Any exception
        /// from that call is logged and not rethrown.
        /// </summary>
        public virtual void HandleFeatureLoaded()
        {
            try
            {
                CyteraLoader.Instance.FeatureLoaded();
            }
            catch (System.Exception e)
            {
                Debug.Log("HandleFeatureLoaded: " + e.ToString());
            }
        }

        public virtual void receiveFeatureMessage(string message)
        {}

        public virtual void sendFeatureMessage(string message)
        {
            CyteraLoader.Instance.sendFeatureMessage(message);
        }

        public virtual void sendAnalyticsEvent(string eventName, string jsonPackage)
        {
            CyteraLoader.Instance.sendAnalyticsEvent(eventName, jsonPackage);
        }
    }
}
