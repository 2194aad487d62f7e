/*
 * Loads the first configured scene on start and keeps this object alive across scene loads. It
 * reads a startup JSON from the bundled launch_config resource, or, when a CyteraLoader exists,
 * calls HandleFeatureLoaded instead. Static helpers send events to NativeWrapper.CallEvent as the
 * serialized text of a JSON object with eventType and eventData keys. Timed events live in a
 * static dictionary from name to start time, so CyteraTimedEventStart must come before
 * CyteraTimedEventEnd for the same name. Names still open when a launcher is destroyed are logged
 * as a warning.
 */
using System;
using System.Collections.Generic;
using ZallaNo;
using Trigger;
using Trigger.Native;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Trigger
{
    public class SceneLauncher : AbstractRenneZoFeature
    {
        /// <summary>
        /// Set in Awake. If more than one launcher wakes, the last one wins, and IsDebugMenuEnabled
        /// reads from it.
        /// </summary>
        public static SceneLauncher Instance { get; private set; }

        public string[] SceneNames;
        public Json StartupJson;

        private static Dictionary<string, float> _timedEvents;
        /// <summary>
        /// Created on first access and static, so open timed events are shared by all launchers and
        /// outlive any one instance. OnDestroy only reports them and never clears them.
        /// </summary>
        private static Dictionary<string, float> TimedEvents { get { if (_timedEvents == null) { _timedEvents = new Dictionary<string, float>(); } return _timedEvents; } }

        /// <summary>
        /// False unless an instance exists, its StartupJson was parsed and it has an
        /// enable_debug_menu field. Only then is that field read as a boolean.
        /// </summary>
        public static bool IsDebugMenuEnabled {
            get {
                if (Instance == null || Instance.StartupJson == null || !Instance.StartupJson.fields.ContainsKey("enable_debug_menu")) {
                    return false;
                }

                return Instance.StartupJson.ToBoolean("enable_debug_menu");
            }
        }

        protected void Awake ()
        {
            // Keeps the launcher and its Instance alive when Start replaces the current scene with
            // SceneNames[0].
            DontDestroyOnLoad (gameObject);

            Instance = this;
        }

        protected void Start ()
        {
            // With no scenes there is nothing to launch. An Error_FatalModuleLaunch event is sent,
            // the loader is asked to close the feature and this component is destroyed, all before
            // any scene load.
            if (SceneNames.Length < 1) {
                Debug.LogError ("We have no scenes assigned to SceneLauncher to load!");
                SceneLauncher.CyteraEventGeneric ("Error_FatalModuleLaunch");
                ZallaNo.CyteraLoader.Instance.CloseFeature ();
                HandleFeatureShutdown ();
                return;
            }

            // Unity completes this load in a later frame, so the config handling below still runs
            // in this frame.
            SceneManager.LoadScene (SceneNames [0]);

            // Without a CyteraLoader, the config comes from the bundled launch_config resource.
            // If that is missing too, StartupJson stays null and IsDebugMenuEnabled reads false.
            if (FindObjectOfType<CyteraLoader> () == null) {
                TextAsset startupAsset = Resources.Load<TextAsset> ("launch_config");

                if (startupAsset != null) {
                    HandleFeatureStartup (startupAsset.text);
                }
            } else {
                HandleFeatureLoaded ();
            }
        }

        public override void HandleFeatureStartup (string json)
        {
            // Runs of four spaces and newlines are stripped only for the log line; the parsed JSON
            // keeps its full text. A null json throws here, before StartupJson is assigned.
            Debug.Log ("HandleFeatureStartup: " + json.Replace ("    ", string.Empty).Replace ("\n", string.Empty));

            StartupJson = new Json (json);
        }

        /// <summary>
        /// Static, so it needs no reference. It destroys the SceneLauncher component it finds, not
        /// that component's GameObject.
        /// </summary>
        public static void HandleFeatureShutdown ()
        {
            Debug.Log ("HandleFeatureShutdown");

            SceneLauncher launcher = FindObjectOfType<SceneLauncher> ();

            Destroy (launcher);
        }

        protected void OnDestroy ()
        {
            // Each start without a matching end leaves a key behind. For example, starting "Level"
            // and never ending it logs "...never ended : [Level]".
            if (TimedEvents.Count > 0) {
                string eventList = "The following TimedEvents were never ended :";
                foreach (var kvp in TimedEvents) {
                    eventList += " [" + kvp.Key + "]";
                }

                Debug.LogWarning (eventList);
            }
        }

        /// <summary>
        /// Expands nested object[] arguments depth-first into one flat list. For example, ("Time",
        /// 3.5f, new object[] { "Score", 10 }) becomes Time, 3.5, Score, 10. Empty nested arrays
        /// add nothing, and a non-array value, null included, stays as one entry.
        /// </summary>
        private static List<object> GetFlattenedParams (params object[] parameters)
        {
            var flattenedParams = new List<object> ();

            foreach (object p in parameters) {
                var array = p as object[];

                if (array != null) {
                    if (array.Length > 0) {
                        var subFlat = GetFlattenedParams (array);

                        foreach (object s in subFlat) {
                            flattenedParams.Add (s);
                        }
                    }
                } else {
                    flattenedParams.Add (p);
                }
            }

            return flattenedParams;
        }

        //For Sending Event with Data. DataName and DataValue need to be in matching pairs, EG ("Event", "myevent", "Time", 1234 )
        public static void CyteraEventGeneric (string eventType, params object[] parameters)
        {
            var flattenedParams = GetFlattenedParams (parameters);

            // Names and values must pair up after flattening. For example, three flattened items
            // throw before any event is sent.
            if (flattenedParams.Count % 2 != 0) {
                throw new Exception ("Invalid paramaters, format should be [param0Name],[param0Value],[param1Name],[param1Value], [params]...");
            }

            var eventData = new Json ();

            // Even indexes are names, turned into keys with ToString, and the next index holds the
            // value. For Time, 3.5, Score, 10 this gives the keys Time and Score.
            for (int i = 0; i < flattenedParams.Count; i += 2) {
                eventData [flattenedParams [i].ToString ()] = flattenedParams [i + 1];
            }

            var finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        public static void CyteraTimedEventStart (string eventType)
        {
            // A repeated start is ignored with a warning and keeps the first start time, so the
            // reported duration runs from the earliest start.
            if (TimedEvents.ContainsKey (eventType)) {
                Debug.LogWarning ("Starting a timed event that was already started [" + eventType + "]");
                return;
            }

            TimedEvents.Add (eventType, Time.time);
        }

        public static void CyteraTimedEventEnd (string eventType, params object[] parameters)
        {
            if (!TimedEvents.ContainsKey (eventType)) {
                Debug.LogWarning ("Ending a timed event that was never started [" + eventType + "]");
                return;
            }

            // The elapsed game time goes first as a Time pair, ahead of the caller's pairs. For
            // example, a start at Time.time 12.0 and an end at 15.5 sends Time = 3.5. parameters
            // arrives as one nested array, which CyteraEventGeneric flattens.
            SceneLauncher.CyteraEventGeneric (eventType, "Time", Time.time - TimedEvents [eventType], parameters);

            // Removed only after sending, so if CyteraEventGeneric throws on an odd count, the
            // timed event stays open.
            TimedEvents.Remove (eventType);
        }

        //Legacy
        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType)
        {
            // Same envelope as CyteraEventGeneric, with an empty eventData.
            var eventData = new Json ();

            var finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, bool active)
        {
            var eventData = new Json ();
            eventData ["active"] = active;

            var finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, int character)
        {
            Json eventData = new Json ();
            eventData ["character"] = character;

            var finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, string data)
        {
            Json eventData = new Json ();
            eventData ["data"] = data;

            Json finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, float duration)
        {
            Json eventData = new Json ();
            eventData ["character"] = duration;

            Json finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, int character, int action)
        {
            Json eventData = new Json ();
            eventData ["character"] = character;
            eventData ["action"] = action;

            Json finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, int character, bool paused)
        {
            Json eventData = new Json ();
            eventData ["character"] = character;
            eventData ["paused"] = paused;

            Json finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }

        [Obsolete ("CyteraEvent() is deprecated, please use CyteraEventGeneric() instead.")]
        public static void CyteraEvent (string eventType, int character, float length)
        {
            Json eventData = new Json ();
            eventData ["character"] = character;
            eventData ["length"] = length;

            Json finalEvent = new Json ();
            finalEvent ["eventType"] = eventType;
            finalEvent ["eventData"] = eventData;

            NativeWrapper.CallEvent (finalEvent.serialized);
        }
    }
}
