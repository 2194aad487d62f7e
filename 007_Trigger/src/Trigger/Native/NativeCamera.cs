using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Trigger.Native
{
    internal static class NativeCamera
    {

#if UNITY_ANDROID && !UNITY_EDITOR

        const string ClassName = "com.cymenex.NativeCamera";

#endif

        public enum AuthorizationStatus
        {
            NotDetermined = 0,
            Restricted = 1,
            Denied = 2,
            Authorized = 3
        }

        public static AuthorizationStatus GetAuthorizationStatus()
        {
            #if !UNITY_EDITOR && UNITY_IOS
			return (AuthorizationStatus)_cameraPermission();
			#else
            return AuthorizationStatus.Authorized;
			#endif
        }

        public static void RequestAccess(Action<bool> completionHandler)
        {
			#if !UNITY_EDITOR && UNITY_IOS
			_cameraRequestPermission();
			#else
            completionHandler(true);
			#endif
        }

        public static bool CanOpenSettings()
        {
            return true;
        }

        public static void OpenSettings()
        {

        }

        public static void ShowAlert(string message)
        {
#if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return;
            }

            using(var nativeCamera = new AndroidJavaClass(ClassName))
            {
                nativeCamera.CallStatic("showAlert", message);

            }
            #endif
        }


        public static int GetCameraDisplayOrientation(bool facingBack)
        {

            #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return 90;
            }

            using(var nativeCamera = new AndroidJavaClass(ClassName))
            {
                return nativeCamera.CallStatic<int>("getCameraDisplayOrientation",facingBack);
            }

			#elif !UNITY_EDITOR && UNITY_IOS
			return _getCameraDisplayOrientation (facingBack);
            #else
            return 90;
			#endif
        }


        public static void SetContinuousAutoExposure(Vector2 screenPos)
        {
#if !UNITY_EDITOR && UNITY_IOS
            _cameraSetContinuousAutoExposure(screenPos.x, screenPos.y);
#endif
        }

        public static void SetContinuousAutoWhiteBalance(Vector2 screenPos)
        {
#if !UNITY_EDITOR && UNITY_IOS
            _cameraSetContinuousAutoWhiteBalance(screenPos.x, screenPos.y);
#endif
        }

#if !UNITY_EDITOR && UNITY_IOS
        [DllImport("__Internal")]
        private static extern int _cameraPermission();

        [DllImport("__Internal")]
        private static extern void _cameraRequestPermission();

        [DllImport("__Internal")]
        private static extern int _getCameraDisplayOrientation(bool backFacing);

        [DllImport("__Internal")]
        private static extern void _cameraSetContinuousAutoExposure(float xPoint, float yPoint);

        [DllImport("__Internal")]
        private static extern void _cameraSetContinuousAutoWhiteBalance(float xPoint, float yPoint);
#endif

    }
}
