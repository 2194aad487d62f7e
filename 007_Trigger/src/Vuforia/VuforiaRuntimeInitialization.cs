/*
 * Sets up the Vuforia runtime automatically when the game loads, with Unity calling both hooks
 * without any scene object. After the first scene loads, standard initialization parameters are
 * set and the runtime receives a player object chosen from the running platform.
 */
using UnityEngine;

namespace Vuforia
{
    internal static class VuforiaRuntimeInitialization
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void InitPlatform()
        {
            VuforiaUnity.SetStandardInitializationParameters();
            VuforiaRuntime.Instance.InitPlatform(CreateUnityPlayer());
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void InitVuforia()
        {
            if (!VuforiaAbstractConfiguration.Instance.Vuforia.DelayedInitialization)
            {
            }
        }

        private static IUnityPlayer CreateUnityPlayer()
        {
            // NullUnityPlayer is the fallback when no branch matches, so the method never returns
            // null.
            IUnityPlayer unityPlayer = new NullUnityPlayer();
            if (Application.platform == RuntimePlatform.Android)
            {
                unityPlayer = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                unityPlayer = new IOSUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                unityPlayer = new PlayModeUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsWSARuntime())
            {
                unityPlayer = new WSAUnityPlayer();
            }
            return unityPlayer;
        }
    }
}
