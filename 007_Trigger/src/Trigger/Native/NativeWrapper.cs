using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Trigger.Service;

namespace Trigger.Native
{
    internal static class NativeWrapper
    {
#if UNITY_ANDROID && !UNITY_EDITOR

		const string ClassName = "com.cytera.unitywrapper.PhotoBoothManager";

#endif

        public static void CallEvent(string json)
        {
			#if UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return;
            }

            try
            {
                using(var nativeShare = new AndroidJavaClass(ClassName))
                {
                    nativeShare.CallStatic("callEvent", json);

                }
            }
            catch(AndroidJavaException e)
            {
                Debug.LogException(e);
            }

			#endif
        }


        public static bool UserIsAgeRestricted()
        {
            #if UNITY_IOS && !UNITY_EDITOR
			return _userIsAgeRestricted();
			#elif UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                return false;
            }
            
			try
			{
                using(var nativeShare = new AndroidJavaClass(ClassName))
                {
                    return nativeShare.CallStatic<bool>("isUserAgeRestricted");

                }
			}
			catch(AndroidJavaException e)
			{
                Debug.LogException(e);
				return false;
			}

			#endif


            return false;
        }

        public static bool UserIsLoggedIn()
        {
			#if UNITY_IOS && !UNITY_EDITOR
			return _userIsLoggedIn();
			#elif UNITY_ANDROID && !UNITY_EDITOR


            if(Application.isEditor)
            {
                return true;
            }

			try
			{
                using(var nativeShare = new AndroidJavaClass(ClassName))
                {
                    return nativeShare.CallStatic<bool>("isUserLoggedIn");

                }
			}
			catch(AndroidJavaException e)
			{
                Debug.LogException(e);
				return true;
			}
			#endif

            return true;
        }

		public static void RequestRegistrationOrLogin(Action loginHandler)
		{
			#if UNITY_IOS && !UNITY_EDITOR
			Service<CallbackService>.I.RegisterHandler("OnLoginWindowClosed", (message) => {loginHandler();} );
			_requestRegistrationOrLogin(Service<CallbackService>.I.GameObjectName, Service<CallbackService>.I.MethodName);
			#elif UNITY_ANDROID && !UNITY_EDITOR

            if(Application.isEditor)
            {
                loginHandler();
                return;
            }

            Service<CallbackService>.I.RegisterHandler("OnLoginWindowClosed", (message) => {loginHandler();} );

			try
			{
                using(var nativeShare = new AndroidJavaClass(ClassName))
                {
                    nativeShare.CallStatic("requestRegistrationOrLogin", Service<CallbackService>.I.GameObjectName , Service<CallbackService>.I.MethodName);

                }
			}
			catch(AndroidJavaException e)
			{
                Debug.LogException(e);
				loginHandler();
			}
			#else
			loginHandler();
			#endif	
		}

        public static void QcarRendererEnd()
        {
#if UNITY_IOS && !UNITY_EDITOR
            _qcarRendererEnd();
#endif
        }

		#if UNITY_IOS && !UNITY_EDITOR
		[DllImport("__Internal")]
		private static extern bool _userIsAgeRestricted();

		[DllImport("__Internal")]
		private static extern bool _userIsLoggedIn();

		[DllImport("__Internal")]
		private static extern void _requestRegistrationOrLogin(string gameObject, string method);

        [DllImport("__Internal")]
        private static extern void _qcarRendererEnd();


		#endif
    }
}
