/*
 * Queued pop-up messages. ShowToast appends a message with a 2-second duration to a static list
 * and calls DisplayNext when it is the only entry. Awake registers the instance, sets both
 * animations to play once, places the toast and hides it. The Display coroutine shows the head of
 * the list, plays show, waits the duration, plays hide, waits its length, then removes the entry,
 * hides itself and calls DisplayNext.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JediTrainer
{
    public class Toast : MonoBehaviour
    {
        protected static List<Toast.ToastInfo> toasts = new List<Toast.ToastInfo>();

        protected static Toast instance = null;

        public static void ShowToast(string message)
        {
            ToastInfo toast = new ToastInfo();
            toast.msg = message;
            toast.duration = 2.0f;

            toasts.Add(toast);
            // A count of 1 means the list was empty before this add.
            if (toasts.Count == 1)
            {
                DisplayNext();
            }
        }

        protected static void DisplayNext()
        {
        }

        
        void Awake()
        {
            instance = this;

            // WrapMode.Once stops each clip after one play instead of looping.
            instance.GetComponent<Animation>()["ShowToast"].wrapMode = WrapMode.Once;
            instance.GetComponent<Animation>()["HideToast"].wrapMode = WrapMode.Once;

            instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(122, 62);
            instance.gameObject.SetActive(false);
        }

        IEnumerator Display()
        {
            gameObject.GetComponentInChildren<Text>().text = toasts[0].msg;

            GetComponent<Animation>().Play("ShowToast");
            yield return new WaitForSeconds(toasts[0].duration);
            GetComponent<Animation>().Play("HideToast");
            yield return new WaitForSeconds(GetComponent<Animation>()["HideToast"].length);
            // The entry is removed only after the hide animation, so toasts[0] stays the message
            // on screen throughout.
            toasts.RemoveAt(0);
            gameObject.SetActive(false);
            DisplayNext();
        }

        /// <summary>
        /// One queued message and how long it stays fully shown.
        /// </summary>
        protected class ToastInfo
        {
            public string msg;
            public float duration;
        }

    }

}
