using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Trigger.Native
{
    internal static class NativeShare
    {

        const string ClassName = "com.cymenex.NativeShare";

        public enum AuthorizationStatus
        {
            NotDetermined = 0,
            Restricted = 1,
            Denied = 2,
            Authorized = 3
        }

        public static string GetDeviceLanguage()
        {
            #if UNITY_ANDROID && !UNITY_EDITOR
            using (var nativeShare = new AndroidJavaClass(ClassName))
            {
                return nativeShare.CallStatic<string>("getDeviceLanguage");
            }
            #else
            return Config.DefaultLanguage;
            #endif
        }

        public static AuthorizationStatus GetAuthorizationStatus()
        {
            #if !UNITY_EDITOR && UNITY_IOS
            return (AuthorizationStatus)_libraryPermission();
            #else
            return AuthorizationStatus.Authorized;
            #endif
        }

        public static void SavePhoto(Texture2D texture, Action<bool> completionHandler)
        {
        #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                completionHandler(true);
                return;
            }

            byte[] bytes = texture.EncodeToJPG(100);
            using(var nativeShare = new AndroidJavaClass(ClassName))
            {
                completionHandler(nativeShare.CallStatic<bool>("savePhoto", bytes));

            }

            #elif !UNITY_EDITOR && UNITY_IOS
            byte[] bytes = texture.EncodeToPNG();
            _savePhoto(bytes, bytes.Length, completionHandler);
            #else

            #endif

        }


        public static void SaveVideo(string path, Action<bool> completionHandler)
        {
        #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                completionHandler(true);
                return;
            }

            completionHandler(false);

            #elif !UNITY_EDITOR && UNITY_IOS
            _saveVideo(path, completionHandler);
            #else

            #endif

        }

        public static void SharePhoto(Texture2D texture, string caption)
        {

            #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return;
            }

            byte[] bytes = texture.EncodeToJPG(Config.SharePhotoQuality);
            using(var nativeShare = new AndroidJavaClass(ClassName))
            {
                nativeShare.CallStatic("sharePhoto", bytes, caption);

            }
			#elif !UNITY_EDITOR && UNITY_IOS
			byte[] bytes = texture.EncodeToPNG();
			_sharePhoto(bytes, bytes.Length, caption);
            #else

            #endif
        }

        public static void SharePhoto(byte[] bytes, string caption)
        {
            #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return;
            }

            using(var nativeShare = new AndroidJavaClass(ClassName))
            {
                nativeShare.CallStatic("sharePhoto", bytes, caption);

            }
            #elif !UNITY_EDITOR && UNITY_IOS
            _sharePhoto(bytes, bytes.Length, caption);
            #else
            #endif
        }

        public static void ShareVideo(string path, string caption)
        {
            #if UNITY_ANDROID && !UNITY_EDITOR



            #elif !UNITY_EDITOR && UNITY_IOS
            _shareVideo(path, caption);
            #else
            #endif
        }

        public static void PlayShutterSound()
        {

            #if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return;
            }


            using(var nativeShare = new AndroidJavaClass(ClassName))
            {

                nativeShare.CallStatic("playShutterSound");

            }
            #endif
        }

        public static bool IsSpaceAvailable(int size)
        {
            return true;
        }

        public static void CopyGIFToClipboard(string path)
        {
            Debug.LogError("Method not Implemented on Android");
            #if UNITY_ANDROID && !UNITY_EDITOR



            #elif !UNITY_EDITOR && UNITY_IOS
            _copyGIFToClipboard(path);
            #else
            #endif
        }

        public static void CopyIMGToClipboard(string path)
        {
            Debug.LogError("Method not Implemented on Android");

            #if UNITY_ANDROID && !UNITY_EDITOR



            #elif !UNITY_EDITOR && UNITY_IOS
            _copyIMGToClipboard(path);
            #else
            #endif
        }

        public static void CopyStringToClipboard(string cpyStr)
        {
            #if UNITY_ANDROID && !UNITY_EDITOR

            using (var nativeShare = new AndroidJavaClass(ClassName))
            {

                nativeShare.CallStatic("copyToClipboard", cpyStr);

            }

            #elif !UNITY_EDITOR && UNITY_IOS
            _copyStringToClipboard(cpyStr);
            #else

            #endif
        }

        public static bool CheckHasPermission(string permissionStr)
        {
            #if UNITY_ANDROID && !UNITY_EDITOR

            using (var nativeShare = new AndroidJavaClass(ClassName))
            {
                return nativeShare.CallStatic<bool>("checkHasPermission", permissionStr);
            }
            #elif !UNITY_EDITOR && UNITY_IOS
            return _checkPermission(permissionStr);
            #else
            return true;
            #endif

            return false;
        }

        public static bool HasAvailableCamera()
        {
            return WebCamTexture.devices.Length > 0;
        }

        public static void InsertImage(string imagePath, string imageType)
        {
            #if UNITY_ANDROID && !UNITY_EDITOR

            using(var nativeShare = new AndroidJavaClass(ClassName))
            {

                nativeShare.CallStatic("insertImage", new object[] {imagePath, imageType});

            }
            #elif !UNITY_EDITOR && UNITY_IOS

            #else

            #endif


        }

#if !UNITY_EDITOR && UNITY_IOS
        
		[DllImport("__Internal")]
		private static extern void _savePhoto(byte[] bytes, int length, Action<bool> completionHandler);

		[DllImport("__Internal")]
        private static extern void _saveVideo(string path, Action<bool> completionHandler);


		[DllImport("__Internal")]
		private static extern int _libraryPermission();

        [DllImport("__Internal")]
		private static extern bool _sharePhoto(byte[] bytes, int length, string cpationStr);

        [DllImport("__Internal")]
		private static extern void _shareVideo(string path, string caption);



        [DllImport("__Internal")]
        public static extern void _copyGIFToClipboard(string path);

        [DllImport("__Internal")]
		public static extern void _copyIMGToClipboard(string path);

		[DllImport("__Internal")]
		public static extern void _copyStringToClipboard(string cpyStr);

		[DllImport("__Internal")]
		public static extern bool _checkPermission(string permisssionStr);

#endif
	}
}
