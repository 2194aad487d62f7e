/*
 * Exchanges resource-management messages with a native layer through the shared CyteraLoader, as
 * JSON built with LitJson. Outgoing requests (get, list, cancel, remove) are built as
 * dictionaries, wrapped with an event name and passed to CyteraLoader.Instance.sendFeatureMessage.
 * Incoming event strings go to handleEventMessage, which routes by "eventName" to a per-event
 * handler. Each handler turns the "contents" object into ResourceArgs and raises EventUpdate.
 * Request and asset IDs come from one static counter, so IDs are unique only within this process
 * run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace ZallaNo
{
    public class ResourceManagerHelper
    {
        /// <summary>
        /// Counter behind nextRequestID; it is static, so every request type draws from one
        /// sequence.
        /// </summary>
        private static int requestID = 0;
        /// <summary>
        /// Reused envelope for outgoing messages, shared by all calls to relayEventToWrapper.
        /// </summary>
        private static Dictionary<string,object> dataBlob = new Dictionary<string,object>();
        /// <summary>
        /// Only read in relayEventToWrapper; while it is false, the send methods still build
        /// payloads and return IDs, but nothing is sent.
        /// </summary>
        private static bool useWrapper = true;
        /// <summary>
        /// Created lazily on first access and then reused, so EventUpdate subscribers attached
        /// through Instance all see the same events.
        /// </summary>
        public static ResourceManagerHelper Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new ResourceManagerHelper();
                }
                return _instance;
            }
        }
        private static ResourceManagerHelper _instance;

        public const string REQUEST_PREFIX = "unity_";
        /// <summary>
        /// Subscribers get this helper as sender and one ResourceArgs per incoming resource event.
        /// </summary>
        public delegate void EventHandler(object sender, ResourceArgs args);
        public event EventHandler EventUpdate;

        /// <summary>
        /// Post-increment means the counter's current value is used before it advances: the first
        /// call returns "unity_0", the next "unity_1".
        /// </summary>
        private static string nextRequestID()
        {
            return REQUEST_PREFIX + (requestID++);
        }
        
        /// <summary>
        /// Returns true when the event name matches one of the five RESOURCE_* cases and its
        /// handler finishes. It returns false for an unknown name, a null message, or any
        /// exception.
        /// </summary>
        public bool handleEventMessage(string message)
        {
            if(message != null)
            {
                try
                {
                    JsonData json = JsonMapper.ToObject(message);
                   
                    String eventName = CyteraLoader.getJsonAsString(json, "eventName", null);
                    JsonData contentsJson = CyteraLoader.getJsonAsJsonData(json, "contents", null);
                    bool success = true;
                    if(eventName != null)
                    {
                        // The case strings must match both the native side's event names and the
                        // names each handler stamps into ResourceArgs.
                        switch(eventName)
                        {
                            case "RESOURCE_PROGRESS":
                                    handleEventResourceProgress(contentsJson);
                                    break;
                            case "RESOURCE_AVAILABLE":
                                    handleEventResourceAvailable(contentsJson);
                                    break;
                            case "RESOURCE_REMOVED":
                                    handleEventResourceRemoved(contentsJson);
                                    break;
                            case "RESOURCE_CANCELLED":
                                    handleEventResourceCancelled (contentsJson);
                                    break;
                            case "RESOURCE_ERROR":
                                    handleEventResourceError(contentsJson);
                                    break;
                            default:
                                    success = false;
                                    break;
                        }
                    }
                    return success;
                }
                catch(Exception ex)
                {
                    Debug.Log("message exception: "+ex+" \n "+message);
                }

            }
            return false;
        }
        
        /// <summary>
        /// One asset entry from an event's "assetList". getArgsFromJson sets every field, so these
        /// initializers only matter for items built without it.
        /// </summary>
        public class ResourceItem :EventArgs
        {
            public String id;
            public String url;
            public String file;
            public long bytesLoaded;
            public long bytesTotal;
            public bool success = true;
            public bool cancelled = false;
            public String error = null;
            public bool removed = false;

            public override string ToString ()
            {
                return "[Item: "+id+" | "+url+ " | "+file+ " | "+bytesLoaded+"/"+bytesTotal+" |c:"+cancelled+" |e:"+error+" |s:"+success+" |r:"+removed+"]";
            }
        }
        
        /// <summary>
        /// Group-level event data: the group id and byte totals, plus one ResourceItem per listed
        /// asset.
        /// </summary>
        public class ResourceArgs :EventArgs
        {
            public String eventName;
            public String id;
            public long bytesLoaded;
            public long bytesTotal;
            public List<ResourceItem> resources;
            public System.String error;
        }
        
        /// <summary>
        /// Every field is optional in the JSON. Byte counts are read as strings and turned into
        /// long values by ResourceManager.longFromString, both at group level and per item.
        /// </summary>
        private ResourceArgs getArgsFromJson(String eventName, JsonData json)
        {
            String id = CyteraLoader.getJsonAsString(json, "id", null);
            string bytesLoaded = CyteraLoader.getJsonAsString(json, "bytesLoaded", null);
            long _bytesLoaded = ResourceManager.longFromString(bytesLoaded);
            string bytesTotal = CyteraLoader.getJsonAsString(json, "bytesTotal", null);
            long _bytesTotal = ResourceManager.longFromString(bytesTotal);
            JsonData assetList = CyteraLoader.getJsonAsJsonData(json, "assetList", null);
            String error = CyteraLoader.getJsonAsString(json, "error", null);
            
            // The list is always created, so subscribers get an empty list rather than null when
            // "assetList" is missing.
            List<ResourceItem> resources = new List<ResourceItem> ();
            
            if(assetList != null)
            {
                int count = assetList.Count;
                for(int i = 0;i < count;i++)
                {
                    JsonData itemJson = assetList[i];
                    ResourceItem item = new ResourceItem();
                    item.id = CyteraLoader.getJsonAsString(itemJson, "id", null);
                    item.url = CyteraLoader.getJsonAsString(itemJson, "url", null);
                    item.file = CyteraLoader.getJsonAsString(itemJson, "file", null);
                    // The bytesLoaded and bytesTotal locals are reused for each item. This is
                    // harmless because the group-level values were already converted into
                    // _bytesLoaded and _bytesTotal.
                    bytesLoaded = CyteraLoader.getJsonAsString(itemJson, "bytesLoaded", null);
                    item.bytesLoaded = ResourceManager.longFromString(bytesLoaded);
                    bytesTotal = CyteraLoader.getJsonAsString(itemJson, "bytesTotal", null);
                    item.bytesTotal = ResourceManager.longFromString(bytesTotal);
                    item.success = CyteraLoader.getJsonAsBool(itemJson, "success", false);
                    item.cancelled = CyteraLoader.getJsonAsBool(itemJson, "cancelled", false);
                    item.error = CyteraLoader.getJsonAsString(itemJson, "error", null);
                    item.removed = CyteraLoader.getJsonAsBool(itemJson, "removed", false);

                    resources.Add(item);
                }
            }

            ResourceArgs args = new ResourceArgs{eventName = eventName, id = id, bytesLoaded = _bytesLoaded, bytesTotal = _bytesTotal, resources = resources, error = error};
            return args;
        }
        
        /// <summary>
        /// Each handler differs only in the event name it passes, which ends up in
        /// ResourceArgs.eventName.
        /// </summary>
        private void handleEventResourceProgress(JsonData json)
        {
            ResourceArgs args = getArgsFromJson("RESOURCE_PROGRESS", json);
            EventUpdate(this, args);
        }
        
        private void handleEventResourceAvailable(JsonData json)
        {
            ResourceArgs args = getArgsFromJson("RESOURCE_AVAILABLE", json);
            EventUpdate(this, args);
        }
        
        private void handleEventResourceRemoved(JsonData json)
        {
            ResourceArgs args = getArgsFromJson("RESOURCE_REMOVED", json);
            EventUpdate(this, args);
        }
        
        private void handleEventResourceCancelled(JsonData json)
        {
            ResourceArgs args = getArgsFromJson("RESOURCE_CANCELLED", json);
            EventUpdate(this, args);
        }
        
        private void handleEventResourceError(JsonData json)
        {
            ResourceArgs args = getArgsFromJson("RESOURCE_ERROR", json);
            EventUpdate(this, args);
        }

        /// <summary>
        /// The file, type, CRC and progress arrays run parallel to urlList by index and may be
        /// shorter or null. Returns the group ID the request was sent under, or null if there are
        /// no URLs.
        /// </summary>
        public String sendResourceGetRequest(String groupID, String[] urlList, String[] fileList, String[] typeList,  String[] crcList, bool[] progressList)
        {
            if(urlList == null || urlList.Length == 0)
            {
                return null;
            }
            // Null optional arrays become empty arrays so the per-index Length checks below need
            // no null tests.
            fileList = fileList != null ? fileList : new String[0]; 
            typeList = typeList != null ? typeList : new String[0]; 		
            crcList  = crcList  != null ? crcList : new String[0];
            progressList  = progressList  != null ? progressList : new bool[0];

            // A caller-supplied groupID is used as given. Otherwise one is drawn from the shared
            // counter before the asset IDs. For example, starting from 0 with two URLs, the group
            // is "unity_0" and the assets are "unity_1" and "unity_2".
            if(groupID == null)
            {
                groupID = nextRequestID();
            }
            List<object> assets = new List<object>();
            for(int i = 0, n = urlList.Length; i < n; i++)
            {
                Dictionary<string,object> asset = new Dictionary<string, object> ();
                // Each asset gets its own fresh ID, even when the caller gave a groupID.
                asset.Add("id", nextRequestID());
                asset.Add("url", urlList[i]);
                // Keys are added only for indexes the optional array covers and whose value is
                // non-null. With three URLs and fileList {"a"}, only the first asset carries
                // "file".
                if(fileList.Length > i && fileList[i] != null)asset.Add("file", fileList[i]);
                if(crcList.Length > i && crcList[i] != null)asset.Add("CRC32CheckSum", crcList[i]);
                if(typeList.Length > i && typeList[i] != null)asset.Add("mimetype", typeList[i]);
                // progressList holds bools, so there is no null check; only its length decides
                // whether "notifyProgress" is present.
                if(progressList.Length > i)asset.Add("notifyProgress", progressList[i]);
                assets.Add(asset);
            }
            Dictionary<string,object> contentsObject = new Dictionary<string, object> ();
            contentsObject.Add("id", groupID);
            contentsObject.Add("assetList", assets);
            
            relayEventToWrapper("RESOURCE_REQUEST", contentsObject);
            
            return groupID;
        }
        
        /// <summary>
        /// Only the group id is sent; a null groupID is replaced by the next counter value, which
        /// is also returned.
        /// </summary>
        public String sendResourceListRequest(String groupID)
        {
            Dictionary<string, object> contentsObject = new Dictionary<string, object> ();
            if(groupID == null)
            {
                groupID = nextRequestID();
            }
            contentsObject.Add("id", groupID);
            
            relayEventToWrapper("RESOURCE_LIST", contentsObject);
            
            return groupID;
        }

        /// <summary>
        /// Unlike the get and remove requests, a null groupID is not replaced here. It is sent and
        /// returned as null when only the lists are given.
        /// </summary>
        public String sendResourceCancelRequest(String groupID, String[] idList, String[] urlList, String[] fileList)
        {
            // The request is skipped only when there is no groupID and all three lists are null or
            // empty. A groupID alone is enough.
            if(groupID == null && (idList == null || idList.Length == 0) && (urlList == null || urlList.Length == 0)  && (fileList == null || fileList.Length == 0))
            {
                return null;
            }

            if(idList == null) idList = new String[0];
            if(urlList == null) urlList = new String[0];
            if(fileList == null) fileList = new String[0];

            List<object> assets = new List<object>();
            // The asset count is the longest of the three lists, and each asset holds only the
            // keys its index reaches. For example, with two ids and three urls, the third asset
            // has only "url".
            for(int i = 0, n = Math.Max(Math.Max(idList.Length, urlList.Length), fileList.Length); i < n; i++)
            {
                Dictionary<string,object> asset = new Dictionary<string, object> ();
                if(idList.Length > i)asset.Add("id", idList[i]);
                if(urlList.Length > i)asset.Add("url", urlList[i]);
                if(fileList.Length > i)asset.Add("file", fileList[i]);
                assets.Add(asset);
            }
            Dictionary<string,object> contentsObject = new Dictionary<string, object> ();
            contentsObject.Add("id", groupID);
            contentsObject.Add("assetList", assets);
            
            relayEventToWrapper("RESOURCE_CANCEL", contentsObject);
            
            return groupID;
        }

        public String sendResourceRemoveRequest(String groupID, String[] idList, String[] urlList, String[] fileList)
        {
            // At least one of the lists must have entries; a groupID alone is not enough to remove
            // anything.
            if((idList == null || idList.Length == 0) && (urlList == null || urlList.Length == 0)  && (fileList == null || fileList.Length == 0))
            {
                return null;
            }
            
            if(idList == null) idList = new String[0];
            if(urlList == null) urlList = new String[0];
            if(fileList == null) fileList = new String[0];
            
            // The group ID is generated only after the empty-input check, so a rejected call does
            // not use up a counter value.
            if(groupID == null)
            {
                groupID = nextRequestID();
            }
            List<object> assets = new List<object>();
            for(int i = 0, n = Math.Max(Math.Max(idList.Length, urlList.Length), fileList.Length); i < n; i++)
            {
                Dictionary<string,object> asset = new Dictionary<string, object> ();
                if(idList.Length > i)asset.Add("id", idList[i]);
                if(urlList.Length > i)asset.Add("url", urlList[i]);
                if(fileList.Length > i)asset.Add("file", fileList[i]);
                assets.Add(asset);
            }
            Dictionary<string,object> dataObject = new Dictionary<string, object> ();
            dataObject.Add("id", groupID);
            dataObject.Add("assetList", assets);
            
            relayEventToWrapper("RESOURCE_REMOVE", dataObject);
            
            return groupID;
        }
        
        /// <summary>
        /// Wraps contents as {"eventName": ..., "contents": ...}, serializes it with LitJson and
        /// sends the string through CyteraLoader.
        /// </summary>
        protected void relayEventToWrapper(string eventName, object contents)
        {
			if(useWrapper)
			{
				// The envelope is shared, so it is cleared before the two Add calls.
				// Dictionary.Add throws on a key that is already present.
				dataBlob.Clear();
	            dataBlob.Add("eventName", eventName);
	            dataBlob.Add("contents", contents);
	            
	            string json = JsonMapper.ToJson(dataBlob);
				CyteraLoader.Instance.sendFeatureMessage(json);
				// Clearing after sending drops the reference to the contents dictionary until the
				// next call.
				dataBlob.Clear();
			}
        }

	}
}   
