using UnityEngine;

using System.Collections.Generic;
using LitJson;

using ZallaNo;

namespace FeatureVR
{
	//below are generic analytics and metrics functions defined in the V1 specification document:
	/*
		Sent when the a need to send data points for analytics and metrics arises.
		Parameters
				Event Type			value: "sendAnalyticsEvent" - [String]
				Event Name			value: any - [String]
				DWIM Package		value: any - [String]
	*/

	public class AnalyticsManager
	{
		
		//behaviour event constants
		public const string EVENT_NAME_FEATURE_START = "FEATURE_START";	//occurs when ferrip and this feature is set to "enter"
		/// <summary>
		/// Sent by sendFeatureStopEvent, which has no caller in these files.
		/// </summary>
		public const string EVENT_NAME_FEATURE_STOP = "FEATURE_STOP";	//occurs when ferrip exits or this feature's Stop event is triggered
		public const string EVENT_NAME_BROWSED_GALLERY = "GALLERY_BROWSE";

		//json keys (this format must be standardized to allow analytics parsing real easy and efficient like)
		public const string JSON_KEY_EVENT_NAME = "eventName";
		/// <summary>
		/// Every start and stop payload carries this fixed feature name so events can be grouped
		/// per feature.
		/// </summary>
		public const string JSON_KEY_FEATURE_NAME = "feature";
		public const string JSON_VALUE_FEATURE_NAME = "FeatureVirtualReality";

        /// <summary>
        /// Shared static scratch dictionary; the start and stop senders are not reentrant and not
        /// safe across threads.
        /// </summary>
        static Dictionary<string, object> dataBlob = new Dictionary<string, object>();

        static private bool useWrapper = true;

		//add me in the class constructors!
		public static void sendFeatureStartEvent()
		{
            // Cleared first because Add throws on a duplicate key left by an earlier call.
            dataBlob.Clear();
            dataBlob.Add(JSON_KEY_EVENT_NAME, EVENT_NAME_FEATURE_START);
            dataBlob.Add(JSON_KEY_FEATURE_NAME, JSON_VALUE_FEATURE_NAME);

            relayEventToWrapper(EVENT_NAME_FEATURE_START, dataBlob);

            //reset the static temp datablob...
            dataBlob.Clear();
        }

		//add me in the class destructors!
		public static void sendFeatureStopEvent()
		{
            dataBlob.Clear();
            dataBlob.Add(JSON_KEY_EVENT_NAME, EVENT_NAME_FEATURE_STOP);
            dataBlob.Add(JSON_KEY_FEATURE_NAME, JSON_VALUE_FEATURE_NAME);

            relayEventToWrapper(EVENT_NAME_FEATURE_STOP, dataBlob);

            //reset the static temp datablob...
            dataBlob.Clear();
        }

        
        /// <summary>
        /// The parameter shadows the static dataBlob, so custom events never touch the shared
        /// buffer.
        /// </summary>
        public static void sendCustomEvent(string eventName, Dictionary<string, object> dataBlob)
        {
            relayEventToWrapper(eventName, dataBlob);
        }

        protected static void relayEventToWrapper(string eventName, object dataBlob)
        {
            if (useWrapper)
            {
                // Serialised before the send, so the caller may clear or reuse the dictionary as
                // soon as this returns.
                string json = JsonMapper.ToJson(dataBlob);
                // Requires a FeatureVR in the scene.
                FeatureVR.currentInstance().sendAnalyticsEvent(eventName, json);
            }
        }
	}

}
