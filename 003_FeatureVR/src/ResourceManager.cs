/*
 * Turns resource requests from the feature into JSON messages and turns the app's JSON replies
 * back into C# events. The send methods build an asset list index by index, stamp ids from a
 * static counter and pass the request to relayEventToWrapper, which wraps it as eventName plus
 * contents and hands it to FeatureVR.currentInstance().sendFeatureMessage. Incoming text enters
 * through handleEventMessage, which parses it, maps the reply name to an EVENT_TYPE constant,
 * builds ResourceArgs in getArgsFromJson and raises EventUpdate synchronously. The instance, the
 * id counter and the scratch dataBlob all live in static fields shared by every caller.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

using ZallaNo;

namespace FeatureVR
{
	public class ResourceManager
	{
		/// <summary>
		/// Created by the static initializer; every caller shares this one instance and therefore
		/// one set of EventUpdate subscribers.
		/// </summary>
		private static ResourceManager instance = new ResourceManager();
		public static ResourceManager getInstance(){
			return instance;
		}

		/// <summary>
		/// Values of ResourceArgs.eventName; subscribers switch on these rather than on the
		/// RESOURCE_* names used in the wire messages.
		/// </summary>
		public const string EVENT_TYPE_ERROR = "ERROR";
		public const string EVENT_TYPE_CANCELLED = "CANCELLED";
		public const string EVENT_TYPE_REMOVED = "REMOVED";
		public const string EVENT_TYPE_PROGRESS = "PROGRESS";
		public const string EVENT_TYPE_COMPLETE = "COMPLETE";


        /// <summary>
        /// Data for one EventUpdate call: the group-level id, byte counts and error read from
        /// contents, plus one ResourceItem per assetList entry.
        /// </summary>
        public class ResourceArgs : System.EventArgs
        {
            /// <summary>
            /// getArgsFromJson always replaces this null with a list, empty when the reply has no
            /// assetList.
            /// </summary>
            public List<ResourceItem> resources = null;


            public string eventName = null;
            public string id = null;

            public long bytesLoaded = 0;
            public long bytesTotal = 0;

            public string error = null;
        }

        public class ResourceItem : System.EventArgs
        {
            public string id = null;
            public string url = null;
            public string file = null;
            public long bytesLoaded = 0;
            public long bytesTotal = 0;
            public bool cancelled = false;
            public string error = null;
            /// <summary>
            /// Defaults to true here, but getArgsFromJson passes false as the default, so a parsed
            /// item counts as successful only when the reply says so.
            /// </summary>
            public bool success = true;
            public bool removed = false;

            public override string ToString()
            {
                // For id unity_1, 0 of 100 bytes, no error and successful, this yields [Item:
                // unity_1 | url | file | 0/100 |c:False |e: |s:True |r:False, since a null string
                // concatenates as empty.
                return "[Item: " + id + " | " + url + " | " + file + " | " + bytesLoaded + "/" + bytesTotal +
                    " |c:" + cancelled + 
                    " |e:" + error +
                    " |s:" + success +
                    " |r:" + removed;
            }
        }

        public delegate void EventHandler(System.Object sender, ResourceArgs args);
        /// <summary>
        /// Raised synchronously from inside handleEventMessage's try block, with this manager as
        /// sender.
        /// </summary>
        public event EventHandler EventUpdate;


        static int requestID = 0;
        public const string REQUEST_PREFIX = "unity_";

        static private string nextRequestID()
        {
            // Post-increment: with the counter at 0 the call returns unity_0 and leaves it at 1;
            // the counter is shared by every request type and never resets.
            return REQUEST_PREFIX + requestID++;
        } 



        /// <summary>
        /// Scratch envelope reused by relayEventToWrapper; it is cleared before and after each send
        /// so no keys carry over between requests.
        /// </summary>
        static Dictionary<string, object> dataBlob = new Dictionary<string, object>();
        /// <summary>
        /// When false, the send methods still build requests and return ids, but nothing is sent.
        /// </summary>
        static private bool useWrapper = true;

        /// <summary>
        /// Returns true only when the message parses, its eventName is one of five RESOURCE_*
        /// replies, and that reply's handler finishes without throwing.
        /// </summary>
        public bool handleEventMessage(string message)
        {
            if (message != null)
            {
                try
                {
                    //try to convert the string
                    JsonData data = JsonMapper.ToObject(message);

                    
                    // A missing eventName stays null, which the switch sends to default; a missing
                    // contents passes null on to getArgsFromJson.
                    string eventName = CyteraLoader.getJsonAsString(data, "eventName", null);
                    JsonData json = CyteraLoader.getJsonAsJsonData(data, "contents", null);

                    bool handledEvent = true;

                    //RESOURCE_PROGRESS
                    //RESOURCE_REMOVED
                    //RESOURCE_CANCELLED
                    
                    switch(eventName)
                    {
                        case "RESOURCE_PROGRESS":
                            Debug.Log("+++++++++++++++++++++++(" + message + ")");
                            handleEventResourceProgress(json);
                            break;
                        // RESOURCE_AVAILABLE is the one reply whose EVENT_TYPE name differs from
                        // its wire name: it is raised as COMPLETE.
                        case "RESOURCE_AVAILABLE":
                            Debug.Log("+++++++++++++++++++++++(" + message + ")");
                            handleEventResourceAvailable(json);
                            break;
                        case "RESOURCE_REMOVED":
                            Debug.Log("+++++++++++++++++++++++(" + message + ")");
                            handleEventResourceRemoved(json);
                            break;
                        case "RESOURCE_CANCELLED":
                            Debug.Log("+++++++++++++++++++++++(" + message + ")");
                            handleEventResourceCancelled(json);
                            break;
                        case "RESOURCE_ERROR":
                            Debug.Log("+++++++++++++++++++++++(" + message + ")");
                            handleEventResourceError(json);
                            break;
                        default:
                            handledEvent = false;
                            break;
                            
                    }

                    return handledEvent;
                }
                catch (System.Exception exc)
                {
                    // Parse errors and exceptions from handlers or EventUpdate subscribers all
                    // land here, are logged with the message and fall through to return false.
                    Debug.Log("message exception: " + exc.ToString() + " \n " + message);
                }
            }

            /* not me! */
            return false;

        }


        /// <summary>
        /// Group-level bytesLoaded and bytesTotal are read as strings and converted with
        /// ZallaNo.ResourceManager.longFromString, while per-item counts are read as longs with -1
        /// as the default, so an item without counts reports -1/-1.
        /// </summary>
        private ResourceArgs getArgsFromJson(string eventName, JsonData json)
        {
            string id = CyteraLoader.getJsonAsString(json, "id", null);

            string bytesLoadedString = CyteraLoader.getJsonAsString(json, "bytesLoaded", null);
            long bytesLoaded = ZallaNo.ResourceManager.longFromString(bytesLoadedString);

            string bytesTotalString = CyteraLoader.getJsonAsString(json, "bytesTotal", null);
            long bytesTotal = ZallaNo.ResourceManager.longFromString(bytesTotalString);
            JsonData list = CyteraLoader.getJsonAsJsonData(json, "assetList", null);

            string error = CyteraLoader.getJsonAsString(json, "error", null);

            List<ResourceItem> resourceList = new List<ResourceItem>();
            // Without an assetList the args still carry an empty, non-null resources list.
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    JsonData item = list[i];


                    ResourceItem resource = new ResourceItem();
                    resource.id = CyteraLoader.getJsonAsString(item, "id", null);
                    resource.url = CyteraLoader.getJsonAsString(item, "url", null);
                    resource.file = CyteraLoader.getJsonAsString(item, "file", null);
                    resource.bytesLoaded = CyteraLoader.getJsonAsLong(item, "bytesLoaded", -1);
                    resource.bytesTotal = CyteraLoader.getJsonAsLong(item, "bytesTotal", -1);
                    resource.success = CyteraLoader.getJsonAsBool(item, "success", false);
                    resource.cancelled = CyteraLoader.getJsonAsBool(item, "cancelled", false);
                    resource.error = CyteraLoader.getJsonAsString(item, "error", null);
                    resource.removed = CyteraLoader.getJsonAsBool(item, "removed", false);

                    resourceList.Add(resource);
                }
            }

            // eventName is the EVENT_TYPE constant chosen by the calling handler, not the
            // RESOURCE_* name from the message.
            ResourceArgs args = new ResourceArgs
            {
                eventName = eventName,
                id = id,
                bytesLoaded = bytesLoaded,
                bytesTotal = bytesTotal,
                resources = resourceList,
                error = error,
            };

            return args;
        }

        /// <summary>
        /// Each of the five handlers differs only in the EVENT_TYPE it stamps on the args before
        /// raising EventUpdate.
        /// </summary>
        void handleEventResourceProgress(JsonData json)
        {
            ResourceArgs args = getArgsFromJson(EVENT_TYPE_PROGRESS, json);
            EventUpdate(this, args);
        }

        void handleEventResourceAvailable(JsonData json)
        {
            ResourceArgs args = getArgsFromJson(EVENT_TYPE_COMPLETE, json);
            EventUpdate(this, args);
        }

        void handleEventResourceRemoved(JsonData json)
        {
            ResourceArgs args = getArgsFromJson(EVENT_TYPE_REMOVED, json);
            EventUpdate(this, args);
        }

        void handleEventResourceCancelled(JsonData json)
        {
            ResourceArgs args = getArgsFromJson(EVENT_TYPE_CANCELLED, json);
            EventUpdate(this, args);
        }

        void handleEventResourceError(JsonData json)
        {
            ResourceArgs args = getArgsFromJson(EVENT_TYPE_ERROR, json);
            EventUpdate(this, args);
        }




        /// <summary>
        /// Returns null and sends nothing for a null or empty urlList; otherwise returns the group
        /// id. Null optional lists become empty so the index checks below simply skip them.
        /// </summary>
        public string sendResourceGetRequest(string[] urlList, string[] fileList, string[] typeList, string[] crcList, bool[] progressList)
        {
            if(urlList == null || urlList.Length == 0)
            {
                return null;
            }

            fileList = (fileList != null) ? fileList : new string[0];
            typeList = (typeList != null) ? typeList : new string[0];
            crcList = (crcList != null) ? crcList : new string[0];
            progressList = (progressList != null) ? progressList : new bool[0];

            // The group id is taken before the asset ids, so with the counter at 0 and three URLs
            // the group is unity_0 and the assets are unity_1 to unity_3.
            string requestID = nextRequestID();

            List<object> tempList = new List<object>();  
            for(int i=0; i < urlList.Length; i++)
            {
                Dictionary<string, object> tempAsset = new Dictionary<string, object>();
                /* Create each asset into its own ID */
                tempAsset.Add("id", nextRequestID());
                tempAsset.Add("url", urlList[i]);

                // An optional key is added only when its list reaches index i and the entry is
                // non-null; a shorter list leaves later assets without that key.
                if (fileList.Length > i && fileList[i] != null)
                {
                    tempAsset.Add("file", fileList[i]);
                }

                if (crcList.Length > i && crcList[i] != null)
                {
                    tempAsset.Add("CRC32CheckSum", crcList[i]);
                }

                if (typeList.Length > i && typeList[i] != null)
                {
                    tempAsset.Add("mimetype", typeList[i]);
                }

                // bool entries cannot be null, so any entry present becomes notifyProgress, true
                // or false.
                if (progressList.Length > i)
                {
                    tempAsset.Add("notifyProgress", progressList[i]);
                }

                tempList.Add(tempAsset);
            }

			Dictionary<string, object> tempRequest = new Dictionary<string, object>();
            tempRequest.Add("id", requestID);
			tempRequest.Add("assetList", tempList);

            // Sent as contents {id, assetList} under the event name RESOURCE_REQUEST.
            relayEventToWrapper("RESOURCE_REQUEST", tempRequest);


            return requestID;
        }

        /* Get the ids for a request ID 
         *
         * assetList is the response message!
         */
        public string sendResourceListRequest(string groupID)
        {
            Dictionary<string, object> tempRequest = new Dictionary<string, object>();
            // A null groupID is replaced by a fresh counter id, which is returned so the caller
            // can match the reply.
            if(groupID == null)
            {
                groupID = nextRequestID();
            }

            tempRequest.Add("id", groupID);

            relayEventToWrapper("RESOURCE_LIST", tempRequest);

            return groupID;
        }

        /* either the group, id, or url is required 
         */
        public string sendResourceCancelRequest(string groupID, string[] idList, string[] urlList, string[] fileList)
        {
            // Returns null and sends nothing unless a groupID or at least one non-empty list is
            // given. When only lists are given, the request goes out with a null id and null is
            // returned.
            if (groupID == null && (idList == null || idList.Length == 0) && (urlList == null || urlList.Length == 0) && (fileList == null || fileList.Length == 0))
            {
                return null;
            }

            idList = (idList != null) ? idList : new string[0];
            urlList = (urlList != null) ? urlList : new string[0];
            fileList = (fileList != null) ? fileList : new string[0];

            // Iterates to the length of the longest list, giving each asset only the keys whose
            // list reaches that index; two ids and one url give assets {id, url} and {id}. Unlike
            // the get request, null entries are still added.
            List<object> tempList = new List<object>();
            /* Some voodoo for getting the size of the longest list to iterate */
            for (int i = 0; i < System.Math.Max(System.Math.Max(idList.Length, urlList.Length), fileList.Length); i++)
            {
                Dictionary<string, object> tempAsset = new Dictionary<string, object>();
                /* Check each id for a string */
                if (idList.Length > i)
                {
                    tempAsset.Add("id", idList[i]);
                }

                if (urlList.Length > i)
                {
                    tempAsset.Add("url", urlList[i]);
                }

                if (fileList.Length > i)
                {
                    tempAsset.Add("file", fileList[i]);
                }

                tempList.Add(tempAsset);
            }

            Dictionary<string, object> tempRequest = new Dictionary<string, object>();
            tempRequest.Add("id", groupID);
            tempRequest.Add("assetList", tempList);

            relayEventToWrapper("RESOURCE_CANCEL", tempRequest);

            return groupID;
        }


        /// <summary>
        /// Same per-index assembly as the cancel request, but the group id always comes from the
        /// counter, and at least one non-empty list is required, otherwise null is returned without
        /// sending.
        /// </summary>
        public string sendResourceRemoveRequest(string[] idList, string[] urlList, string[] fileList)
        {
            if ((idList == null || idList.Length == 0) && (urlList == null || urlList.Length == 0) && (fileList == null || fileList.Length == 0))
            {
                return null;
            }

            idList = (idList != null) ? idList : new string[0];
            urlList = (urlList != null) ? urlList : new string[0];
            fileList = (fileList != null) ? fileList : new string[0];

            string requestID = nextRequestID();

            List<object> tempList = new List<object>();
            /* Some voodoo for getting the size of the longest list to iterate */
            for (int i = 0; i < System.Math.Max(System.Math.Max(idList.Length, urlList.Length), fileList.Length); i++)
            {
                Dictionary<string, object> tempAsset = new Dictionary<string, object>();
                /* Check each id for a string */
                if (idList.Length > i)
                {
                    tempAsset.Add("id", idList[i]);
                }

                if (urlList.Length > i)
                {
                    tempAsset.Add("url", urlList[i]);
                }

                if (fileList.Length > i)
                {
                    tempAsset.Add("file", fileList[i]);
                }

                tempList.Add(tempAsset);
            }

            Dictionary<string, object> tempRequest = new Dictionary<string, object>();
            tempRequest.Add("id", requestID);
            tempRequest.Add("assetList", tempList);

            relayEventToWrapper("RESOURCE_REMOVE", tempRequest);

            return requestID;
        }

        
        /* V1 exit (when this feature screen flies away)
		 */
		public void sendFeatureStopEvent()
		{
		}

       


        /* protected functions */
        protected void relayEventToWrapper(string eventName, object contents)
        {
            if (useWrapper)
            {
                dataBlob.Clear();
                dataBlob.Add("eventName", eventName);
                dataBlob.Add("contents", contents);

                // contents is serialized as nested JSON, so a list request becomes
                // {"eventName":"RESOURCE_LIST","contents":{"id":"unity_4"}}.
                string json = JsonMapper.ToJson(dataBlob);
                FeatureVR.currentInstance().sendFeatureMessage(json);
                // Cleared afterwards too, so the static envelope keeps no reference to the
                // caller's contents between sends.
                dataBlob.Clear();
            }
        }

	}
}
