// Stand-in for the AR tracking SDK's platform players (Vuforia): the IUnityPlayer kinds that
// VuforiaRuntime.InitPlatform takes, and the runtime checks that pick one. They do nothing here.
using UnityEngine;

namespace Vuforia
{
    public interface IUnityPlayer
    {
    }

    public class NullUnityPlayer : IUnityPlayer
    {
    }

    public class AndroidUnityPlayer : IUnityPlayer
    {
    }

    public class IOSUnityPlayer : IUnityPlayer
    {
    }

    public class PlayModeUnityPlayer : IUnityPlayer
    {
    }

    public class WSAUnityPlayer : IUnityPlayer
    {
    }

    public static class VuforiaRuntimeUtilities
    {
        public static bool IsPlayMode()
        {
            return Application.isEditor;
        }

        public static bool IsWSARuntime()
        {
            return false;
        }
    }
}
