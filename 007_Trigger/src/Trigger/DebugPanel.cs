/*
 * Drives an in-app debug panel. Buttons step a static simulated date through a fixed cycle of
 * event phases, toggle landmark AR and a static debug flag, and unlock or wipe pins and
 * exclusives, changing both CollectibleData's in-memory flags and persisted storage. Each frame
 * the panel copies the GPS service's status and origin into text fields, and SyncDebugGps sends a
 * typed coordinate to that service or clears it. debugDateTime and IsDebug are public statics, so
 * their values outlive any one panel instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class DebugPanel : MonoBehaviour
    {

        [SerializeField] SolviBexApp              ffa;
        [SerializeField] CollectiblesPanel           collectiblePanel;
        [SerializeField] CollectibleItemPanel        collectibleItemPanel;

        [SerializeField] Text                        dayText;
        [SerializeField] Text                        landmarkText;
        [SerializeField] Text                        debugText;

        [SerializeField] Text                        gpsStatus;

        [SerializeField] InputField                  debugGps;
        [SerializeField] InputField                  debugGpsRead;

        [SerializeField] Text                        _appVersionText;


		/// <summary>
		/// Simulated current date. It starts at the pre-event week start, and within this class
		/// only OnMoveToNextWeek assigns it.
		/// </summary>
		public static DateTime debugDateTime       = TriggerData.PreSolviBexWeekStart;

        /// <summary>
        /// The week start's date plus one or two days, also across a month's end.
        /// </summary>
        private static DateTime PostSolviBexDay2 = TriggerData.PostSolviBexWeekStart.Date.AddDays(1);
        /// <summary>
        /// Both fields are computed once, when the class is first used, from the midnight of
        /// PostSolviBexWeekStart. They are whole-day values even when the week start has a time of
        /// day: a start at 14:00 on the 10th gives Day2 at 00:00 on the 11th.
        /// </summary>
        private static DateTime PostSolviBexDay3 = TriggerData.PostSolviBexWeekStart.Date.AddDays(2);


        /// <summary>
        /// Starts false, which matches the label that Awake writes. Only OnIsDebugPressed flips it
        /// here.
        /// </summary>
        public static bool      IsDebug            = false;
        

        void Awake()
        {
            dayText.text      = "PreSolviBex Weekend";
            landmarkText.text = "Toggle Landmark Off";
            debugText.text    = "Debug: " + IsDebug;

            _appVersionText.text = "Version: " + Application.version;
        }

        void Update()
        {
            // Refreshes every frame, but only while the GPS service instance exists. The status
            // turns red when the user has turned location off and green otherwise, and the
            // read-only field shows the service's current origin.
            if(Service<GpsService>.I != null)
            {
                gpsStatus.text = "GPS " + Service<GpsService>.I.DeviceStatus;
                gpsStatus.color = !Service<GpsService>.I.LocationEnabledByUser ? Color.red : Color.green;

                debugGpsRead.text = Service<GpsService>.I.Origin.ToString();
            }
        }

        public void SyncDebugGps()
        {
            // A comma is the only check made before Gps.Parse. Text such as "51.5,-0.1" sets the
            // debug position, while empty or comma-free text clears any override.
            if(debugGps.text.Contains(","))
            {
                Service<GpsService>.I.SetDebugGps(Gps.Parse(debugGps.text));
            }
            else
            {
                Service<GpsService>.I.ClearDebugGps();
            }
        }



        public void OnMoveToNextWeek()
        {
            // An eight-step cycle matched by exact Ticks: pre-event weekend, event days 1 to 3,
            // post-event days 1 to 3, ongoing, then back to the weekend. Each branch sets the next
            // date and its label together. If debugDateTime holds any other value, no branch
            // matches and nothing changes.
            if(debugDateTime.Ticks == TriggerData.OnGoingSolviBexStart.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.PreSolviBexWeekStart.Ticks);
                dayText.text = "PreSolviBex Weekend";
            }
            else if(debugDateTime.Ticks == TriggerData.PreSolviBexWeekStart.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.SolviBexDay1.Ticks);
                dayText.text = "SolviBex Day 1";
            }
            else if (debugDateTime.Ticks == TriggerData.SolviBexDay1.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.SolviBexDay2.Ticks);
                dayText.text = "SolviBex Day 2";
            }
            else if (debugDateTime.Ticks == TriggerData.SolviBexDay2.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.SolviBexDay3.Ticks);
                dayText.text = "SolviBex Day 3";
            }
            else if (debugDateTime.Ticks == TriggerData.SolviBexDay3.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.PostSolviBexWeekStart.Ticks);
                dayText.text = "Post SolviBex Day 1";
            }
            else if (debugDateTime.Ticks == TriggerData.PostSolviBexWeekStart.Ticks)
            {
                // Post-event days 2 and 3 come from this class's midnight-based fields, not from
                // TriggerData.
                debugDateTime = new DateTime(PostSolviBexDay2.Ticks);
                dayText.text = "Post SolviBex Day 2";
            }
            else if (debugDateTime.Ticks == PostSolviBexDay2.Ticks)
            {
                debugDateTime = new DateTime(PostSolviBexDay3.Ticks);
                dayText.text = "Post SolviBex Day 3";
            }
            else if (debugDateTime.Ticks == PostSolviBexDay3.Ticks)
            {
                debugDateTime = new DateTime(TriggerData.OnGoingSolviBexStart.Ticks);
                dayText.text = "OnGoing SolviBex";
            }
        }

        public void OnToggleLandmark()
        {
            // After landmark AR is flipped, the scan toggle is called only if IsLandmarkARScan is
            // set. The label then shows the landmark flag as read after both calls.
            ffa.ToggleIsLandmarkAR();
            if(ffa.IsLandmarkARScan)
                ffa.ToggleIsLandmarkARScan();
            landmarkText.text = "Toggle Landmark " + ((!ffa.IsLandmarkAR) ? "Off" : "On");
        }


        public void OnUnlockDroidPin()
        {
            OnUnlockFactionPin("DROIDS");
        }

        public void OnUnlockResistancePin()
        {
            OnUnlockFactionPin("RESISTANCE");
        }

        public void OnUnlockFirstOrderPin()
        {
            OnUnlockFactionPin("FIRST ORDER");
        }

        /// <summary>
        /// Unlocks at most one pin per call. The first locked entry in the faction's list order is
        /// saved through SaveCollectible and marked unlocked in memory, and then the loop stops. A
        /// faction whose pins are all unlocked is left unchanged.
        /// </summary>
        void OnUnlockFactionPin(string faction)
        {
            for(int i = 0; i < CollectibleData.Pins[faction].Count; i++)
            {
                if(!CollectibleData.Pins[faction][i].isUnlocked)
                {
                    CollectibleData.SaveCollectible(CollectibleData.Pins[faction][i].characterName, faction);
                    CollectibleData.Pins[faction][i].isUnlocked = true;
                    break;
                }
            }
            
        }
        
        public void LockAllPins()
        {
            // DeleteAll wipes every PlayerPrefs key the app has stored, not just pin progress.
            // Save writes that to disk before the in-memory collectibles are locked again.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            CollectibleData.LockAllCollectibles();
        }


        public void OnIsDebugPressed()
        {
            IsDebug = !IsDebug;
            debugText.text = "Debug: " +  IsDebug;
        }


        public void UnlockExclusive()
        {
            // Reverse walks Exclusives backwards in enumeration order, so each call unlocks the
            // last exclusive that is still locked. Its saved key is the icon name plus
            // "_unlocked".
            var reverseList = CollectibleData.Exclusives.Reverse();
            foreach(KeyValuePair<CollectibleData.ExclusivseType, CollectibleData.ExclusiveData> exclusiveKvp in reverseList)
            {
                if(exclusiveKvp.Value.isUnlocked == false)
                {
                    exclusiveKvp.Value.isUnlocked = true;
                    CollectibleData.Save(exclusiveKvp.Value.iconName.ToString() + "_unlocked");
                    break;
                }
            }
        }


        public void UnlockAllPins()
        {
            // Unlocks the hidden bonus pins at indices 0 to 4 in order, pairing each name with its
            // index by hand. The exclusives are unlocked between them in the order 4, 1, 5, 2, 6,
            // 3, each saved under its type name plus "_unlocked".
            CollectibleData.SaveCollectible("FIRST SCAN", "HIDDEN_BONUS_PINS");
            CollectibleData.Pins["HIDDEN_BONUS_PINS"][0].isUnlocked = true;

            CollectibleData.SaveCollectible("FIFTH SCAN", "HIDDEN_BONUS_PINS");
            CollectibleData.Pins["HIDDEN_BONUS_PINS"][1].isUnlocked = true;
            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4.ToString() + "_unlocked");

            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_1].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_1.ToString() + "_unlocked");

            CollectibleData.SaveCollectible("TENTH SCAN", "HIDDEN_BONUS_PINS");
            CollectibleData.Pins["HIDDEN_BONUS_PINS"][2].isUnlocked = true;
            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_5].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_5.ToString() + "_unlocked");

            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_2].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_2.ToString() + "_unlocked");

            CollectibleData.SaveCollectible("FIFTEENTH SCAN", "HIDDEN_BONUS_PINS");
            CollectibleData.Pins["HIDDEN_BONUS_PINS"][3].isUnlocked = true;
            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_6].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_6.ToString() + "_unlocked");

            CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_3].isUnlocked = true;
            CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_3.ToString() + "_unlocked");

            CollectibleData.SaveCollectible("ALL GRAPHICS SCAN", "HIDDEN_BONUS_PINS");
            CollectibleData.Pins["HIDDEN_BONUS_PINS"][4].isUnlocked = true;
        }

    }
}
