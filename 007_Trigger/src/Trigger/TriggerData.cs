using System;
using System.Collections;
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;

namespace Trigger
{
    public class TriggerData : MonoBehaviour
    {
#region STATIC
        private static bool isPreLaunched = false;

        public static DateTime PreSolviBexWeekStart = new DateTime(2017, 8, 24, 0, 0, 0);
        public static DateTime PreSolviBexWeekEnd = new DateTime(2017, 8, 31, 23, 59, 59); // PreSolviBex, GOING
        public static DateTime SolviBexDay1 = new DateTime(2017, 9, 1, 0, 0, 0);
        public static DateTime SolviBexDay2 = new DateTime(2017, 9, 2, 0, 0, 0);
        public static DateTime SolviBexDay3 = new DateTime(2017, 9, 3, 0, 0, 0);
        public static DateTime PostSolviBexWeekStart = new DateTime(2017, 9, 4, 0, 0, 0);
        public static DateTime PostSolviBexWeekEnd = new DateTime(2017, 9, 24, 23, 59, 59); // 2 more weeks after that, PostSolviBex
        public static DateTime OnGoingSolviBexStart = new DateTime(2017, 9, 25, 0, 0, 0);   //After 4 weeks, game should be OnGoing

        public static int PreSolviBexIndex = -1;
        public static int SolviBexOneIndex = 1;
        public static int SolviBexTwoIndex = 2;
        public static int SolviBexThreeIndex = 3;
        public static int PostSolviBexIndex = 4;
        public static int OnGoingSolviBexIndex = 5;

        public static int MaxPosterCount = 8;

        private static List<string> _factionNames = new List<string>()
        {
            "DROIDS", "RESISTANCE", "FIRST ORDER"
        };

        public static bool IsFirstTimeLaunched
        {
            get
            {
                // Defaults to 1, so a device with no stored value counts as a first launch until
                // the setter stores false.
                return PlayerPrefs.GetInt("FirstLaunched", 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt("FirstLaunched", value ? 1 : 0);
                // Saved at once so the flag survives the app being killed; the pin and poster
                // counters below are only written and are not saved here.
                PlayerPrefs.Save();
            }
        }

        public static bool IsPreLaunched
        {
            get
            {
                return isPreLaunched;
            }
        }

        public static bool IsInLandmark { get; set; }

        public static int PinUnlockCount { get { return PlayerPrefs.GetInt("PinUnlocksCount", 0); } }
        public static int PosterScanCount { get { return PlayerPrefs.GetInt("PosterScanCount", 0); } }

        public static List<string> FactionNames { get { return _factionNames; } }

        public static string CurrentCharacterSelected { get; set; }

        public static void IncrementPinUnlock()
        {
            // Read-modify-write on PlayerPrefs with no upper bound; the stored int wraps if it
            // ever passes int.MaxValue.
            PlayerPrefs.SetInt("PinUnlocksCount", PinUnlockCount + 1);
        }

        public static void IncrementPosterScan()
        {
            PlayerPrefs.SetInt("PosterScanCount", PosterScanCount + 1);

        }
#endregion



        [SerializeField]
        private Transform _characterRoot;

        static TriggerData _instance;
        void Awake()
        {
            // Only the first instance survives; later copies destroy themselves so the static
            // helpers always use the same _characterRoot.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            CurrentCharacterSelected = string.Empty;
        }

        /// <summary>
        /// Checks run in date order and the first match wins. Only the first range accepts times
        /// before its start, so any date before PreSolviBexWeekStart also gives
        /// PreSolviBexIndex, and anything after the last range falls through to
        /// OnGoingSolviBexIndex.
        /// </summary>
        public static int GetCurrentDayIdx()
        {
            if (WithInDateTime(PreSolviBexWeekStart, PreSolviBexWeekEnd, true))
            {
                // PreSolviBex
                return TriggerData.PreSolviBexIndex;
            }
            else if (WithInDateTime(TriggerData.SolviBexDay1, TriggerData.SolviBexDay2))
            {
                // SolviBex Day1
                return TriggerData.SolviBexOneIndex;
            }
            else if (WithInDateTime(TriggerData.SolviBexDay2, TriggerData.SolviBexDay3))
            {
                // SolviBex Day2
                return TriggerData.SolviBexTwoIndex;
            }
            else if (WithInDateTime(TriggerData.SolviBexDay3, TriggerData.PostSolviBexWeekStart))
            {
                // SolviBex Day3
                return TriggerData.SolviBexThreeIndex;
            }
            else if (WithInDateTime(TriggerData.PostSolviBexWeekStart, TriggerData.PostSolviBexWeekEnd))
            {
                // PostSolviBex
                return TriggerData.PostSolviBexIndex;
            }
            else
            {
                return TriggerData.OnGoingSolviBexIndex;
            }
        }

        /// <summary>
        /// Tells us whether the current time and date falls between two dates. See this link to create dates:
        /// https://msdn.microsoft.com/en-us/library/system.datetime.aspx
        /// </summary>
        /// <param name="start">DateTime object for start date</param>
        /// <param name="end">DateTime object for end date</param>
        /// <returns>true or false</returns>
        private static bool WithInDateTime(DateTime start, DateTime end, bool includeBeforeTime = false)
        {
            if (DebugPanel.IsDebug)
            {
                // End is exclusive. PreSolviBexWeekEnd is 23:59:59, so the last second of that
                // day matches no range and falls through to later checks.
                return DebugPanel.IsDebug
                       && ((includeBeforeTime && DebugPanel.debugDateTime.Ticks <= start.Ticks) || DebugPanel.debugDateTime.Ticks >= start.Ticks)
                       && DebugPanel.debugDateTime.Ticks < end.Ticks;
            }
            else
            {
                return Service<TimeService>.I.WithInDateTime(start, end, includeBeforeTime);
            }
        }

        /// <summary>
        /// Destroy the character on the screen.
        /// Need a delay in case we need to first show some animations that require tracking
        /// </summary>
        /// <param name="instant">true - I won't wait a frame</param>
        public static void DeleteLingeringCharacters(bool instant = false, bool checkAll = false)
        {
            // Throws if no TriggerData has woken yet, because _instance is still null.
            _instance.StartCoroutine(_instance.OnDelayDelete(instant, checkAll));
        }

        IEnumerator OnDelayDelete(bool instant, bool checkAll = false)
        {
            if (!instant)
            {
                // Waiting one frame lets animations that still need tracking start before the
                // characters are destroyed.
                yield return null;
            }
            var characters = _characterRoot.GetComponentsInChildren<ScanCharacter>();
            for (int i = 0; i < characters.Length; i++)
            {
                // Guards against entries that another caller destroyed in the same frame.
                if (characters[i] == null)
                {
                    continue;
                }

                Destroy(characters[i].gameObject);
            }

            if (checkAll)
            {
                // Also finds ScanCharacter objects outside _characterRoot. Characters already
                // destroyed above can show up again, because Destroy only takes effect at the end
                // of the frame.
                characters = FindObjectsOfType<ScanCharacter>();
                for (int i = 0; i < characters.Length; i++)
                {
                    if (characters[i] == null)
                    {
                        continue;
                    }

                    Destroy(characters[i].gameObject);
                }
            }

        }
    }
}
