/*
 * Declares the calls an implementer provides to close the feature, show or hide the OS status bar,
 * and send analytics events or feature messages.
 */
using System;
namespace ZallaNo
{
    public interface INativeInterface
    {
        void CloseFeature ();
        void ShowOSStatusBar ();
        void HideOSStatusBar ();
        void sendAnalyticsEvent(String eventName, String jsonPackage);
        void sendFeatureMessage (String message);
    }
}
