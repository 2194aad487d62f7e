/*
 * Keeps three values in PlayerPrefs, and each setter calls PlayerPrefs.Save at once so the write
 * persists right away. FirstRun reads true while its key is unset, because its default is 1 and
 * any nonzero value counts as true. The two counters read 0 until they are set.
 */
using UnityEngine;

namespace Trigger
{
    internal static class Store
    {
        public static bool FirstRun {
            get {
                return PlayerPrefs.GetInt("photobooth-firstrun", 1) != 0;
            }
            set {
                PlayerPrefs.SetInt("photobooth-firstrun", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static int QuestsRead {
            get {
                return PlayerPrefs.GetInt("photobooth-questsread");
            }
            set {
                PlayerPrefs.SetInt("photobooth-questsread", value);
                PlayerPrefs.Save();
            }
        }

        public static int WaypointsFound {
            get {
                return PlayerPrefs.GetInt("photobooth-waypointsfound");
            }
            set {
                PlayerPrefs.SetInt("photobooth-waypointsfound", value);
                PlayerPrefs.Save();
            }
        }
    }
}
